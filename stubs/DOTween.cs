// Stand-in for DOTween: fades and delayed calls.
using System;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public class Tween : MonoBehaviour
	{
		internal Component target;
		internal Action<float> apply;
		internal float duration, elapsed;
		internal bool unscaled;
		internal Action onComplete;

		public Tween SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
		/// <summary>
		/// OnStart runs its action at once when attached; DOTween calls it when the tween starts
		/// playing.
		/// </summary>
		public Tween OnStart(Action action) { action(); return this; }
		public Tween OnComplete(Action action) { onComplete = action; return this; }

		internal static Tween Add(float duration, Component target = null, Action<float> apply = null)
		{
			var tween = new GameObject("[DOTween]").AddComponent<Tween>();
			DontDestroyOnLoad(tween);
			(tween.duration, tween.target, tween.apply) = (duration, target, apply);
			return tween;
		}

		void Update()
		{
			elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			apply?.Invoke(duration > 0 ? Math.Min(1, elapsed / duration) : 1);
			if (elapsed < duration) return;
			Destroy(gameObject);
			onComplete?.Invoke();
		}
	}

	public static class ShortcutExtensions
	{
		public static Tween DOFade(this CanvasGroup group, float to, float duration)
		{
			var from = group.alpha;
			return Tween.Add(duration, group, k => group.alpha = from + (to - from) * k);
		}

		public static void DOKill(this Component target) => GameObject.FindObjectsOfType<Tween>().Where(t => t.target == target).ToList().ForEach(t => GameObject.Destroy(t.gameObject));
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, Action callback, bool ignoreTimeScale) => Tween.Add(delay).SetUpdate(ignoreTimeScale).OnComplete(callback);
	}
}
