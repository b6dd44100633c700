// Stands in for Unity's serialization: which fields are serialized, JSON into fields, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using LitJson;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serial
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static bool IsEngine(Type t) { return t.Assembly == s_Engine; }
        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null; }
        internal static bool IsSceneRef(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }
        internal static bool IsArt(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !IsSceneRef(t)
                && !typeof(ScriptableObject).IsAssignableFrom(t) && !typeof(TextAsset).IsAssignableFrom(t);
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Object Placeholder(Type t, string name)
        {
            if (t.IsAbstract) return null;
            var o = (Object)New(t);
            o.name = name;
            return o;
        }

        // Game types: public or [SerializeField], of a type Unity serializes. Engine types: every field but [NonSerialized] and delegates.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(ScriptableObject) && !typeof(Transform).IsAssignableFrom(t); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType, false))) continue;
                    list.Add(f);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        static bool Serializable(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            var e = ElementType(t);
            if (e != null) return !element && (!t.IsArray || t.GetArrayRank() == 1) && Serializable(e, true);
            if (IsEngine(t)) return true;
            return !t.IsAbstract && !t.IsInterface && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out var hit) && hit != null) return hit;
            Type best = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                string an = asm.GetName().Name;
                if (asm.IsDynamic || an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && typeof(Object).IsAssignableFrom(t) && (t.FullName == name || t.Name == name) && (best == null || t.Namespace == null)) best = t;
            }
            return s_Types[name] = best;
        }

        static object Number(JsonData j)
        {
            if (j.IsInt) return (int)j;
            if (j.IsLong) return (long)j;
            if (j.IsDouble) return (double)j;
            if (j.IsBoolean) return (bool)j ? 1 : 0;
            return double.Parse((string)j, CultureInfo.InvariantCulture);
        }

        // A JSON value as a value of type t; `current` is kept and filled for objects (so field initializers stay where keys are missing).
        internal static object Read(JsonData j, Type t, object current, string where)
        {
            if (j == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return j.IsString ? (string)j : j.ToJson();
            if (t.IsEnum) return j.IsString ? Enum.Parse(t, (string)j) : Enum.ToObject(t, Convert.ToInt64(Number(j)));
            if (t == typeof(bool)) return j.IsBoolean ? (bool)j : Convert.ToDouble(Number(j)) != 0;
            if (t.IsPrimitive) return Convert.ChangeType(Number(j), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (!j.IsString) throw new FormatException("a Resources path (string) is expected for a " + t.Name);
                if (((string)j).StartsWith("/") && IsSceneRef(t)) return current;
                var o = Resources.Load((string)j, t);
                if (o == null) Debug.LogWarning(where + ": no " + t.Name + " at Resources path '" + (string)j + "'");
                return o;
            }
            var e = ElementType(t);
            if (e != null)
            {
                if (!j.IsArray) throw new FormatException("a JSON array is expected for " + t.Name);
                var items = (IList)(t.IsArray ? Array.CreateInstance(e, j.Count) : New(t));
                for (int i = 0; i < j.Count; i++)
                {
                    var v = Read(j[i], e, null, where);
                    if (t.IsArray) items[i] = v; else items.Add(v);
                }
                return items;
            }
            if (!j.IsObject) throw new FormatException("a JSON object is expected for " + t.Name);
            object target = current ?? New(t);
            Populate(target, j, where);
            return target;
        }

        // JSON keys into the serialized fields of target (or, on engine stand-in types, their public fields and settable properties).
        internal static void Populate(object target, JsonData j, string where)
        {
            var type = target.GetType();
            foreach (var key in j.Keys)
            {
                if (key == "m_Script") continue;
                try
                {
                    var f = Array.Find(Fields(type), x => x.Name == key);
                    if (f == null && type.GetField(key, BindingFlags.Instance | BindingFlags.Public) is FieldInfo pf && IsEngine(pf.DeclaringType)) f = pf;
                    if (f != null)
                    {
                        f.SetValue(target, Read(j[key], f.FieldType, f.GetValue(target), where));
                        continue;
                    }
                    var p = type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.CanWrite && IsEngine(p.DeclaringType))
                    {
                        p.SetValue(target, Read(j[key], p.PropertyType, p.CanRead ? p.GetValue(target) : null, where));
                        continue;
                    }
                    Debug.LogWarning(where + ": " + type.Name + " has no serialized field '" + key + "'");
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(where + ": " + type.Name + "." + key + ": " + (ex.InnerException ?? ex).Message);
                }
            }
        }

        // What Unity's serializer leaves in an empty field: "" for strings, empty lists and arrays, new [Serializable] instances,
        // and here a blank placeholder for art; recursing into nested serialized classes.
        internal static void Fill(object o, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (IsEngine(f.DeclaringType)) continue;
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsArt(t)) v = Placeholder(t, f.Name);
                    else if (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) v = New(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (v is IList items)
                {
                    foreach (var item in items)
                        if (item != null && !item.GetType().IsValueType && !(item is Object) && !(item is string) && !IsEngine(item.GetType())) Fill(item, depth + 1);
                }
                else if (v != null && !t.IsValueType && !(v is Object) && !(v is string) && !IsEngine(t)) Fill(v, depth + 1);
            }
        }

        // A deep copy as Instantiate makes it: references into the cloned tree go through map, other Objects stay.
        internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (v is UnityEventBase ev)
            {
                var copy = (UnityEventBase)New(t);
                foreach (var call in ev.m_PersistentCalls)
                    copy.m_PersistentCalls.Add(new PersistentCall { target = (Object)Copy(call.target, map, depth), methodName = call.methodName, callState = call.callState });
                return copy;
            }
            if (depth > 10) return null;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (v is IList l)
            {
                var r = (IList)New(t);
                foreach (var item in l) r.Add(Copy(item, map, depth + 1));
                return r;
            }
            var n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, go.name + "(Clone)", null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                CloneTree(c.gameObject, parent, c.gameObject.name + "(Clone)", map);
                return map[c];
            }
            if (original is ScriptableObject)
            {
                // The copy gets no Awake or OnEnable call here, unlike Unity, where Instantiate of
                // a ScriptableObject runs both on the new instance.
                var copy = (Object)Serial.New(original.GetType());
                Serial.CopyFields(original, copy, null, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Any other Object throws here, unlike Unity, whose Instantiate also copies assets
            // such as materials or meshes.
            throw new ArgumentException("Instantiate of a " + original.GetType().Name + " is not supported.");
        }

        // Copies src's tree as scene objects under parent (local values kept); messages at the outermost EndBuild.
        internal static GameObject CloneTree(GameObject src, Transform parent, string name, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>();
            var comps = new List<Component>();
            Lifecycle.BeginBuild();
            try
            {
                var root = Copy(src, map, comps);
                root.name = name;
                foreach (var c in comps) Serial.CopyFields(c, map[c], map, 0);
                if (parent != null) root.transform.SetParent(parent, false);
                return root;
            }
            finally { Lifecycle.EndBuild(); }
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<Component> comps)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveRaw(src.activeSelf);
            foreach (var c in src.m_Components.ToArray())
            {
                var n = go.AddComponentRaw(c.GetType());
                map[c] = n;
                if (!(c is Transform)) comps.Add(c);
                Lifecycle.Added(n);
            }
            Transform s = src.transform, t = go.transform;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            if (s is RectTransform sr && t is RectTransform tr)
            {
                tr.sizeDelta = sr.sizeDelta;
                tr.anchorMin = sr.anchorMin;
                tr.anchorMax = sr.anchorMax;
                tr.pivot = sr.pivot;
            }
            foreach (var child in s.m_Children.ToArray()) Copy(child.gameObject, map, comps).transform.SetParent(t, false);
            return go;
        }
    }
}
