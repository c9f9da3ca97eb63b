// Stand-in for the Unity engine: Object, GameObject and Component (scene objects, lookup, Instantiate, Destroy).
using System;

namespace UnityEngine
{
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;

        // A component's name is its GameObject's name, as in Unity.
        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.objName : objName; }
            set { Component c = this as Component; if (c != null) c.gameObject.objName = value; else objName = value; }
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        // A destroyed object equals null and tests false, like Unity's.
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Reference identity (so lists never confuse two destroyed objects); Equals(null) holds once destroyed.
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Host.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }
        // Keeps the original's local position, rotation and scale under the parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Host.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Host.Clone(original, null, true, position, rotation);
        }

        // Takes effect at the end of the frame: OnDisable, OnDestroy, then the object is gone (== null).
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !Host.pendingDestroy.Contains(obj)) Host.pendingDestroy.Add(obj);
        }

        // Loading a scene destroys nothing here, so this only accepts the call.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
                T asGo = go as T;
                if (asGo != null) return asGo;
                foreach (Component c in go.components)
                {
                    T t = c as T;
                    if (t != null) return t;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        // components[0] is always the Transform (a RectTransform once one is added).
        internal readonly System.Collections.Generic.List<Component> components = new System.Collections.Generic.List<Component>();
        internal bool selfActive = true;
        internal bool inScene = true;
        internal bool dying;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            objName = name;
            this.inScene = inScene;
            Transform t = new Transform();
            t.go = this;
            components.Add(t);
            if (inScene) Host.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!selfActive || !inScene || dying || destroyed) return false;
                Transform p = transform.parentT;
                return p == null || p.go.activeInHierarchy;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            selfActive = value;
            Host.Refresh(this);
        }

        // First component that is a T (subclasses and interfaces included), else null.
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        // On an active object Awake, then OnEnable run at once. Adding a RectTransform (or a UI component, which
        // requires one, as in Unity) replaces the object's plain Transform by a RectTransform.
        public T AddComponent<T>() where T : Component
        {
            return (T)Host.AddComponent(this, typeof(T));
        }

        // Active scene objects only, by exact name.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.objects)
            {
                if (go.objName == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.objects)
            {
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
