// Plain stand-in for UnityEngine.Events: UnityAction and UnityEvent (no engine behind it).
// Calls added by prefab data (UnityStandIn.PrefabLoader hands them to AddListener as delegates whose target is a
// persistent call) are kept like Unity's persistent calls: Instantiate copies them, RemoveAllListeners keeps them,
// and they run before the listeners added by code. Listeners added by code are not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> m_PersistentCalls = new List<UnityAction>();
		RuntimeCalls m_Calls = new RuntimeCalls();

		public void AddListener(UnityAction call)
		{
			if (call != null && call.Target is UnityStandIn.IRemapTarget)
				(m_PersistentCalls ??= new List<UnityAction>()).Add(call);
			else
				(m_Calls ??= new RuntimeCalls()).List.Add(call);
		}

		public void RemoveAllListeners()
		{
			if (m_Calls != null) m_Calls.List.Clear();
		}

		public void Invoke()
		{
			List<UnityAction> all = new List<UnityAction>();
			if (m_PersistentCalls != null) all.AddRange(m_PersistentCalls);
			if (m_Calls != null) all.AddRange(m_Calls.List);
			foreach (UnityAction a in all)
				if (a != null) a();
		}

		// the listeners added by code; Instantiate gives the copy an empty list, as Unity does not copy them
		sealed class RuntimeCalls : UnityStandIn.IRemapTarget
		{
			internal List<UnityAction> List = new List<UnityAction>();

			public object Remap(Dictionary<object, object> map) { return new RuntimeCalls(); }
		}
	}
}
