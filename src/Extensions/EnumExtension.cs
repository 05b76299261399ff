/*
 * Enum helpers: a flag test done on unsigned 64-bit values, and a typed sequence of every value of
 * an enum type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIREVAN.Extensions
{
	public static class EnumExtension
	{
        public static bool HasFlag (this Enum variable, Enum value)
        {
            if (variable == null)
                return false;

            if (value == null)
                throw new ArgumentNullException ("value");

            if (variable.GetType () != value.GetType ())
            {
                throw new ArgumentException(
                    string.Format(
                        "Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.", 
                        value.GetType (), variable.GetType ()));
            }

            ulong num = Convert.ToUInt64 (value);
            // Every bit of value must be set: with Read 1 and Write 2, variable 3 tests true for 2
            // and variable 1 tests false; a zero value passes for any non-null variable.
            return ((Convert.ToUInt64 (variable) & num) == num);
        }

        public static IEnumerable<T> GetValues<T>() {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
	}
}
