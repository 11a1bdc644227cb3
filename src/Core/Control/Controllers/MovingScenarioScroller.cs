/*
 * Scrolls the main texture of a UI Image by moving its rendering material's offset every frame,
 * and wraps each axis into the range 0 to 1 so the offset never grows. The speed is zero until one
 * of the SetScrollSpeed overloads sets it. The offset read in Start is written back when the
 * component is disabled.
 */
using Core.Objects.Classes;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Control.Controllers
{
	public class MovingScenarioScroller : MonoBehaviour
    {
        private static readonly int _mainTex = Shader.PropertyToID("_MainTex");
        private Vector2 _scrollSpeed = Vector2.zero;
        private Vector2 _savedOffset;

        private Image _image;

        private void Start()
        {
            _image = GetComponent<Image>();
            _savedOffset = _image.materialForRendering.GetTextureOffset(_mainTex);
        }

        private void Update()
        {
            // Time.time is multiplied by the speed and then wrapped: at speed 0.25 and time 5 the
            // product is 1.25, which becomes 0.25.
            float x = Mathf.Repeat(Time.time * _scrollSpeed.x, 1f);
            float y = Mathf.Repeat(Time.time * _scrollSpeed.y, 1f);

            Vector2 offset = new Vector2(x, y);
            _image.materialForRendering.SetTextureOffset(_mainTex, offset);
        }

        private void OnDisable()
        {
            _image.materialForRendering.SetTextureOffset(_mainTex, _savedOffset);
        }

        public void SetScrollSpeed(Background background)
        {
            _scrollSpeed.x = background.XSpeed;
            _scrollSpeed.y = background.YSpeed;
        }

        public void SetScrollSpeed(Vector2 scrollSpeed)
        {
            _scrollSpeed.x = scrollSpeed.x;
            _scrollSpeed.y = scrollSpeed.y;
        }
    }
}
