// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> oyentes = new List<Delegate>();
        public void RemoveAllListeners() => oyentes.Clear();
        protected void Invocar(params object[] args)
        {
            // DynamicInvoke wraps a listener's exception in TargetInvocationException, so callers
            // get the wrapper rather than the listener's own exception, unlike Unity, which calls
            // each listener directly.
            foreach (Delegate d in oyentes.ToArray()) d.DynamicInvoke(args);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => oyentes.Add(call);
        public void RemoveListener(UnityAction call) => oyentes.Remove(call);
        public void Invoke() => Invocar();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => oyentes.Add(call);
        public void RemoveListener(UnityAction<T0> call) => oyentes.Remove(call);
        public void Invoke(T0 arg0) => Invocar(arg0);
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => oyentes.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => oyentes.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Invocar(arg0, arg1);
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => oyentes.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => oyentes.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Invocar(arg0, arg1, arg2);
    }

    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => oyentes.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => oyentes.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => Invocar(arg0, arg1, arg2, arg3);
    }
}
