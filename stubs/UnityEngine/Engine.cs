// Part of the stand-in for the Unity engine: the frame loop, messages, scenes, wiring and the player's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Simulates Unity's loop without rendering, physics, LateUpdate or real input. Each
    /// EnginePlayer.Frame sends Start and then Update by reflection, resumes coroutines, carries
    /// out queued destroys and then queued scene loads. A scene is a MonoBehaviour type named like
    /// the scene, added to a root object. Inspector references are made by filling empty serialized
    /// fields with child objects named after them. EnginePlayer taps, drags and reads the screen by
    /// slash-separated object paths instead of touches.
    /// </summary>
    internal sealed class SceneRec
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded = true, unloading;
        public SceneRec(string name) { this.name = name; }
    }

    internal static class Engine
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAsm = typeof(Object).Assembly;
        internal static readonly List<SceneRec> scenes = new List<SceneRec> { new SceneRec("Untitled") };
        internal static readonly SceneRec ddol = new SceneRec("DontDestroyOnLoad");
        internal static SceneRec active = scenes[0];
        internal static int frameCount;
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(string name, Type type, bool additive, AsyncOperation op, SceneRec unload)> requests = new List<(string, Type, bool, AsyncOperation, SceneRec)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Assembly, bool> gameAsms = new Dictionary<Assembly, bool>();
        static bool probed;

        internal static void Try(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        // Messages

        internal static void Send(MonoBehaviour b, string msg, params object[] args)
        {
            var key = (b.GetType(), msg);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(All).FirstOrDefault(x => x.Name == msg && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return;
            // Any message that returns an IEnumerator is run as a coroutine, including Awake and
            // Update, which Unity does not allow to be coroutines.
            Try(() => { if (m.Invoke(b, args.Length == 0 ? null : args) is IEnumerator e) b.StartCoroutine(e); });
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (!b.awakened) { b.awakened = true; Send(b, "Awake"); }
            if (!b.enabledNow && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { b.enabledNow = true; Send(b, "OnEnable"); }
        }

        internal static void Deactivate(MonoBehaviour b)
        {
            if (b.enabledNow) { b.enabledNow = false; Send(b, "OnDisable"); }
        }

        internal static void Propagate(GameObject g, bool nowActive)
        {
            if (g.destroyed || g.activeInHierarchy != nowActive) return;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (nowActive) Activate(b);
                else { Deactivate(b); foreach (var c in coroutines) if (c.owner == b) c.done = true; }
            }
            foreach (var t in g.transform.children.ToArray()) if (t.gameObject.active) Propagate(t.gameObject, nowActive);
        }

        // Objects

        internal static bool IsGameType(Type t) => IsGameAsm(t.Assembly);

        static bool IsGameAsm(Assembly a)
        {
            if (!gameAsms.TryGetValue(a, out var game))
                gameAsms[a] = game = a != engineAsm && !a.IsDynamic && a.GetReferencedAssemblies().Any(n => n.Name == engineAsm.GetName().Name);
            return game;
        }

        static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToArray().SelectMany(t => Tree(t.gameObject)));

        internal static IEnumerable<SceneRec> LoadedScenes => scenes.Concat(new[] { ddol });

        internal static List<GameObject> AllObjects() =>
            LoadedScenes.SelectMany(s => s.roots.ToArray()).SelectMany(Tree).ToList();

        internal static List<MonoBehaviour> Behaviours() =>
            AllObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (g is T t) return t;
                foreach (var c in g.components) if (c is T tc && !c.destroyed) return tc;
            }
            return null;
        }

        internal static void Destroy(Object o)
        {
            if (!(o is null) && !o.destroyed && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var tree = Tree(g).ToList();
                foreach (var x in tree) foreach (var b in x.components.OfType<MonoBehaviour>().ToArray()) Deactivate(b);
                foreach (var x in tree) foreach (var b in x.components.OfType<MonoBehaviour>().ToArray()) if (b.awakened) Send(b, "OnDestroy");
                foreach (var x in tree) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
                var p = g.transform._parent;
                if (p is null) g.scene?.roots.Remove(g); else p.children.Remove(g.transform);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour b) { Deactivate(b); if (b.awakened) Send(b, "OnDestroy"); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(o is Transform)) o.destroyed = true;
        }

        internal static void KeepOnLoad(Object o)
        {
            var g = (o as GameObject ?? (o as Component)?.gameObject)?.root;
            if (g is null || g.scene == null || g.scene == ddol) return;
            g.scene.roots.Remove(g);
            g.scene = ddol;
            ddol.roots.Add(g);
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject g) return (T)(object)Clone(g, null, g.name + "(Clone)");
            throw new ArgumentException("The stand-in only instantiates GameObjects");
        }

        static GameObject Clone(GameObject g, Transform parent, string name)
        {
            var copy = new GameObject(name) { active = false };
            if (parent != null) copy.transform.SetParent(parent, false);
            RectTransform from = (RectTransform)g.transform, to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition; to.localScale = from.localScale; to.localEulerAngles = from.localEulerAngles;
            to.anchorMin = from.anchorMin; to.anchorMax = from.anchorMax; to.pivot = from.pivot; to.sizeDelta = from.sizeDelta;
            foreach (var t in from.children.ToArray()) Clone(t.gameObject, to, t.name);
            // Components are added fresh, without their field values, whereas Unity's Instantiate
            // copies serialized fields.
            foreach (var c in g.components.Skip(1).ToArray()) copy.AddComponent(c.GetType());
            if (parent == null) copy.SetActive(g.active);
            else copy.active = g.active;
            return copy;
        }

        // Wiring: stands for what the inspector holds.

        internal static void Wire(Component c) => Wire(c, c.gameObject, 0);

        static void Wire(object target, GameObject owner, int depth)
        {
            if (depth > 7) return;
            var chain = new List<Type>();
            for (var t = target.GetType(); t != null && IsGameType(t); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(target) != null) continue;
                    string key = t.Name + "." + f.Name;
                    if (SceneTable.Empty.Contains(key)) continue;
                    object v;
                    if (f.FieldType.IsArray)
                    {
                        var et = f.FieldType.GetElementType();
                        var n = SceneTable.Arrays.TryGetValue(key, out var spec) ? spec.length : 0;
                        var arr = Array.CreateInstance(et, n);
                        // Array elements are children named by formatting the table's pattern with
                        // the index plus its first number; for example a pattern "Slot{0}" with
                        // first 1 and length 3 gives Slot1, Slot2 and Slot3.
                        for (int i = 0; i < n; i++) arr.SetValue(Part(owner, string.Format(spec.name, i + spec.first), et, key, depth), i);
                        v = arr;
                    }
                    else v = Part(owner, f.Name, f.FieldType, key, depth);
                    if (v != null) f.SetValue(target, v);
                }
        }

        static object Part(GameObject owner, string name, Type type, string key, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var child = Child(owner, name, SceneTable.Hidden.Contains(key) || key.Contains(".Debug_"));
                return type == typeof(GameObject) ? child : (object)child.GetComponent(type);
            }
            if (type.IsClass && !type.IsAbstract && IsGameType(type) && !typeof(Object).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var o = Activator.CreateInstance(type);
                Wire(o, owner, depth + 1);
                return o;
            }
            return null;
        }

        internal static GameObject Child(GameObject owner, string name, bool hidden = false)
        {
            foreach (var t in owner.transform.children) if (t.name == name) return t.gameObject;
            var g = new GameObject(name) { active = !hidden };
            g.transform.SetParent(owner.transform, false);
            return g;
        }

        // Scenes

        internal static Type FindGameType(string name, Type baseType)
        {
            Type Search() => AppDomain.CurrentDomain.GetAssemblies().Where(IsGameAsm)
                .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && baseType.IsAssignableFrom(t) && !t.IsAbstract);
            var found = Search();
            if (found == null && !probed)
            {
                probed = true;
                foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(f)); } catch (Exception) { }
                found = Search();
            }
            return found;
        }

        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            var type = FindGameType(name, typeof(MonoBehaviour));
            if (type == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            requests.Add((name, type, additive, op, null));
            return op;
        }

        internal static AsyncOperation RequestUnload(string name)
        {
            var s = scenes.FirstOrDefault(x => x.name == name && x.loaded);
            if (s == null) throw new ArgumentException("Scene to unload is invalid");
            if (s.unloading) return null;
            s.unloading = true;
            var op = new AsyncOperation();
            requests.Add((name, null, true, op, s));
            return op;
        }

        static void DestroyScene(SceneRec s)
        {
            foreach (var g in s.roots.ToArray()) DestroyNow(g);
            s.loaded = false;
            scenes.Remove(s);
        }

        static void Build(string name, Type type, bool additive)
        {
            if (!additive) foreach (var s in scenes.ToArray()) DestroyScene(s);
            var scene = new SceneRec(name);
            scenes.Add(scene);
            if (!additive) active = scene;
            var root = new GameObject(name, scene) { active = false };
            root.AddComponent(type);
            if (SceneTable.Placed.TryGetValue(name, out var placed))
                foreach (var (child, typeName, field, value) in placed)
                {
                    var c = Child(root, child).AddComponent(FindGameType(typeName, typeof(Component)));
                    if (field != null) c.GetType().GetField(field).SetValue(c, value);
                }
            root.SetActive(true);
        }

        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0) { var o = toDestroy[0]; toDestroy.RemoveAt(0); DestroyNow(o); }
        }

        // Frame

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); c.done = c.stack.Count == 0; continue; }
                if (top.Current is IEnumerator inner && !(inner is CustomYieldInstruction)) { c.stack.Push(inner); continue; }
                c.wait = top.Current;
                c.frame = frameCount;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForEndOfFrame) return true;
            if (c.frame >= frameCount) return false;
            if (c.wait is CustomYieldInstruction y) return !y.keepWaiting;
            if (c.wait is AsyncOperation a) return a.isDone;
            if (c.wait is Coroutine o) return o.done;
            return true;
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Frame(float dt)
        {
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.realtimeSinceStartup += dt;
            var behaviours = Behaviours();
            foreach (var b in behaviours) if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in behaviours) if (b.started && Live(b)) Send(b, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            ProcessDestroys();
            var todo = requests.ToArray();
            requests.Clear();
            foreach (var r in todo)
            {
                if (r.unload != null)
                {
                    if (r.unload.loaded) DestroyScene(r.unload);
                    // Unlike Unity, where an asynchronous load may take several frames, a load or
                    // unload requested before this point finishes at the end of this same Frame
                    // call, after the frame's destroys.
                    if (active == r.unload) active = scenes.LastOrDefault() ?? NewDefault();
                }
                else Build(r.name, r.type, r.additive);
                r.op.Finish();
                ProcessDestroys();
            }
            // The tap flags last for one Frame only, so a Tap is seen by the Update calls of the
            // next Frame and then cleared.
            Input.down = Input.held = false;
        }

        static SceneRec NewDefault()
        {
            var s = new SceneRec("Untitled");
            scenes.Add(s);
            return s;
        }

        /// <summary>
        /// No OnApplicationQuit is sent as in Unity; objects only get OnDisable and OnDestroy
        /// before all scenes are dropped and a fresh Untitled scene is made.
        /// </summary>
        internal static void Quit()
        {
            foreach (var s in LoadedScenes.ToArray()) foreach (var g in s.roots.ToArray()) DestroyNow(g);
            scenes.Clear();
            ddol.roots.Clear();
            active = NewDefault();
            toDestroy.Clear();
            requests.Clear();
            coroutines.Clear();
            PlayerPrefs.Save();
        }

        // Player's view

        internal static GameObject Find(string path, int nth)
        {
            var parts = path.Split('/');
            foreach (var g in AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                var t = g.transform;
                int i = parts.Length - 1;
                // The path is matched from the object's own name upward, so "Panel/Button" matches
                // any Button whose parent is Panel, not only one under a root; nth counts such
                // matches among active objects in scene order.
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0 && --nth == 0) return g;
            }
            return null;
        }

        internal static bool Blocked(GameObject g)
        {
            var systems = g.Scene?.roots.SelectMany(Tree).SelectMany(x => x.components.OfType<EventSystem>()).ToList();
            // A scene with no EventSystem at all lets taps through, unlike Unity, where UI input
            // needs one; only a scene whose EventSystems are all inactive or disabled blocks them.
            return systems != null && systems.Count > 0 && !systems.Any(e => e.isActiveAndEnabled);
        }

        internal static void Handle<T>(GameObject g, Action<T> call)
        {
            foreach (var h in g.components.OfType<T>().ToArray())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) Try(() => call(h));
        }

        internal static PointerEventData Pointer(GameObject g)
        {
            var p = g.transform.position;
            // An object at world position (0,0) is pressed at screen point (540,960), half of the
            // fixed 1080 by 1920 screen.
            var at = new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f);
            return new PointerEventData(null) { position = at, pressPosition = at };
        }

        static string Num(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);

        internal static string Describe()
        {
            var sb = new StringBuilder();
            foreach (var s in LoadedScenes)
            {
                var roots = s.roots.Where(r => r.active && !r.name.StartsWith("~")).ToList();
                if ((s == ddol || s.name == "Untitled") && roots.Count == 0) continue;
                sb.Append("== ").Append(s.name).Append('\n');
                foreach (var r in roots) Describe(sb, r, 0);
            }
            var bgm = AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<AudioSource>())
                .FirstOrDefault(a => a.isPlaying && a.loop && a.enabled);
            sb.Append("BGM: ").Append(bgm == null ? "none" : bgm.clip.name + (bgm.mute ? " (muted)" : "")).Append('\n');
            return sb.ToString();
        }

        static void Describe(StringBuilder sb, GameObject g, int depth)
        {
            if (!g.active || g.name.StartsWith("~")) return;
            var rt = (RectTransform)g.transform;
            sb.Append(' ', depth * 2).Append(g.name).Append(" [").Append(Num(rt.sizeDelta.x)).Append('x').Append(Num(rt.sizeDelta.y)).Append(']');
            foreach (var c in g.components)
            {
                if (c is Text t) sb.Append(" \"").Append((t.text ?? "").Replace("\n", "\\n")).Append('"');
                if (c is Button b) sb.Append(b.interactable ? " (on)" : " (off)");
                if (c is Image i) sb.Append(" <").Append(i.sprite == null ? "none" : i.sprite.name).Append('>');
            }
            sb.Append('\n');
            foreach (var t in g.transform.children) Describe(sb, t.gameObject, depth + 1);
        }
    }

    public static class EnginePlayer
    {
        public static void Frame(float deltaTime) => Engine.Frame(deltaTime);

        public static GameObject Find(string path, int nth = 1) => Engine.Find(path, nth);

        public static bool Tap(string path, int nth = 1)
        {
            var g = Engine.Find(path, nth);
            if (g == null) return false;
            Input.down = Input.held = true;
            // Input flags stay set even when the tap is blocked, and no pointer-up event is ever
            // sent.
            if (Engine.Blocked(g)) return false;
            var data = Engine.Pointer(g);
            Engine.Handle<IPointerDownHandler>(g, h => h.OnPointerDown(data));
            Engine.Handle<IPointerClickHandler>(g, h => h.OnPointerClick(data));
            return true;
        }

        public static bool PointerEnter(string path, int nth = 1)
        {
            var g = Engine.Find(path, nth);
            if (g == null) return false;
            Input.held = true;
            if (Engine.Blocked(g)) return false;
            var data = Engine.Pointer(g);
            Engine.Handle<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
            return true;
        }

        public static bool Drag(string path, Vector2 from, Vector2 to, int steps, float deltaTime)
        {
            var g = Engine.Find(path, 1);
            if (g == null || Engine.Blocked(g)) return false;
            var data = new PointerEventData(null) { position = from, pressPosition = from };
            Input.held = true;
            Engine.Handle<IBeginDragHandler>(g, h => h.OnBeginDrag(data));
            // Each step runs one Frame; with steps 4 the pointer moves to 25, 50, 75 and 100
            // percent of the way, and with steps 0 only begin and end are sent.
            for (int i = 1; i <= steps; i++)
            {
                data.position = Vector2.Lerp(from, to, (float)i / steps);
                Input.held = true;
                Engine.Handle<IDragHandler>(g, h => h.OnDrag(data));
                Engine.Frame(deltaTime);
            }
            data.position = to;
            Engine.Handle<IEndDragHandler>(g, h => h.OnEndDrag(data));
            return true;
        }

        public static void Pause(bool paused)
        {
            foreach (var b in Engine.Behaviours())
                if (b.awakened && !b.destroyed) Engine.Send(b, "OnApplicationPause", paused);
        }

        public static void Quit() => Engine.Quit();

        public static string DescribeScreen() => Engine.Describe();
    }
}
