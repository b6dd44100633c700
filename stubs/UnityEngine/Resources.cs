// Stands in for UnityEngine.Resources and the editor's prefabs: text, .asset JSON and .prefab JSON under Resources/, blank art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly HashSet<string> s_Loading = new HashSet<string>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (path == null || type == null) return null;
            if (s_Cache.TryGetValue((path, type), out var hit) && hit != null) return hit;
            var o = Make(path, type);
            if (o != null) s_Cache[(path, type)] = o;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return list.ToArray();
            var files = new List<string>();
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) files.Add(Path.GetRelativePath(Root, f).Replace('\\', '/'));
            files.Sort(StringComparer.Ordinal);
            var seen = new HashSet<string>();
            foreach (var rel in files)
            {
                string ext = Path.GetExtension(rel), p = rel.Substring(0, rel.Length - ext.Length);
                bool fits = ext == ".prefab" ? typeof(T).IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(typeof(T))
                    : ext == ".asset" ? typeof(T).IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(typeof(T))
                    : (ext == ".txt" || ext == ".csv") && typeof(T).IsAssignableFrom(typeof(TextAsset));
                if (fits && seen.Add(p) && Load(p, typeof(T)) is T o) list.Add(o);
            }
            return list.ToArray();
        }

        static Object Make(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            if (type == typeof(Object)) return Load(path, typeof(GameObject)) ?? Load(path, typeof(ScriptableObject)) ?? Load(path, typeof(TextAsset));
            if (type == typeof(GameObject)) return File.Exists(file + ".prefab") ? LoadPrefab(path, file + ".prefab") : null;
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                // Only .txt and .csv files load as text here, whereas Unity also imports .json,
                // .xml, .bytes and other text formats as TextAsset.
                string f = File.Exists(file + ".txt") ? file + ".txt" : file + ".csv";
                return File.Exists(f) ? new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) } : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return File.Exists(file + ".asset") ? LoadAsset(path, file + ".asset", type) : null;
            // Other types, such as sprites or audio, look for no file at all and come from
            // Serial.Placeholder. Unity returns null when nothing of that type is at the path.
            return Serial.Placeholder(type, Path.GetFileName(path));
        }

        static JsonData ReadJson(string file)
        {
            try { return JsonMapper.ToObject(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError(file + ": " + e.Message); return null; }
        }

        static Object LoadAsset(string path, string file, Type type)
        {
            var j = ReadJson(file);
            if (j == null || !j.IsObject) return null;
            if (j.ContainsKey("m_Script"))
            {
                var named = Serial.FindType((string)j["m_Script"]);
                if (named == null || !type.IsAssignableFrom(named)) return null;
                type = named;
            }
            if (type.IsAbstract) return null;
            var so = (ScriptableObject)Serial.New(type);
            so.name = Path.GetFileName(path);
            Serial.Populate(so, j, path + ".asset");
            Serial.Fill(so, 0);
            return so;
        }

        static GameObject LoadPrefab(string path, string file)
        {
            if (!s_Loading.Add(path)) { Debug.LogError(path + ".prefab nests itself"); return null; }
            try
            {
                var j = ReadJson(file);
                return j == null ? null : PrefabBinder.Build(j, Path.GetFileName(path), true, path.StartsWith("Prefabs/UI/"), path + ".prefab");
            }
            finally { s_Loading.Remove(path); }
        }
    }

    // Builds object trees from prefab JSON and wires empty serialized fields as the editor would have.
    public static class PrefabBinder
    {
        static readonly string[] s_Keys = { "name", "components", "children", "tag", "layer", "active", "rect", "prefab" };

        // What one build keeps aside: fields the JSON gave (never re-bound), nested prefab parts (bound already), Button listeners to wire.
        sealed class Scope
        {
            public readonly HashSet<(Component, string)> given = new HashSet<(Component, string)>();
            public readonly HashSet<Component> done = new HashSet<Component>();
            public readonly List<(Component, JsonData)> clicks = new List<(Component, JsonData)>();
            public readonly List<(Component, string, string)> paths = new List<(Component, string, string)>();
            public string where;
        }

        public static void Bind(GameObject root) { Bind(root, new Scope()); }
        static void Bind(GameObject root, Scope scope)
        {
            Lifecycle.BeginBuild();
            try
            {
                var all = new List<GameObject>();
                Walk(root.transform, all);
                foreach (var go in all)
                    foreach (var c in go.m_Components.ToArray()) if (!scope.done.Contains(c)) BindComponent(c, root, scope, 0);
            }
            finally { Lifecycle.EndBuild(); }
        }

        public static GameObject Build(string prefabJson, string rootName)
        {
            var j = JsonMapper.ToObject(prefabJson);
            string name = rootName ?? (j.ContainsKey("name") ? (string)j["name"] : "GameObject");
            return Build(j, name, false, false, name);
        }

        internal static GameObject Build(JsonData j, string name, bool asset, bool rect, string where)
        {
            Lifecycle.BeginBuild();
            try
            {
                var root = asset ? GameObject.NewAsset(name) : new GameObject(name);
                Lifecycle.Added(root.transform);
                var scope = new Scope { where = where };
                Fill(root, j, rect, scope);
                foreach (var (c, key, path) in scope.paths)
                {
                    var f = Array.Find(Serial.Fields(c.GetType()), x => x.Name == key);
                    var found = root.transform.Find(path);
                    if (f == null || found == null || Pick(found.gameObject, f.FieldType) == null) Debug.LogWarning(where + ": no " + key + " at /" + path);
                    else f.SetValue(c, Pick(found.gameObject, f.FieldType));
                }
                foreach (var (button, calls) in scope.clicks) Wire(button, calls, where);
                Bind(root, scope);
                return root;
            }
            finally { Lifecycle.EndBuild(); }
        }

        static void Fill(GameObject go, JsonData j, bool rect, Scope scope)
        {
            string where = scope.where;
            foreach (var key in j.Keys)
                if (Array.IndexOf(s_Keys, key) < 0) Debug.LogWarning(where + ": unknown key '" + key + "' on " + go.name);
            var types = new List<(Type, JsonData)>();
            if (j.ContainsKey("components"))
                foreach (JsonData entry in (IList)j["components"])
                {
                    string tn = entry.IsString ? (string)entry : (string)entry["type"];
                    var t = Serial.FindType(tn);
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogWarning(where + ": no component type '" + tn + "'");
                    else types.Add((t, entry));
                }
            if (rect || j.ContainsKey("rect") && (bool)j["rect"] || types.Exists(x => IsUI(x.Item1))) go.AddComponentRaw(typeof(RectTransform));
            if (j.ContainsKey("tag")) go.tag = (string)j["tag"];
            if (j.ContainsKey("layer")) go.layer = j["layer"].IsString ? LayerMask.NameToLayer((string)j["layer"]) : (int)j["layer"];
            foreach (var (t, entry) in types)
            {
                var c = Add(go, t);
                if (entry.IsString) continue;
                foreach (var key in entry.Keys)
                    if (key != "type" && key != "fields" && key != "onClick") Debug.LogWarning(where + ": unknown key '" + key + "' on " + t.Name);
                if (entry.ContainsKey("fields"))
                {
                    Serial.Populate(c, entry["fields"], where);
                    foreach (var key in entry["fields"].Keys)
                    {
                        scope.given.Add((c, key));
                        if (entry["fields"][key] != null && entry["fields"][key].IsString && ((string)entry["fields"][key]).StartsWith("/")) scope.paths.Add((c, key, ((string)entry["fields"][key]).Substring(1)));
                    }
                }
                if (entry.ContainsKey("onClick")) scope.clicks.Add((c, entry["onClick"]));
            }
            if (j.ContainsKey("children"))
                foreach (JsonData cj in (IList)j["children"])
                {
                    string name = cj.ContainsKey("name") ? (string)cj["name"] : null;
                    if (cj.ContainsKey("prefab"))
                    {
                        var src = Resources.Load<GameObject>((string)cj["prefab"]);
                        if (src == null) { Debug.LogWarning(where + ": no prefab '" + (string)cj["prefab"] + "'"); continue; }
                        var copy = Cloner.CloneTree(src, go.transform, name ?? src.name, null);
                        if (cj.ContainsKey("active")) copy.SetActiveRaw((bool)cj["active"]);
                        scope.done.UnionWith(copy.GetComponentsInChildren<Component>(true));
                        continue;
                    }
                    var child = NewChild(name ?? "GameObject", go.transform);
                    Fill(child, cj, go.transform is RectTransform, scope);
                }
            if (j.ContainsKey("active")) go.SetActiveRaw((bool)j["active"]);
        }

        static bool IsUI(Type t)
        {
            if (t.Namespace == "UnityEngine.UI" || typeof(UIBehaviour).IsAssignableFrom(t)) return true;
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 == typeof(RectTransform) || req.m_Type1 == typeof(RectTransform)) return true;
            return false;
        }

        // A component with what it requires (as the editor adds them), no messages until the build ends.
        static Component Add(GameObject go, Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return go.AddComponentRaw(t);
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && go.GetComponent(rt) == null) Add(go, rt);
            var c = go.AddComponentRaw(t);
            Lifecycle.Added(c);
            return c;
        }

        static GameObject NewChild(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent is RectTransform) go.AddComponentRaw(typeof(RectTransform));
            Lifecycle.Added(go.transform);
            go.transform.SetParent(parent, false);
            return go;
        }

        static void Wire(Component button, JsonData calls, string where)
        {
            if (!(button is UnityEngine.UI.Button b)) { Debug.LogWarning(where + ": onClick on a " + button.GetType().Name); return; }
            foreach (JsonData call in (IList)calls)
            {
                string cn = (string)call["component"], method = (string)call["method"];
                var ct = Serial.FindType(cn);
                Component target = null;
                for (var t = b.transform; t != null && target == null && ct != null; t = t.parent) target = t.gameObject.GetComponent(ct);
                if (target == null || Lifecycle.FindMethod(target.GetType(), method, 0) == null)
                    Debug.LogWarning(where + ": onClick of " + b.name + ": no " + cn + "." + method + "() on it or above");
                else b.onClick.m_PersistentCalls.Add(new PersistentCall { target = target, methodName = method });
            }
        }

        static void Walk(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (var child in t.m_Children.ToArray()) Walk(child, all);
        }

        static void BindComponent(Component c, GameObject root, Scope scope, int depth)
        {
            if (Serial.IsEngine(c.GetType())) return;
            foreach (var f in Serial.Fields(c.GetType()))
            {
                if (Serial.IsEngine(f.DeclaringType) || scope.given.Contains((c, f.Name))) continue;
                Type t = f.FieldType, e = Serial.ElementType(t);
                var v = f.GetValue(c);
                // Unity leaves a reference that the prefab did not set as null. Here an empty
                // scene-reference field is filled with the nearest object named like the field,
                // matching case first and then ignoring it. If none is found, a new child with
                // that name and component is made. An empty list or array is filled from the
                // children of the object with that name.
                if (Serial.IsSceneRef(t) && (Object)v == null) f.SetValue(c, FindOrMake(c, f.Name, t, root, scope, depth));
                else if (e != null && Serial.IsSceneRef(e) && (v == null || ((IList)v).Count == 0)) f.SetValue(c, Collect(c, f.Name, t, e, root));
            }
            Serial.Fill(c, 0);
        }

        static Object Pick(GameObject go, Type t)
        {
            if (t == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(t)) return t.IsInstanceOfType(go.transform) ? go.transform : null;
            return go.GetComponent(t);
        }

        // Breadth-first from start over children and parent links, not above root; a name differing only in case when none matches exactly.
        static GameObject Nearest(GameObject start, GameObject root, string name, Type t)
        {
            return Nearest(start, root, name, t, StringComparison.Ordinal) ?? Nearest(start, root, name, t, StringComparison.OrdinalIgnoreCase);
        }

        static GameObject Nearest(GameObject start, GameObject root, string name, Type t, StringComparison cmp)
        {
            var seen = new HashSet<Transform> { start.transform };
            var queue = new Queue<Transform>(seen);
            while (queue.Count > 0)
            {
                var tr = queue.Dequeue();
                if (string.Equals(tr.gameObject.name, name, cmp) && (t == null || Pick(tr.gameObject, t) != null)) return tr.gameObject;
                foreach (var child in tr.m_Children) if (seen.Add(child)) queue.Enqueue(child);
                if (tr != root.transform && tr.m_Parent != null && seen.Add(tr.m_Parent)) queue.Enqueue(tr.m_Parent);
            }
            return null;
        }

        static Object FindOrMake(Component c, string name, Type t, GameObject root, Scope scope, int depth)
        {
            var found = Nearest(c.gameObject, root, name, t);
            if (found != null) return Pick(found, t);
            if (t != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                if (t.IsInstanceOfType(c)) return null;
                for (var tr = c.transform.m_Parent; tr != null; tr = tr.m_Parent) if (tr.gameObject.GetComponent(t) != null) return null;
            }
            if (depth > 8) return null;
            var child = NewChild(name, c.transform);
            if (t != typeof(GameObject)) Add(child, t);
            foreach (var cc in child.m_Components.ToArray()) BindComponent(cc, root, scope, depth + 1);
            return Pick(child, t);
        }

        static object Collect(Component c, string name, Type t, Type e, GameObject root)
        {
            var items = new List<Object>();
            var holder = Nearest(c.gameObject, root, name, null);
            if (holder != null)
                foreach (var child in holder.transform.m_Children)
                {
                    var o = Pick(child.gameObject, e);
                    if (o != null) items.Add(o);
                }
            var r = (IList)(t.IsArray ? Array.CreateInstance(e, items.Count) : Serial.New(t));
            for (int i = 0; i < items.Count; i++) if (t.IsArray) r[i] = items[i]; else r.Add(items[i]);
            return r;
        }
    }
}
