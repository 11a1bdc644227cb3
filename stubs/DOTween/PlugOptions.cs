// Stand-in for DOTween's plug-in option structs (Demigiant DOTween, DG.Tweening.Plugins.Options).
namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }

    public struct QuaternionOptions
    {
    }
}
