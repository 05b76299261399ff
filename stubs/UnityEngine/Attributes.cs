// Stand-in for UnityEngine's inspector and component attributes (Unity engine, not served by any registry): markers; RequireComponent is honoured by AddComponent.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order) { }
    }

    public abstract class PropertyAttribute : Attribute { }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The bounds are dropped here, whereas Unity's RangeAttribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public enum HideFlags { DontSave = 52, HideAndDontSave = 61 }
}
