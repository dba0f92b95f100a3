// Plain stand-in for the DOTween tween engine (DG.Tweening): Tween, Tweener, Sequence, the callback and getter/setter
// delegates, eases. Tweens play on game time (UnityStandIn.Host.Tick, Time.deltaTime): each frame they set their
// value, and at the end they call OnComplete and are killed. A tween whose target object is destroyed is killed
// (DOTween's safe mode). SetLoops(-1) repeats for ever.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InExpo,
		OutQuad,
		OutQuart,
		OutBounce
	}

	public enum PathType
	{
		Linear,
		CatmullRom
	}

	public enum PathMode
	{
		Full3D
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360
	}

	public abstract class Tween
	{
		internal object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal Ease easeType = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool active = true;
		internal bool isSequenced;
		internal bool startupDone;
		internal bool completeFired;
		internal float sequencedPosition;
		float mDelayElapsed;
		float mElapsed;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		// captures the start values (at the first frame it plays, after its delay)
		internal abstract void Startup();

		// sets the value at this time inside one loop
		internal abstract void ApplyLoop(float time, int loop);

		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete && loops >= 0) Goto(FullDuration);
			active = false;
		}

		// a root tween's frame
		internal void Step(float dt)
		{
			if (mDelayElapsed < delay)
			{
				mDelayElapsed += dt;
				if (mDelayElapsed < delay) return;
				dt = mDelayElapsed - delay;
			}
			mElapsed += dt;
			Goto(mElapsed);
			if (completeFired) active = false;
		}

		// goes to this time after the start (delay left out) and calls OnComplete on reaching the end
		internal void Goto(float elapsed)
		{
			if (!startupDone)
			{
				startupDone = true;
				Startup();
			}
			bool done = loops >= 0 && elapsed >= FullDuration;
			int loop;
			float time;
			if (done)
			{
				loop = Math.Max(loops, 1) - 1;
				time = duration;
			}
			else if (duration <= 0f)
			{
				loop = 0;
				time = 0f;
			}
			else
			{
				loop = (int)(elapsed / duration);
				time = elapsed - loop * duration;
			}
			ApplyLoop(time, loop);
			if (done && !completeFired)
			{
				completeFired = true;
				if (onComplete != null) onComplete();
			}
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InExpo:
					return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
				case Ease.OutQuart:
					t -= 1f;
					return 1f - t * t * t * t;
				case Ease.OutBounce:
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default:
					return -t * (t - 2f);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal Action startup;
		internal Action<float> apply;

		internal override void Startup()
		{
			if (startup != null) startup();
		}

		internal override void ApplyLoop(float time, int loop)
		{
			float p = duration <= 0f ? 1f : Mathf.Clamp01(time / duration);
			apply(time >= duration ? 1f : Evaluate(easeType, p));
		}
	}

	public sealed class Sequence : Tween
	{
		List<Tween> mChildren = new List<Tween>();
		int mLoop = -1;

		public Sequence()
		{
			easeType = Ease.Linear;
		}

		internal void Add(Tween t)
		{
			DOTween.sTweens.Remove(t);
			t.isSequenced = true;
			if (t.loops < 0) t.loops = 1;
			t.sequencedPosition = duration + t.delay;
			t.delay = 0f;
			duration = Math.Max(duration, t.sequencedPosition + t.FullDuration);
			mChildren.Add(t);
		}

		internal override void Startup()
		{
		}

		internal override void ApplyLoop(float time, int loop)
		{
			if (loop != mLoop)
			{
				if (mLoop >= 0) Children(duration);
				foreach (Tween c in mChildren) c.completeFired = false;
				mLoop = loop;
			}
			Children(time);
		}

		void Children(float time)
		{
			bool end = time >= duration;
			foreach (Tween c in mChildren)
			{
				if (c.completeFired || !c.active) continue;
				float t = time - c.sequencedPosition;
				if (t < 0f) continue;
				c.Goto(end ? c.FullDuration : Math.Min(t, c.FullDuration));
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public TPlugOptions plugOptions;
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions
	{
	}

	public struct VectorOptions
	{
	}

	public struct ColorOptions
	{
	}

	public struct QuaternionOptions
	{
		public RotateMode rotateMode;
	}
}
