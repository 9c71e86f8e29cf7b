// Stand-in for the DOTween tween library (DG.Tweening): the shortcut tweens on engine components.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return DOTween.Float(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return DOTween.Float(target, duration, () => target.localScale.y, y => { Vector3 v = target.localScale; v.y = y; target.localScale = v; }, endValue);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.Float(target, duration, () => target.localPosition.y, y => { Vector3 v = target.localPosition; v.y = y; target.localPosition = v; }, endValue);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return DOTween.Float(target, duration, () => target.position.x, x => { Vector3 v = target.position; v.x = x; target.position = v; }, endValue);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.Float(target, duration, () => target.position.y, y => { Vector3 v = target.position; v.y = y; target.position = v; }, endValue);
		}

		/// <summary>Turns each angle the short way round; the last step sets endValue as given.</summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			// This stub takes no RotateMode argument, whereas DOTween's DOLocalRotate accepts one
			// and defaults to the shortest turn done here.
			Vector3 start = Vector3.zero, turn = Vector3.zero;
			return DOTween.Add(target, duration,
				() => { start = target.localEulerAngles; turn = new Vector3(Wrap(endValue.x - start.x), Wrap(endValue.y - start.y), Wrap(endValue.z - start.z)); },
				t => target.localEulerAngles = t >= 1f ? endValue : start + turn * t);
		}

		static float Wrap(float angle)
		{
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}
	}
}
