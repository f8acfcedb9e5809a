// The engine stand-in's player: what Unity's runtime does for the game's scripts. It holds the
// live objects, builds registered scenes, makes blank objects,
// fills inspector fields and runs the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    /// <summary>A root object of a registered scene: its name and the components it holds.</summary>
    public sealed class SceneRoot
    {
        public readonly string Name;
        public readonly Type[] Components;
        /// <summary>What the scene's author set in the inspector that no rule can make up (the rows a list
        /// holds and the ids set on them): run on the root once the fields are filled, before Awake.</summary>
        public Action<GameObject> Content;
        public SceneRoot(string name, params Type[] components) { Name = name; Components = components; }
    }

    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        static readonly Dictionary<string, SceneRoot[]> s_dScenes = new Dictionary<string, SceneRoot[]>();
        static readonly List<GameObject> s_lRoots = new List<GameObject>();
        static readonly List<Component> s_lComponents = new List<Component>();
        static readonly List<Coroutine> s_lCoroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_lInvokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<float, UnityEngine.Object>> s_lDestroys = new List<KeyValuePair<float, UnityEngine.Object>>();
        static List<Action> s_lNextFrame = new List<Action>();
        internal static List<Component> s_lPendingAwake;
        static string s_strPendingScene;
        static bool s_isInFrame;

        /// <summary>Called once a frame after coroutines and Invoke, with the scaled and unscaled frame time (tweens).</summary>
        public static event Action<float, float> TweenStep;
        /// <summary>The name of the loaded scene.</summary>
        public static string ActiveScene { get; private set; }
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Time; }

        // ---- scenes ----

        public static void RegisterScene(string name, params SceneRoot[] roots) { s_dScenes[name] = roots; }

        /// <summary>Loads the scene now outside a frame; inside a frame, once the frame ends (as Unity does).</summary>
        public static void LoadScene(string name)
        {
            // An unregistered name throws here, whereas Unity's SceneManager.LoadScene logs an
            // error and leaves the current scene in place.
            if (!s_dScenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            if (s_isInFrame) { s_strPendingScene = name; return; }
            foreach (GameObject root in s_lRoots.ToArray())
                if (!root.m_isDontDestroy) DestroyNow(root);
            ActiveScene = name;
            List<Component> awake = new List<Component>();
            List<Component> prev = s_lPendingAwake;
            s_lPendingAwake = awake;
            List<Component> added = new List<Component>();
            List<GameObject> roots = new List<GameObject>();
            try
            {
                foreach (SceneRoot r in s_dScenes[name])
                {
                    GameObject go = new GameObject(r.Name);
                    roots.Add(go);
                    foreach (Type t in r.Components) added.Add(Register(go, t));
                }
                foreach (Component c in added) FillFields(c);
                for (int i = 0; i < roots.Count; i++)
                    if (s_dScenes[name][i].Content != null) s_dScenes[name][i].Content(roots[i]);
            }
            finally { s_lPendingAwake = prev; }
            RunAwake(awake);
        }

        /// <summary>Destroys every object, scene registration aside, and resets time and input (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject root in s_lRoots.ToArray()) DestroyNow(root);
            s_lRoots.Clear(); s_lComponents.Clear(); s_lCoroutines.Clear(); s_lInvokes.Clear(); s_lDestroys.Clear();
            s_lNextFrame.Clear(); s_strPendingScene = null; ActiveScene = null; QuitRequested = false;
            Time.Reset(); Input.Reset(); Resources.Reset();
            ResetHooks?.Invoke();
        }
        /// <summary>Called by Reset, for the stand-ins that keep state of their own (tweens).</summary>
        public static event Action ResetHooks;

        // ---- the loop ----

        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
        public static void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

        /// <summary>Runs the given action at the start of the next frame (plug-in callbacks).</summary>
        public static void NextFrame(Action action) { s_lNextFrame.Add(action); }

        public static void Frame()
        {
            s_isInFrame = true;
            try
            {
                Time.Advance();
                List<Action> next = s_lNextFrame;
                s_lNextFrame = new List<Action>();
                foreach (Action a in next) Guard(a);

                foreach (Component c in s_lComponents.ToArray())
                    if (c.m_isAwoken && !c.m_isStarted && IsRunning(c))
                    {
                        c.m_isStarted = true;
                        object r = Call(c, "Start", null);
                        if (r is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
                    }
                Broadcast("Update");
                StepCoroutines();
                StepInvokes();
                if (TweenStep != null) Guard(() => TweenStep(Time.deltaTime, Time.unscaledDeltaTime));
                // FixedUpdate runs exactly once a frame here, after Update, coroutines and Invoke,
                // whereas Unity runs it on its own fixed timestep, zero or more times a frame,
                // before Update.
                Broadcast("FixedUpdate");
                Broadcast("LateUpdate");

                for (int i = s_lDestroys.Count - 1; i >= 0; i--)
                    if (s_lDestroys[i].Key <= Time.time)
                    {
                        UnityEngine.Object o = s_lDestroys[i].Value;
                        s_lDestroys.RemoveAt(i);
                        DestroyNow(o);
                    }
                Input.EndFrame();
            }
            finally { s_isInFrame = false; }
            if (s_strPendingScene != null)
            {
                string scene = s_strPendingScene;
                s_strPendingScene = null;
                LoadScene(scene);
            }
        }

        static bool IsRunning(Component c)
        {
            if (c.m_isDestroyed || !c.m_pGameObject.activeInHierarchy) return false;
            Behaviour b = c as Behaviour;
            return b == null || b.enabled;
        }

        static void Broadcast(string message)
        {
            foreach (Component c in s_lComponents.ToArray())
                if (c.m_isStarted && IsRunning(c)) Call(c, message, null);
        }

        // ---- the live objects ----

        internal static void AddRoot(GameObject go) { if (!go.m_isAsset && !s_lRoots.Contains(go)) s_lRoots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_lRoots.Remove(go); }
        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static IList<GameObject> Roots() { return s_lRoots.Where(r => !r.m_isDestroyed).ToList(); }
        public static IEnumerable<Component> LiveComponents() { return s_lComponents.Where(c => !c.m_isDestroyed).ToArray(); }

        /// <summary>The active component of the given type name (as a button's On Click target is found).</summary>
        public static Component FindActive(string typeName)
        {
            foreach (Component c in s_lComponents)
                if (c.GetType().Name == typeName && !c.m_isDestroyed && c.m_pGameObject.activeInHierarchy) return c;
            return null;
        }

        /// <summary>A blank object named name under parent.</summary>
        public static GameObject CreateBlank(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.m_isBlank = true;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                go.layer = parent.gameObject.layer;
            }
            return go;
        }

        internal static GameObject FindOrCreate(string path)
        {
            string[] steps = path.TrimStart('/').Split('/');
            GameObject root = null;
            foreach (GameObject r in s_lRoots)
                if (!r.m_isDestroyed && r.name == steps[0] && (root == null || (r.activeSelf && !root.activeSelf))) root = r;
            if (root == null) root = CreateBlank(steps[0], null);
            return steps.Length == 1 ? root : root.transform.Find(string.Join("/", steps, 1, steps.Length - 1)).gameObject;
        }

        // ---- components ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            List<Component> awake = new List<Component>();
            bool outer = s_lPendingAwake == null;
            if (outer) s_lPendingAwake = awake;
            Component c;
            try
            {
                c = Register(go, type);
                FillFields(c);
            }
            finally { if (outer) s_lPendingAwake = null; }
            if (outer) RunAwake(awake);
            return c;
        }

        internal static Component Register(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform) throw new ArgumentException("A GameObject has one Transform.");
            c.m_pGameObject = go;
            go.m_lComponents.Add(c);
            s_lComponents.Add(c);
            (s_lPendingAwake ?? new List<Component>()).Add(c);
            return c;
        }

        internal static void RunAwake(List<Component> list)
        {
            foreach (Component c in list)
                if (!c.m_isDestroyed && c.m_pGameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c.m_isAwoken)
            {
                c.m_isAwoken = true;
                Call(c, "Awake", null);
            }
            Behaviour b = c as Behaviour;
            if (!c.m_isDestroyed && !c.m_isEnableCalled && (b == null || b.enabled) && c.m_pGameObject.activeInHierarchy)
            {
                c.m_isEnableCalled = true;
                Call(c, "OnEnable", null);
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_isEnableCalled) return;
            c.m_isEnableCalled = false;
            Call(c, "OnDisable", null);
        }

        /// <summary>The inspector's fields that a scene fills.</summary>
        internal static IEnumerable<FieldInfo> InspectorFields(Type type)
        {
            // Only public instance fields are taken, so a private field marked SerializeField
            // stays as its constructor left it, unlike in Unity, whose serializer fills those too.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0) yield return f;
        }

        static void FillFields(Component c)
        {
            foreach (FieldInfo f in InspectorFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type ft = f.FieldType;
                bool hidden = f.IsDefined(typeof(HideInInspector), false);
                // Strings, arrays and lists come out non-null and empty, as Unity's serializer
                // leaves them, but an unset GameObject, Transform or concrete Component reference,
                // which stays null in Unity, gets a blank child object here, holding a new
                // component where one is needed.
                if (ft == typeof(string)) f.SetValue(c, string.Empty);
                else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                else if (hidden) continue;
                else if (ft == typeof(GameObject)) f.SetValue(c, CreateBlank(f.Name, c.transform));
                else if (ft == typeof(Transform)) f.SetValue(c, CreateBlank(f.Name, c.transform).transform);
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    Component existing = null;
                    // For a component type from outside the engine's assembly, the first live
                    // component of that type found anywhere in the scene is reused, a link Unity
                    // never makes on its own.
                    if (ft.Assembly != typeof(GameObject).Assembly)
                        existing = s_lComponents.FirstOrDefault(x => ft.IsInstanceOfType(x) && !x.m_isDestroyed && !x.m_pGameObject.m_isAsset);
                    f.SetValue(c, existing ?? AddComponent(CreateBlank(f.Name, c.transform), ft));
                }
            }
        }

        // ---- activity and destruction ----

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            List<Component> list = new List<Component>();
            Gather(go, list);
            if (now)
            {
                foreach (Component c in list) if (!c.m_isDestroyed && go.activeInHierarchy) Wake(c);
            }
            else
            {
                foreach (Component c in list)
                {
                    Disable(c);
                    if (c is MonoBehaviour) StopAllCoroutines((MonoBehaviour)c);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.m_pGameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b); else Disable(b);
        }

        static void Gather(GameObject go, List<Component> list)
        {
            list.AddRange(go.m_lComponents);
            foreach (Transform t in go.transform.m_lChildren.ToArray())
                if (t.m_pGameObject.m_isActiveSelf) Gather(t.m_pGameObject, list);
        }

        internal static void ScheduleDestroy(UnityEngine.Object obj, float delay)
        {
            // Outside a frame, a zero delay destroys the object at once, whereas Unity always puts
            // off Object.Destroy until after the current update loop.
            if (!s_isInFrame && delay <= 0) { DestroyNow(obj); return; }
            s_lDestroys.Add(new KeyValuePair<float, UnityEngine.Object>(Time.time + delay, obj));
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                // Destroying a Transform takes its whole GameObject with it here, whereas Unity
                // refuses to destroy a Transform and logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.m_pGameObject.m_lComponents.Remove(c);
                return;
            }
            foreach (Transform child in go.transform.m_lChildren.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.m_lComponents.ToArray()) DestroyComponent(c);
            go.m_isDestroyed = true;
            Transform p = go.transform.m_pParent;
            if (p != null) p.m_lChildren.Remove(go.transform);
            s_lRoots.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_isDestroyed) return;
            if (c.m_pGameObject.activeInHierarchy) Disable(c);
            if (c.m_isAwoken) Call(c, "OnDestroy", null);
            c.m_isDestroyed = true;
            s_lComponents.Remove(c);
            if (c is MonoBehaviour) { StopAllCoroutines((MonoBehaviour)c); CancelInvoke((MonoBehaviour)c, null); }
        }

        // ---- messages ----

        static readonly Dictionary<string, MethodInfo> s_dMethods = new Dictionary<string, MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo m;
            if (s_dMethods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            s_dMethods[key] = m;
            return m;
        }

        /// <summary>Calls the named method of the component, if it has one, and catches what it throws.</summary>
        static object Call(Component c, string method, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), method, arg == null ? 0 : 1) ?? (arg == null ? null : FindMethod(c.GetType(), method, 0));
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return result;
        }

        internal static object CallMethod(Component c, string method, object arg) { return Call(c, method, arg); }

        /// <summary>The application leaves the screen (paused) or comes back: every live MonoBehaviour hears OnApplicationPause.</summary>
        public static void Pause(bool paused)
        {
            foreach (Component c in LiveComponents())
                if (c is MonoBehaviour) Call(c, "OnApplicationPause", paused);
        }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (Component c in go.m_lComponents.ToArray())
                if (c is MonoBehaviour && !c.m_isDestroyed) Call(c, method, arg);
        }

        /// <summary>Runs the action; an exception is written to standard error and handed to Application.logMessageReceived.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_pOwner = owner, m_pRoutine = routine, m_strMethod = MethodName(routine) };
            s_lCoroutines.Add(co);
            Advance(co);
            return co;
        }

        static string MethodName(IEnumerator routine)
        {
            string n = routine.GetType().Name;   // compiler names an iterator <Method>d__N
            int s = n.IndexOf('<'), e = n.IndexOf('>');
            return s >= 0 && e > s ? n.Substring(s + 1, e - s - 1) : n;
        }

        static void Advance(Coroutine co)
        {
            bool more = false;
            Guard(() => more = co.m_pRoutine.MoveNext());
            if (!more || co.m_isDone) { Finish(co); return; }
            co.m_iYieldFrame = Time.frameCount;
            object y = co.m_pRoutine.Current;
            if (y is WaitForSeconds) co.m_pWaitFor = Time.time + ((WaitForSeconds)y).m_fSeconds;
            else if (y is IEnumerator && !(y is CustomYieldInstruction)) co.m_pWaitFor = StartCoroutine(co.m_pOwner, (IEnumerator)y);
            else co.m_pWaitFor = y;
        }

        static void Finish(Coroutine co)
        {
            co.m_isDone = true;
            s_lCoroutines.Remove(co);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in s_lCoroutines.ToArray())
            {
                if (co.m_isDone || !s_lCoroutines.Contains(co)) continue;
                object w = co.m_pWaitFor;
                if (co.m_iYieldFrame == Time.frameCount) continue;
                if (w is float && Time.time + 1e-5f < (float)w) continue;
                if (w is Coroutine && !((Coroutine)w).m_isDone) continue;
                if (w is CustomYieldInstruction && ((CustomYieldInstruction)w).keepWaiting) continue;
                Advance(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, string method)
        {
            foreach (Coroutine c in s_lCoroutines.ToArray())
                if (c.m_pOwner == (object)owner && (c == co || (routine != null && c.m_pRoutine == routine) || (method != null && c.m_strMethod == method)))
                    Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_lCoroutines.ToArray())
                if (c.m_pOwner == (object)owner) Finish(c);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            s_lInvokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_lInvokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        static void StepInvokes()
        {
            foreach (InvokeEntry e in s_lInvokes.ToArray())
            {
                if (e.Time > Time.time + 1e-5f || !s_lInvokes.Contains(e)) continue;
                s_lInvokes.Remove(e);
                if (IsRunning(e.Owner)) Call(e.Owner, e.Method, null);
            }
        }
    }
}
