// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with Unity's rules for destroyed objects, inactive
// objects, Instantiate and the messages the engine sends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.m_Name : m_Name; }
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        static int RuntimeHelpers_GetHash(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return RuntimeHelpers_GetHash(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate<Object>(original, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object o = Instantiate(original, parent);
            Transform t = o is GameObject g ? g.transform : ((Component)o).transform;
            t.position = position;
            t.rotation = rotation;
            return o;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Cloner.Clone(source, parent);
            copy.name = source.name + "(Clone)";
            Engine.Activate(copy);
            if (original is GameObject) return (T)(Object)copy;
            int i = source.components.IndexOf((Component)(Object)original);
            return (T)(Object)copy.components[i];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Unity accepts only a root object, or a component on one, and warns otherwise; here a
            // child is walked up to its root, and that whole root moves to the kept scene.
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.SetScene(Engine.DontDestroyScene);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal SceneData scene;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = Engine.TargetScene;
            Engine.AllObjects.Add(this);
            AddInternal(typeof(Transform), components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal bool IsLive { get { return scene != null && scene.loaded && !destroyed; } }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (!IsLive) return;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        internal void SetScene(SceneData s)
        {
            scene = s;
            foreach (Transform c in transform.children) c.gameObject.SetScene(s);
        }

        internal Component AddInternal(Type requested, Type actual)
        {
            Component c = (Component)Activator.CreateInstance(actual, true);
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Behaviours.Add(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt0) return rt0;
                RectTransform rt = new RectTransform { m_GameObject = this };
                rt.CopyFrom(transform);
                components[0] = rt;
                return rt;
            }
            Component c = AddInternal(type, type);
            if (IsLive && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return transform.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponents<T>() { return transform.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }

        /// <summary>Finds an active object by name, or by a path of names below a root.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public T GetComponent<T>()
        {
            foreach (Component c in gameObject.components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            return gameObject.components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (t.destroyed || (!includeInactive && !t.gameObject.activeInHierarchy)) return;
            list.AddRange(t.GetComponents<T>());
            foreach (Transform c in t.children.ToArray()) Collect(c, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.GetComponent<T>();
                if (c != null && !(c is Object o && o == null)) return c;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        /// <summary>
        /// Unlike Unity's Behaviour, enabled has no setter here, so it changes only through the
        /// internal m_Enabled field, which Cloner copies from the source.
        /// </summary>
        public bool enabled
        {
            get { return m_Enabled; }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses, with an error, to start a coroutine while the GameObject is inactive;
            // this stub has no such check and runs the routine at once to its first yield.
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }
        public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.Timed(this, methodName, Time.time + time)); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            m_Parent = t.m_Parent;
            children = t.children;
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(t)] = this;
            foreach (Transform c in children) c.m_Parent = this;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                return new Vector3(s.x * m_LocalScale.x, s.y * m_LocalScale.y, s.z * m_LocalScale.z);
            }
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p != null) gameObject.SetScene(p.gameObject.scene);
            if (!gameObject.IsLive) return;
            if (!wasActive && gameObject.activeInHierarchy) Engine.Activate(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(Math.Max(0, Math.Min(index, m_Parent.children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    /// <summary>A UI transform with centre anchors: anchoredPosition is the local position.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class UnityException : Exception { public UnityException(string m) : base(m) { } }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    /// <summary>Copies a GameObject hierarchy as Unity's serialization would.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            SceneData target = parent != null ? parent.gameObject.scene : Engine.ActiveSceneData;
            GameObject copy = CopyTree(source, map, target);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            copy.transform.SetParentRaw(parent);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, SceneData scene)
        {
            GameObject go = Engine.With(scene, () => new GameObject(src.name));
            go.m_Active = src.m_Active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            if (src.transform is RectTransform srt)
            {
                RectTransform rt = (RectTransform)go.AddComponent(typeof(RectTransform));
                rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot;
            }
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src.transform] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component n = go.AddInternal(c.GetType(), c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map, scene);
                cc.transform.m_Parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Assembly Own = typeof(Cloner).Assembly;

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, f.GetValue(dst)));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == Own) return !f.Name.Equals("coroutines") && f.DeclaringType != typeof(Behaviour) && f.DeclaringType != typeof(MonoBehaviour);
            if (f.IsPublic || f.IsDefined(typeof(SerializeField))) return SerializableType(f.FieldType);
            return false;
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == Own) return !typeof(Delegate).IsAssignableFrom(t);
            if (t.IsGenericType) return false;
            // Unlike Unity, which needs the Serializable attribute on a custom struct as well as
            // on a class, a struct in the global namespace is copied here without it.
            return (t.Attributes & TypeAttributes.Serializable) != 0 || (t.IsValueType && t.Namespace == null);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, object fallback)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, null), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(CopyValue(e, map, null));
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == Own)) return v;
            if (!SerializableType(t)) return fallback;
            // Unlike Unity, every field of a nested object is copied here, private ones without
            // SerializeField included. The object is also made without running its constructor, so
            // skipped fields end up zero or null rather than holding their initial values.
            object n = t.IsValueType ? v : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        if (!t.IsValueType) f.SetValue(n, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                        continue;
                    }
                    f.SetValue(n, CopyValue(f.GetValue(v), map, null));
                }
            return n;
        }
    }

    static class TransformExt
    {
        public static void SetParentRaw(this Transform t, Transform parent)
        {
            if (parent == null) return;
            t.m_Parent = parent;
            parent.children.Add(t);
        }
    }
}
