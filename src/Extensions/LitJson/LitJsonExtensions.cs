/*
 * Writes a Transform's local position, rotation and scale into a LitJson writer as a "transform"
 * property, leaving out each part still at its default. A transform at identity writes nothing, so
 * the caller must already have an object open, and readers must treat a missing property as
 * identity.
 */
using LitJson;
using BRIREVAN.Events;
using UnityEngine;
using BRIREVAN.Extensions.LitJson;

namespace BRIREVAN.Extensions.LitJson
{
	public static class LitJsonExtensions
	{
		public static void WriteTransform (this JsonWriter writer, Transform transform)
		{
			// Unity's == on Vector3 and Quaternion is approximate, so values very close to the
			// defaults count as default and are dropped.
			if (transform.localPosition == Vector3.zero && 
				transform.localRotation == Quaternion.identity &&
				transform.localScale == Vector3.one)
				return;
			
			writer.WritePropertyName ("transform");
			writer.WriteObjectStart ();

			if (transform.localPosition != Vector3.zero) {
				writer.WritePropertyName ("position");
				writer.WriteObjectStart ();
				writer.WritePropertyName ("x");
				writer.Write (transform.localPosition.x);
				writer.WritePropertyName ("y");
				writer.Write (transform.localPosition.y);
				writer.WritePropertyName ("z");
				writer.Write (transform.localPosition.z);
				writer.WriteObjectEnd ();
			}
			
			if (transform.localRotation != Quaternion.identity) {
				writer.WritePropertyName ("rotation");
				writer.WriteObjectStart ();
				writer.WritePropertyName ("x");
				// Rotation is stored as the raw quaternion components, not as Euler angles.
				writer.Write (transform.localRotation.x);
				writer.WritePropertyName ("y");
				writer.Write (transform.localRotation.y);
				writer.WritePropertyName ("z");
				writer.Write (transform.localRotation.z);
				writer.WritePropertyName ("w");
				writer.Write (transform.localRotation.w);
				writer.WriteObjectEnd ();
			}
			
			if (transform.localScale != Vector3.one) {
				writer.WritePropertyName ("scale");
				writer.WriteObjectStart ();
				writer.WritePropertyName ("x");
				writer.Write (transform.localScale.x);
				writer.WritePropertyName ("y");
				writer.Write (transform.localScale.y);
				writer.WritePropertyName ("z");
				writer.Write (transform.localScale.z);
				writer.WriteObjectEnd ();
			}
			
			writer.WriteObjectEnd ();
		}
	}
}
