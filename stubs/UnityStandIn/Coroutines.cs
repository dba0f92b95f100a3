// Part of the plain Unity stand-in: runs coroutines. StartCoroutine runs the routine at once up to its first yield;
// Host.Frame resumes them (null: next frame; WaitForSeconds: game time; WaitForEndOfFrame: after LateUpdate;
// WaitUntil; nested IEnumerator runs to its end first; Coroutine; AsyncOperation until isDone). They stop when
// their object is destroyed or deactivated; an exception ends the coroutine and is logged.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandIn
{
	internal static class Coroutines
	{
		static List<Coroutine> sRunning = new List<Coroutine>();

		internal static void Clear() { sRunning.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.gameObject.mTemplate || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.mOwner = owner;
			co.mRoot = routine;
			co.mStack.Push(routine);
			sRunning.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.mDone)
			{
				if (co.mStack.Count == 0) { co.mDone = true; break; }
				IEnumerator top = co.mStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.mDone = true;
					break;
				}
				if (co.mDone) break;
				if (!moved) { co.mStack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.mStack.Push(nested); continue; }
				co.mWait = y;
				co.mWaitFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.mResumeTime = Time.time + w.mSeconds;
				return;
			}
			sRunning.Remove(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.mWait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (Time.frameCount <= co.mWaitFrame && !(w is CustomYieldInstruction) && !(w is Coroutine) && !(w is AsyncOperation)) return false;
			if (w is WaitForSeconds) return Time.time >= co.mResumeTime;
			if (w is CustomYieldInstruction c)
			{
				try { return !c.keepWaiting; }
				catch (Exception e) { Debug.LogException(e); co.mDone = true; return false; }
			}
			if (w is Coroutine other) return other.mDone;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void StepAll(bool endOfFrame)
		{
			foreach (Coroutine co in sRunning.ToArray())
			{
				if (co.mDone) { sRunning.Remove(co); continue; }
				if (!co.mOwner || !co.mOwner.gameObject.activeInHierarchy) { co.mDone = true; sRunning.Remove(co); continue; }
				if (Ready(co, endOfFrame)) Step(co);
				else if (co.mDone) sRunning.Remove(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in sRunning.ToArray())
				if (co.mOwner == owner && co.mRoot == routine) { co.mDone = true; sRunning.Remove(co); }
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			// The owner is ignored in this stub, so any behaviour can stop the coroutine, while
			// Unity stops it only when the call is made on the behaviour that started it.
			if (routine == null) return;
			routine.mDone = true;
			sRunning.Remove(routine);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in sRunning.ToArray())
				if (ReferenceEquals(co.mOwner, owner)) { co.mDone = true; sRunning.Remove(co); }
		}
	}
}
