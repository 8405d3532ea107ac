// Stand-in for Unity's deserialiser: builds prefabs, assets and the scene's objects from assets/*.json.
// Format. Each *.json file is one object: top-level name → definition. scene*.json hold the scene's objects; every
// other file holds prefabs and assets. Names are unique over all files. Comments and trailing commas are allowed.
//   GameObject:  { "$components": { "TypeName": { field: value, ... }, ... },   (added in this order)
//                  "$children": { "ChildName": { same form } }, "$active": false, "$tag": "MainCamera",
//                  "$parent": "Name" }   (a top-level object placed under the top-level object Name, as Unity's m_Father)
//   Asset:       { "$type": "TypeName", field: value, ... }   (a ScriptableObject, or e.g. Material)
// Type names are simple names (the game's own win over namespaced ones). A component type already on the object
// (Transform, or added by [RequireComponent]) is reused, not added again.
// Fields: public and [SerializeField] ones (inherited too); on engine types also public properties (text, sprite,
// color, localPosition, enabled...). Values: numbers, strings, bools, null; enums by name ("A, B" for flags);
// [x,y] [x,y,z] vectors, [r,g,b(,a)] colours, [x,y,w,h] rects; arrays for arrays and lists; { } for a nested
// [Serializable] class or struct (unset fields keep their initialisers).
// References: "@Name" is the top-level object Name of any file (the component of the field's type on it, the
// GameObject, its Transform or the asset); "@Name/Child/Sub" a child by path. A Sprite, AudioClip or Material
// "@Name" with no such asset is a blank one named Name. A UnityEvent (Button's onClick...) takes a list of calls:
// "@Name/Child.Method" (no argument, or the event's own), or { "@Name.Method": argument }; the method is looked up
// on the GameObject, then its components. (Calls are not carried over when the object is instantiated.)
// Unset fields, as Unity leaves them: strings "", arrays and lists empty, [Serializable] classes and UnityEvents
// created; an engine-typed field (GameObject, Transform, a widget, renderer, Animator, AudioSource, Camera...) gets
// a child named after the field carrying that component, and a Sprite, AudioClip or Material a blank one named
// after the field, except [HideInInspector] fields and fields written as null. The game's types get none.
// Prefabs and assets stay outside the scene; the scene's objects are built, wired, then put in the scene together
// (Awake/OnEnable; Start on the first frame); "$active": false ones stay inactive. Errors are logged, not thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class AssetLoader
    {
        static readonly Dictionary<string, Object> named = new();
        static readonly Dictionary<(Type, string), Object> blanks = new();
        static readonly Dictionary<Type, Dictionary<string, MemberInfo>> members = new();
        static readonly List<(object target, JsonElement def, string where)> pending = new();
        static readonly Dictionary<object, HashSet<string>> written = new(ReferenceEqualityComparer.Instance);
        static Dictionary<string, Type> types;

        // Reads every *.json in assetsPath (default Application.dataPath). Call after Engine.Reset().
        public static void Load(string assetsPath = null)
        {
            named.Clear(); blanks.Clear(); pending.Clear(); written.Clear();
            types = null;
            var built = new List<GameObject>();
            var assets = new List<Object>();
            var scene = new List<GameObject>();
            var parents = new List<(GameObject go, string parent, string where)>();
            foreach (var path in Directory.GetFiles(assetsPath ?? Application.dataPath, "*.json").OrderBy(p => p, StringComparer.Ordinal))
            {
                string file = Path.GetFileName(path);
                JsonDocument doc;
                try { doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
                catch (Exception e) { Error(file, e.Message); continue; }
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    string where = file + ": " + p.Name;
                    if (named.ContainsKey(p.Name)) { Error(where, "a top-level object of this name already exists"); continue; }
                    if (p.Value.TryGetProperty("$type", out var tn))
                    {
                        var t = FindType(tn.GetString());
                        if (t == null || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) { Error(where, "unknown asset type " + tn); continue; }
                        var a = (Object)Object.New(t);
                        a.name = p.Name;
                        named[p.Name] = a;
                        assets.Add(a);
                        pending.Add((a, p.Value, where));
                        continue;
                    }
                    var go = Build(p.Name, p.Value, null, where, built);
                    named[p.Name] = go;
                    if (file.StartsWith("scene")) scene.Add(go);
                    if (p.Value.TryGetProperty("$parent", out var pn)) parents.Add((go, pn.GetString(), where));
                }
            }
            foreach (var (go, parent, where) in parents)
            {
                if (!named.TryGetValue(parent, out var po) || !(po is GameObject pgo)) { Error(where, "no top-level object named " + parent); continue; }
                go.transform.SetParent(pgo.transform, false);
                scene.Remove(go);
            }
            foreach (var (target, def, where) in pending) SetFields(target, def, where);
            foreach (var go in built)
                foreach (var c in go.components.ToArray())
                    if (!IsEngine(c.GetType())) Fill(c, go, 0);
            foreach (var a in assets) Fill(a, null, 0);
            Engine.AddToScene(scene.ToArray());
        }

        // A loaded prefab, scene object or asset by its top-level name (or a blank made for "@Name"); null if none.
        public static Object Get(string name) =>
            named.TryGetValue(name, out var o) ? o : blanks.FirstOrDefault(b => b.Key.Item2 == name).Value;

        static void Error(string where, string message) => Debug.LogError(where + ": " + message);

        static GameObject Build(string name, JsonElement def, Transform parent, string where, List<GameObject> built)
        {
            var go = Engine.CreatePrefab(name);
            if (parent != null) go.transform.SetParent(parent, false);
            built.Add(go);
            var listed = new List<Component>();
            foreach (var p in def.EnumerateObject())
                switch (p.Name)
                {
                    case "$components":
                        foreach (var c in p.Value.EnumerateObject())
                        {
                            var t = FindType(c.Name);
                            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Error(where, "unknown component type " + c.Name); continue; }
                            var comp = t == typeof(Transform) ? go.transform
                                : go.components.FirstOrDefault(x => x.GetType() == t && !listed.Contains(x)) ?? go.AddComponent(t);
                            listed.Add(comp);
                            pending.Add((comp, c.Value, where + " " + c.Name));
                        }
                        break;
                    case "$children":
                        foreach (var c in p.Value.EnumerateObject()) Build(c.Name, c.Value, go.transform, where + "/" + c.Name, built);
                        break;
                    case "$active": go.SetActive(p.Value.GetBoolean()); break;
                    case "$tag": go.tag = p.Value.GetString(); break;
                    case "$parent": break;
                    default: Error(where, "unknown key " + p.Name); break;
                }
            return go;
        }

        // ---- fields ----

        static bool IsEngine(Type t) => (t.Namespace ?? "").StartsWith("UnityEngine") && t.Assembly == typeof(Object).Assembly;

        // Serialised fields by name; for engine types also public properties (set through their m_Name field if any).
        static Dictionary<string, MemberInfo> Members(Type type)
        {
            if (members.TryGetValue(type, out var d)) return d;
            d = new Dictionary<string, MemberInfo>();
            foreach (var f in Serialization.Fields(type)) d.TryAdd(f.Name, f);
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0 && IsEngine(p.DeclaringType))
                    d.TryAdd(p.Name, d.GetValueOrDefault("m_" + char.ToUpperInvariant(p.Name[0]) + p.Name.Substring(1)) ?? p);
            return members[type] = d;
        }

        static void SetFields(object target, JsonElement def, string where)
        {
            if (target is Transform tr) target = tr.gameObject.transform;
            var ms = Members(target.GetType());
            foreach (var p in def.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                if (!ms.TryGetValue(p.Name, out var m)) { Error(where, "unknown field " + p.Name); continue; }
                try
                {
                    var f = m as FieldInfo;
                    var pi = m as PropertyInfo;
                    var v = Value(p.Value, f?.FieldType ?? pi.PropertyType, f != null ? f.GetValue(target) : pi.GetValue(target), where + "." + p.Name);
                    if (f != null) f.SetValue(target, v); else pi.SetValue(target, v);
                    (written.TryGetValue(target, out var w) ? w : written[target] = new HashSet<string>()).Add(p.Name);
                }
                catch (Exception e) { Error(where + "." + p.Name, e.InnerException?.Message ?? e.Message); }
            }
        }

        static object Value(JsonElement v, Type t, object old, string where)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (UnityEventBase)(old ?? Object.New(t));
                foreach (var c in v.EnumerateArray()) AddCall(ev, c, where);
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var s = v.GetString();
                if (!s.StartsWith("@")) throw new FormatException("a reference is written \"@Name\"");
                return Resolve(s, t, where);
            }
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (t.IsArray || list)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select((e, i) => Value(e, et, null, where + "[" + i + "]")).ToArray();
                IList r = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++) if (t.IsArray) r[i] = items[i]; else r.Add(items[i]);
                return r;
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                int n = v.GetArrayLength();
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == n && c.GetParameters().All(q => q.ParameterType.IsPrimitive));
                if (ctor == null) throw new FormatException(t.Name + " is not written as " + n + " numbers");
                var ps = ctor.GetParameters();
                return ctor.Invoke(v.EnumerateArray().Select((e, i) => Convert.ChangeType(e.GetDouble(), ps[i].ParameterType, CultureInfo.InvariantCulture)).ToArray());
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                var o = old ?? Object.New(t);
                SetFields(o, v, where);
                return o;
            }
            throw new FormatException("a " + v.ValueKind + " is no " + t.Name);
        }

        // "@Name/Child/Sub" as the field's type wants it: the GameObject, a component on it, or the asset.
        static Object Resolve(string reference, Type t, string where)
        {
            var path = reference.Substring(1).Split('/');
            named.TryGetValue(path[0], out var o);
            bool blank = t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material);
            if (o is GameObject go)
            {
                for (int i = 1; i < path.Length && go != null; i++)
                    go = go.transform.Cast<Transform>().Select(c => c.gameObject).FirstOrDefault(c => c.name == path[i]);
                if (go == null) { Error(where, "no object " + reference); return null; }
                if (t.IsInstanceOfType(go)) return go;
                if (typeof(Component).IsAssignableFrom(t))
                    return go.GetComponent(t) ?? Fail(where, reference + " has no " + t.Name);
            }
            else if (o != null && path.Length == 1 && t.IsInstanceOfType(o)) return o;
            if (blank && path.Length == 1) return Blank(t, path[0], true);
            return Fail(where, o == null ? "nothing named " + reference : reference + " is no " + t.Name);
        }

        static Object Fail(string where, string message) { Error(where, message); return null; }

        static Object Blank(Type t, string name, bool cached)
        {
            if (cached && blanks.TryGetValue((t, name), out var b)) return b;
            b = t == typeof(Sprite) ? Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f))
                : t == typeof(AudioClip) ? AudioClip.Create(name, 44100, 1, 44100, false) : new Material();
            b.name = name;
            if (cached) blanks[(t, name)] = b;
            return b;
        }

        // A persistent call: "@Path.Method" or { "@Path.Method": argument }.
        static void AddCall(UnityEventBase ev, JsonElement call, string where)
        {
            Type arg0 = null;
            for (var b = ev.GetType(); b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(UnityEvent<>)) arg0 = b.GetGenericArguments()[0];
            JsonElement arg = default;
            string key = call.ValueKind == JsonValueKind.Object ? call.EnumerateObject().First().Name : call.GetString();
            if (call.ValueKind == JsonValueKind.Object) arg = call.EnumerateObject().First().Value;
            bool given = arg.ValueKind != JsonValueKind.Undefined;
            int dot = key.LastIndexOf('.');
            if (!key.StartsWith("@") || dot < 0) { Error(where, "a call is written \"@Name.Method\""); return; }
            if (!(Resolve(key.Substring(0, dot), typeof(GameObject), where) is GameObject go)) return;
            string name = key.Substring(dot + 1);
            foreach (var target in go.components.Prepend<object>(go))
            {
                var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == name).FirstOrDefault(x =>
                    x.GetParameters().Length == (given ? 1 : 0) || !given && arg0 != null && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsAssignableFrom(arg0));
                if (m == null) continue;
                var wired = new PersistentCall { target = (Object)target, methodName = name, hasArgument = given };
                if (given && Value(arg, m.GetParameters()[0].ParameterType, null, where) is Object o) wired.objectArgument = o;
                else if (given) wired.stringArgument = arg.ValueKind == JsonValueKind.String ? arg.GetString() : arg.GetRawText();
                ev.persistentCalls.Add(wired);
                return;
            }
            Error(where, "no method " + name + " for this call on " + key.Substring(0, dot));
        }


        // ---- what Unity leaves in unset fields, and placeholders for engine-typed ones ----

        static void Fill(object o, GameObject host, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Serialization.Fields(o.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null && !(written.TryGetValue(o, out var w) && w.Contains(f.Name)))
                {
                    if (typeof(Object).IsAssignableFrom(t))
                        v = f.IsDefined(typeof(HideInInspector)) || !IsEngine(t) ? null : Placeholder(t, f.Name, host);
                    else v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Object.New(t);
                    if (v != null) f.SetValue(o, v);
                }
                if (v == null || v is Object || v is string || t.IsPrimitive || t.IsEnum || IsEngine(v.GetType())) continue;
                if (v is IList l)
                {
                    foreach (var e in l)
                        if (e != null && !(e is Object) && !(e is string) && !e.GetType().IsPrimitive && !e.GetType().IsEnum && !IsEngine(e.GetType())) Fill(e, host, depth + 1);
                    continue;
                }
                Fill(v, host, depth + 1);
                if (t.IsValueType) f.SetValue(o, v);
            }
        }

        static Object Placeholder(Type t, string name, GameObject host)
        {
            if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material)) return Blank(t, name, false);
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return null;
            var go = Engine.CreatePrefab(name);
            if (host != null) go.transform.SetParent(host.transform, false);
            if (t == typeof(GameObject)) return go;
            if (t.IsAbstract) t = t.Assembly.GetTypes().First(x => t.IsAssignableFrom(x) && !x.IsAbstract);
            return go.GetComponent(t) ?? go.AddComponent(t);
        }

        // ---- types by simple name, over the loaded assemblies and those they reference ----

        static Type FindType(string name)
        {
            if (types == null)
            {
                static bool Skip(string n) => n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib";
                var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !Skip(a.GetName().Name)).ToList();
                foreach (var a in asms.ToArray())
                    foreach (var r in a.GetReferencedAssemblies())
                        if (!Skip(r.Name) && asms.All(x => x.GetName().Name != r.Name))
                            try { asms.Add(Assembly.Load(r)); } catch (Exception) { }
                types = new Dictionary<string, Type>();
                foreach (var t in asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .Where(t => typeof(Object).IsAssignableFrom(t) && !t.IsGenericTypeDefinition)
                    .OrderBy(t => (t.Namespace == null ? 0 : 1) + (t.IsNested ? 2 : 0)))
                { types.TryAdd(t.Name, t); types.TryAdd(t.FullName, t); }
            }
            return types.GetValueOrDefault(name);
        }
    }
}
