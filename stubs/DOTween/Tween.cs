// Stand-in for DOTween's Tween, Tweener, TweenCallback, Ease and RotateMode (Demigiant DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        InExpo = 17,
        OutExpo = 18,
        OutCirc = 21,
        OutElastic = 24,
        InBack = 26,
        OutBack = 27,
        OutBounce = 30
    }

    public enum RotateMode
    {
        Fast
    }

    /// <summary>
    /// A value moving over time. Plays on its own from creation (DOTween's autoplay), reads its
    /// start value when its delay is over, and kills itself once complete (autokill).
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal Ease easeType = Ease.OutQuad;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onInternalComplete;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isSequenced;
        internal float elapsedDelay;
        internal float position;
        private bool _startupDone;

        internal bool IsTargetDestroyed => target is UnityEngine.Object unityObject && unityObject == null;

        /// <summary>Reads the start value; false when the target can no longer be read.</summary>
        internal abstract bool Startup();

        /// <summary>Puts the target where it belongs at this many seconds into the tween.</summary>
        internal abstract void ApplyPosition(float atPosition);

        /// <summary>Advances a tween that is not part of a sequence by one frame's time.</summary>
        internal void Advance(float deltaTime)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(position + deltaTime);
        }

        /// <summary>Moves to a position (seconds after the delay); completes at the end.</summary>
        internal void Goto(float toPosition)
        {
            if (!active || isComplete)
            {
                return;
            }
            if (IsTargetDestroyed)
            {
                DOTween.KillTween(this);
                return;
            }
            try
            {
                if (!_startupDone)
                {
                    _startupDone = true;
                    if (!Startup())
                    {
                        DOTween.KillTween(this);
                        return;
                    }
                }
                position = Math.Min(toPosition, duration);
                ApplyPosition(position);
            }
            catch (Exception) when (IsTargetDestroyed)
            {
                // DOTween's safe mode: a tween whose target went away is killed quietly.
                DOTween.KillTween(this);
                return;
            }
            if (position >= duration)
            {
                isComplete = true;
                isPlaying = false;
                DOTween.InvokeCallback(onInternalComplete);
                DOTween.InvokeCallback(onComplete);
                if (!isSequenced)
                {
                    DOTween.KillTween(this);
                }
            }
        }

        /// <summary>Jumps to the end, running the completion callbacks.</summary>
        internal void CompleteNow()
        {
            if (!active || isComplete)
            {
                return;
            }
            elapsedDelay = delay;
            Goto(duration);
        }
    }

    /// <summary>A tween of one value from a start to an end value.</summary>
    public abstract class Tweener : Tween
    {
    }
}
