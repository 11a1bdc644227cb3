// Stand-in for Odin Serializer's namespace (Sirenix.Serialization); src only imports it.
using System;

namespace Sirenix.Serialization
{
    public class OdinSerializeAttribute : Attribute
    {
    }
}
