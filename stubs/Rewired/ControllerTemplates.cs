// Stand-in for Rewired's controller template interfaces (Guavaman Rewired).
namespace Rewired
{
    public interface IControllerTemplate
    {
    }

    public interface IControllerTemplateAxis
    {
    }
}
