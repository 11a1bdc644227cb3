/*
 * Turns a UI Button into a three-state control (Enabled, Pressed, Disabled) that swaps its Image
 * sprite and color for each state. Clicks flip between Enabled and Pressed unless
 * disableAutomaticStateChange is set. Subclasses override OnSetOn, OnSetOff and OnSetDisabled and
 * can veto a change by returning false, which leaves both state and visuals untouched. The
 * VisualsOnly methods change only the look, without touching state or calling the hooks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class BaseButtonScript : MonoBehaviour
    {
        [Header("Base Button")] 
        public Sprite OnPressedImage;

        private ButtonState _state = ButtonState.Enabled;

        public bool disableAutomaticStateChange;

        public Color DisabledColor = new Color(0f, 0f, 0f, 0.5f);

        private Sprite _onActiveImage;
        private Color _enabledColor;

        private Image _imageReference;
        protected Button _buttonReference;

        /// <summary>
        /// Needs Image and Button on the same object; the sprite and color present at Awake become
        /// the Enabled look that the other states restore.
        /// </summary>
        private void Awake()
        {
            _imageReference = GetComponent<Image>();
            _onActiveImage = _imageReference.sprite;
            _enabledColor = _imageReference.color;
            _buttonReference = GetComponent<Button>();
            _buttonReference.onClick.AddListener(OnMouseDown);
        }

        private void OnMouseDown()
        {
            if (disableAutomaticStateChange)
            {
                return;
            }

            // A Disabled button matches neither branch, so clicks do nothing.
            if (_state == ButtonState.Enabled)
            {
                SetToPressed();
            }
            else if (_state == ButtonState.Pressed)
            {
                SetToEnabled();
            }
        }

        public void SetToPressed()
        {
            if (_state == ButtonState.Pressed)
            {
                return;
            }
            
            if (!OnSetOn())
            {
                return;
            }

            SetToPressedVisualsOnly();
            _state = ButtonState.Pressed;
            // This also brings a button out of Disabled, restoring interactability and the enabled
            // color.
            _buttonReference.interactable = true;
        }

        public void SetToPressedVisualsOnly()
        {
            if (_imageReference != null)
            {
                _imageReference.sprite = OnPressedImage;
                // Pressed keeps the enabled color; only the sprite changes.
                _imageReference.color = _enabledColor;
            }
        }

        public virtual bool OnSetOn()
        {
            return true;
        }


        public void SetToEnabled()
        {
            if (_state == ButtonState.Enabled)
            {
                return;
            }

            if (!OnSetOff())
            {
                return;
            }

            SetToEnabledVisualsOnly();
            _buttonReference.interactable = true;
            _state = ButtonState.Enabled;
        }

        public void SetToEnabledVisualsOnly()
        {
            if (_imageReference != null)
            {
                _imageReference.sprite = _onActiveImage;
                _imageReference.color = _enabledColor;
            }
        }

        public virtual bool OnSetOff()
        {
            return true;
        }

        public virtual bool OnSetDisabled()
        {
            return true;
        }

        public void SetToDisabled()
        {
            if (_state == ButtonState.Disabled)
            {
                return;
            }

            if (!OnSetDisabled())
            { 
                return;
            }

            _state = ButtonState.Disabled;

            if (_imageReference != null)
            {
                _imageReference.sprite = _onActiveImage;
                // Disabled shows the original sprite tinted with DisabledColor, which defaults to
                // half-transparent black.
                _imageReference.color = DisabledColor;
            }

            if (_buttonReference != null)
            {
                // Clicks stay blocked until SetToPressed or SetToEnabled makes the button
                // interactable again.
                _buttonReference.interactable = false;
            }
        }

        public ButtonState ReturnState()
        {
            return _state;
        }

        
    }
}
