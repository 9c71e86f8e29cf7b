// Stand-in for the DOTween tween library (DG.Tweening): tweens stepped by the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic }

	public static class DOTween
	{
		static List<Tween> tweens = new List<Tween>();

		public static void Init() { }

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Float(null, duration, getter, setter, endValue);
		}

		public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return Vector(null, duration, getter, setter, endValue);
		}

		/// <summary>
		/// Called by the engine each frame, after coroutines and before LateUpdate. A callback's exception
		/// does not stop the other tweens; the first is rethrown at the end.
		/// </summary>
		internal static void Tick()
		{
			ExceptionDispatchInfo failure = null;
			foreach (Tween tween in tweens.ToArray())
			{
				if (tween.done) continue;
				try { tween.Step(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
				catch (Exception e) { tween.done = true; if (failure == null) failure = ExceptionDispatchInfo.Capture(e); }
			}
			tweens.RemoveAll(tween => tween.done);
			if (failure != null) failure.Throw();
		}

		internal static Tweener Float(Object target, float duration, Func<float> getter, Action<float> setter, float endValue)
		{
			float start = 0f;
			return Add(target, duration, () => start = getter(), t => setter(t >= 1f ? endValue : start + (endValue - start) * t));
		}

		internal static Tweener Vector(Object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue)
		{
			Vector3 start = Vector3.zero;
			return Add(target, duration, () => start = getter(), t => setter(t >= 1f ? endValue : start + (endValue - start) * t));
		}

		internal static Tweener Add(Object target, float duration, Action begin, Action<float> apply)
		{
			Tweener tween = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
			tweens.Add(tween);
			return tween;
		}

		internal static float Evaluate(Ease ease, float p)
		{
			switch (ease)
			{
				case Ease.InQuad: return p * p;
				case Ease.OutQuad: return 1f - (1f - p) * (1f - p);
				case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
				case Ease.InCubic: return p * p * p;
				case Ease.OutCubic: return 1f - (1f - p) * (1f - p) * (1f - p);
				default: return p;
			}
		}
	}

	public class Tween
	{
		internal Object target;
		internal float duration, delay;
		internal double elapsed;
		internal bool unscaled, started, done;
		internal Ease ease = Ease.OutQuad;
		internal Action begin, onUpdate, onComplete;
		internal Action<float> apply;

		/// <summary>Stops the tween where it is; OnComplete is not called.</summary>
		public void Kill() { done = true; }

		/// <summary>
		/// Time is summed in double, with a hair of tolerance, so 30 frames of 1/60 s end a 0.5 s
		/// tween. The start value is read once the delay has passed; the last step sets the end
		/// value, then calls OnUpdate and OnComplete. A destroyed target ends the tween silently.
		/// </summary>
		internal void Step(float deltaTime)
		{
			if ((object)target != null && target == null) { done = true; return; }
			elapsed += deltaTime;
			if (elapsed < delay) return;
			if (!started) { started = true; begin(); }
			float p = duration > 0f ? (float)((elapsed - delay) / duration) : 1f;
			if (p > 0.99999f) p = 1f;
			apply(p >= 1f ? 1f : DOTween.Evaluate(ease, p));
			if (onUpdate != null) onUpdate();
			if (p < 1f || done) return;
			done = true;
			if (onComplete != null) onComplete();
		}
	}

	public class Tweener : Tween { }

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.ease = ease; return tween; }

		/// <summary>true: runs on unscaled time, unaffected by Time.timeScale.</summary>
		public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween { tween.unscaled = isIndependentUpdate; return tween; }

		public static T SetDelay<T>(this T tween, float delay) where T : Tween { tween.delay = delay; return tween; }

		public static T OnUpdate<T>(this T tween, Action action) where T : Tween { tween.onUpdate = action; return tween; }

		public static T OnComplete<T>(this T tween, Action action) where T : Tween { tween.onComplete = action; return tween; }
	}
}
