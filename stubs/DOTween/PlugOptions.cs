// Stand-in for DOTween's plug-in option structs (Demigiant DOTween, DG.Tweening.Plugins.Options).
namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        internal bool snapping;
    }

    public struct ColorOptions
    {
        internal bool alphaOnly;
    }

    public struct FloatOptions
    {
    }

    public struct QuaternionOptions
    {
        internal RotateMode rotateMode;
    }
}
