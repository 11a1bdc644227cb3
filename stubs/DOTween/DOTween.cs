// Stand-in for DOTween's DOTween class and tween manager (Demigiant DOTween).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> ActiveTweens = new List<Tween>();

#pragma warning disable CA2255 // the stand-in hooks itself into the engine stand-in when loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void HookIntoPlayerLoop()
        {
            PlayerLoop.TweenUpdate += Update;
            PlayerLoop.Reset += Clear;
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            AddActive(sequence);
            return sequence;
        }

        /// <summary>Kills the running tweens whose target is this object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in ActiveTweens.ToArray())
            {
                if (tween.active && IsTarget(tween, targetOrId))
                {
                    if (complete)
                    {
                        tween.CompleteNow();
                    }
                    KillTween(tween);
                    killed++;
                }
            }
            return killed;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween tween in ActiveTweens)
            {
                if (tween.active && IsTarget(tween, targetOrId) && (!alsoCheckIfIsPlaying || tween.isPlaying))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void AddActive(Tween tween)
        {
            ActiveTweens.Add(tween);
        }

        internal static void RemoveActive(Tween tween)
        {
            ActiveTweens.Remove(tween);
        }

        internal static void KillTween(Tween tween)
        {
            if (!tween.active)
            {
                return;
            }
            tween.active = false;
            tween.isPlaying = false;
            ActiveTweens.Remove(tween);
            if (tween is Sequence sequence)
            {
                sequence.KillNested();
            }
        }

        internal static void InvokeCallback(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // DOTween's safe mode: an error inside a tween callback is logged, not thrown.
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        /// <summary>Runs once a frame from the player loop, after coroutines and Invokes.</summary>
        internal static void Update()
        {
            foreach (Tween tween in ActiveTweens.ToArray())
            {
                if (!tween.active || !tween.isPlaying)
                {
                    continue;
                }
                if (tween.IsTargetDestroyed)
                {
                    KillTween(tween);
                    continue;
                }
                tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        /// <summary>Forgets every tween (the host's reset).</summary>
        internal static void Clear()
        {
            foreach (Tween tween in ActiveTweens)
            {
                tween.active = false;
                tween.isPlaying = false;
            }
            ActiveTweens.Clear();
        }

        private static bool IsTarget(Tween tween, object targetOrId)
        {
            // Matches only a tween's target, since tweens here carry no id; DOTween also kills and
            // reports tweens whose id equals targetOrId.
            return tween.target != null && (ReferenceEquals(tween.target, targetOrId) || tween.target.Equals(targetOrId));
        }
    }
}
