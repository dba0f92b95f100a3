// Stand-in for Unity's yield instructions and Coroutine (a plain stand-in); UnityStandIn.Coroutines runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		Func<bool> mPredicate;
		public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
		public override bool keepWaiting { get { return !mPredicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoot;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal bool mDone;
		internal object mWait;
		internal int mWaitFrame;
		internal float mResumeTime;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;
		internal float mProgress;
		public bool isDone { get { return mDone; } }
		public float progress { get { return mProgress; } }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// SceneManager.ProcessPending loads pending scenes in request order without reading
		/// priority, while Unity uses priority to order async operations.
		/// </summary>
		public int priority { get; set; }
	}
}
