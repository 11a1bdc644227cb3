// Stand-in for UnityEngine.ResourceManagement (Addressables' operation handles: completion, Result, Task, yield).
using System;
using System.Collections;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class AsyncOp<T>
    {
        internal T Result;
        internal bool IsDone;
        internal Action<AsyncOperationHandle<T>> Completed;
        internal TaskCompletionSource<T> Source;
        internal Action Run;

        internal void Finish(T result, Exception error)
        {
            Result = result;
            IsDone = true;
            // An error is only logged, and the operation still completes with the given result and
            // the task succeeds, whereas Addressables marks such an operation Failed and keeps its
            // exception.
            if (error != null)
            {
                Debug.LogError(error.Message);
            }
            var handlers = Completed;
            Completed = null;
            if (handlers != null)
            {
                foreach (Action<AsyncOperationHandle<T>> handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler(new AsyncOperationHandle<T>(this));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            Source?.TrySetResult(result);
        }
    }

    // An IEnumerator, so a coroutine can `yield return handle` until it is done.
    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly AsyncOp<TObject> _op;

        internal AsyncOperationHandle(AsyncOp<TObject> op)
        {
            _op = op;
        }

        // Added after completion, the callback runs at once (as Addressables does).
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (_op == null)
                {
                    throw new Exception("Attempting to use an invalid operation handle");
                }
                if (_op.IsDone)
                {
                    value(this);
                }
                else
                {
                    _op.Completed += value;
                }
            }
            remove
            {
                if (_op != null)
                {
                    _op.Completed -= value;
                }
            }
        }

        /// <summary>
        /// An invalid handle gives default here, while Addressables throws "Attempting to use an
        /// invalid operation handle" when Result is read.
        /// </summary>
        public TObject Result => _op != null ? _op.Result : default;

        public bool IsDone => _op != null && _op.IsDone;

        public bool IsValid() => _op != null;

        // Completes the operation now if it has not yet, callbacks included (Addressables' synchronous wait).
        public TObject WaitForCompletion()
        {
            _op?.Run?.Invoke();
            return Result;
        }

        public Task<TObject> Task
        {
            get
            {
                if (_op == null)
                {
                    return System.Threading.Tasks.Task.FromResult(default(TObject));
                }
                if (_op.Source == null)
                {
                    _op.Source = new TaskCompletionSource<TObject>();
                    if (_op.IsDone)
                    {
                        _op.Source.TrySetResult(_op.Result);
                    }
                }
                return _op.Source.Task;
            }
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }

        public bool Equals(AsyncOperationHandle<TObject> other) => ReferenceEquals(_op, other._op);

        public override bool Equals(object obj) => obj is AsyncOperationHandle<TObject> h && Equals(h);

        public override int GetHashCode() => _op?.GetHashCode() ?? 0;
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    // The game only imports this namespace.
    public struct SceneInstance
    {
    }
}
