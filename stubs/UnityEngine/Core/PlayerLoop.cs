// Stand-in for Unity's player loop hooks (internal: lets other stand-ins run each frame).
using System;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        // After Update: engine stand-ins that tick (video playback).
        internal static event Action EngineUpdate;

        // After coroutines, before LateUpdate: DOTween's update.
        internal static event Action TweenUpdate;

        // Last in the frame: one-frame input is cleared (Rewired).
        internal static event Action EndOfFrame;

        // Raised by Host.Reset so other stand-ins clear their statics.
        internal static event Action Reset;

        internal static void RaiseEngineUpdate() => Raise(EngineUpdate);

        internal static void RaiseTweenUpdate() => Raise(TweenUpdate);

        internal static void RaiseEndOfFrame() => Raise(EndOfFrame);

        internal static void RaiseReset() => Raise(Reset);

        private static void Raise(Action action)
        {
            if (action == null)
            {
                return;
            }
            foreach (Action a in action.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
