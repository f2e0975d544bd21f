// Stand-in for UnityEngine.Object: identity, destroyed-equals-null, Destroy at end of frame, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject?.name : _name; }
            set { if (this is Component c) c.gameObject.name = value; else _name = value; }
        }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? Same(this, o) : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Same(Object l, Object r)
        {
            bool ln = l is null, rn = r is null;
            if (ln && rn) return true;
            if (rn) return l.destroyed;
            if (ln) return r.destroyed;
            return ReferenceEquals(l, r);
        }
        public static bool operator ==(Object x, Object y) => Same(x, y);
        public static bool operator !=(Object x, Object y) => !Same(x, y);
        public static implicit operator bool(Object exists) => !Same(exists, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            FrameLoop.QueueDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, and any other Object is simply flagged as
        /// destroyed; Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }
        /// <summary>
        /// Here the root of any GameObject is kept. Unity keeps only root GameObjects, or
        /// components on them, and for a child it warns and keeps nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, (position, rotation));

        static Object Clone(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // Other objects get a shallow memberwise copy here, so their lists, arrays and
                // class fields are shared with the original; Unity copies their serialized data
                // instead.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.destroyed = false;
                copy._name = original._name + "(Clone)";
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, worldStays);
            if (pose.HasValue) { clone.transform.position = pose.Value.Item1; clone.transform.rotation = pose.Value.Item2; }
            clone.building = false;
            GameObject.Sync(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { building = true };
            go.activeSelfField = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            src.transform.CopyLocalTo(go.transform);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                FrameLoop.Register(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children.ToArray())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.building = false;
                cc.transform.AttachTo(go.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        // The fields Unity serializes: public or [SerializeField] ones of game types whose type Unity can serialize,
        // and the state of the stand-ins; the rest keep what the constructor gave the copy.
        static FieldInfo[] FieldsOf(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var k = t; k != null && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (k != typeof(MonoBehaviour) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute))
                        && (k.Assembly == typeof(Object).Assembly || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        list.Add(f);
            return fieldCache[t] = list.ToArray();
        }
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                || !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;
        }

        static bool GameStruct(Type t) => t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;

        // Copies the serialized fields; references into the copied hierarchy point at the copies, containers are new, and so are
        // the game's serializable classes, copied in turn, as are its serializable structs (each a box of its own, copied in place).
        static void CopyFields(object src, object c, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsOf(c.GetType()))
            {
                var v = f.GetValue(src);
                if (v is Object o) { if (map.TryGetValue(o, out var n)) v = n; }
                else if (v is Events.UnityEventBase ev) v = ev.CopyFor(e => map.TryGetValue(e, out var n) ? n : e);
                else if (v is Array a)
                {
                    // Array elements that are the game's serializable classes stay shared with the
                    // original here, as do such elements in the list branch below, while Unity
                    // gives the copy new instances of them.
                    var na = (Array)a.Clone();
                    bool structs = GameStruct(a.GetType().GetElementType());
                    for (int i = 0; i < na.Length; i++)
                        if (na.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) na.SetValue(ne, i);
                        else if (structs) { var s = na.GetValue(i); CopyFields(s, s, map); na.SetValue(s, i); }
                    v = na;
                }
                else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out var ne) ? ne : e);
                    v = nl;
                }
                else if (v != null && GameStruct(v.GetType())) CopyFields(v, v, map);
                else if (v != null && !(v is string) && !v.GetType().IsValueType && Serializable(v.GetType()))
                {
                    var nv = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                    CopyFields(v, nv, map);
                    v = nv;
                }
                f.SetValue(c, v);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in FrameLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
