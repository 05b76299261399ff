/*
 * Declares an empty Unity property attribute with no members of its own.
 */
using UnityEngine;

namespace BRIREVAN
{
	public class ShowOnlyAttribute : PropertyAttribute
	{ }

}
