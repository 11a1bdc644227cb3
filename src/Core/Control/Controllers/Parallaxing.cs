/*
 * Moves a set of UI backgrounds against the player's input, each scaled by its own factor, to give
 * a parallax effect. On devices with an accelerometer the input is the tilt, or the first touch if
 * that option is on; on other devices it is the mouse. LateUpdate eases a shared smoothed position
 * toward the input. ParallaxBackgrounds, RandomShake and ParallaxBackgroundsInstant all turn that
 * position into clamped anchored positions and then add the vertical offset from
 * LocationController. Pausing holds the position at the centre and queues a recalibration of the
 * tilt for when play resumes.
 */
using Core.Arch;
using Core.Arch.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.Control.Controllers
{
    /// <summary>
    /// Parallaxes UI images based on mouse position. Ignores z axis, ex. Main menu.
    /// </summary>
    public class Parallaxing : MonoBehaviour
    {
        /// <summary>
        /// Used as Lerp's t multiplied by deltaTime: at 60 fps this is about 0.17 of the remaining
        /// distance per frame, against about 0.017 for the mouse.
        /// </summary>
        private const float _accSmoothSpeed = 10.0f;
        private const float _mouseSmoothSpeed = 1.0f;
        [SerializeField] private LocationController _locationController;
        [Tooltip("Backgrounds to be parallaxed")]
        public RectTransform[] backgrounds;
        [Tooltip("The scale at which each background will move")]
        public Vector2[] parallaxScales;
        [Tooltip("Use touch input for parallaxing as well as an accelerometer. True by default")]
        private bool _useTouchWithAccelerometer;

        /// <summary>
        /// Added after the clamp, so this vertical shift is not limited by the canvas bounds.
        /// </summary>
        private float _yOffset = 0;
        public RectTransform Canvas;
        [HideInInspector] public bool IsPaused;
        private Matrix4x4 _calibrationMatrix;
        private Vector3 _wantedDeadZone = Vector3.zero;
        private float _canvasWidth;
        private float _canvasHeight;
        private float _x;
        private float _y;
        private float _xPosition;
        private float _yPosition;
        private Vector3 _mousePosition;
        private bool _useAccelerometer;
        private bool _disable;
        private bool _shouldRecalibrate;

        private void Awake()
        {
            _useAccelerometer = SystemInfo.supportsAccelerometer;
            // The canvas size is read once, so later resizes do not change the clamp limits.
            Rect canvasSize = Canvas.rect;
            _canvasWidth = canvasSize.width;
            _canvasHeight = canvasSize.height;
            UpdateOffset();
        }

        private void OnEnable()
        {
            CalibrateAccelerometer();
            // Starts mouse parallax from the centre.
            if (Input.mousePresent) InitialiseXAndY();
            if (_locationController != null) _locationController.OnBackgroundOffsetChanged += UpdateOffset;
        }

        private void OnDisable()
        {
            if (_locationController != null) _locationController.OnBackgroundOffsetChanged -= UpdateOffset;
        }

        internal void UpdateOffset(float offset = 0f)
        {
            _yOffset = offset;
        }

        public void TogglePause()
        {
            IsPaused = !IsPaused;
        }

        private void LateUpdate()
        {
            if (_disable) return;
            if (IsPaused)
            {
                // While paused, the position stays at the centre and the next unpaused frame
                // recalibrates, so tilt is measured from how the device is held when play resumes.
                _shouldRecalibrate = true;
                InitialiseXAndY();
                return;
            }

            if (_shouldRecalibrate)
            {
                _shouldRecalibrate = false;
                CalibrateAccelerometer();
            }
            
            if (_useAccelerometer)
            {
                if (Input.touchCount > 0 && _useTouchWithAccelerometer)
                {
                    var touch = Input.GetTouch(0);
                    // The touch position is used in raw screen pixels, with a smoothing factor of
                    // 1.
                    ParallaxBackgrounds(touch.position, 1f);
                    return;
                }

                var dir = GetAccelerometer(Input.acceleration);

                // Normalizing keeps only the direction of tilt; z takes part in the length, so a
                // flat reading shrinks x and y. For example, (0.6, 0.8, 0) becomes (0.6·width,
                // 0.8·height).
                dir.Normalize();

                dir.x *= Screen.width;
                dir.y *= Screen.height;

                ParallaxBackgrounds(dir, _accSmoothSpeed);
            }
            else
            {
                _mousePosition = Input.mousePosition;
                _mousePosition.x = Mathf.Clamp(_mousePosition.x, 0, _canvasWidth);
                _mousePosition.y = Mathf.Clamp(_mousePosition.y, 0, _canvasHeight);


                // Makes the pointer relative to the canvas centre and flips it, so the backgrounds
                // move away from the pointer: on a 1920×1080 canvas, a mouse at (1920, 540)
                // becomes (-960, 0).
                _mousePosition.x -= _canvasWidth / 2;
                _mousePosition.y -= _canvasHeight / 2;

                _mousePosition.x *= -1f;
                _mousePosition.y *= -1f;

                ParallaxBackgrounds(_mousePosition, _mouseSmoothSpeed);
            }
        }

        private void ParallaxBackgrounds(Vector3 inputPosition, float smoothSpeed)
        {
            _xPosition = Mathf.Lerp(_xPosition, inputPosition.x, smoothSpeed * Time.deltaTime);
            _yPosition = Mathf.Lerp(_yPosition, inputPosition.y, smoothSpeed * Time.deltaTime);

            for (var i = 0; i < backgrounds.Length; i++)
            {
                //Finding the new x and y values of the backgrounds
                _x = _xPosition * parallaxScales[i].x;
                _y = _yPosition * parallaxScales[i].y;

                //Clamping the background within the canvas
                _x = Mathf.Clamp(_x, -(_canvasWidth / 2) * parallaxScales[i].x, (_canvasWidth / 2) * parallaxScales[i].x);
                _y = Mathf.Clamp(_y, -(_canvasHeight / 2) * parallaxScales[i].y, (_canvasHeight / 2) * parallaxScales[i].y);

                _y += _yOffset;
                
                backgrounds[i].anchoredPosition = new Vector2(_x, _y);
            }
        }

        public Vector2 GetCurrentPositionValues()
        {
            // Returns the smoothed position, which can be passed back as the start for
            // RandomShake.
            return new Vector2(_xPosition, _yPosition);
        }

        public void RandomShake(float amount, float startX, float startY)
        {
            // Jumps the position without smoothing; the next unpaused LateUpdate eases back from
            // here.
            _xPosition = startX + Random.Range(-amount, amount);
            _yPosition = startY + Random.Range(-amount, amount);
            for (var i = 0; i < backgrounds.Length; i++)
            {
                //Finding the new x and y values of the backgrounds
                _x = _xPosition * parallaxScales[i].x;
                _y = _yPosition * parallaxScales[i].y;

                //Clamping the background within the canvas
                _x = Mathf.Clamp(_x, -(_canvasWidth / 2) * parallaxScales[i].x, (_canvasWidth / 2) * parallaxScales[i].x);
                _y = Mathf.Clamp(_y, -(_canvasHeight / 2) * parallaxScales[i].y, (_canvasHeight / 2) * parallaxScales[i].y);
                
                _y += _yOffset;
                
                backgrounds[i].anchoredPosition = new Vector2(_x, _y);
            }
        }
        
        /// <summary>
        /// Should not be used unless for new starting position (Player joined, diff resolution, etc.)
        /// </summary>
        /// <param name="inputPositionPercent"></param>
        public void ParallaxBackgroundsInstant(Vector2 inputPositionPercent)
        {     
            // The input is a fraction of half the canvas: 0.5 on a width of 1920 gives 480.
            _xPosition = inputPositionPercent.x * (_canvasWidth / 2);
            _yPosition = inputPositionPercent.y * (_canvasHeight / 2);
            
            _mousePosition.y -= _canvasHeight / 2;

            for (var i = 0; i < backgrounds.Length; i++)
            {
                //Finding the new x and y values of the backgrounds
                _x = _xPosition * parallaxScales[i].x;
                _y = _yPosition * parallaxScales[i].y;

                //Clamping the background within the canvas
                _x = Mathf.Clamp(_x, -(_canvasWidth / 2) * parallaxScales[i].x, (_canvasWidth / 2) * parallaxScales[i].x);
                _y = Mathf.Clamp(_y, -(_canvasHeight / 2) * parallaxScales[i].y, (_canvasHeight / 2) * parallaxScales[i].y);
                
                _y += _yOffset;
                
                backgrounds[i].anchoredPosition = new Vector2(_x, _y);
            }
        }
        
        /// <summary>
        /// Needed for Android devices and maybe iOS.
        /// </summary>
        private void CalibrateAccelerometer()
        {
            // Waits for a non-zero reading before calibrating. Until then the matrix is the
            // all-zero default, so GetAccelerometer returns zero and the backgrounds ease toward
            // the centre.
            Singleton<AsyncUtil>.Instance.WaitFor(() => Input.acceleration != Vector3.zero, () =>
            {
                _wantedDeadZone = Input.acceleration;
                // The inverse of the rotation from Vector3.back to the resting reading maps that
                // reading onto (0, 0, -1), so holding the device at rest gives zero x and y.
                var rotateQuaternion = Quaternion.FromToRotation(Vector3.back, _wantedDeadZone);
                var matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, Vector3.one);
                _calibrationMatrix = matrix.inverse;
            });
        }

        private Vector3 GetAccelerometer(Vector3 accelerator)
        {
            // MultiplyVector ignores translation and applies only the rotation.
            return _calibrationMatrix.MultiplyVector(accelerator);
        }

        private void InitialiseXAndY()
        {
            _xPosition = 0;
            _yPosition = 0;
        }
    }
}
