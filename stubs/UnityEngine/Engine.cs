// Stand-in for Unity's engine (UnityEngine): the player loop, scenes, messages, coroutines and triggers.
// Not part of Unity's API: the start and the tests drive the game through it.
// Written from the game's calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<int> pendingAdditive = new List<int>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
        static List<GameObject> building;
        static AsyncOperation pendingLoad;
        static float fixedTimeLeft;

        // Live objects, in creation order.
        public static IEnumerable<GameObject> Objects
        {
            get
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed) yield return go;
            }
        }

        internal static IEnumerable<T> Active<T>() where T : Component
        {
            foreach (GameObject go in Objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed && c is T) yield return (T)c;
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        // Replaces the scene now (DontDestroyOnLoad roots stay).
        public static void LoadScene(int index)
        {
            foreach (GameObject go in Objects)
                if (ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad) DestroyNow(go);
            Build(index);
        }

        // Destroys every object and resets time: a fresh game.
        public static void Reset()
        {
            foreach (GameObject go in Objects)
                if (ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); scenes.Clear(); pendingDestroy.Clear(); pendingAdditive.Clear();
            coroutines.Clear(); touching.Clear();
            pendingLoad = null;
            fixedTimeLeft = 0f;
            Time.Reset();
        }

        static void Build(int index)
        {
            List<GameObject> built = building = new List<GameObject>();
            try { scenes[index](); }
            finally { building = null; }
            // As Unity's loader: fields first, then Awake and OnEnable of the active objects.
            foreach (GameObject go in built)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour) Wake((MonoBehaviour)c);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building != null) building.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (building == null && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building != null) return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!mb.gameObject.activeSelf) continue;
                if (nowActive)
                {
                    if (mb.gameObject.activeInHierarchy) Wake(mb);
                }
                else if (mb.awoken)
                {
                    StopCoroutines(mb);
                    if (mb.enabled) Send(mb, "OnDisable");
                }
            }
        }

        // Calls a message on a behaviour by name, private ones too.
        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            Type type = mb.GetType();
            // Unlike Unity, which rejects a message method whose parameter types do not fit, this
            // picks the first method with that name and parameter count, whatever its parameter
            // types are.
            string key = type.FullName + ":" + name + ":" + args.Length;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == args.Length) { method = m; break; }
                methods[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(mb, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine("Exception in " + type.Name + "." + name + ": " + e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            try
            {
                if (c.routine.MoveNext()) c.waitFor = c.routine.Current;
                else c.done = true;
            }
            catch (Exception e)
            {
                c.done = true;
                Console.Error.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
            }
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        internal static void QueueDestroy(Object obj) { pendingDestroy.Add(obj); }

        /// <summary>
        /// No OnDestroy message is ever sent here, unlike Unity. A destroyed component also stays
        /// in its object's component list, only marked destroyed.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                if (mb != null) StopCoroutines(mb);
                c.destroyed = true;
                return;
            }
            if (go.activeInHierarchy) ActiveChanged(go, false);
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                c.destroyed = true;
                c.gameObject.destroyed = true;
            }
            Transform parent = go.transform.parent;
            if (!ReferenceEquals(parent, null)) parent.children.Remove(go.transform);
        }

        internal static AsyncOperation LoadAsync(int index)
        {
            // A second call replaces a load still pending. The scene is swapped on the fourth end
            // of frame whatever its size. With framesLeft 4, progress reads 0.3, 0.6 and 0.9 after
            // the first three frames, then 1 with isDone set on the fourth.
            pendingLoad = new AsyncOperation { scene = index };
            return pendingLoad;
        }

        internal static void QueueAdditive(int index) { pendingAdditive.Add(index); }

        // One frame of the player loop: fixed steps with physics and triggers, Update, coroutines,
        // engine components, LateUpdate, then the end of the frame (destroys and scene loads).
        public static void RunFrame()
        {
            Time.realtimeSinceStartup += FrameTime;
            Time.frameCount++;
            float frameDelta = FrameTime * Time.timeScale;
            Time.deltaTime = frameDelta;
            Time.time += frameDelta;

            RunStarts();
            if (Time.timeScale > 0f && Time.fixedDeltaTime > 0f)
            {
                fixedTimeLeft += frameDelta;
                // Unlike Unity, which limits catch-up through Time.maximumDeltaTime, this runs at
                // most ten fixed steps per frame and drops any whole step still owed.
                for (int steps = 0; fixedTimeLeft >= Time.fixedDeltaTime && steps < 10; steps++)
                {
                    fixedTimeLeft -= Time.fixedDeltaTime;
                    FixedStep();
                }
                if (fixedTimeLeft >= Time.fixedDeltaTime) fixedTimeLeft = 0f;
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            Call("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.lastFrame != Time.frameCount && c.Ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Component c in Active<Component>())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.enabled) c.EngineUpdate();
            }
            Call("LateUpdate");
            EndOfFrame();
        }

        static void FixedStep()
        {
            Time.deltaTime = Time.fixedDeltaTime;
            Call("FixedUpdate");
            foreach (Rigidbody body in Active<Rigidbody>()) body.Step(Time.fixedDeltaTime);

            List<Collider> colliders = new List<Collider>();
            foreach (Collider c in Active<Collider>())
                if (c.enabled) colliders.Add(c);
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.Overlaps(b)) now.Add(Tuple.Create(a, b));
                }
            foreach (Tuple<Collider, Collider> pair in now)
            {
                if (!touching.Contains(pair)) Trigger("OnTriggerEnter", pair);
                Trigger("OnTriggerStay", pair);
            }
            foreach (Tuple<Collider, Collider> pair in touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2) Trigger("OnTriggerExit", pair);
            touching = now;
        }

        static void Trigger(string message, Tuple<Collider, Collider> pair)
        {
            // Only the behaviours on each collider's own object get the message. Unity also sends
            // trigger messages to the object of the attached Rigidbody.
            foreach (Component c in pair.Item1.gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Send((MonoBehaviour)c, message, pair.Item2);
            foreach (Component c in pair.Item2.gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Send((MonoBehaviour)c, message, pair.Item1);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && mb && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, message);
        }

        static void EndOfFrame()
        {
            foreach (Object obj in pendingDestroy.ToArray()) DestroyNow(obj);
            pendingDestroy.Clear();
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed || mb.gameObject.destroyed);

            foreach (int index in pendingAdditive.ToArray()) Build(index);
            pendingAdditive.Clear();

            AsyncOperation load = pendingLoad;
            if (load != null && --load.framesLeft <= 0)
            {
                pendingLoad = null;
                LoadScene(load.scene);
                load.progress = 1f;
                load.isDone = true;
            }
            else if (load != null) load.progress = Mathf.Min(0.9f, load.progress + 0.3f);
            Input.EndFrame();
        }
    }
}
