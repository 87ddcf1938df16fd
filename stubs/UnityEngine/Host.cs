// Stand-in for the Unity engine: the host API that builds the scene and runs frames, and the life cycle behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static void SetScene(Action build)
        {
            Engine.builder = build;
        }

        public static void LoadScene()
        {
            Engine.LoadScene();
        }

        public static GameObject MakePrefab(GameObject root)
        {
            foreach (GameObject go in Engine.Tree(root))
            {
                go.isPrefab = true;
            }
            return root;
        }

        public static void Frame(float deltaTime)
        {
            Engine.Frame(deltaTime);
        }

        public static IReadOnlyList<GameObject> SceneObjects
        {
            get { return Engine.objects.Where(go => !go.destroyed && !go.isPrefab).ToList(); }
        }

        public static void SetMouse(float x, float y)
        {
            Input.mouse = new Vector3(x, y, 0f);
        }

        public static void Click()
        {
            Input.leftDown = true;
            Input.leftHeld = true;
        }

        public static void SetRightButton(bool held)
        {
            Input.rightDown = held && (Input.rightDown || !Input.rightHeld);
            Input.rightHeld = held;
        }

        public static void Scroll(float delta)
        {
            Input.scroll = new Vector2(0f, Input.scroll.y + delta);
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static GameObject Pointer { get; set; }

        public static List<string> TakeLog()
        {
            return Debug.Take();
        }

        public static List<string> TakePlayed()
        {
            return AudioSource.TakePlayed();
        }

        public static bool QuitRequested
        {
            get { return Engine.quitRequested; }
        }

    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static Action builder;
        internal static bool building;
        internal static bool loadPending;
        internal static bool quitRequested;
        internal static int frameCount;

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddTree(root, list);
            return list;
        }

        private static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
            {
                AddTree(child.owner, list);
            }
        }

        internal static void LoadScene()
        {
            if (builder == null)
            {
                throw new InvalidOperationException("Host.SetScene must be called before the scene is loaded.");
            }
            loadPending = false;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentTransform, null))
                {
                    DestroyGameObject(go, !go.isPrefab);
                }
            }
            foreach (Coroutine c in coroutines)
            {
                c.done = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            building = true;
            try
            {
                builder();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.isPrefab && go.activeInHierarchy)
                {
                    ActivateObject(go);
                }
            }
        }

        internal static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.clock += deltaTime;
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);

            RunStarts();
            // FixedUpdate goes out exactly once per frame here, whatever the deltaTime; Unity runs
            // it zero or more times per frame on its own fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            ResumeAfterUpdate();
            Broadcast("LateUpdate");
            ResumeAtEndOfFrame();

            Input.EndFrame();
            if (loadPending)
            {
                LoadScene();
            }
        }

        private static bool CanRun(MonoBehaviour b)
        {
            return !b.destroyed && !b.owner.isPrefab && b.enabled && b.owner.activeInHierarchy;
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                bool any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (!b.started && b.awoken && CanRun(b))
                    {
                        b.started = true;
                        any = true;
                        Send(b, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && CanRun(b))
                {
                    Send(b, message);
                }
            }
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = FindMessage(b.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (message == "Start" && result is IEnumerator routine)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (Exception e)
            {
                Debug.Exception(e);
            }
        }

        // Message methods are found by name on the script's class chain, public or not.
        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            messages[(type, message)] = found;
            return found;
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (!building && !b.owner.isPrefab && b.owner.activeInHierarchy)
                {
                    AwakeAndEnable(b);
                }
            }
        }

        private static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (!b.destroyed && b.enabled && !b.enableDelivered && b.owner.activeInHierarchy)
            {
                b.enableDelivered = true;
                Send(b, "OnEnable");
            }
        }

        private static void ActivateObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour b && !b.destroyed && ReferenceEquals(b.owner, go))
                {
                    AwakeAndEnable(b);
                }
            }
        }

        // Awake (first time) and OnEnable for every object of the tree that is active in the hierarchy.
        internal static void Activate(GameObject root)
        {
            if (building || root.isPrefab)
            {
                return;
            }
            foreach (GameObject go in Tree(root))
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    ActivateObject(go);
                }
            }
        }

        /// <summary>
        /// Behaviours that become inactive get no OnDisable in this stub, only a cleared flag and
        /// stopped coroutines; Unity sends OnDisable to each enabled one.
        /// </summary>
        private static void Deactivated(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                if (go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        b.enableDelivered = false;
                        StopCoroutines(b);
                    }
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value)
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            go.active = value;
            ActivityChanged(go, wasActive);
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive || go.destroyed)
            {
                return;
            }
            if (isActive)
            {
                Activate(go);
            }
            else
            {
                Deactivated(go);
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            // Disabling a behaviour sends no OnDisable in this stub, while Unity calls it.
            if (!b.enabled)
            {
                b.enableDelivered = false;
                return;
            }
            if (!building && !b.owner.isPrefab && b.awoken && !b.enableDelivered && b.owner.activeInHierarchy)
            {
                b.enableDelivered = true;
                Send(b, "OnEnable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine was given no routine on '" + b.name + "'");
                return null;
            }
            if (b.destroyed || !b.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + b.owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(b, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, b))
                {
                    c.done = true;
                }
            }
        }

        // Runs the routine up to its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Exception(e);
                more = false;
            }
            if (c.done)
            {
                return;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            c.frame = frameCount;
            c.inner = null;
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    c.wait = Coroutine.Wait.Seconds;
                    c.due = Time.clock + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    c.wait = Coroutine.Wait.EndOfFrame;
                    break;
                case Coroutine other:
                    c.wait = Coroutine.Wait.Nested;
                    c.inner = other;
                    break;
                case IEnumerator nested:
                    c.wait = Coroutine.Wait.Nested;
                    c.inner = StartCoroutine(c.owner, nested);
                    break;
                default:
                    c.wait = Coroutine.Wait.NextFrame;
                    break;
            }
            if (c.wait == Coroutine.Wait.Nested && (c.inner == null || c.inner.done))
            {
                c.wait = Coroutine.Wait.NextFrame;
            }
        }

        private static void ResumeAfterUpdate()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                switch (c.wait)
                {
                    case Coroutine.Wait.NextFrame:
                        if (frameCount > c.frame)
                        {
                            Step(c);
                        }
                        break;
                    case Coroutine.Wait.Seconds:
                        if (frameCount > c.frame && Time.clock >= c.due - 1e-6)
                        {
                            Step(c);
                        }
                        break;
                    case Coroutine.Wait.Nested:
                        if (c.inner.done)
                        {
                            Step(c);
                        }
                        break;
                }
            }
        }

        private static void ResumeAtEndOfFrame()
        {
            foreach (Coroutine c in coroutines.Where(c => !c.done && c.wait == Coroutine.Wait.EndOfFrame).ToList())
            {
                Step(c);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go, true);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy the Transform of '" + t.owner.name + "'; destroy the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        // Simplification: Unity destroys at the end of the frame; the stand-in destroys at once.
        private static void DestroyGameObject(GameObject root, bool sendOnDestroy)
        {
            if (root.destroying)
            {
                return;
            }
            List<GameObject> tree = Tree(root);
            foreach (GameObject go in tree)
            {
                go.destroying = true;
            }
            root.transform.Attach(null);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        StopCoroutines(b);
                    }
                }
            }
            // No OnDisable goes out before OnDestroy here, while Unity sends OnDisable first to
            // each enabled behaviour on an active object.
            if (sendOnDestroy)
            {
                foreach (GameObject go in tree)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.awoken && !b.destroyed && !go.isPrefab)
                        {
                            Send(b, "OnDestroy");
                        }
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
        }

        /// <summary>
        /// Unity removes a destroyed component at the end of the frame and sends OnDisable before
        /// OnDestroy; here the component goes at once and gets only OnDestroy.
        /// </summary>
        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b);
                if (b.awoken && !b.owner.isPrefab)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.owner.components.Remove(c);
            c.destroyed = true;
        }
    }
}
