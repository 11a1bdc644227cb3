// Stand-in for UnityEngine's yield instructions and Coroutine (Unity engine coroutine scheduling).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // Checked each frame by the coroutine runner; hook for other stand-ins' yield instructions.
        internal virtual bool KeepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _finished;
        private object _waitingFor;
        private int _yieldFrame;
        private float _resumeAt;
        internal bool _atEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal override bool KeepWaiting => !_finished;

        internal void Stop()
        {
            _finished = true;
            _stack.Clear();
            _owner?._coroutines.Remove(this);
        }

        // Whether the current yield is satisfied (never in the frame it was yielded).
        internal bool Ready
        {
            get
            {
                if (_finished || Time.frameCount <= _yieldFrame)
                {
                    return false;
                }
                switch (_waitingFor)
                {
                    case WaitForEndOfFrame _:
                        return false;
                    case WaitForSeconds _:
                        return Time.time >= _resumeAt;
                    case YieldInstruction y:
                        return !y.KeepWaiting;
                    default:
                        return true;
                }
            }
        }

        // Runs the routine until its next wait.
        internal void Step()
        {
            while (!_finished)
            {
                if (_stack.Count == 0)
                {
                    Stop();
                    return;
                }
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingFor = current;
                _yieldFrame = Time.frameCount;
                _atEndOfFrame = current is WaitForEndOfFrame;
                if (current is WaitForSeconds wfs)
                {
                    _resumeAt = Time.time + wfs._seconds;
                }
                return;
            }
        }

        internal void StepAtEndOfFrame()
        {
            _atEndOfFrame = false;
            _yieldFrame = -1;
            _waitingFor = null;
            Step();
        }
    }

    /// <summary>
    /// Unity's AsyncOperation also has progress, priority, allowSceneActivation and a completed
    /// event; here there is only isDone, which becomes true once Complete runs.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal override bool KeepWaiting => !isDone;

        internal void Complete()
        {
            isDone = true;
        }
    }
}
