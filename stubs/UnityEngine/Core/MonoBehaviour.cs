// Stand-in for UnityEngine's MonoBehaviour (Unity engine scripts: messages and coroutines).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                co.Stop();
            }
        }
    }
}
