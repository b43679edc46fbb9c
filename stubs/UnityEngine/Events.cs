// Stand-in for Unity's UnityEvent and UnityAction: events that keep their runtime listeners and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase : ICloneable {
		public object Clone() { UnityEventBase e = (UnityEventBase)MemberwiseClone(); e.Fresh(); return e; }
		internal abstract void Fresh();
	}

	public class UnityEvent : UnityEventBase {
		List<UnityAction> listeners = new List<UnityAction>();
		internal override void Fresh() { listeners = new List<UnityAction>(); }
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { Engine.Guard(() => { foreach (UnityAction a in listeners.ToArray()) a(); }); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		internal override void Fresh() { listeners = new List<UnityAction<T0>>(); }
		public void Invoke(T0 arg0) { Engine.Guard(() => { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }); }
	}
}
