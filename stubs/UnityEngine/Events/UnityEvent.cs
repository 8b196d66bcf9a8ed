// Part of the Unity engine stand-in: UnityEvent with runtime listeners, and the listeners that the
// scene wires as Unity's inspector does (persistent: an instance copies them onto its own objects).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();
        internal List<KeyValuePair<Delegate, object[]>> persistent = new List<KeyValuePair<Delegate, object[]>>();
        public void RemoveAllListeners() { listeners.Clear(); }

        // A listener without arguments of its own takes the event's (a dynamic one, in the inspector).
        protected void InvokePersistent(params object[] eventArgs)
        {
            foreach (var call in persistent.ToArray())
                call.Key.DynamicInvoke(call.Value.Length == 0 && call.Key.Method.GetParameters().Length > 0 ? eventArgs : call.Value);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}
