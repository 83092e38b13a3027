// Stand-in for the Unity engine's player loop, which is not available here: EngineHost steps frames by hand
// (Start, Update, coroutines, LateUpdate, end-of-frame, destroys, scene loads) and Engine holds the shared state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static int FrameCount => Time.frameCount;
        public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin", "persistent");
        public static string ResourcesPath { get; set; }
        public static string ActiveScene => Engine.activeScene;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> LoadedScenes = new List<string>();
        // The Resources folder's prefabs, which are not available here: what the host sets for a path (an asset made
        // by Resources.Load and completed) is what Resources.Load returns for it.
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static readonly List<string> Logs = new List<string>();
        public static bool LogToConsole { get; set; } = true;
        public static Vector3 MousePosition { get; set; }
        public static bool MouseButtonDown { get; set; }
        public static bool QuitRequested { get; set; }

        public static void Step(float deltaTime = 1f / 60) => Engine.Step(deltaTime);
        public static void RunFrames(int n, float deltaTime = 1f / 60) { for (int i = 0; i < n; i++) Engine.Step(deltaTime); }
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Engine.Step(deltaTime); }
            return condition();
        }
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void LoadScene(string name) => Engine.LoadSceneNow(name);
        public static void FillPlaceholders(GameObject root) => Placeholders.FillTree(root, 0);
        public static void Reset() => Engine.Reset();
        // Work in flight outside the frame loop (HTTP...): while any is pending, Step waits up to deltaTime of real time for it.
        public static void TrackTask(System.Threading.Tasks.Task task) { lock (Engine.pending) Engine.pending.Add(task); }
        // Taps the nth OnGUI button of that label drawn in the last frame; it reports the press in the next frame's OnGUI.
        // Taps, in the next OnGUI pass, the nth button drawn with that label.
        public static void TapGuiButton(string text, int nth = 0) => GUI.tap = (text, nth);
    }

    internal sealed class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }

    internal static class Engine
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<System.Threading.Tasks.Task> pending = new List<System.Threading.Tasks.Task>();
        internal static List<GameObject> building;
        internal static int assetMode;
        internal static string activeScene = "";
        internal static string pendingScene;

        internal static IEnumerable<GameObject> LiveObjects() { foreach (var g in sceneObjects.ToArray()) if (!g.destroyed) yield return g; }

        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            sceneObjects.Add(go);
            if (building != null) { go.deferred = true; building.Add(go); }
        }

        // ---- lifecycle ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(t, name)] = m;
        }
        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        internal static object Call(MonoBehaviour mb, string name) { var m = FindMethod(mb.GetType(), name); return m == null ? null : Call(mb, m); }

        internal static void Activate(GameObject go)
        {
            if (go.isAsset || go.deferred || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) AwakeEnable(mb);
            foreach (var ch in go.rt.children.ToArray()) Activate(ch.gameObject);
        }
        static void AwakeEnable(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; behaviours.Add(mb); Call(mb, "Awake"); }
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (mb.enabledField && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); QueueStart(mb); }
        }
        static void QueueStart(MonoBehaviour mb) { if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); } }
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                }
            foreach (var ch in go.rt.children.ToArray()) if (ch.gameObject.activeSelfField) Deactivate(ch.gameObject);
        }
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.isAsset || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go); else if (was && !now) Deactivate(go);
        }
        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfField == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfField = value;
            ActiveChanged(go, was);
        }
        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledField == value) return;
            b.enabledField = value;
            if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && !mb.go.isAsset && mb.go.activeInHierarchy)
            {
                if (value && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); QueueStart(mb); }
                else if (!value && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            }
        }
        internal static Component AddComponent(GameObject go, Type t)
        {
            if (t == typeof(Transform) || t == typeof(RectTransform)) return go.rt;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req.IsAbstract ? Placeholders.Concrete(req) : req);
            var c = CreateComponent(go, t);
            if (!go.deferred && !go.isAsset && go.activeInHierarchy && c is MonoBehaviour mb) AwakeEnable(mb);
            return c;
        }
        internal static Component CreateComponent(GameObject go, Type t)
        {
            var prev = Component.constructing;
            Component.constructing = go;
            try
            {
                var c = (Component)Activator.CreateInstance(t, true);
                c.go = go;
                go.components.Add(c);
                return c;
            }
            finally { Component.constructing = prev; }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t) => destroyQueue.Add((o, Time.time + t));
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            switch (o)
            {
                case GameObject go:
                    go.rt.parentT?.children.Remove(go.rt);
                    go.rt.parentT = null;
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }
        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, _ => true);
                invokes.RemoveAll(i => i.target == mb);
                if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            foreach (var ch in go.rt.children.ToArray()) DestroyTree(ch.gameObject);
            go.rt.destroyed = true;
            go.destroyed = true;
            if (!go.isAsset) sceneObjects.Remove(go);
        }

        // ---- find ----
        internal static IEnumerable<Object> FindAll(Type type, bool first)
        {
            foreach (var g in sceneObjects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                else foreach (var c in g.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static GameObject FindByPath(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var g in sceneObjects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                var t = g.rt.parentT;
                int i = parts.Length - 2;
                for (; i >= 0 && t != null && t.gameObject.name == parts[i]; i--) t = t.parentT;
                if (i < 0 && (!rooted || t == null)) return g;
            }
            return null;
        }
        internal static void SendMessage(GameObject go, string method, object value)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A message that no component answers is silently dropped here, whereas Unity's
                // SendMessage by default logs an error that it has no receiver.
                if (m != null) Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(src, map, pairs);
            foreach (var (a, b) in pairs) Cloner.CopyFields(a, b, map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.rt.SetParentSilently(parent, worldStays);
            if (pos.HasValue) root.rt.position = pos.Value;
            if (rot.HasValue) root.rt.rotation = rot.Value;
            Activate(root);
            return original is GameObject ? root : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false, false) { activeSelfField = src.activeSelfField, layer = src.layer, tag = src.tag };
            map[src] = dst; map[src.rt] = dst.rt;
            var s = src.rt; var d = dst.rt;
            d.lp = s.lp; d.lr = s.lr; d.ls = s.ls; d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.pivot = s.pivot; d.sizeDelta = s.sizeDelta;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = CreateComponent(dst, c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var ch in src.rt.children) if (!ch.destroyed) CloneTree(ch.gameObject, map, pairs).rt.AttachRaw(dst.rt);
            return dst;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || (!owner.go.isAsset && !owner.go.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = routine.GetType().Name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
        }
        static void Advance(Coroutine co)
        {
            co.wait = null; co.waitKind = 0;
            for (int guard = 0; ; guard++)
            {
                if (co.done) return;
                if (co.stack.Count == 0) { co.done = true; return; }
                if (guard > 100000) { co.waitKind = 1; co.waitFrame = Time.frameCount; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                bool waits;
                try { waits = SetWait(co, top.Current); }
                catch (Exception e) { co.done = true; Debug.LogException(e); return; } // a failing wait condition ends its coroutine
                if (waits) return;
            }
        }
        // waitKind: 1 next frame, 2 seconds, 3 end of frame, 4 condition object
        static bool SetWait(Coroutine co, object y)
        {
            co.waitFrame = Time.frameCount;
            switch (y)
            {
                case null: co.waitKind = 1; return true;
                case WaitForSeconds w: co.waitKind = 2; co.waitTime = Time.time + w.seconds; return true;
                // WaitForSecondsRealtime is timed against scaled Time.time, just like
                // WaitForSeconds, and its own keepWaiting is never consulted, unlike Unity, which
                // waits unscaled real time.
                case WaitForSecondsRealtime wr: co.waitKind = 2; co.waitTime = Time.time + wr.waitTime; return true;
                case WaitForEndOfFrame _: co.waitKind = 3; return true;
                case Coroutine c: if (c.done) return false; co.waitKind = 4; co.wait = y; return true;
                case CustomYieldInstruction cy: if (!cy.keepWaiting) return false; co.waitKind = 4; co.wait = y; return true;
                case AsyncOperation op: if (op.isDone) return false; co.waitKind = 4; co.wait = y; return true;
                case Networking.UnityWebRequest r when r.sent: if (r.isDone) return false; co.waitKind = 4; co.wait = y; return true;
                case IEnumerator e: co.stack.Push(e); return false;
                // WaitForFixedUpdate lands here along with any unrecognized value and resumes next
                // frame with the ordinary coroutines after Update, unlike Unity, which resumes it
                // after the next physics step.
                default: co.waitKind = 1; return true;
            }
        }
        static bool Ready(Coroutine co)
        {
            if (co.waitFrame >= Time.frameCount && co.waitKind != 4) return false;
            switch (co.waitKind)
            {
                case 1: return true;
                case 2: return Time.time >= co.waitTime;
                case 4:
                    switch (co.wait)
                    {
                        case Coroutine c: return c.done;
                        case CustomYieldInstruction cy: return co.waitFrame < Time.frameCount && !cy.keepWaiting;
                        case AsyncOperation op: return op.isDone;
                        case Networking.UnityWebRequest r: return r.isDone;
                    }
                    return true;
            }
            return false;
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || (!co.owner.go.isAsset && !co.owner.go.activeInHierarchy)) { co.done = true; continue; }
                bool ready;
                try { ready = endOfFrame ? co.waitKind == 3 : co.waitKind != 3 && Ready(co); }
                catch (Exception e) { co.done = true; Debug.LogException(e); continue; }
                if (ready) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });

        // ---- frame ----
        internal static void Step(float dt)
        {
            System.Threading.Tasks.Task[] waiting;
            lock (pending) { pending.RemoveAll(t => t.IsCompleted); waiting = pending.ToArray(); }
            if (waiting.Length > 0) System.Threading.Tasks.Task.WaitAny(waiting, TimeSpan.FromSeconds(Math.Max(dt, 0.001f)));
            Time.Advance(dt);
            Input.BeginFrame();
            for (int pass = 0; pass < 10 && startQueue.Count > 0; pass++)
            {
                var q = startQueue.ToArray();
                startQueue.Clear();
                foreach (var mb in q)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.onEnabled || !mb.go.activeInHierarchy) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            var live = behaviours.ToArray();
            // FixedUpdate runs exactly once per Step whatever deltaTime is, unlike Unity, which
            // runs it zero or more times per frame according to the fixed timestep.
            foreach (var mb in live) if (mb.started && mb.onEnabled && !mb.destroyed) { var m = FindMethod(mb.GetType(), "FixedUpdate"); if (m != null) Call(mb, m); }
            foreach (var mb in live) if (mb.started && mb.onEnabled && !mb.destroyed) { var m = FindMethod(mb.GetType(), "Update"); if (m != null) Call(mb, m); }
            RunCoroutines(false);
            foreach (var inv in invokes.ToArray())
            {
                if (inv.time > Time.time || !invokes.Contains(inv)) continue;
                if (inv.repeat >= 0) inv.time += Math.Max(inv.repeat, 1e-4f); else invokes.Remove(inv);
                if (!inv.target.destroyed && inv.target.isActiveAndEnabled) { var m = inv.target.GetType().GetMethod(inv.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); if (m != null) Call(inv.target, m); }
            }
            foreach (var mb in live) if (mb.started && mb.onEnabled && !mb.destroyed) { var m = FindMethod(mb.GetType(), "LateUpdate"); if (m != null) Call(mb, m); }
            GUI.seen = 0;
            // OnGUI is called once per frame here, unlike Unity, which calls it once for each GUI
            // event, at least for layout and repaint.
            foreach (var mb in live) if (mb.started && mb.onEnabled && !mb.destroyed) { var m = FindMethod(mb.GetType(), "OnGUI"); if (m != null) Call(mb, m); }
            GUI.tap = null;
            RunCoroutines(true);
            coroutines.RemoveAll(c => c.done);
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
        }

        // ---- scenes ----
        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with EngineHost.RegisterScene"); return; }
            pendingScene = name;
        }
        internal static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new InvalidOperationException("Scene '" + name + "' is not registered");
            foreach (var g in sceneObjects.ToArray())
                if (!g.destroyed && g.rt.parentT == null && !g.dontDestroy) DestroyNow(g);
            foreach (var g in sceneObjects.ToArray())
                if (!g.destroyed && !g.rt.root.gameObject.dontDestroy) DestroyNow(g);
            activeScene = name;
            EngineHost.LoadedScenes.Add(name);
            RunBuild(build);
            SceneManagement.SceneManager.RaiseLoaded(name);
        }
        internal static void RunBuild(Action build)
        {
            var outer = building;
            var list = building = new List<GameObject>();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = outer; }
            foreach (var g in list) if (!g.destroyed) Placeholders.FillComponents(g, 0);
            foreach (var g in list) g.deferred = false;
            foreach (var g in list) if (!g.destroyed) Activate(g);
        }

        internal static void Reset()
        {
            pendingScene = null;
            foreach (var g in sceneObjects.ToArray()) if (!g.destroyed && g.rt.parentT == null) DestroyNow(g);
            foreach (var g in sceneObjects.ToArray()) DestroyNow(g);
            sceneObjects.Clear(); behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); destroyQueue.Clear(); invokes.Clear(); scenes.Clear();
            activeScene = "";
            EngineHost.OpenedUrls.Clear(); EngineHost.LoadedScenes.Clear(); EngineHost.Exceptions.Clear(); EngineHost.Logs.Clear();
            EngineHost.MousePosition = Vector3.zero; EngineHost.MouseButtonDown = false;
            Time.ResetClock();
            PlayerPrefs.ClearCache();
            SceneManagement.SceneManager.ClearHandlers();
        }
    }

    internal static class TransformExt
    {
        internal static void SetParentSilently(this Transform t, Transform p, bool worldStays)
        {
            var go = t.gameObject;
            bool d = go.deferred; go.deferred = true;
            bool asset = go.isAsset; go.isAsset = true;
            t.SetParent(p, worldStays);
            go.isAsset = asset; go.deferred = d;
        }
    }
}
