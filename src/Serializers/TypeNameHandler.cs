/*
 * A Json.NET serialization binder that writes only a type's full name, with no assembly name. When
 * reading, it resolves a name with Type.GetType first, then searches every assembly loaded in the
 * current AppDomain. The assembly name passed to BindToType is ignored, and a name that no loaded
 * assembly defines resolves to null.
 */
using System;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BRIREVAN.Serializers
{
    /// <summary>
    /// https://stackoverflow.com/questions/19511353/json-net-serialization-gives-error-member-with-the-same-object-reference-al/19512867#19512867
    /// </summary>
    public class TypeNameHandler : DefaultSerializationBinder
    {
        public TypeNameHandler()
        {
        }

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            Debug.Log($"TypeNameHandler.BindToName(serializedType: {serializedType} ...)");
            // A null assembly name means the written type information carries no assembly part, so
            // reading depends entirely on the search in BindToType.
            assemblyName = null;
            typeName = serializedType.FullName;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Debug.Log($"TypeNameHandler.BindToType(assemblyName{assemblyName}, typeName: {typeName})");
            Type type = null;

            // get the type using only the classname
            type = Type.GetType(typeName);

            // Type.GetType with a name that is not assembly-qualified finds types only in the
            // calling assembly and the core library. Types from any other assembly need the loop
            // below.
            if (type != null)
                return type;

            Debug.Log($"TypeNameHandler.BindToType(assemblyName{assemblyName}, typeName: {typeName}) digging deeper");
            // get the any version of this class - by looking at all AppDomain assemblies - put here for extensibility
            foreach (System.Reflection.Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                // The first assembly, in the order GetAssemblies returns them, that defines a type
                // with this name wins.
                type = a.GetType(typeName);
                if (type != null)
                {
                    Debug.Log($"TypeNameHandler.BindToType(assemblyName{assemblyName}, typeName: {typeName}) found type {type}");
                    return type;
                }
            }

            // couldn't find the object
            return null;
        }
    }
}
