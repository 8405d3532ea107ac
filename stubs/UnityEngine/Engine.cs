// Stand-in for Unity's player loop: the host drives frames on virtual time through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly List<Object> destroyQueue = new();
        static List<Action> later = new();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        // True once Application.Quit has sent OnApplicationQuit to every behaviour.
        public static bool QuitRequested { get; internal set; }

        // Empties the scene (objects become null, no callbacks), time and frameCount to 0, forgets
        // pending coroutines, destroys and Later actions, clears Input, reloads PlayerPrefs from disk.
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) Mark(r);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); later.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            Input.mousePosition = Vector3.zero;
            EventSystems.EventSystem.current = null;
            PlayerPrefs.Load();
        }

        // One frame: Later actions, Start, Update, coroutines, LateUpdate, end-of-frame coroutines,
        // pending destroys, then the frame's Input is cleared.
        public static void Step(float deltaTime = 1 / 30f)
        {
            Time.Advance(deltaTime);
            behaviours.RemoveAll(b => b.destroyed);
            var actions = later; later = new();
            foreach (var a in actions) Try(a);
            // Start, Update and LateUpdate reach behaviours in the order they first woke, since
            // Awaken appends to behaviours; Unity leaves that order unspecified unless a script
            // execution order is set.
            for (int i = 0; i < behaviours.Count; i++)
            {
                var mb = behaviours[i];
                if (!mb.started && Ready(mb)) { mb.started = true; Call(mb, "Start"); }
            }
            // Only behaviours already enabled when the updates begin: one enabled by another's Update
            // (a popup opened by a key press) gets its first Update next frame, and does not see the same key.
            foreach (var mb in behaviours.Where(b => b.started && Ready(b)).ToArray()) if (Ready(mb)) Call(mb, "Update");
            Tick(false);
            foreach (var mb in behaviours.ToArray()) if (mb.started && Ready(mb)) Call(mb, "LateUpdate");
            Tick(true);
            for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        // Runs frames of `step` seconds until `seconds` of game time have passed.
        public static void Run(float seconds, float step = 1 / 30f)
        {
            for (int n = Math.Max(1, (int)Math.Round(seconds / step)); n > 0 && !QuitRequested; n--) Step(step);
        }

        // Runs the action at the start of the next frame.
        public static void Later(Action action) => later.Add(action);

        // Sends OnApplicationPause(paused) to every active behaviour.
        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        // A GameObject outside the scene (a prefab or asset): no lifecycle, not found by FindObjectOfType.
        public static GameObject CreatePrefab(string name) => new GameObject(name, typeof(Transform), true);

        // Moves objects made with CreatePrefab into the scene, as a scene load does: all become scene
        // objects first, then Awake/OnEnable run on the active ones in hierarchy order.
        public static void AddToScene(params GameObject[] objects)
        {
            foreach (var go in objects) { go.isAsset = false; if (go.transform.parent is null && !roots.Contains(go)) roots.Add(go); }
            foreach (var go in objects) EnterScene(go);
        }

        internal static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            QuitRequested = true;
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (Object.Alive(mb) && mb.gameObject.activeInHierarchy) Call(mb, message, arg);
        }

        static bool Ready(MonoBehaviour mb) => Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.InScene;

        static void Try(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- lifecycle ----

        internal static void EnterScene(GameObject go) { if (go.activeInHierarchy) Activate(go); }

        internal static void Activate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (go.activeInHierarchy) Awaken(mb);
            foreach (Transform ch in go.transform)
                if (ch.gameObject.activeInHierarchy) Activate(ch.gameObject);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awakened) { mb.awakened = true; behaviours.Add(mb); Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledState && Object.Alive(mb) && mb.gameObject.activeInHierarchy) { mb.enabledState = true; Call(mb, "OnEnable"); }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(c => c.owner == mb);
                if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
            }
            foreach (Transform ch in go.transform)
                if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
        }

        internal static void SetEnabled(MonoBehaviour mb, bool on)
        {
            if (on != mb.enabledState) { mb.enabledState = on; Call(mb, on ? "OnEnable" : "OnDisable"); }
        }

        internal static void QueueDestroy(Object o) => destroyQueue.Add(o);

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    bool scene = go.InScene;
                    if (scene && go.activeInHierarchy) Deactivate(go);
                    if (scene) Destroyed(go);
                    if (go.transform.parent is null) roots.Remove(go); else go.transform.parent.children.Remove(go.transform);
                    Mark(go);
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(k => k.owner == mb);
                        if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
                        if (mb.awakened) Call(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void Destroyed(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(k => k.owner == mb);
                if (mb.awakened) Call(mb, "OnDestroy");
            }
            foreach (Transform ch in go.transform) Destroyed(ch.gameObject);
        }

        static void Mark(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (Transform ch in go.transform) Mark(ch.gameObject);
        }

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive = false)
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (!go.activeInHierarchy && !includeInactive) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && Object.Alive(c)) yield return c;
                for (int i = go.transform.childCount - 1; i >= 0; i--) stack.Push(go.transform.GetChild(i).gameObject);
            }
        }

        // ---- message calls: methods found by name, private ones and base-class ones too ----

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var ms)) return ms;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(b => b.GetBaseDefinition() == m.GetBaseDefinition())));
            return methods[(type, name)] = list.ToArray();
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArg = false)
        {
            var ms = Methods(type, name);
            return ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
        }

        static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var key = (mb.GetType(), name);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = Methods(key.Item1, name).FirstOrDefault(x => x.GetParameters().Length == 0 || name == "OnApplicationPause");
            if (m != null) Call(mb, m, arg);
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update included, while Unity does this only for messages that may be coroutines,
                // such as Start, and logs an error for an Update that is one.
                if (r is IEnumerator e && Object.Alive(mb)) mb.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine is null"); return null; }
            if (!mb.gameObject.activeInHierarchy || !mb.gameObject.InScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (which(c)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    // Coroutines waiting on this one go on in the same frame, as in Unity.
                    foreach (var k in coroutines.ToArray())
                        if (!k.done && k.wait == c) { k.wait = null; Advance(k); }
                    return;
                }
                var y = top.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction)) { c.stack.Push(inner); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.now + w.seconds;
                return;
            }
        }

        static void Tick(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool eof = c.wait is WaitForEndOfFrame;
                if (eof != endOfFrame || !eof && c.waitFrame >= Time.frameCount) continue;
                bool ready = c.wait switch
                {
                    WaitForSeconds => Time.now + 1e-5 >= c.resumeAt,
                    Coroutine other => other.done,
                    AsyncOperation op => op.isDone,
                    CustomYieldInstruction ci => !ci.keepWaiting,
                    _ => true
                };
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        internal static double now, real;
        public static float time => (float)now;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset() { now = real = 0; deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Neither dt nor deltaTime is capped here, unlike Unity, which limits a frame's delta
            // by Time.maximumDeltaTime; a host step of 1 second with timeScale 2 gives deltaTime 2
            // and moves time by 2.
            deltaTime = dt * timeScale;
            now += deltaTime;
            real += dt;
            frameCount++;
        }
    }
}
