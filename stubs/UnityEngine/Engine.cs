// Stand-in for the Unity engine: the frame loop, life cycle messages, scene loading and the host-side API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();
        private static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
        private static readonly List<MonoBehaviour> _pending = new List<MonoBehaviour>();
        private static readonly List<string> _levels = new List<string>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static bool _defer;
        private static string _dataDir;
        internal static int Frame; // the current frame during Step, the last one between steps
        internal static string PendingLevel;

        public static event Action<string> Logged;
        public static bool QuitRequested { get; internal set; }

        public static string DataDir
        {
            get
            {
                if (_dataDir == null)
                {
                    _dataDir = Path.GetFullPath(Environment.GetEnvironmentVariable("RUNNER_DATA_DIR") ?? "data");
                    Directory.CreateDirectory(_dataDir);
                }
                return _dataDir;
            }
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get { return Objects.FindAll(o => !o.m_Destroyed); }
        }

        public static void Reset(string dataDir = null)
        {
            // A few passes, since OnDestroy may make new objects.
            for (int pass = 0; pass < 3; pass++)
            {
                foreach (GameObject go in Objects.ToArray())
                {
                    if (!go.m_Destroyed && ReferenceEquals(go.transform.parent, null))
                    {
                        DestroyNow(go);
                    }
                }
            }
            PlayerPrefs.Save();
            Objects.Clear();
            Behaviours.Clear();
            Colliders.Clear();
            Bodies.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _pending.Clear();
            _levels.Clear();
            _defer = false;
            Frame = 0;
            PendingLevel = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Reset();
            Resources.Clear();
            Random.Reset();
            Interstitial.Reset();
            _dataDir = null;
            if (dataDir != null)
            {
                _dataDir = Path.GetFullPath(dataDir);
                Directory.CreateDirectory(_dataDir);
            }
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.m_Destroyed && ReferenceEquals(go.transform.parent, null) && !IsKept(go))
                {
                    DestroyNow(go);
                }
            }
            Type scene = FindType(name + "Scene");
            MethodInfo build = scene == null ? null : scene.GetMethod("Build", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            if (build == null)
            {
                Debug.LogError("Scene " + name + " not found");
                return;
            }
            _defer = true;
            try
            {
                build.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            finally
            {
                _defer = false;
            }
            if (!_levels.Contains(name))
            {
                _levels.Add(name);
            }
            FlushPending();
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Live)
                {
                    // The index is the order in which scenes were first loaded here, while Unity
                    // passes the scene's index in the build settings.
                    Call(mb, "OnLevelWasLoaded", _levels.IndexOf(name));
                }
            }
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            Frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Input.NextFrame();
            Objects.RemoveAll(o => o.m_Destroyed);
            Behaviours.RemoveAll(b => b.m_Destroyed);
            Colliders.RemoveAll(c => c.m_Destroyed);
            Bodies.RemoveAll(b => b.m_Destroyed);
            FlushPending();
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours.ToArray())
                {
                    if (!mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                    {
                        any = true;
                        mb.m_Started = true;
                        Call(mb, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                {
                    Call(mb, "Update");
                }
            }
            foreach (PendingInvoke inv in _invokes.ToArray())
            {
                if (inv.due <= Time._time && _invokes.Remove(inv) && !inv.owner.m_Destroyed)
                {
                    // A method that is not found is skipped silently here, while Unity logs that
                    // the invoked method couldn't be called.
                    Call(inv.owner, inv.method);
                }
            }
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._owner.m_Destroyed)
                {
                    co._done = true;
                }
                if (!co._done && co.Ready)
                {
                    co.Advance();
                }
            }
            _coroutines.RemoveAll(c => c._done);
            // Physics moves once per step, after Update and coroutines, while Unity runs its fixed
            // steps before Update and at their own rate.
            Physics.Step();
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                {
                    Call(mb, "LateUpdate");
                }
            }
            foreach (PendingDestroy d in _destroys.ToArray())
            {
                if (d.due <= Time._time && _destroys.Remove(d) && !d.target.m_Destroyed)
                {
                    DestroyNow(d.target);
                }
            }
            if (PendingLevel != null)
            {
                string level = PendingLevel;
                PendingLevel = null;
                LoadScene(level);
            }
            Time._time += Time.deltaTime;
            PlayerPrefs.Save();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 30f); i > 0; i--)
            {
                Step();
            }
        }

        // The app goes to the background (true) or comes back (false): OnApplicationPause to every live script.
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Live && !mb.m_Destroyed)
                {
                    Call(mb, "OnApplicationPause", paused);
                }
            }
        }

        public static void Touch(TouchPhase phase, Vector2 position)
        {
            Input.AddTouch(phase, position);
        }

        public static void Key(KeyCode key)
        {
            Input.AddKey(key);
        }

        internal static string FilesUrl(string url)
        {
            const string prefix = "https://files.example/";
            string root = Environment.GetEnvironmentVariable("RUNNER_FILES_URL");
            if (string.IsNullOrEmpty(root) || url == null || !url.StartsWith(prefix, StringComparison.Ordinal))
            {
                return url;
            }
            return root.TrimEnd('/') + "/" + url.Substring(prefix.Length);
        }

        internal static void Log(string line)
        {
            Action<string> logged = Logged;
            if (logged != null)
            {
                logged(line);
            }
        }

        internal static bool IsKept(GameObject root)
        {
            return root._dontDestroy || Resources.Contains(root);
        }

        // The game's scripts live in the Runner assembly (Unity's Assembly-CSharp); load it if nothing did yet.
        internal static Type FindType(string name)
        {
            try
            {
                Assembly.Load("Runner");
            }
            catch (Exception)
            {
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        internal static void Register(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            Collider col = c as Collider;
            Rigidbody rb = c as Rigidbody;
            if (!ReferenceEquals(mb, null))
            {
                Behaviours.Add(mb);
            }
            else if (!ReferenceEquals(col, null))
            {
                Colliders.Add(col);
            }
            else if (!ReferenceEquals(rb, null))
            {
                Bodies.Add(rb);
            }
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go._components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        // Life cycle: Awake once the object is first active in the hierarchy, then OnEnable / OnDisable
        // whenever "enabled and active" changes. While a scene is built this waits until Build returns.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed)
            {
                return;
            }
            if (_defer)
            {
                if (!mb.m_Queued)
                {
                    mb.m_Queued = true;
                    _pending.Add(mb);
                }
                return;
            }
            bool active = mb.gameObject.activeInHierarchy;
            if (!active)
            {
                StopCoroutines(mb);
            }
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
                if (mb.m_Destroyed)
                {
                    return;
                }
                active = mb.gameObject.activeInHierarchy;
            }
            bool live = active && mb.enabled;
            if (live != mb.m_Live)
            {
                mb.m_Live = live;
                Call(mb, live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                {
                    Refresh(mb);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        private static void FlushPending()
        {
            MonoBehaviour[] list = _pending.ToArray();
            _pending.Clear();
            foreach (MonoBehaviour mb in list)
            {
                mb.m_Queued = false;
                Refresh(mb);
            }
        }

        // The message method of a script, found by name on its class or a base class, public or not.
        internal static MethodInfo Method(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!_methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                _methods[type] = byName;
            }
            MethodInfo m;
            if (byName.TryGetValue(name, out m))
            {
                return m;
            }
            for (Type c = type; m == null && c != null && c != typeof(MonoBehaviour); c = c.BaseType)
            {
                foreach (MethodInfo x in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
                    {
                        m = x;
                        break;
                    }
                }
            }
            byName[name] = m;
            return m;
        }

        // Calls a message; an exception is logged and the frame goes on (as in Unity).
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (arg == null && pt.IsValueType)
                {
                    arg = Activator.CreateInstance(pt);
                }
                if (arg != null && !pt.IsInstanceOfType(arg))
                {
                    Debug.LogError(name + " of " + mb.GetType().Name + " does not take " + arg.GetType().Name);
                    return true;
                }
                args = new[] { arg };
            }
            try
            {
                IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            _invokes.Add(new PendingInvoke(mb, method, Time._time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.owner, mb) && i.method == method);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = mb };
            co._stack.Push(routine);
            _coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (ReferenceEquals(co._owner, mb))
                {
                    co._done = true;
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            _destroys.Add(new PendingDestroy(obj, Time._time + delay));
        }

        // Destroys at once: OnDisable for every script of the tree, then OnDestroy for those that woke.
        private static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (!ReferenceEquals(go, null))
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g._components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (!ReferenceEquals(mb, null) && mb.m_Live)
                        {
                            mb.m_Live = false;
                            Call(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g._components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (!ReferenceEquals(mb, null) && mb.m_Awoken && !mb.m_Destroyed)
                        {
                            Call(mb, "OnDestroy");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g._components)
                    {
                        c.m_Destroyed = true;
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (!ReferenceEquals(mb, null))
                        {
                            StopCoroutines(mb);
                        }
                    }
                    g.m_Destroyed = true;
                }
                Transform parent = go.transform._parent;
                if (!ReferenceEquals(parent, null))
                {
                    parent._children.Remove(go.transform);
                }
                go.transform._parent = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (!ReferenceEquals(component, null))
            {
                MonoBehaviour mb = component as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                {
                    if (mb.m_Live)
                    {
                        mb.m_Live = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb.m_Awoken)
                    {
                        Call(mb, "OnDestroy");
                    }
                    StopCoroutines(mb);
                }
                component.m_Destroyed = true;
                component.gameObject._components.Remove(component);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform._children.ToArray())
            {
                Collect(child.gameObject, tree);
            }
        }

        // An Invoke waiting for its time.
        private class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public double due;

            public PendingInvoke(MonoBehaviour owner, string method, double due)
            {
                this.owner = owner;
                this.method = method;
                this.due = due;
            }
        }

        // A Destroy waiting for its time.
        private class PendingDestroy
        {
            public Object target;
            public double due;

            public PendingDestroy(Object target, double due)
            {
                this.target = target;
                this.due = due;
            }
        }
    }
}
