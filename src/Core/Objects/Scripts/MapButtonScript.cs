/*
 * Drives the compass pin on the map button, keeping its tint and rotation in step with the
 * button's availability and the data model's map state. OnMapStateHasChanged is subscribed while
 * the component is enabled. It records the latest map state, then either restarts the sway clock
 * or turns the pin back to zero. LateUpdate and FixedUpdate both work out whether the pin counts
 * as disabled and recolour it when that changes. FixedUpdate then sways the pin with a sine driven
 * by timeInState. The OnSet overrides from the base button reset the tint and flag directly, and
 * switching on also returns the pin's angle to zero.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class MapButtonScript : BaseButtonScript
    {
        private RectTransform _centrePosition;

        [SerializeField]
        private RectTransform _compassPin;

        [SerializeField]
        private Image _compassPinImage;

        /// <summary>
        /// Last map state acted on; OnMapStateHasChanged compares against it so repeated events for
        /// the same state do nothing.
        /// </summary>
        private MapStates locationMapState;

        private Vector3 tv;

        public float turnSpeedAvailable = 50.0f;

        public float turnSpeedRequired = 180.0f;

        private float velocity;

        /// <summary>
        /// Sway clock in scaled seconds: reset to 0 on entering a routes state, set to -1 to pause
        /// sway after a snap back, and held at 0 while the pin is disabled.
        /// </summary>
        private float timeInState = 0.0f;

        public Color pinDisabledColor;

        private bool buttonInteractivePrevious;
        /// <summary>
        /// Mirrors whether the pin is shown disabled, so the tint is written only when the derived
        /// condition changes rather than every frame.
        /// </summary>
        private bool pinDisabled = false;

        private void OnEnable()
        {
            Singleton<DataModel>.Instance.MapStateChangeEvent.AddListener(OnMapStateHasChanged);
        }

        private void OnDisable()
        {
            Singleton<DataModel>.Instance.MapStateChangeEvent.RemoveListener(OnMapStateHasChanged);
        }

        /// <summary>
        /// Only a real change of map state takes effect. NoRoutes eases the pin to zero over half a
        /// second, while both routes states restart the sway at timeInState 0, where sin is 0, so
        /// the pin starts from rest.
        /// </summary>
        public void OnMapStateHasChanged()
        {
            if (locationMapState == Singleton<DataModel>.Instance.mapState)
            {
                return;
            }
            else
            {
                locationMapState = Singleton<DataModel>.Instance.mapState;
            }
            
            switch (locationMapState)
            {
                case MapStates.NoRoutes:
                {
                    _compassPin.DORotate(Vector3.zero, 0.5f);
                }
                    break;
                case MapStates.RoutesAvailable:
                {
                    timeInState = 0.0f;
                }
                    break;
                case MapStates.RoutesRequired:
                {  
                     timeInState = 0.0f;
                }
                    break;
                default:
                    break;
            }
        }

        private void LateUpdate()
        {
            // Disabled means not interactable, the Button component turned off, or the base state
            // is Disabled; a mismatch with pinDisabled flips the flag once and sets the matching
            // tint.
            if(pinDisabled != (!_buttonReference.IsInteractable() || !_buttonReference.enabled || ReturnState() == ButtonState.Disabled))
            {
                pinDisabled = !pinDisabled;

                if (pinDisabled)
                {
                    _compassPinImage.color = pinDisabledColor;
                }
                else
                {
                    _compassPinImage.color = Color.white;
                }
            }
        }

        public void FixedUpdate()
        {
            if (pinDisabled != (!_buttonReference.IsInteractable() || !_buttonReference.enabled || ReturnState() == ButtonState.Disabled))
            {
                pinDisabled = !pinDisabled;

                if (pinDisabled)
                {
                    _compassPinImage.color = pinDisabledColor;
                }
                else
                {
                    _compassPinImage.color = Color.white;
                }
            }
            
            if(pinDisabled)
            {
                // A nonzero clock means the pin may be off zero, so it is eased home over three
                // seconds; zeroing the clock keeps this tween from restarting every step while the
                // pin stays disabled.
                if(timeInState != 0)
                {
                    _compassPin.DORotate(Vector3.zero, 3.0f).SetEase(Ease.InOutQuad);
                }

                timeInState = 0.0f;
                return;
            }

            // While the button is held pressed, the pin stays where it is and the clock stops.
            switch (ReturnState())
            {
                case ButtonState.Pressed:
                    return;
                default:
                    break;
            }
            
            switch (locationMapState)
            {
                case MapStates.RoutesAvailable:
                {
                    // The clock advances at between half and one and a half times real time,
                    // varying slowly with level time, so the sway period is irregular.
                    timeInState += Time.deltaTime * (1.0f + Mathf.Sin(Time.timeSinceLevelLoad * 0.7f) * 0.5f);
                    tv = _compassPin.localEulerAngles;

                    var sineSway = Mathf.Sin(timeInState);

                    // The pin turns at sin(timeInState) times turnSpeedAvailable degrees per
                    // second, and the sign alternates so it rocks back and forth. Time.deltaTime
                    // inside FixedUpdate is the fixed step, so at 0.02 s, sin 1 and speed 50 the
                    // pin turns 1 degree per step.
                    tv.z += sineSway * Time.deltaTime * turnSpeedAvailable;
                    _compassPin.localEulerAngles = tv;
                }
                    break;
                case MapStates.RoutesRequired:
                {
                    timeInState += Time.deltaTime * (1.0f + Mathf.Sin(Time.timeSinceLevelLoad * 0.7f) * 0.5f);
                    tv = _compassPin.localEulerAngles;
                    // After five seconds of clock, the pin springs home elastically and the clock
                    // goes to -1 if the shortest turn back to zero is over 90 degrees positive.
                    // That covers local z from 180 up to 270: z 240 gives 120 and triggers, while
                    // z 100 gives -100 and does not.
                    if ( timeInState > 5.0f && Mathf.DeltaAngle(tv.z, 0.0f) > 90.0f )
                    {
                        _compassPin.DORotate(Vector3.zero, 1.5f).SetEase(Ease.OutElastic);
                        timeInState = -1.0f;
                        break;
                    }
                    
                    // With the clock at -1, sway waits until the clock climbs above zero, so the
                    // elastic tween runs without being overwritten.
                    if(timeInState > 0.0f)
                    {
                        tv.z += Mathf.Sin(timeInState) * Time.deltaTime * turnSpeedRequired;
                        _compassPin.localEulerAngles = tv;
                    }
                }
                    break;
                case MapStates.NoRoutes:
                {

                }
                    break;
            }
        }

        /// <summary>
        /// Switching on springs the pin to zero and clears the disabled tint before the base
        /// handling runs.
        /// </summary>
        public override bool OnSetOn()
        {
            _compassPin.DORotate(Vector3.zero, 1.5f).SetEase(Ease.OutElastic);
            _compassPinImage.color = Color.white;
            pinDisabled = false;
            return base.OnSetOn();
        }

        public override bool OnSetOff()
        {
            if (_compassPinImage != null)
            {
                _compassPinImage.color = Color.white;
            }

            pinDisabled = false;
            return base.OnSetOff();
        }

        /// <summary>
        /// Sets the flag and tint directly rather than waiting for the next update step to derive
        /// them.
        /// </summary>
        public override bool OnSetDisabled()
        {
            pinDisabled = true;
            if (_compassPinImage != null)
            {
                _compassPinImage.color = pinDisabledColor;
            }

            return base.OnSetDisabled();
        }
      }
}
