// Stand-in for UnityEngine.Events (UnityEvent and UnityAction: listener lists invoked in order).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners added in a scene/prefab builder stand for the Inspector's persistent listeners:
    // Instantiate copies them (re-bound to the copy when their target is inside it).
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> _listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        internal void Add(Delegate d)
        {
            if (d != null)
            {
                _listeners.Add(d);
            }
        }

        internal void Remove(Delegate d)
        {
            int i = _listeners.FindLastIndex(x => Equals(x, d));
            if (i >= 0)
            {
                _listeners.RemoveAt(i);
            }
        }

        internal Delegate[] Snapshot() => _listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
