// The driver that stands in for Unity's player loop: scene builds, frames, input, coroutines, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invoker> invokers = new List<Invoker>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<WWW> requests = new List<WWW>();
        // Animators in a state with a length, advanced each frame while active.
        internal static readonly List<Animator> playing = new List<Animator>();
        static List<MonoBehaviour> deferred;
        static string queuedScene;
        static bool pressed;

        class Invoker
        {
            public MonoBehaviour owner;
            public string method;
            public float next, rate;
        }

        public static string LoadedSceneName { get; private set; }
        public static string Clipboard { get; set; } = "";
        public static List<string> LogLines { get; } = new List<string>();
        // A web request counts until the first frame begun after its answer, when its waiter resumes.
        public static bool RequestsPending => requests.Count > 0;

        public static void Reset(string playerPrefsPath)
        {
            objects.ForEach(g => { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); });
            objects.Clear();
            scenes.Clear();
            doomed.Clear();
            coroutines.Clear();
            invokers.Clear();
            requests.Clear();
            playing.Clear();
            deferred = null;
            queuedScene = LoadedSceneName = null;
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.mousePosition = Vector3.zero;
            Input.down = pressed = false;
            Screen.SetResolution(1280, 720, false);
            Cursor.visible = true;
            Clipboard = "";
            LogLines.Clear();
            PlayerPrefs.Open(playerPrefsPath);
        }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        public static void Build(Action builder)
        {
            var list = deferred = new List<MonoBehaviour>();
            builder();
            deferred = null;
            foreach (var b in list.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var b in list.Where(b => b.awoken && b.enabled && b.gameObject.activeInHierarchy))
            {
                Enable(b);
            }
        }

        public static void LoadScene(string name)
        {
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
            {
                DestroyNow(g);
            }
            objects.RemoveAll(g => g.destroyed);
            LoadedSceneName = name;
            Build(scenes[name]);
            // The index sent with OnLevelWasLoaded is the scene's place in registration order,
            // where Unity sends its build-settings index.
            int index = scenes.Keys.ToList().IndexOf(name);
            foreach (var b in Behaviours().Where(b => b.awoken && b.gameObject.activeInHierarchy))
            {
                Send(b, "OnLevelWasLoaded", index);
            }
        }

        public static void Frame()
        {
            requests.RemoveAll(w => w.isDone);
            // Blocks for up to ten seconds on every pending web request before the frame runs,
            // unlike Unity's loop, which never waits on requests.
            System.Threading.Tasks.Task.WaitAll(requests.Select(w => w.task).ToArray(), 10000);
            Input.down = pressed;
            pressed = false;
            foreach (var b in Behaviours().Where(b => b.on && !b.started))
            {
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine)
                {
                    b.StartCoroutine(routine);
                }
            }
            foreach (var b in Behaviours().Where(b => b.on && b.started))
            {
                Send(b, "Update");
            }
            playing.RemoveAll(a => a.destroyed || a.enabled && a.gameObject.activeInHierarchy && a.Advance());
            foreach (var i in invokers.ToArray())
            {
                if (i.owner.destroyed)
                {
                    invokers.Remove(i);
                }
                else if (Time.time >= i.next)
                {
                    i.next += i.rate;
                    Send(i.owner, i.method);
                }
            }
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && (c.owner.destroyed || Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime
                    && (c.wait == null || c.wait is WWW w && w.isDone || c.wait is Coroutine k && k.done)))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            for (int i = 0; i < doomed.Count; i++)
            {
                DestroyNow(doomed[i]);
            }
            doomed.Clear();
            objects.RemoveAll(g => g.destroyed);
            if (queuedScene != null)
            {
                string name = queuedScene;
                queuedScene = null;
                LoadScene(name);
            }
            Input.down = false;
            Time.frameCount++;
            // Time moves a fixed thirtieth of a second per frame and does not read Time.timeScale,
            // unlike Unity, where frames vary in length and Time.time stops at a time scale of
            // zero.
            Time.time = Time.frameCount * FrameSeconds;
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - FrameSeconds / 2;
            while (Time.time < end)
            {
                Frame();
            }
        }

        public static void SetMousePosition(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
        }

        public static void PressMouse(float x, float y)
        {
            SetMousePosition(x, y);
            pressed = true;
        }

        public static void SetPaused(bool paused)
        {
            foreach (var b in Behaviours().Where(b => b.awoken && b.gameObject.activeInHierarchy))
            {
                Send(b, "OnApplicationPause", paused);
            }
        }

        public static List<GameObject> GetAllObjects()
        {
            return objects.Where(g => !g.destroyed).ToList();
        }

        public static string GetPath(GameObject go)
        {
            var parent = go.transform.parent;
            return parent == null ? go.name : GetPath(parent.gameObject) + "/" + go.name;
        }

        public static GameObject Find(string nameOrPath)
        {
            return objects.FirstOrDefault(g => g.name == nameOrPath || GetPath(g) == nameOrPath);
        }

        // ---- lifecycle ----

        static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (deferred != null)
                {
                    deferred.Add(b);
                }
                else if (c.gameObject.activeInHierarchy)
                {
                    Awaken(b);
                }
            }
        }

        static void Awaken(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy)
            {
                Enable(b);
            }
        }

        static void Enable(MonoBehaviour b)
        {
            if (!b.on)
            {
                b.on = true;
                Send(b, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (b.on)
            {
                b.on = false;
                Send(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.awoken && b.gameObject.activeInHierarchy)
            {
                if (b.enabled)
                {
                    Enable(b);
                }
                else
                {
                    Disable(b);
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (deferred != null || was == now)
            {
                return;
            }
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy != now || b.destroyed)
                {
                    continue;
                }
                if (!now)
                {
                    Disable(b);
                    StopCoroutines(b, c => true);
                }
                else if (!b.awoken)
                {
                    Awaken(b);
                }
                else if (b.enabled)
                {
                    Enable(b);
                }
            }
            foreach (var child in go.transform.children.ToList().Where(t => t.gameObject.activeSelf))
            {
                ActivationChanged(child.gameObject, was);
            }
        }

        internal static object Send(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                methods[key] = method;
            }
            try
            {
                return method?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        static void LogException(Exception e)
        {
            LogLines.Add("Exception: " + e);
            Console.Error.WriteLine(e);
        }

        // ---- destroy and scene load ----

        internal static void QueueDestroy(Object o)
        {
            if (o is Component || o is GameObject)
            {
                doomed.Add(o);
            }
        }

        internal static void QueueLoad(string name)
        {
            queuedScene = name;
        }

        static void DestroyNow(Object o)
        {
            // A Transform is skipped without a word; Unity also refuses to destroy one but logs an
            // error.
            if (o.destroyed || o is Transform)
            {
                return;
            }
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                go.components.ToList().ForEach(DestroyNow);
                go.transform.parent?.children.Remove(go.transform);
                go.transform.destroyed = go.destroyed = true;
                return;
            }
            var c = (Component)o;
            if (c is MonoBehaviour b)
            {
                Disable(b);
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent = null)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName, parent = parent };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.wait = null;
            bool more;
            try
            {
                more = !c.owner.destroyed && c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (c.done)
            {
                return;
            }
            if (!more)
            {
                c.done = true;
                foreach (var waiting in coroutines.Where(k => k.wait == c && !k.done).ToList())
                {
                    Step(waiting);
                }
                return;
            }
            object y = c.routine.Current;
            c.resumeFrame = Time.frameCount + 1;
            c.resumeTime = y is WaitForSeconds s ? Time.time + s.seconds : 0;
            if (y is IEnumerator nested)
            {
                y = StartCoroutine(c.owner, nested, null, c);
            }
            if (y is Coroutine child && !child.done || y is WWW)
            {
                c.wait = y;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && !c.done && match(c)).ToList())
            {
                Stop(c);
            }
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            if (c.wait is Coroutine child && child.parent == c)
            {
                Stop(child);
            }
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
        {
            invokers.Add(new Invoker { owner = owner, method = method, next = Time.time + time, rate = rate });
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Action<Transform> place)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            place?.Invoke(root.transform);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, from.GetType(), map);
            }
            var behaviours = pairs.Select(p => p.Item2).OfType<MonoBehaviour>();
            if (deferred != null)
            {
                deferred.AddRange(behaviours);
            }
            else if (root.activeInHierarchy)
            {
                ActivationChanged(root, false);
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject { name = source.name, tag = source.tag };
            go.active = source.activeSelf;
            map[source] = go;
            objects.Add(go);
            foreach (var from in source.components)
            {
                var to = (Component)Activator.CreateInstance(from.GetType(), true);
                to.gameObject = go;
                go.components.Add(to);
                map[from] = to;
                pairs.Add((from, to));
                if (from is Behaviour fb)
                {
                    ((Behaviour)to).isEnabled = fb.enabled;
                }
                if (from is Transform ft)
                {
                    var t = (Transform)to;
                    go.transform = t;
                    t.localPosition = ft.localPosition;
                    t.localRotation = ft.localRotation;
                    t.localScale = ft.localScale;
                    t.parentT = parent;
                    parent?.children.Add(t);
                }
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool IsEvent(Type t)
        {
            return t != null && (t.FullName == "UnityEngine.Events.UnityEventBase" || IsEvent(t.BaseType));
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        // Which field types Unity serializes, and so copies into a clone.
        static bool Serializable(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEvent(t)
                || t.IsArray && Serializable(t.GetElementType())
                || IsList(t) && Serializable(t.GetGenericArguments()[0])
                || t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value;
            }
            if (map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            var t = value.GetType();
            if (value is Object)
            {
                return value;
            }
            if (IsEvent(t))
            {
                // A fresh, empty event, so the clone keeps none of the original's listeners,
                // whereas Unity's Instantiate copies listeners set up in the Inspector.
                return Activator.CreateInstance(t, true);
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (!t.IsSerializable || t.Namespace?.StartsWith("System") == true)
            {
                return value;
            }
            var clone = Activator.CreateInstance(t, true);
            // Recording the copy makes two fields that share one plain object share one copy in
            // the clone; Unity's default serialization gives each field its own copy instead.
            map[value] = clone;
            CopyFields(value, clone, t, map);
            return clone;
        }
    }
}
