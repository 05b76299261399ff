// Stand-in for FullSerializer's fsObject/fsProperty attributes and fsMemberSerialization (FullSerializer, not served by any registry): markers read by fsSerializer's contract resolver.
using System;

namespace FullSerializer
{
    /// <summary>Which members of a type are serialized.</summary>
    public enum fsMemberSerialization
    {
        /// <summary>Only members marked [fsProperty].</summary>
        OptIn,
        /// <summary>Public fields, public properties with a setter, and members marked [fsProperty].</summary>
        Default
    }

    /// <summary>Per-type settings; inherited by subclasses.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public sealed class fsObjectAttribute : Attribute
    {
        public fsMemberSerialization MemberSerialization = fsMemberSerialization.Default;
    }

    /// <summary>Serializes the member, whatever its visibility.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsPropertyAttribute : Attribute
    {
    }
}
