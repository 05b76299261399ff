using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Makes objects as a Unity scene or prefab file would give them: components whose serialized
    /// fields are filled before they wake. No art: a field that would reference an object gets a
    /// blank one (a child carrying a component of the field's type, a blank sprite, ...).
    /// </summary>
    public static class Builder
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Components put on the template made for a prefab field of that name.</summary>
        private static readonly Dictionary<string, Type> PrefabComponents = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "prefabBadge", typeof(BRIREVAN.Achievements.AchievementBadge) },
            { "badgePrefab", typeof(BRIREVAN.Achievements.AchievementBadge) },
            { "animationPrefab", typeof(SpriteRenderer) },
            { "productBackgroundAnimation", typeof(BRIREVAN.Bokehs) },
        };

        /// <summary>A new GameObject under parent (or a root), parented before any component is added.</summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            bool rect = components.Any(t => typeof(Graphic).IsAssignableFrom(t) || typeof(Selectable).IsAssignableFrom(t) || t == typeof(Canvas));
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            foreach (Type t in components)
            {
                if (go.GetComponent(t) == null)
                {
                    go.AddComponent(t);
                }
            }
            return go;
        }

        /// <summary>A root object built inactive and then activated, so its components wake with their fields set.</summary>
        public static GameObject Root(string name, Action<GameObject> setup)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            setup(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>A template (a prefab asset: outside the scene, no messages) with those components, filled.</summary>
        public static GameObject Template(string name, params Type[] components)
        {
            return Engine.BuildAsset(() =>
            {
                GameObject go = Child(null, name, components);
                foreach (Component c in go.GetComponents<Component>())
                {
                    Fill(c);
                }
                return go;
            });
        }

        /// <summary>Adds a component and fills its serialized fields.</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>
        /// Fills the null serialized fields of a project component as Unity's deserializer and a
        /// designer would: serializable classes and lists are made, object references get blank
        /// objects (the component of that type on the same object, else a child named after the
        /// field), prefab references get templates.
        /// </summary>
        public static void Fill(Component component, params string[] skip)
        {
            Fill(component, component.gameObject, 0, skip);
        }

        private static bool IsProjectType(Type t) => t.Assembly != typeof(Object).Assembly && t.Assembly != typeof(Graphic).Assembly && t.Assembly != typeof(object).Assembly;

        private static void Fill(object target, GameObject owner, int depth, params string[] skip)
        {
            if (depth > 3)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && IsProjectType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized || skip.Contains(f.Name))
                    {
                        continue;
                    }
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    object value = f.GetValue(target);
                    Type ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if ((Object)value == null)
                        {
                            Object made = Blank(ft, f.Name, owner, depth);
                            if (made != null)
                            {
                                f.SetValue(target, made);
                            }
                        }
                    }
                    else if (ft.IsArray)
                    {
                        if (value == null)
                        {
                            f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                        }
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (value == null)
                        {
                            f.SetValue(target, Activator.CreateInstance(ft));
                        }
                    }
                    else if (ft.IsClass && ft != typeof(string) && IsProjectType(ft) && (ft.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        if (value == null)
                        {
                            value = Activator.CreateInstance(ft, true);
                            f.SetValue(target, value);
                        }
                        Fill(value, owner, depth + 1);
                    }
                }
            }
        }

        /// <summary>The blank object a field of that type refers to, or null when there is none to make.</summary>
        private static Object Blank(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(GameObject))
            {
                if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || PrefabComponents.ContainsKey(name))
                {
                    Type component;
                    PrefabComponents.TryGetValue(name, out component);
                    return Template(name, component == null ? Type.EmptyTypes : new[] { component });
                }
                return Child(owner, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type != typeof(Transform) && type != typeof(RectTransform) && owner.GetComponent(type) != null)
                {
                    return owner.GetComponent(type);
                }
                Type concrete = Concrete(type);
                if (concrete == null)
                {
                    return null;
                }
                var components = new List<Type>();
                if (typeof(SelectableController).IsAssignableFrom(concrete))
                {
                    components.Add(typeof(Button));
                }
                if (concrete != typeof(Transform))
                {
                    components.Add(concrete);
                }
                GameObject child = Child(owner, name, components.ToArray());
                if (type == typeof(Transform) || type == typeof(RectTransform))
                {
                    return child.transform;
                }
                Component c = child.GetComponent(concrete);
                if (IsProjectType(concrete))
                {
                    Fill(c, child, depth + 1);
                }
                return c;
            }
            if (type == typeof(Sprite))
            {
                return new Sprite { name = name };
            }
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return new Texture2D(2, 2) { name = name };
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip { name = name };
            }
            if (type == typeof(Mesh))
            {
                return new Mesh { name = name };
            }
            if (type == typeof(Material))
            {
                return new Material { name = name };
            }
            if (type == typeof(Font))
            {
                return new Font { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return ScriptableObject.CreateInstance(type);
            }
            return null;
        }

        /// <summary>The type itself, or for an abstract one the plainest concrete kind of it.</summary>
        private static Type Concrete(Type type)
        {
            if (!type.IsAbstract)
            {
                return type;
            }
            if (type == typeof(TMP_Text))
            {
                return typeof(TextMeshProUGUI);
            }
            if (type == typeof(Graphic) || type == typeof(MaskableGraphic))
            {
                return typeof(Image);
            }
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(t => !t.IsAbstract && type.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .FirstOrDefault();
        }
    }
}
