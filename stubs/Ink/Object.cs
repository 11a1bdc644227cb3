// Stands in for inkle's ink runtime: Ink.Runtime.Object, the base class of its runtime objects.
namespace Ink.Runtime
{
    public class Object
    {
    }
}
