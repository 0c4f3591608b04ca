// Engine stand-in: the player loop that Unity's player would run. The host program (and the tests) drive it:
// SceneBuilder builds a scene's root objects when the game loads that scene, Frame() runs one frame,
// QuitRequested tells that the game called Application.Quit, Quit() sends OnApplicationQuit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Builds the root objects of the named scene; set by the host.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>
        /// Puts a blank placeholder where the game loads a prefab or asset that is not in the repository
        /// and a job needs it: Resources.Load of that path answers it. A prefab is built inactive, so that
        /// its scripts do not wake; here it leaves the scene and becomes active, as an asset is, and
        /// Instantiate wakes its copies.
        /// </summary>
        public static void AddResource(string path, Object asset)
        {
            if (asset is GameObject prefab)
            {
                Walk(prefab, go => s_GameObjects.Remove(go));
                prefab.m_ActiveSelf = true;
            }
            Resources.s_Placed[path] = asset;
        }

        /// <summary>The fingers on the screen from now on, as Input.touches reports them (none: no touch).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches = touches;
        }

        /// <summary>True once the game has called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static string s_ActiveScene = "";
        internal static int s_Frame;
        internal static Action s_PhysicsStep;

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static string s_PendingScene;
        private static AsyncOperation s_PendingOperation;
        private static readonly object NextFrame = new object();

        #region frame loop

        /// <summary>Runs one frame: FixedUpdate, physics, Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void Frame()
        {
            s_Frame++;
            Time.Advance();
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame to keep a fixed timestep.
            Broadcast("FixedUpdate", b => b.m_Started);
            s_PhysicsStep?.Invoke();
            foreach (var b in Behaviours())
            {
                if (b.m_Started || !b.isActiveAndEnabled || !b.m_Awoken || !b) continue;
                b.m_Started = true;
                Call(b, "Start");
            }
            Broadcast("Update", b => b.m_Started);
            ResumeCoroutines(false);
            Broadcast("LateUpdate", b => b.m_Started);
            ResumeCoroutines(true);
            ProcessDestroyQueue();
            ProcessSceneLoad();
        }

        /// <summary>Sends OnApplicationQuit to every script, as the player does before it closes, and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (var b in Behaviours())
                if (b) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every object and clears the loop, time and scene, so that a test starts from nothing.</summary>
        public static void Reset()
        {
            foreach (var go in s_GameObjects.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            s_GameObjects.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_PendingScene = null;
            s_PendingOperation = null;
            Resources.s_Placed.Clear();
            Input.s_Touches = new Touch[0];
            s_ActiveScene = "";
            s_Frame = 0;
            QuitRequested = false;
            Time.ResetClock();
            PlayerPrefs.Reload();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_GameObjects.ToArray())
                foreach (var c in go.m_Components)
                    if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        private static void Broadcast(string message, Func<MonoBehaviour, bool> filter)
        {
            foreach (var b in Behaviours())
                if (b && b.isActiveAndEnabled && filter(b)) Call(b, message);
        }

        #endregion

        #region objects

        internal static void Register(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_GameObjects.Where(g => g).ToArray();
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(go.transform) ? go.transform : ReplaceTransform(go, type);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && !go.m_Components.Any(c => c && t.IsInstanceOfType(c))) AddComponent(go, t);
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_GameObject = go;
            Serializer.InitFields(component);
            go.m_Components.Add(component);
            if (go.activeInHierarchy) Activate(component);
            return component;
        }

        // A UI object's Transform becomes a RectTransform (asked for by AddComponent or a RequireComponent),
        // in the same place of the hierarchy.
        private static Transform ReplaceTransform(GameObject go, Type type)
        {
            var old = go.transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.m_Parent = old.m_Parent;
            if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            foreach (var child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            go.m_Components.Remove(old);
            old.m_Destroyed = true;
            go.SetTransform(t);
            return t;
        }

        private static void Activate(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.m_Enabled && b && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            Walk(root, go => list.Add((go, go.activeInHierarchy)));
            return list;
        }

        private static void Walk(GameObject go, Action<GameObject> action)
        {
            action(go);
            foreach (var child in go.transform.m_Children.ToArray())
                Walk(child.gameObject, action);
        }

        internal static void ApplyActiveChanges(List<(GameObject, bool)> before)
        {
            foreach (var (go, was) in before)
            {
                if (!go) continue;
                bool now = go.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!c) continue;
                    if (now) Activate(c);
                    else if (c is MonoBehaviour b && b.m_Enabled && b.m_Awoken)
                    {
                        StopCoroutines(b);
                        Call(b, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || !b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled) Activate(b);
            else if (b.m_Awoken) Call(b, "OnDisable");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        private static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var list = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in list)
                    if (o) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform stands for its whole GameObject here; Unity refuses to destroy a
            // Transform component and logs an error instead.
            if (obj is Transform t) obj = t.gameObject;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Walk(go, all.Add);
                foreach (var g in all)
                    if (g.activeInHierarchy)
                        foreach (var c in g.m_Components.ToArray())
                            if (c is MonoBehaviour b && b.m_Enabled && b.m_Awoken && b) Call(b, "OnDisable");
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour b && b.m_Awoken && b) Call(b, "OnDestroy");
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                    s_GameObjects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.m_Enabled && b.m_Awoken && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    if (b.m_Awoken) Call(b, "OnDestroy");
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        /// <summary>
        /// The parent argument is ignored, so the clone is always a root object at the original's
        /// world position, whereas Unity's Instantiate with a parent attaches the clone under that
        /// parent.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject go) return CloneGameObject(go);
            if (original is Component comp)
            {
                var clone = CloneGameObject(comp.gameObject);
                int index = comp.gameObject.m_Components.IndexOf(comp);
                return clone.m_Components[index];
            }
            var copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(original, map);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component && pair.Key.GetType() != typeof(Transform))
                    Serializer.CopyFields(pair.Key, pair.Value, map);
            var all = new List<GameObject>();
            Walk(root, all.Add);
            foreach (var g in all) Register(g);
            foreach (var g in all)
                if (g.activeInHierarchy)
                    foreach (var c in g.m_Components.ToArray())
                        if (c) Activate(c);
            return root;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, false);
            go.m_ActiveSelf = original.m_ActiveSelf;
            go.m_Tag = original.m_Tag;
            go.layer = original.layer;
            var t = (Transform)Activator.CreateInstance(original.transform.GetType(), true);
            go.SetTransform(t);
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            map[original] = go;
            map[original.transform] = t;
            foreach (var c in original.m_Components)
            {
                if (c is Transform || !c) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.m_Children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = t;
                t.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        #endregion

        #region messages

        internal static MethodInfo FindMessage(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour b, string message, params object[] args)
        {
            var m = FindMessage(b.GetType(), message, args.Length);
            if (m == null) return;
            Invoke(b, m, args);
        }

        private static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(b, args);
                if (result is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            // Messages reach these components whether or not the object is active, while Unity
            // sends no messages to inactive objects.
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour b) || !b) continue;
                var m = FindMessage(b.GetType(), name, 1) ?? FindMessage(b.GetType(), name, 0);
                if (m == null) continue;
                received = true;
                Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            Step(c);
            if (!c.m_Done) s_Coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_Coroutines)
                if (c.m_Owner == (object)owner) c.m_Stopped = true;
        }

        private static void Step(Coroutine c)
        {
            c.m_Waiting = null;
            while (c.m_Stack.Count > 0)
            {
                if (c.m_Stopped || !c.m_Owner) { c.m_Done = true; return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.m_ResumeTime = Time.time + w.m_Seconds;
                else c.m_ResumeTime = s_Frame;
                c.m_Waiting = y is YieldInstruction ? y : NextFrame;
                return;
            }
            c.m_Done = true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Stopped || !c.m_Owner) { c.m_Done = true; s_Coroutines.Remove(c); continue; }
                bool ready;
                if (endOfFrame) ready = c.m_Waiting is WaitForEndOfFrame;
                else if (c.m_Waiting == NextFrame) ready = s_Frame > c.m_ResumeTime;
                else if (c.m_Waiting is WaitForSeconds) ready = Time.time >= c.m_ResumeTime;
                else if (c.m_Waiting is Coroutine other) ready = other.m_Done || other.m_Stopped;
                else if (c.m_Waiting is AsyncOperation op) ready = op.isDone;
                else ready = false;
                if (!ready) continue;
                Step(c);
                if (c.m_Done) s_Coroutines.Remove(c);
            }
        }

        #endregion

        #region scenes

        internal static AsyncOperation RequestScene(string name)
        {
            s_PendingScene = name;
            s_PendingOperation = new AsyncOperation();
            return s_PendingOperation;
        }

        private static void ProcessSceneLoad()
        {
            if (s_PendingScene == null) return;
            var op = s_PendingOperation;
            if (!op.allowSceneActivation) { op.m_Progress = 0.9f; return; }
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (var go in s_GameObjects.ToArray())
                if (go && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            s_ActiveScene = name;
            SceneBuilder?.Invoke(name);
            op.m_Progress = 1f;
            op.m_IsDone = true;
        }

        #endregion
    }
}
