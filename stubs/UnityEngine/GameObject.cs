// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), lookups, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool building;
        internal bool keepOnLoad;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when the tag is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            FrameLoop.Register(this);
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            activeSelfField = value;
            Sync(this);
        }

        // Brings every component of the subtree in line with its active state: Awake, OnEnable, OnDisable.
        internal static void Sync(GameObject go)
        {
            if (go.destroyed || go.building) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
                if (!c.destroyed && c.gameObject == go) c.SyncState(active);
            foreach (var t in go.transform.children.ToArray())
                if (!t.destroyed) Sync(t.gameObject);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            // Only the first type a RequireComponent names is added here; Unity also adds the
            // second and third types the attribute can name.
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            FrameLoop.Register(c);
            if (!building) c.SyncState(activeInHierarchy);
            return c;
        }

        void ReplaceTransform(Transform nt)
        {
            var old = transform;
            nt.gameObject = this;
            old.CopyLocalTo(nt);
            nt.children.AddRange(old.children);
            foreach (var ch in old.children) ch.parentField = nt;
            nt.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = nt;
            components[components.IndexOf(old)] = nt;
            transform = nt;
            old.destroyed = true;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            // As in Unity, the whole hierarchy is disabled (OnDisable) before any of it is destroyed.
            foreach (var g in Subtree(true).ToArray()) foreach (var c in g.components.ToArray()) c.SyncState(false);
            transform.Detach();
            DestroyTree(this);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (!(c is Transform)) c.DestroyComponent();
            foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            go.transform.destroyed = true;
            go.destroyed = true;
            FrameLoop.Unregister(go);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var t in transform.children.ToArray())
                foreach (var g in t.gameObject.Subtree(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Subtree(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Subtree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        IEnumerable<GameObject> Ancestry()
        {
            for (var t = transform; t != null; t = t.parent) yield return t.gameObject;
        }
        /// <summary>
        /// Inactive objects on the way up are searched here too; Unity's overload without
        /// includeInactive returns only components found on active objects.
        /// </summary>
        public T GetComponentInParent<T>() => Ancestry().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Any string compares here, while Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;
    }
}
