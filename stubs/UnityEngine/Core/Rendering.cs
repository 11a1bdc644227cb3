// Stand-in for UnityEngine's Camera, Canvas, CanvasRenderer, Renderer and their enums (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
    }

    public sealed class Camera : Behaviour
    {
        public Camera()
        {
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera tagged MainCamera in the loaded scenes, else the first enabled camera.
        public static Camera main
        {
            get
            {
                var cameras = Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        // Unity sets this only while a camera renders; headless nothing renders.
        public static Camera current => null;

        // World units map one-to-one onto screen pixels, origin at the screen's centre.
        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }
}
