// Stand-in for UnityEngine.Serialization's FormerlySerializedAs attribute (Unity engine, not served by any registry): a marker, nothing reads it.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
