// Stand-in for UniRx's trigger extensions, over its triggers.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		public static IObservable<Unit> OnDestroyAsObservable(this Object o) => Get<ObservableDestroyTrigger>(o).OnDestroyAsObservable();
		public static IObservable<Unit> OnDisableAsObservable(this Object o) => Get<ObservableEnableTrigger>(o).OnDisableAsObservable();

		static T Get<T>(Object o) where T : Component
		{
			var g = o as GameObject ?? ((Component)o).gameObject;
			return g.GetComponent<T>() ?? g.AddComponent<T>();
		}
	}
}
