// Stand-in for Unity's UnityEvent and UnityAction: events that keep their runtime listeners and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

	public delegate void UnityAction();

	public class UnityEvent : ICloneable {
		List<UnityAction> listeners = new List<UnityAction>();
		public object Clone() { UnityEvent e = (UnityEvent)MemberwiseClone(); e.listeners = new List<UnityAction>(); return e; }
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { Engine.Guard(() => { foreach (UnityAction a in listeners.ToArray()) a(); }); }
	}
}
