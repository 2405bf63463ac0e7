// Stand-in for Unity's object model (Object, GameObject, Component, Transform, Behaviour): a plain
// object tree, not Unity's code. The frame loop that drives it is in World.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// Only one required type is held here; Unity's RequireComponent also has constructors that
    /// take two or three types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } }

    public class Object
    {
        static int nextId;
        /// <summary>
        /// IDs count up from 1 in creation order. Unity promises only that IDs are unique, and
        /// gives negative IDs to objects created at run time.
        /// </summary>
        readonly int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }
        public int GetInstanceID() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Prefabs.Copy(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Prefabs.Copy(original, position, rotation, null);
        public static Object Instantiate(Object original, Transform parent) => Prefabs.Copy(original, null, null, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Prefabs.Copy(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Prefabs.Copy(original, position, rotation, null);

        public static void Destroy(Object obj, float t = 0f) { if (obj) World.Destroy(obj, t); }
        /// <summary>
        /// For an object that is not a root, this stub marks its root to be kept. Unity logs a
        /// warning for a non-root object and keeps nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type t) =>
            World.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => t.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)).ToArray<Object>();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true, keep, isAsset;
        [NonSerialized] public Transform transform;
        public string tag = "Untagged";
        public int layer;
        public override string name { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isAsset = World.BuildingAsset;
            transform = (Transform)AddComponent(typeof(Transform));
            if (!isAsset) World.Objects.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!isAsset && was != activeInHierarchy) World.ActiveChanged(this, !was);
        }

        /// <summary>UI objects have a RectTransform in place of the Transform, as in Unity.</summary>
        internal void UseRectTransformFor(Type t)
        {
            if (transform is RectTransform || !(typeof(UI.Graphic).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(CanvasGroup) || t == typeof(RectTransform))) return;
            var rt = new RectTransform { gameObject = this };
            transform.ReplaceWith(rt);
            components[components.IndexOf(transform)] = rt;
            transform = rt;
        }

        public Component AddComponent(Type t)
        {
            UseRectTransformFor(t);
            if (t == typeof(RectTransform)) return transform;
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true)) if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(t);
            c.gameObject = this;
            Prefabs.FillSerialized(c);
            components.Add(c);
            if (c is Transform tr) transform = tr;
            if (!isAsset && activeInHierarchy) World.Wake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type t) => components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants().Where(x => includeInactive || x.gameObject.activeInHierarchy)
                .SelectMany(x => x.gameObject.components).Where(c => !c.destroyed).OfType<T>().ToArray();

        public void SendMessage(string method, object value = null)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) World.Call(mb, method, value == null ? null : new[] { value });
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                return World.Objects.FirstOrDefault(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0])?.transform.Find(parts[1])?.gameObject is GameObject r && r.activeInHierarchy ? r : null;
            }
            return World.Objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub. Unity throws for a tag missing from
        /// the project's tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => World.Objects.FirstOrDefault(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public Component GetComponent(Type t) => owner.GetComponent(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(string type) => owner.GetComponent(type);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string method, object value = null) => owner.SendMessage(method, value);
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && !gameObject.isAsset && mb.awoken)
                    World.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
        internal bool enabledRaw { set => enabledValue = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        public void Invoke(string method, float time) => World.AddInvoke(this, method, time);
        public void CancelInvoke() => World.CancelInvoke(this, null);
        public void CancelInvoke(string method) => World.CancelInvoke(this, method);
        public bool IsInvoking(string method) => World.IsInvoking(this, method);
        public bool IsInvoking() => World.IsInvoking(this, null);

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string method, object value = null) =>
            World.StartCoroutine(this, (IEnumerator)World.Call(this, method, value == null ? null : new[] { value }), method);
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform parentValue;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale, ps = p?.lossyScale ?? Vector3.one; Quaternion rot = rotation;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            // As Unity, the world position, rotation and scale stay.
            if (worldPositionStays) { position = pos; rotation = rot; localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z); }
        }
        public Transform root => parentValue == null ? this : parentValue.root;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        internal IEnumerable<Transform> SelfAndDescendants() => new[] { this }.Concat(children.ToList().SelectMany(c => c.SelfAndDescendants()));
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        internal void ReplaceWith(Transform n)
        {
            n.localPosition = localPosition; n.localRotation = localRotation; n.localScale = localScale;
            n.parentValue = parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = n;
            parentValue = null;
            foreach (Transform c in children) c.parentValue = n;
            n.children.AddRange(children);
            children.Clear();
        }

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = FromTo(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = FromTo(Vector3.up, value); }
        /// <summary>
        /// This stub has only a getter. Unity's forward also has a setter that turns the transform
        /// to face the given direction.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;

        static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            Vector3 axis = Vector3.Cross(from, to);
            float angle = Mathf.Atan2(axis.magnitude, Vector3.Dot(from, to)) * Mathf.Rad2Deg;
            return axis.sqrMagnitude < 1e-10f ? (Vector3.Dot(from, to) > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.forward)) : Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// A point is scaled component-wise by lossyScale and then rotated. Unity uses the full
        /// local-to-world matrix, so results differ once a rotated parent has non-uniform scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Translate(Vector3 v, Space space = Space.Self) => position += space == Space.Self ? rotation * v : v;
        public void Translate(float x, float y, float z, Space space = Space.Self) => Translate(new Vector3(x, y, z), space);
        public void Translate(Vector3 v, Transform relativeTo) => position += relativeTo ? relativeTo.rotation * v : v;
        public void Rotate(Vector3 euler, Space space = Space.Self)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space space = Space.Self) => Rotate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 axis, float angle, Space space = Space.Self) => Rotate(Quaternion.AngleAxis(angle, axis).eulerAngles, space);
        public void LookAt(Vector3 target) => LookAlong(target - position);
        /// <summary>
        /// This takes the shortest turn from forward to the direction and ignores any up vector.
        /// Unity's LookAt also turns the transform so its up side follows the world-up hint, which
        /// is Vector3.up by default.
        /// </summary>
        void LookAlong(Vector3 d) { if (d.sqrMagnitude > 0) rotation = FromTo(Vector3.forward, d.normalized); }
        public void LookAt(Transform target) => LookAt(target.position);
    }
}
