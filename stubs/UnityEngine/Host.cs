// Stand-in for the Unity 4 engine (UnityEngine.dll): the player loop. This class is not Unity's: it is the
// host's part (what the Unity editor or player does): create scene objects and prefabs, register scene
// builders by name, set the screen and this frame's input, step frames, and reset everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<(Object target, float due)> doomed = new List<(Object, float)>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static List<(FieldInfo field, object value)> initialStatics;
        static int frame;
        static float fixedTime;
        internal static List<string> log = new List<string>(), openedURLs = new List<string>();
        internal static bool quit;

        public static IReadOnlyList<string> Log => log;
        public static List<string> Errors { get; } = new List<string>();
        public static IReadOnlyList<string> OpenedURLs => openedURLs;
        public static bool Quit => quit;

        // ---- building the scene (what Unity's scene and prefab files hold) ----
        public static GameObject Create(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            return go;
        }
        /// <summary>Adds a component as the scene file would: Unity's serializer leaves no script's public string null.</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            var c = Attach<T>(go);
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType == typeof(string) && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(c) == null) f.SetValue(c, "");
            return c;
        }
        internal static T Attach<T>(GameObject go) where T : Component
        {
            var c = Activator.CreateInstance<T>();
            c.owner = go;
            go.components.Add(c);
            return c;
        }
        /// <summary>Marks an object as a prefab: an asset outside the scene, only copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject go) { go.prefab = true; return go; }
        public static void Register(string scene, Action build) => scenes[scene] = build;
        public static void SetScreen(int width, int height) { Screen.w = width; Screen.h = height; }
        public static void SetWebPage(string url) { Application.webPlayer = url != null; Application.url = url ?? ""; }

        // ---- this frame's input ----
        /// <summary>A player touches only the screen: a point outside it is a host error and reaches nothing.</summary>
        static bool OnScreen(float x, float y)
        {
            if (x >= 0 && y >= 0 && x <= Screen.width && y <= Screen.height) return true;
            Error("a tap at (" + x + ", " + y + ") is outside the " + Screen.width + "x" + Screen.height + " screen");
            return false;
        }
        public static void Mouse(float x, float y, bool held)
        {
            if (!OnScreen(x, y)) return;
            Input.mouse = new Vector3(x, y, 0);
            if (held && !Input.held[0]) Input.pressed[0] = true;
            Input.held[0] = held;
        }
        public static void Touch(float x, float y, TouchPhase phase)
        {
            if (OnScreen(x, y)) Input.touchList = new[] { new Touch { pos = new Vector2(x, y), touchPhase = phase } };
        }
        public static void PressKey(string name) => Input.keysDown.Add(name);
        /// <summary>Where a world point shows on the screen, through the main camera.</summary>
        public static Vector3 ScreenPoint(Vector3 world)
        {
            var cam = Camera.main;
            var v = cam.transform.rotation.Inverse() * (world - cam.transform.position);
            // Only an orthographic projection is applied and the point's depth is dropped, unlike
            // Unity's Camera.WorldToScreenPoint, which also handles a perspective camera and
            // returns the depth in z.
            return new Vector3((v.x / (2 * cam.orthographicSize * cam.aspect) + 0.5f) * Screen.width, (v.y / (2 * cam.orthographicSize) + 0.5f) * Screen.height, 0);
        }
        /// <summary>A mouse press on the object's screen position, one frame, then the release, one frame.</summary>
        public static void Tap(GameObject go, float dt = 1 / 30f)
        {
            var p = ScreenPoint(go.transform.position);
            Mouse(p.x, p.y, true); Step(dt);
            Mouse(p.x, p.y, false); Step(dt);
        }

        // ---- the player loop ----
        public static void Run(float seconds, float dt = 1 / 30f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += dt) Step(dt);
        }

        public static void Step(float dt)
        {
            frame++;
            AwakeAll();
            float scaled = dt * Time.timeScale;
            for (Time.delta = Time.fixedDeltaTime; fixedTime + Time.fixedDeltaTime <= Time.now + scaled + 1e-6f; fixedTime += Time.fixedDeltaTime)
                Each(mb => Call(mb, "FixedUpdate", null, false));
            Time.now += scaled;
            Time.delta = scaled;
            // FixedUpdate has already run above in this frame, so a new script can get FixedUpdate
            // before its Start, unlike Unity, which calls Start first.
            Each(mb => { if (!mb.started) { mb.started = true; Call(mb, "Start", null, false); } });
            Each(mb => Call(mb, "Update", null, false));
            foreach (var inv in invokes.Where(i => i.due <= Time.now + 1e-5f).ToList())
            {
                invokes.Remove(inv);
                if (inv.target) Call(inv.target, inv.method, null, false);
            }
            foreach (var co in routines.ToArray())
                if (!co.done && Ready(co)) Advance(co);
            Each(mb => Call(mb, "LateUpdate", null, false));
            Each(mb => Call(mb, "OnGUI", null, false));
            foreach (var d in doomed.Where(d => d.due <= Time.now + 1e-5f).ToList()) { doomed.Remove(d); DestroyNow(d.target); }
            Array.Clear(Input.pressed);
            Input.keysDown.Clear();
            Input.touchList = new Touch[0];
        }

        static void Each(Action<MonoBehaviour> act)
        {
            foreach (var c in Live())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) act(mb);
        }

        internal static List<Component> Live()
        {
            var list = new List<Component>();
            foreach (var go in objects)
                if (go.activeInHierarchy) list.AddRange(go.components.Where(c => !c.destroyed));
            return list;
        }

        static void AwakeAll()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parentT == null) AwakeTree(go);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) { mb.awoken = true; Call(mb, "Awake", null, false); }
            foreach (var t in go.transform.children.ToArray()) AwakeTree(t.gameObject);
        }

        internal static void Load(string name, bool additive)
        {
            if (!scenes.TryGetValue(name, out var build)) { Error("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
            if (!additive)
                foreach (var go in objects.Where(o => o.transform.parentT == null && !o.keep && !o.prefab).ToList()) DestroyNow(go);
            build();
            AwakeAll();
        }

        // ---- messages and script calls by name ----
        internal static bool Call(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(l => l.GetBaseDefinition() == m.GetBaseDefinition())));
                methods[(type, name)] = found = list.ToArray();
            }
            var method = found.FirstOrDefault(m => m.GetParameters().Length == (hasValue ? 1 : 0)) ?? found.FirstOrDefault();
            if (method == null) return false;
            object[] args = new object[0];
            if (method.GetParameters().Length == 1)
            {
                var p = method.GetParameters()[0].ParameterType;
                object arg = value;
                if (arg != null && !p.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, p);
                args = new[] { arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            try
            {
                if (method.Invoke(mb, args) is IEnumerator routine) StartRoutine(mb, routine);
            }
            catch (TargetInvocationException e) { Error(e.InnerException); }
            return true;
        }

        internal static void Later(MonoBehaviour mb, string name, float time) => invokes.Add((mb, name, Time.now + time));

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.routine = routine;
            routines.Add(co);
            Advance(co);
            return co;
        }

        static bool Ready(Coroutine co) => co.waitOn switch
        {
            Coroutine other => other.done,
            WaitForSeconds _ => frame > co.frame && Time.now + 1e-5f >= co.resumeAt,
            WWW www => www.isDone,
            _ => frame > co.frame,
        };

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (!co.owner || !co.owner.gameObject) { Finish(co); return; }
                var e = co.routine;
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Error(ex); Finish(co); return; }
                if (!moved) { Finish(co); return; }
                var current = e.Current;
                // A yielded AsyncOperation lets the routine go on in the same frame, unlike Unity,
                // which resumes it only on a later frame once the operation is done.
                if (current is AsyncOperation || current is Coroutine { done: true }) continue;
                co.waitOn = current;
                co.frame = frame;
                if (current is WaitForSeconds w) co.resumeAt = Time.now + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            routines.Remove(co);
            foreach (var waiting in routines.Where(r => r.waitOn == co && !r.done).ToList()) Advance(waiting);
        }

        // ---- object life ----
        internal static void DestroyAfter(Object o, float t)
        {
            if (!ReferenceEquals(o, null)) doomed.Add((o, Time.now + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go)
            {
                var tr = go.transform;
                foreach (var t in tr.children.ToArray()) DestroyNow(t.gameObject);
                foreach (var c in go.components.Skip(1).ToArray()) DestroyNow(c);
                tr.parentT?.children.Remove(tr);
                go.destroyed = tr.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null, false);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(o is Component)) o.destroyed = true;
        }

        internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(src, null, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            clone.transform.localPos = position ?? src.transform.position;
            clone.transform.localRot = rotation ?? src.transform.rotation;
            AwakeTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = Create(src.name, parent);
            go.activeSelf = src.activeSelf;
            go.transform.localPos = src.transform.localPos;
            go.transform.localRot = src.transform.localRot;
            go.transform.scale = src.transform.scale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var t in src.transform.children) CloneTree(t.gameObject, go.transform, map);
            return go;
        }

        // Unity copies a script's serialized fields (public, not [NonSerialized]) and all of an engine part's state.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Namespace == "UnityEngine" || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))))
                        f.SetValue(to, Remap(f.GetValue(from), map));
            if (to is Renderer r) r.owned = false;
            if (to is MeshFilter mf && mf.m) mf.m = new Mesh { vertices = mf.m.vertices, uv = mf.m.uv };
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (!(value is Array a)) return value;
            var copy = (Array)a.Clone();
            if (a.Rank == 1 && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
            return copy;
        }

        // ---- logging ----
        internal static void Error(string message)
        {
            Errors.Add(message);
            log.Add("ERROR: " + message);
            Console.WriteLine("ERROR: " + message);
        }
        internal static void Error(Exception e) => Error((e is TargetInvocationException t ? t.InnerException : e).ToString());

        // ---- between tests ----
        /// <summary>Empties the scene, the loop, time, input, preferences and logs, and puts the game's statics back to their first values.</summary>
        public static void Reset()
        {
            var game = typeof(Host).Assembly.GetTypes().Where(t => t.Namespace != "UnityEngine" && !t.Name.Contains('<') && !t.IsGenericTypeDefinition);
            if (initialStatics == null)
            {
                initialStatics = new List<(FieldInfo, object)>();
                foreach (var t in game)
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics.Add((f, f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null)));
                }
            }
            foreach (var (f, v) in initialStatics) f.SetValue(null, v is Array a ? a.Clone() : v);
            objects.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); scenes.Clear();
            log.Clear(); Errors.Clear(); openedURLs.Clear();
            quit = false; frame = 0; fixedTime = 0;
            Time.now = Time.delta = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
            Input.mouse = new Vector3(); Array.Clear(Input.held); Array.Clear(Input.pressed); Input.keys.Clear(); Input.keysDown.Clear(); Input.touchList = new Touch[0];
            PlayerPrefs.DeleteAll();
            SetScreen(1024, 768);
            SetWebPage(null);
            // Random is seeded with 1 on every reset, so every run draws the same sequence, unlike
            // Unity, whose seed differs from run to run.
            Random.rng = new System.Random(1);
        }
    }
}
