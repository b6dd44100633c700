// Stands in for Unity's player loop: simulated time, the life-cycle messages in Unity's order, coroutines, Invoke and Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// This advances only by the dt passed to Step, not by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    internal static class Lifecycle
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_BuildDepth;
        static readonly List<Component> s_Built = new List<Component>();
        internal static bool Building { get { return s_BuildDepth > 0; } }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name + "/" + paramCount);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var m = FindMethod(c.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError((e.InnerException ?? e).ToString()); }
        }

        internal static void BeginBuild() { s_BuildDepth++; }
        internal static void EndBuild()
        {
            if (--s_BuildDepth > 0) return;
            var list = s_Built.ToArray();
            s_Built.Clear();
            foreach (var c in list) Wake(c);
        }

        internal static void Added(Component c)
        {
            if (Building) s_Built.Add(c);
            else Wake(c);
        }

        // Awake once, then OnEnable; Start is queued for the next frame's first step.
        internal static void Wake(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.isLive) return;
            if (!(c is Behaviour b)) { c.m_Awoken = true; return; }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.isLive) return;
            }
            if (b.m_Enabled && !b.m_Live)
            {
                b.m_Live = true;
                EngineLoop.s_Live.Add(b);
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_Live) return;
            b.m_Live = false;
            Send(b, "OnDisable");
        }

        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            if (Building) return;
            bool now = go.isLive;
            if (now == wasLive) return;
            if (now) Activate(go.transform);
            else Deactivate(go.transform);
        }
        static void Activate(Transform t)
        {
            if (!t.m_GameObject.m_ActiveSelf) return;
            foreach (var c in t.m_GameObject.m_Components.ToArray()) Wake(c);
            foreach (var child in t.m_Children.ToArray()) Activate(child);
        }
        static void Deactivate(Transform t)
        {
            if (!t.m_GameObject.m_ActiveSelf && t.m_GameObject.transform != t) return;
            foreach (var c in t.m_GameObject.m_Components.ToArray())
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            foreach (var child in t.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child);
        }

        /// <summary>
        /// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
        /// destroy a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.isLive) Deactivate(go.transform);
                DestroyTree(go.transform);
                var t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else s_Roots.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.m_GameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b) { Disable(b); if (b is MonoBehaviour mb) mb.StopAllCoroutines(); }
                if (c.m_Awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(Transform t)
        {
            foreach (var child in t.m_Children.ToArray()) DestroyTree(child);
            var go = t.m_GameObject;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        // Scene objects in hierarchy order; only active ones unless includeInactive.
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            foreach (var root in s_Roots.ToArray())
            {
                if (root.m_Asset || root.m_Destroyed) continue;
                foreach (var go in Walk(root.transform, includeInactive)) yield return go;
            }
        }
        static IEnumerable<GameObject> Walk(Transform t, bool includeInactive)
        {
            if (!includeInactive && !t.m_GameObject.m_ActiveSelf) yield break;
            yield return t.m_GameObject;
            foreach (var child in t.m_Children.ToArray())
                foreach (var go in Walk(child, includeInactive)) yield return go;
        }
        internal static IEnumerable<Component> SceneComponents(bool includeInactive)
        {
            foreach (var go in SceneObjects(includeInactive))
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && (includeInactive || !(c is Behaviour b) || b.m_Enabled)) yield return c;
        }
    }

    // The frame driver: the host calls Step once a frame.
    public static class EngineLoop
    {
        internal struct PendingInvoke { public MonoBehaviour owner; public string method; public float due; }
        internal static readonly List<Behaviour> s_Live = new List<Behaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly List<Action> s_Posts = new List<Action>();
        static readonly List<(Object obj, float due)> s_Destroys = new List<(Object, float)>();

        public static GameObject[] GetRootObjects()
        {
            return Lifecycle.s_Roots.FindAll(g => !g.m_Asset && !g.m_Destroyed).ToArray();
        }
        internal static void Post(Action action) { s_Posts.Add(action); }
        internal static void ScheduleDestroy(Object obj, float delay) { s_Destroys.Add((obj, Time.time + delay)); }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
        static void SendAll(string message, bool startedOnly, params object[] args)
        {
            foreach (var b in s_Live.ToArray())
                if (b.m_Live && !b.m_Destroyed && (b.m_Started || !startedOnly)) Lifecycle.Send(b, message, args);
        }

        public static void RunFor(float seconds, float step = 1f / 30)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step) Step(step);
        }

        public static void Step(float dt)
        {
            Time.unscaledDeltaTime = dt;
            // No Time.maximumDeltaTime cap is applied here, unlike Unity, so a large dt goes
            // straight into deltaTime and time.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;

            var posts = s_Posts.ToArray();
            s_Posts.Clear();
            foreach (var p in posts) Run(p);

            s_Live.RemoveAll(b => !b.m_Live || b.m_Destroyed);
            for (int round = 0; round < 10; round++)
            {
                var pending = s_Live.FindAll(b => !b.m_Started);
                if (pending.Count == 0) break;
                foreach (var b in pending)
                    if (b.m_Live && !b.m_Destroyed && !b.m_Started) { b.m_Started = true; Lifecycle.Send(b, "Start"); }
            }

            // FixedUpdate is sent exactly once per Step, whatever dt is, and fixedDeltaTime is
            // never read; Unity sends FixedUpdate zero or more times a frame so that steps of
            // fixedDeltaTime keep up with time.
            SendAll("FixedUpdate", true);
            SendAll("Update", true);
            RunCoroutines(false);

            var due = s_Invokes.FindAll(i => i.due <= Time.time);
            s_Invokes.RemoveAll(i => i.due <= Time.time);
            foreach (var inv in due)
            {
                if (inv.owner == null) continue;
                var m = Lifecycle.FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m != null) Run(() => m.Invoke(inv.owner, null));
            }

            Run(() => DG.Tweening.TweenRunner.Tick(Time.deltaTime, dt));
            SendAll("LateUpdate", true);
            RunCoroutines(true);

            var gone = s_Destroys.FindAll(d => d.due <= Time.time);
            s_Destroys.RemoveAll(d => d.due <= Time.time);
            foreach (var d in gone) Run(() => Lifecycle.DestroyNow(d.obj));
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(endOfFrame)) co.Advance();
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        public static void ApplicationQuit() { SendAll("OnApplicationQuit", false); }
    }
}
