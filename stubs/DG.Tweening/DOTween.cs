// Plain stand-in for DOTween's entry points (DG.Tweening): DOTween.To / Sequence / Kill, the tween settings
// (OnComplete, SetEase, SetDelay, SetLoops, Append, SetOptions) and the shortcuts src uses on Transform,
// Graphic (Image, Text) and SpriteRenderer. Tweens advance on UnityStandIn.Host.Tick by Time.deltaTime.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static List<Tween> sTweens = new List<Tween>();

		internal static T Add<T>(T t, object target, float duration, Action startup, Action<float> apply) where T : Tweener
		{
			t.target = target;
			t.duration = duration;
			t.startup = startup;
			t.apply = apply;
			Play(t);
			return t;
		}

		static void Play(Tween t)
		{
			UnityStandIn.Host.Tick -= Update;
			UnityStandIn.Host.Tick += Update;
			sTweens.Add(t);
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in sTweens.ToArray())
			{
				if (!t.active || t.isSequenced) continue;
				if (t.target is UnityEngine.Object o && o == null)
				{
					t.active = false;
					continue;
				}
				try
				{
					t.Step(dt);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.active = false;
				}
			}
			sTweens.RemoveAll(t => !t.active || t.isSequenced);
		}

		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			Play(s);
			return s;
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in sTweens.ToArray())
			{
				if (!t.active || t.isSequenced || !Equals(t.target, targetOrId)) continue;
				t.Kill(complete);
				count++;
			}
			return count;
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float start = 0f;
			return Add(new TweenerCore<float, float, FloatOptions>(), null, duration,
				() => start = getter(), p => setter(start + (endValue - start) * p));
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			Vector2 start = Vector2.zero;
			return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(), null, duration,
				() => start = getter(), p => setter(start + (endValue - start) * p));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero;
			return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(), null, duration,
				() => start = getter(), p => setter(start + (endValue - start) * p));
		}

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color start = Color.white;
			return Add(new TweenerCore<Color, Color, ColorOptions>(), null, duration,
				() => start = getter(), p => setter(start + (endValue - start) * p));
		}

		// the end value is Euler angles, tweened from the start rotation's Euler angles the shortest way round,
		// or the whole way (full circles included) once SetOptions(false) sets RotateMode.FastBeyond360
		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero, change = Vector3.zero;
			TweenerCore<Quaternion, Vector3, QuaternionOptions> t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>();
			return Add(t, null, duration, () =>
			{
				start = getter().eulerAngles;
				change = endValue - start;
				if (t.plugOptions.rotateMode == RotateMode.Fast)
					change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
			}, p => setter(Quaternion.Euler(start + change * p)));
		}

		static float Shortest(float angle)
		{
			return (angle % 360f + 540f) % 360f - 180f;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Add(t);
			return s;
		}

		// alphaOnly false: the whole colour is tweened, as it is already
		public static Tweener SetOptions(this TweenerCore<Color, Color, ColorOptions> t, bool alphaOnly)
		{
			// alphaOnly is ignored, so the whole colour keeps tweening here even with true; in
			// DOTween, true makes the tween change only the alpha.
			return t;
		}

		public static Tweener SetOptions(this TweenerCore<Quaternion, Vector3, QuaternionOptions> t, bool useShortest360Route = true)
		{
			t.plugOptions.rotateMode = useShortest360Route ? RotateMode.Fast : RotateMode.FastBeyond360;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3, float> apply)
		{
			Vector3 start = Vector3.zero;
			return DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(), target, duration,
				() => start = get(), p => apply(start, p));
		}

		/// <summary>
		/// snapping is ignored here, as it is in DOMoveX, DOMoveY, DOLocalMove and DOJump; in
		/// DOTween, true rounds the tweened values to whole numbers.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector(target, duration, () => target.position, (s, p) => target.position = s + (endValue - s) * p);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Vector(target, duration, () => target.position, (s, p) =>
			{
				Vector3 v = target.position;
				v.x = s.x + (endValue - s.x) * p;
				target.position = v;
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Vector(target, duration, () => target.position, (s, p) =>
			{
				Vector3 v = target.position;
				v.y = s.y + (endValue - s.y) * p;
				target.position = v;
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector(target, duration, () => target.localPosition, (s, p) => target.localPosition = s + (endValue - s) * p);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, duration, () => target.localScale, (s, p) => target.localScale = s + (endValue - s) * p);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
		{
			return Vector(target, duration, () => target.localScale, (s, p) =>
			{
				Vector3 v = target.localScale;
				v.y = s.y + (endValue - s.y) * p;
				target.localScale = v;
			});
		}

		// through the waypoints (world positions) from the position at the start, at an even speed along the
		// straight segments; CatmullRom curves through the same points
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// pathMode, resolution and gizmoColor are ignored in this stub; DOTween uses
			// resolution to measure CatmullRom curves and gizmoColor to draw the path in the
			// editor.
			Vector3[] points = null;
			float[] lengths = null;
			return DOTween.Add(new TweenerCore<Vector3, Vector3[], VectorOptions>(), target, duration, () =>
			{
				points = new Vector3[path.Length + 1];
				points[0] = target.position;
				Array.Copy(path, 0, points, 1, path.Length);
				lengths = new float[points.Length];
				for (int i = 1; i < points.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
			}, p =>
			{
				if (points.Length == 1)
				{
					target.position = points[0];
					return;
				}
				float total = lengths[lengths.Length - 1];
				int seg = 1;
				while (seg < points.Length - 1 && lengths[seg] < p * total) seg++;
				float segLength = lengths[seg] - lengths[seg - 1];
				float f = segLength <= 0f ? 1f : Mathf.Clamp01((p * total - lengths[seg - 1]) / segLength);
				if (p >= 1f) f = 1f;
				Vector3 a = points[seg - 1], b = points[seg];
				if (pathType == PathType.Linear)
				{
					target.position = a + (b - a) * f;
					return;
				}
				Vector3 before = seg >= 2 ? points[seg - 2] : a + (a - b);
				Vector3 after = seg + 1 < points.Length ? points[seg + 1] : b + (b - a);
				float f2 = f * f, f3 = f2 * f;
				target.position = 0.5f * ((2f * a) + (b - before) * f + (2f * before - 5f * a + 4f * b - after) * f2 + (3f * a - before - 3f * b + after) * f3);
			});
		}

		// moves to the end value in a straight line, with numJumps arcs of jumpPower height on the way
		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			Vector3 start = Vector3.zero;
			int jumps = Math.Max(numJumps, 1);
			Tweener jump = DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(), target, duration, () => start = target.position, p =>
			{
				float f = p >= 1f ? 0f : p * jumps - Mathf.Floor(p * jumps);
				target.position = start + (endValue - start) * p + Vector3.up * (jumpPower * 4f * f * (1f - f));
			}).SetEase(Ease.Linear);
			Sequence s = DOTween.Sequence();
			s.target = target;
			return s.Append(jump);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			Color start = Color.white;
			return DOTween.Add(new TweenerCore<Color, Color, ColorOptions>(), target, duration,
				() => start = target.color, p => target.color = start + (endValue - start) * p);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
		{
			float start = 0f;
			return DOTween.Add(new TweenerCore<Color, Color, ColorOptions>(), target, duration, () => start = target.color.a, p =>
			{
				Color c = target.color;
				c.a = start + (endValue - start) * p;
				target.color = c;
			});
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			float start = 0f;
			return DOTween.Add(new TweenerCore<Color, Color, ColorOptions>(), target, duration, () => start = target.color.a, p =>
			{
				Color c = target.color;
				c.a = start + (endValue - start) * p;
				target.color = c;
			});
		}
	}
}
