// Stand-in for FullSerializer's fsIgnore and fsProperty attributes (jacobdufault/fullserializer).
using System;

namespace FullSerializer
{
    /// <summary>The member is never serialized.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute
    {
    }

    /// <summary>The member is serialized, even if it is not public.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsPropertyAttribute : Attribute
    {
    }
}
