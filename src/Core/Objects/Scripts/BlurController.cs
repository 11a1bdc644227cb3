/*
 * Fades a blur in and out on the global LocationBlurOn and LocationBlurOff events by tweening the
 * blur's interpolation between 0 and 1. The tween length scales with the distance left, so
 * reversing midway keeps the same speed. Setting the static InstantChanges flag makes the next
 * change snap to its end value and clears the flag.
 */
using Core.Arch;
using DG.Tweening;
using SuperBlur;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class BlurController : MonoBehaviour
    {
        [SerializeField]
        private float _tweenDuration;
        [SerializeField]
        private SuperBlur.SuperBlur _superBlur;
        [SerializeField]
        private SuperBlurFast _superBlurFast;

        private SuperBlurBase _blurBase;
        
        private Tweener myTweener;
        public static bool InstantChanges;
        
        private void OnEnable()
        {
            GlobalEvents.Instance.AddListener(GlobalEvent.LocationBlurOn, DoBlurOn);
            GlobalEvents.Instance.AddListener(GlobalEvent.LocationBlurOff, DoBlurOff);
        }

        private void OnDisable()
        {
            GlobalEvents.Instance.RemoveListener(GlobalEvent.LocationBlurOn);
            GlobalEvents.Instance.RemoveListener(GlobalEvent.LocationBlurOff);
        }

        private void DoBlurOn()
        {
            _superBlur.enabled = true;
            _superBlurFast.enabled = false;
            // Blur-on always uses SuperBlur, never the fast variant; blur-off works on whichever
            // base was set here last.
            _blurBase = _superBlur;
            
            ClearMyTweener();
            
            if (InstantChanges)
            {
                _blurBase.interpolation = 1;
                InstantChanges = false;
                return;
            }
            
            // Example: with _tweenDuration 2 and interpolation at 0.25, the tween to 1 lasts 2 ×
            // 0.75 = 1.5 s.
            myTweener = DOVirtual.Float(_blurBase.interpolation, 1, _tweenDuration * (1 - _blurBase.interpolation),
                value =>
                {
                    _blurBase.interpolation = value;
                });
        }

        private void DoBlurOff()
        {
            ClearMyTweener();
            
            if (InstantChanges)
            {
                _blurBase.interpolation = 0;
                InstantChanges = false;
                return;
            }
            
            // From 0.25 back to 0, the same setting gives 2 × 0.25 = 0.5 s.
            myTweener = DOVirtual.Float(_blurBase.interpolation, 0, _tweenDuration * _blurBase.interpolation,
                value =>
                {
                    _blurBase.interpolation = value;
                })
                .OnComplete(() =>
                {
                    // Only a completed fade-out disables the components; a fade-out killed by a
                    // new blur-on never reaches this callback.
                    _superBlur.enabled = false;
                    _superBlurFast.enabled = false;
                });
        }
        
        private void ClearMyTweener()
        {
            if (myTweener != null && myTweener.IsPlaying())
            {
                myTweener.Kill();
            }

            myTweener = null;
        }
    }
}
