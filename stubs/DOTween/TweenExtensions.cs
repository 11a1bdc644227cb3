// Stand-in for DOTween's TweenExtensions (Demigiant DOTween): control of a running tween.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.isPlaying;
        }

        /// <summary>Kills the tween, first completing it if asked. Tweens inside a sequence are left to it.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.isSequenced)
            {
                return;
            }
            if (complete)
            {
                t.CompleteNow();
            }
            DOTween.KillTween(t);
        }

        /// <summary>Yields (in a coroutine) until the tween is complete or killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenCompletionWait(t);
        }
    }

    /// <summary>
    /// What WaitForCompletion yields: a YieldInstruction that is also an IEnumerator, so the
    /// coroutine runner steps it as a nested enumerator until the tween is done.
    /// </summary>
    internal sealed class TweenCompletionWait : YieldInstruction, IEnumerator
    {
        private readonly Tween _tween;

        internal TweenCompletionWait(Tween tween)
        {
            _tween = tween;
        }

        public object Current => null;

        internal override bool KeepWaiting => _tween != null && _tween.active && !_tween.isComplete;

        public bool MoveNext()
        {
            return KeepWaiting;
        }

        public void Reset()
        {
        }
    }
}
