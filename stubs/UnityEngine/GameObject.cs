// Stands in for UnityEngine.GameObject: components, activation, tags, layers and the scene-wide Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        GameObject(string name, bool asset)
        {
            this.name = name;
            m_Asset = asset;
            m_Transform = new Transform();
            Attach(m_Transform);
            Lifecycle.s_Roots.Add(this);
        }
        internal static GameObject NewAsset(string name) { return new GameObject(name, true); }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        internal GameObject Root
        {
            get { var t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GameObject; }
        }
        internal bool inScene { get { return !m_Destroyed && !Root.m_Asset; } }
        internal bool isLive { get { return inScene && activeInHierarchy; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        internal void SetActiveRaw(bool value) { m_ActiveSelf = value; }
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool wasLive = isLive;
            m_ActiveSelf = value;
            Lifecycle.LiveChanged(this, wasLive);
        }

        void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }
        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return m_Transform;
                var rt = new RectTransform();
                m_Transform.MoveTo(rt);
                rt.m_GameObject = this;
                m_Components[m_Components.IndexOf(m_Transform)] = rt;
                m_Transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = AddComponentRaw(type);
            Lifecycle.Added(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default(T); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var t in GetComponentsInChildren<T>(includeInactive)) return t;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            // As the game's engine does: the object itself always, below it only what is active.
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list, true);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list, bool self = false)
        {
            if (!self && !includeInactive && !t.m_GameObject.m_ActiveSelf) return;
            foreach (var c in t.m_GameObject.m_Components) if (c is T x && !c.m_Destroyed) list.Add(x);
            foreach (var child in t.m_Children) Collect(child, includeInactive, list);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                foreach (var root in Lifecycle.s_Roots.ToArray())
                {
                    if (root.name != first || !root.isLive) continue;
                    var t = cut < 0 ? root.transform : root.transform.Find(path.Substring(cut + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in Lifecycle.SceneObjects(false))
                if (go.name == name) return go;
            return null;
        }
    }
}
