// Stand-in for the Unity engine: the player loop. Host is the only name here that Unity lacks: it steps frames,
// clears the world, registers assets for Resources and presses keys. It also holds the engine's bookkeeping:
// messages by name, activation (Awake/OnEnable/OnDisable), Instantiate's copy and the deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();      // scene objects, by creation
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly List<WWW> requests = new List<WWW>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static int frame;
        internal static bool quitted;

        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Application.Quit was called.
        public static bool Quitted { get { return quitted; } }

        // Runs that many frames of 0.02 s; stops early once Application.Quit was called.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !quitted; i++) Frame();
        }

        // Steps until condition() holds (checked before each frame); returns whether it held.
        public static bool StepUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (quitted) return false;
                Frame();
            }
            return condition();
        }

        // Input.GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        // Resources.Load(path) returns this asset from now on. A GameObject (or a component's) leaves the scene:
        // detached from its parent, unseen by Find and FindObjectOfType, and it never gets messages.
        public static void RegisterAsset(string path, Object asset)
        {
            assets[path] = asset;
            GameObject go = asset as GameObject;
            if (ReferenceEquals(go, null) && asset is Component) go = ((Component)asset).gameObject;
            if (ReferenceEquals(go, null) || !go.inScene) return;
            Transform t = go.transform;
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            if (t.parentT != null) t.parentT.children.Remove(t);
            t.parentT = null;
            t.localPosition = pos;
            t.localRotation = rot;
            foreach (GameObject g in Hierarchy(go))
            {
                g.inScene = false;
                objects.Remove(g);
                foreach (Component c in g.components)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null) b.live = false;
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null)
                    {
                        m.StopAllCoroutines();
                        m.CancelInvoke();
                    }
                }
            }
        }

        // Destroys every object at once (OnDisable/OnDestroy run), forgets the assets and resets time, input, the
        // active scene, the quit flag and the settings; PlayerPrefs are read again from persistentDataPath.
        public static void Clear()
        {
            for (int pass = 0; pass < 5 && (objects.Count > 0 || pendingDestroy.Count > 0); pass++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.destroyed) continue;
                    Transform root = go.transform;
                    while (root.parentT != null) root = root.parentT;
                    DestroyNow(root.go);
                }
                FlushDestroys();
            }
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            pendingDestroy.Clear();
            assets.Clear();
            placeholders.Clear();
            loads.Clear();
            requests.Clear();
            pressed.Clear();
            down.Clear();
            PhysicsWorld.Reset();
            Time.Reset();
            SceneManager.active = "";
            quitted = false;
            frame = 0;
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            Screen.orientation = ScreenOrientation.AutoRotation;
            PlayerPrefs.Reload();
        }

        private static void Frame()
        {
            frame++;
            Time.Advance();
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
            // Network answers arrive within a frame: a request made before this frame is done when it starts.
            foreach (WWW w in requests.ToArray()) w.Wait();
            requests.Clear();
            foreach (AsyncOperation op in loads.ToArray()) op.Tick();
            loads.RemoveAll(op => op.isDone);

            Starts();
            if (Time.timeScale > 0f)
            {
                // Unity runs FixedUpdate on its own fixed timestep, so a frame can have zero, one
                // or several calls. This stub sends it exactly once per frame while timeScale is
                // above zero, and physics steps by that frame's deltaTime.
                foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.live && b.started) Send(b, "FixedUpdate");
                PhysicsWorld.Step(Time.deltaTime);
            }
            Starts();
            foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.live && b.started) Send(b, "Update");
            RunDelayed(false);
            foreach (NavMeshAgent agent in Live<NavMeshAgent>()) if (agent.live) agent.Move(Time.deltaTime);
            foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.live && b.started) Send(b, "LateUpdate");
            RunDelayed(true);
            FlushDestroys();
            down.Clear();
        }

        private static void Starts()
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        // Snapshot of the enabled behaviours of that type on active objects.
        private static List<T> Live<T>() where T : Behaviour
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    T b = c as T;
                    if (b != null && b.live) list.Add(b);
                }
            }
            return list;
        }

        // Coroutines whose wait is over, then due Invokes (or, at the frame's end, WaitForEndOfFrame coroutines).
        private static void RunDelayed(bool endOfFrame)
        {
            List<Coroutine> cos = new List<Coroutine>();
            List<MonoBehaviour> invokers = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null) continue;
                    if (active) cos.AddRange(b.coroutines);
                    if (b.invokes.Count > 0) invokers.Add(b);
                }
            }
            foreach (Coroutine co in cos)
            {
                if (co.Ready(endOfFrame) && co.owner.gameObject.activeInHierarchy) co.Advance();
            }
            if (endOfFrame) return;
            foreach (MonoBehaviour b in invokers)
            {
                foreach (Invocation inv in b.invokes.ToArray())
                {
                    if (b.destroyed || !b.invokes.Contains(inv) || Host.frame <= inv.frame || Time.timeD < inv.due - Time.Epsilon) continue;
                    b.invokes.Remove(inv);
                    MethodInfo m = FindMethod(b.GetType(), inv.methodName);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + inv.methodName + " couldn't be called.");
                    else Call(b, m, null);
                }
            }
        }

        // The method of that name on the most derived type, walking up to MonoBehaviour; private ones included.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue(type.FullName + "." + name, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[type.FullName + "." + name] = found;
            return found;
        }

        // Exceptions are logged and the loop goes on, as in Unity.
        internal static object Call(MonoBehaviour b, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (Exception e)
            {
                TargetInvocationException tie = e as TargetInvocationException;
                Debug.LogException(tie != null && tie.InnerException != null ? tie.InnerException : e);
                return null;
            }
        }

        // Sends a message; a message written as a coroutine (IEnumerator Start()) runs as one.
        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null) return;
            IEnumerator routine = Call(b, m, arg) as IEnumerator;
            if (routine != null && b.gameObject.activeInHierarchy) b.StartCoroutine(routine);
        }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(root.transform, list);
            return list;
        }

        private static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.go);
            foreach (Transform c in t.children.ToArray()) Collect(c, list);
        }

        // Brings every behaviour of the hierarchy in line with its object's state, parent first, each component's
        // Awake directly followed by its OnEnable (Unity's order). Safe to re-enter from a message.
        internal static void Refresh(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null) UpdateBehaviour(b);
                }
            }
        }

        internal static void UpdateBehaviour(Behaviour b)
        {
            if (b.destroyed) return;
            GameObject go = b.gameObject;
            MonoBehaviour m = b as MonoBehaviour;
            if (!b.awoken && go.activeInHierarchy)
            {
                b.awoken = true;
                if (m != null) Send(m, "Awake");
            }
            bool want = b.awoken && b.enabledFlag && !b.dying && go.activeInHierarchy;
            if (want == b.live) return;
            b.live = want;
            if (m == null) return;
            if (want)
            {
                Send(m, "OnEnable");
                return;
            }
            Send(m, "OnDisable");
            // A deactivated or destroyed behaviour's coroutines stop (enabled = false keeps them); as in Unity, its
            // invokes go on while it is inactive and stop only when it is destroyed.
            if (!go.activeInHierarchy || b.dying)
            {
                m.StopAllCoroutines();
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform)) return ReplaceTransform(go);
            if (type == typeof(Transform)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is Graphic || c is Selectable) ReplaceTransform(go);
            Behaviour b = c as Behaviour;
            if (b != null) UpdateBehaviour(b);
            return c;
        }

        // The object's Transform becomes a RectTransform (same place, parent and children), as Unity does when a
        // RectTransform is added; references to the old Transform then read as destroyed.
        internal static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = old as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.go = go;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentT = old.parentT;
            rt.children = old.children;
            foreach (Transform c in rt.children) c.parentT = rt;
            if (rt.parentT != null) rt.parentT.children[rt.parentT.children.IndexOf(old)] = rt;
            go.components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (!ReferenceEquals(go, null))
            {
                List<GameObject> all = Hierarchy(go);
                foreach (GameObject g in all) g.dying = true;
                Refresh(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        MonoBehaviour m = c as MonoBehaviour;
                        if (!ReferenceEquals(m, null) && m.awoken) Send(m, "OnDestroy");
                    }
                }
                Transform t = go.transform;
                if (t.parentT != null) t.parentT.children.Remove(t);
                t.parentT = null;
                foreach (GameObject g in all)
                {
                    objects.Remove(g);
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        MonoBehaviour m = c as MonoBehaviour;
                        if (!ReferenceEquals(m, null))
                        {
                            m.StopAllCoroutines();
                            m.CancelInvoke();
                        }
                    }
                }
                return;
            }
            Component comp = o as Component;
            if (!ReferenceEquals(comp, null))
            {
                // Destroying a Transform is silently ignored here. Unity also keeps the Transform
                // but logs an error.
                if (comp is Transform) return;
                Behaviour b = comp as Behaviour;
                if (!ReferenceEquals(b, null))
                {
                    b.dying = true;
                    UpdateBehaviour(b);
                    MonoBehaviour m = b as MonoBehaviour;
                    if (!ReferenceEquals(m, null))
                    {
                        if (m.awoken) Send(m, "OnDestroy");
                        m.StopAllCoroutines();
                        m.CancelInvoke();
                    }
                }
                comp.gameObject.components.Remove(comp);
            }
            o.destroyed = true;
        }

        // Instantiate: copies the hierarchy with its components; every field is copied (private and inherited ones
        // too), Lists and arrays as new ones, references into the copied hierarchy pointing at the copies;
        // UnityEvent listeners and delegates are not copied. The root is named "<name>(Clone)".
        internal static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (ReferenceEquals(src, null) && original is Component) src = ((Component)(Object)original).gameObject;
            if (ReferenceEquals(src, null))
            {
                Object copy = original.ShallowCopy();
                copy.objName = original.name + "(Clone)";
                return (T)copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(src, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                Component from = pair.Key as Component;
                if (!ReferenceEquals(from, null)) CopyFields(from, (Component)pair.Value, map);
            }
            root.objName = src.objName + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            if (place)
            {
                t.position = position;
                t.rotation = rotation;
            }
            Refresh(root);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.objName, true);
            dst.tag = src.tag;
            dst.selfActive = src.selfActive;
            map[src] = dst;
            foreach (Component c in src.components)
            {
                Component d;
                Transform st = c as Transform;
                if (st != null)
                {
                    Transform dt = st is RectTransform ? ReplaceTransform(dst) : dst.transform;
                    dt.localPosition = st.localPosition;
                    dt.localRotation = st.localRotation;
                    dt.localScale = st.localScale;
                    d = dt;
                }
                else
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.go = dst;
                    dst.components.Add(d);
                }
                map[c] = d;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cd = CopyTree(child.go, map);
                cd.transform.parentT = dst.transform;
                dst.transform.children.Add(cd.transform);
            }
            return dst;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field is copied here, private unserialized ones and Dictionaries
            // included. Unity's Instantiate copies only serialized fields, so in Unity the other
            // fields come back at their initializer values.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Transform) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            Behaviour b = from as Behaviour;
            if (!ReferenceEquals(b, null)) ((Behaviour)to).enabledFlag = b.enabledFlag;
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            // The copy gets a new, empty event. Unity's Instantiate keeps the persistent listeners
            // set in the Inspector.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            Array array = v as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) copy.Add(CopyValue(e, map));
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)v) copy[e.Key] = CopyValue(e.Value, map);
                return copy;
            }
            return v;
        }
    }
}
