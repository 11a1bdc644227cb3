// Stand-in for TMPro's FastAction and TMPro_EventManager (TextMesh Pro): TEXT_CHANGED_EVENT, raised when a text is regenerated.
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction<A>
    {
        private readonly List<Action<A>> _delegates = new List<Action<A>>();

        public void Add(Action<A> rhs)
        {
            if (!_delegates.Contains(rhs))
            {
                _delegates.Add(rhs);
            }
        }

        public void Remove(Action<A> rhs)
        {
            _delegates.Remove(rhs);
        }

        public void Call(A a)
        {
            foreach (var action in _delegates.ToArray())
            {
                action(a);
            }
        }

        internal void Clear()
        {
            _delegates.Clear();
        }
    }

    /// <summary>
    /// TMP's manager also carries material, font and other property events; only TEXT_CHANGED_EVENT
    /// exists here.
    /// </summary>
    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();

        public static void ON_TEXT_CHANGED(UnityEngine.Object obj)
        {
            TEXT_CHANGED_EVENT.Call(obj);
        }
    }
}
