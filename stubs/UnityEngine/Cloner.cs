// Stand-in for Unity's Instantiate copy (plain engine replacement; no Unity code): a deep copy of the serialized state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies an object as Unity's Instantiate does: the whole hierarchy of a GameObject, each component's
    /// serialized fields (public or [SerializeField], of a serializable type), lists, arrays and [Serializable]
    /// values copied, references to objects inside the copied hierarchy pointed at the copies.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            using (new Suppress())
            {
                copy = CloneObject(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.m_IsAsset = Host.CreatingAssets;
                if (parent != null)
                {
                    copy.transform.SetParent(parent, worldSpace);
                    if (worldSpace && !position.HasValue)
                    {
                        copy.transform.position = source.transform.position;
                        copy.transform.rotation = source.transform.rotation;
                    }
                }
                else if (!position.HasValue)
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            Host.Refresh(copy);
            return (Object)map[original];
        }

        /// <summary>Holds lifecycle back while a copy is half made.</summary>
        private sealed class Suppress : IDisposable
        {
            public Suppress() { Host.BeginSuppress(); }

            public void Dispose() { Host.EndSuppress(); }
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform)
            {
                tag = source.tag,
                layer = source.layer
            };
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sr && copy.transform is RectTransform cr)
            {
                cr.anchorMin = sr.anchorMin; cr.anchorMax = sr.anchorMax; cr.pivot = sr.pivot; cr.sizeDelta = sr.sizeDelta;
                cr.offsetMin = sr.offsetMin; cr.offsetMax = sr.offsetMax;
            }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.m_GameObject = copy;
                if (c is Behaviour b) SetEnabledSilently((Behaviour)clone, b.enabled);
                copy.m_Components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        private static readonly FieldInfo s_EnabledField = typeof(Behaviour).GetField("m_Enabled", BindingFlags.Instance | BindingFlags.NonPublic);

        private static void SetEnabledSilently(Behaviour b, bool value) => s_EnabledField.SetValue(b, value);

        private static Object CloneAsset(Object original)
        {
            Object copy = original is ScriptableObject
                ? (Object)Activator.CreateInstance(original.GetType(), true)
                : (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy });
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                so.SendLifecycle("Awake");
                so.SendLifecycle("OnEnable");
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            if (from is ICopiedByHost host) host.CopyTo(to, map);
        }

        /// <summary>Engine values (AnimationCurve, Gradient, ...) keep all their state, as Unity serializes them whole.</summary>
        private static object CopyAll(object value, Dictionary<object, object> map, int depth)
        {
            Type t = value.GetType();
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
            return copy;
        }

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static/const/readonly/[NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
                    if (!marked || !IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            // An interface type, or an abstract one without [Serializable], is refused even on a
            // field marked [SerializeReference], so such a field is not copied; Unity serializes
            // that field and holds the concrete object by reference.
            if (t.IsInterface || t.IsAbstract && !t.IsDefined(typeof(SerializableAttribute), false)) return false;
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        internal static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (depth > 10) return t.IsValueType ? value : null;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return result;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == typeof(Object).Assembly && !(value is ICopiedByHost)) return value;
                object boxed = RuntimeHelpers.GetObjectValue(value);
                foreach (FieldInfo f in SerializedFields(t)) f.SetValue(boxed, CopyValue(f.GetValue(value), map, depth + 1));
                return boxed;
            }
            if (t.Assembly == typeof(Object).Assembly) return CopyAll(value, map, depth);
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return null;
            object copy;
            // A [Serializable] class value gets a fresh copy each time it is met, because
            // CopyValue looks up map only for UnityEngine.Object values, so two
            // [SerializeReference] fields that shared one instance end up with separate copies;
            // Unity keeps that sharing for [SerializeReference] fields.
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(value, copy, map);
            return copy;
        }
    }

    /// <summary>A stand-in type whose copy keeps more than its serialized fields (host-only).</summary>
    internal interface ICopiedByHost
    {
        void CopyTo(object target, Dictionary<object, object> map);
    }
}
