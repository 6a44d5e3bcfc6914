/*
 * Stand-in for Unity's object model, written for this project's scripts (not Unity's code):
 * Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform with their
 * hierarchy, active state, lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy),
 * Destroy and Instantiate (a deep copy of the hierarchy with serialized fields copied and the
 * references inside it pointed at the copies). Every GameObject's transform is a RectTransform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_ObjectName = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_ObjectName; }
            set { m_ObjectName = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Host.ScheduleDestroy(obj, t);
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_Building;
        private RectTransform m_Transform;
        /// <summary>
        /// In this stub, any string can be stored as the tag. Unity's tag setter throws for a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Host.AddRoot(this);
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool building)
        {
            this.name = name;
            m_Building = building;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Host.AddRoot(this);
        }

        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed || m_IsAsset || m_Building) return false;
                var p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = Lifecycle.Snapshot(this);
            m_ActiveSelf = value;
            Lifecycle.Apply(before);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy) Lifecycle.Awaken(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset && !go.m_Building) return;
            if (!includeInactive && !go.m_ActiveSelf) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, list);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            var before = Lifecycle.Snapshot(this);
            m_ActiveSelf = false;
            Lifecycle.Apply(before);
            foreach (var go in Lifecycle.Tree(this).ToList())
            {
                foreach (var c in go.m_Components.ToList())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken) Lifecycle.Send(mb, "OnDestroy");
                    c.m_Destroyed = true;
                    DG.Tweening.DOTween.Kill(c);
                }
                go.m_Destroyed = true;
                DG.Tweening.DOTween.Kill(go);
            }
            m_Transform.SetParentRaw(null);
            Host.RemoveRoot(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set { if (m_GameObject == null) base.name = value; else m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            // In this stub, destroying a Transform destroys its whole GameObject. Unity refuses to
            // destroy a Transform and logs an error instead.
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            if (this is Behaviour b && b.enabled && m_GameObject.activeInHierarchy) Lifecycle.Disable(b);
            if (this is MonoBehaviour mb && mb.m_Awoken) Lifecycle.Send(mb, "OnDestroy");
            m_Destroyed = true;
            m_GameObject.m_Components.Remove(this);
            DG.Tweening.DOTween.Kill(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject == null || !m_GameObject.activeInHierarchy) return;
                if (value) Lifecycle.Enable(this); else Lifecycle.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }

        internal virtual void OnEnableInternal() { }

        internal virtual void OnDisableInternal() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { Host.StopCoroutine(this, routine); }

    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position; var rot = rotation; var scale = lossyScale;
            var before = Lifecycle.Snapshot(gameObject);
            SetParentRaw(p);
            if (p == null) Host.AddRoot(gameObject); else Host.RemoveRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Lifecycle.Apply(before);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        internal void SetParentRaw(Transform p)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
        }

        /// <summary>
        /// On a root object this stub does nothing, because only the children list is reordered.
        /// Unity moves a root object to the end of its scene's root order.
        /// </summary>
        public void SetAsLastSibling() { if (m_Parent != null) { m_Parent.m_Children.Remove(this); m_Parent.m_Children.Add(this); } }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 lossyScale
        {
            get
            {
                var s = m_LocalScale;
                for (var t = m_Parent; t != null; t = t.m_Parent) s = Vector3.Scale(s, t.m_LocalScale);
                return s;
            }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// The whole lossyScale is applied before the combined rotation. This matches Unity only
        /// when no rotated object sits under a non-uniformly scaled ancestor. Unity's matrix path
        /// scales each level in its own rotated frame, so with a parent scale of (2,1,1) and a
        /// child rotated 90 degrees about Z, the two results differ.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

    }

    /// <summary>
    /// UI rectangle: anchoredPosition is the local position's x and y (anchors at the parent's
    /// centre), sizeDelta is the size.
    /// </summary>
    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Rect rect { get { return new Rect(-m_SizeDelta.x * pivot.x, -m_SizeDelta.y * pivot.y, m_SizeDelta.x, m_SizeDelta.y); } }

        /// <summary>Lower-left, upper-left, upper-right and lower-right corners in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }

    }

    /// <summary>Runs the lifecycle messages as the engine does when objects appear and change state.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string method)
        {
            if (s_Methods.TryGetValue((type, method), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            }
            s_Methods[(type, method)] = m;
            return m;
        }

        internal static object Send(MonoBehaviour mb, string method, object arg = null)
        {
            var m = Find(mb.GetType(), method);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.m_Children.ToList())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }

        internal static List<(GameObject, bool)> Snapshot(GameObject go)
        {
            return Tree(go).Select(g => (g, g.activeInHierarchy)).ToList();
        }

        internal static void Apply(List<(GameObject, bool)> before)
        {
            foreach (var (go, was) in before)
            {
                var now = go.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in go.m_Components.ToList())
                {
                    if (now) Awaken(c);
                    else if (c is Behaviour b && b.m_Enabled) Disable(b);
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                if (!c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.m_Enabled) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b.OnEnableInternal();
            if (b is MonoBehaviour mb) Send(mb, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            b.OnDisableInternal();
            if (b is MonoBehaviour mb)
            {
                Send(mb, "OnDisable");
                if (!mb.gameObject.activeInHierarchy || mb.m_Destroyed) Host.StopAllCoroutines(mb);
            }
        }
    }

    /// <summary>Instantiate: copies a hierarchy the way the engine serializes and deserializes it.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                if (pair.Key is Transform t) CopyTransform(t, (Transform)pair.Value);
            }
            var before = Lifecycle.Snapshot(copy);
            foreach (var (go, _) in before) go.m_Building = false;
            foreach (var (go, was) in before) if (go.activeInHierarchy) foreach (var c in go.m_Components.ToList()) Lifecycle.Awaken(c);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.m_Children)
            {
                var cg = CopyTree(child.gameObject, map);
                Host.RemoveRoot(cg);
                cg.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.m_SizeDelta = rf.m_SizeDelta;
                rt.pivot = rf.pivot;
            }
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (f.IsInitOnly && !IsEngineType(t)) continue;
                    if (!CanCopy(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // In this stub, auto-property backing fields are always skipped, even when they are
            // marked [field: SerializeField]. Unity serializes those fields.
            if (f.Name.Contains("k__BackingField")) return false;
            if (IsEngineType(f.DeclaringType)) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool CanCopy(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return CanCopy(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanCopy(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // In this stub, a null field of a plain serializable class stays null in the copy.
            // Unity's deserialization never leaves a non-reference serializable class field null;
            // it fills the field with a new default instance.
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in list) nl.Add(CopyValue(item, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && IsEngineType(t)) return v;
            if (depth > 10) return null;
            var copy = t.IsValueType ? v : (Activator.CreateInstance(t, true) ?? v);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
}
