/*
 * Runs a callback once a condition becomes true, polling the condition once per frame in a
 * coroutine hosted on the shared AsyncUtil instance. The generic overload hands one stored
 * argument to the callback.
 */
using System;
using System.Collections;
using Core.Arch;

namespace Core.Arch.Utilities
{
    public class AsyncUtil : Singleton<AsyncUtil>
    {
        public void WaitFor(Func<bool> condition, Action action)
        {
            StartCoroutine(InternalWaitFor(condition, action));
        }

        public void WaitFor<T>(Func<bool> condition, Action<T> action, T param1)
        {
            StartCoroutine(InternalWaitFor(condition, action, param1));
        }

        IEnumerator InternalWaitFor(Func<bool> condition, Action action)
        {
            // The condition is checked before the first yield, so if it already holds, the action
            // runs during the WaitFor call itself.
            while (condition() == false)
            {
                yield return null;
            }

            action?.Invoke();
        }
        
        IEnumerator InternalWaitFor<T>(Func<bool> condition, Action<T> action, T param1)
        {
            while (condition() == false)
            {
                yield return null;
            }

            action?.Invoke(param1);
        }
    }
}
