// Stand-in for LINQ to GameObject (Unity.Linq).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
	public static class GameObjectExtensions
	{
		public static IEnumerable<GameObject> Children(this GameObject origin) => origin.transform.children.Select(x => x.gameObject);
		public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component => source.Select(x => x.GetComponent<T>()).Where(x => x);
		public static void ForEach(this IEnumerable<GameObject> source, Action<GameObject> action) => source.ToList().ForEach(action);
	}
}
