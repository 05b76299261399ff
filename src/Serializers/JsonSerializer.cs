/*
 * Converts objects to and from JSON strings with FullSerializer and throws on failure, unlike
 * JsonIO, which logs. Serialize fails only on a failed result, so warnings are ignored. Both
 * Deserialize overloads reject null or empty input before parsing, then parse and deserialize,
 * throwing the result's exception at either step. The overload with a ref parameter fills an
 * existing instance instead of creating a new one.
 */
using FullSerializer;
using System;

namespace BRIREVAN.Serializers
{
    public static class JsonSerializer
    {
        /// <summary>
        /// A separate instance from JsonIO's serializer, so settings added to one do not affect the
        /// other.
        /// </summary>
        public static readonly fsSerializer serializer = new fsSerializer();

        public static String Serialize<T>(T value,
                                          Boolean prettyPrint = true)
        {
            // serialize the data
            fsData data;
            fsResult r = serializer.TrySerialize(value, out data);
            if (r.Failed)
            {
                throw r.AsException;
            }

            if (prettyPrint)
            {
                // json prettified
                return fsJsonPrinter.PrettyJson(data);
            }
            else
            {
                return fsJsonPrinter.CompressedJson(data);
            }
        }


        public static T Deserialize<T>(String json)
        {
            if (String.IsNullOrEmpty(json))
            {
                throw new InvalidOperationException("attempt to deserialize empty/null json");
            }

            fsData data;

            fsResult r = fsJsonParser.Parse(json, out data);
            if (r.Failed)
            {
                throw r.AsException;
            }

            T instance = default(T);

            r = serializer.TryDeserialize(data, ref instance);
            if (r.Failed)
            {
                throw r.AsException;
            }

            return instance;
        }


        /// <summary>
        /// The instance is boxed as object so FullSerializer can fill it in place, even when T is a
        /// value type. The filled object is returned; the ref argument itself is not reassigned.
        /// </summary>
        public static T Deserialize<T>(String json, ref T instance)
        {
            if (String.IsNullOrEmpty(json))
            {
                throw new InvalidOperationException("attempt to deserialize empty/null json");
            }

            fsData data;

            fsResult r = fsJsonParser.Parse(json, out data);
            if (r.Failed)
            {
                throw r.AsException;
            }

            object o = instance;
            r = serializer.TryDeserialize(data, typeof(T), ref o);
            if (r.Failed)
            {
                throw r.AsException;
            }

            return (T)o;
        }

    }
}
