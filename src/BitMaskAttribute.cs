using UnityEngine;

namespace BRIREVAN
{
    /// <summary>
    /// Marks a [Flags] enum field to be edited as a bit mask of the given enum type.
    /// </summary>
    public class BitMaskAttribute : PropertyAttribute
    {
        public readonly System.Type EnumType;

        public BitMaskAttribute(System.Type enumType)
        {
            EnumType = enumType;
        }
    }
}
