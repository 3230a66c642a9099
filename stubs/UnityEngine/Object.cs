// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject and the serialization attributes). Not Unity: only the members the
// game's scripts call, with the engine rules they rely on (Unity null, deferred Destroy, Awake on activation,
// Instantiate copying serialized fields). The frame loop that drives it is EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        readonly int m_Id = s_NextId++;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        public int GetInstanceID() => m_Id;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && m_Destroyed;
        public override int GetHashCode() => m_Id;
        public override string ToString() => name;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.m_Destroyed, yNull = y is null || y.m_Destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => Clone(original, parent, instantiateInWorldSpace, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, true, (position, rotation));

        static T Clone<T>(T original, Transform parent, bool worldSpace, (Vector3, Quaternion)? pose) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // Only a GameObject or a Component can be cloned, and anything else, a
            // ScriptableObject included, throws here. Unity's Instantiate also copies other
            // objects such as ScriptableObjects.
            if (source == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            GameObject copy = Serialization.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldSpace);
            if (pose.HasValue)
            {
                copy.transform.position = pose.Value.Item1;
                copy.transform.rotation = pose.Value.Item2;
            }
            if (copy.activeInHierarchy) copy.WakeHierarchy();
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) return t;
                foreach (Component comp in go.m_Components)
                    if (comp is T found) return found;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_KeepOnLoad;
        Transform m_Transform;

        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, where setting a tag that is not defined
        /// in the project throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy =>
            !m_Destroyed && m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            m_IsAsset = Serialization.BuildingAsset;
            m_Transform = (Transform)AttachComponent(typeof(Transform));
            if (!m_IsAsset) EngineLoop.Register(this);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (m_IsAsset || m_Destroyed) return;
            if (!wasActive && activeInHierarchy) WakeHierarchy();
            else if (wasActive && !activeInHierarchy) DisableHierarchy();
        }

        internal void WakeHierarchy()
        {
            foreach (Transform child in m_Transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) child.gameObject.WakeHierarchy();
            foreach (Component comp in m_Components.ToList())
                Wake(comp);
        }

        internal static void Wake(Component comp)
        {
            if (comp.m_Awoken || comp.m_Destroyed) return;
            comp.m_Awoken = true;
            Messages.Send(comp, "Awake");
        }

        internal void DisableHierarchy()
        {
            foreach (Component comp in m_Components.ToList())
            {
                EngineLoop.StopCoroutinesOf(comp);
                if (comp is Behaviour b && b.m_Enabled && comp.m_Awoken) Messages.Send(comp, "OnDisable");
            }
            foreach (Transform child in m_Transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) child.gameObject.DisableHierarchy();
        }

        internal Component AttachComponent(Type type)
        {
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.m_GameObject = this;
            if (comp is Transform t && m_Transform != null)
            {
                // A RectTransform takes the place of the plain Transform, keeping its place in the hierarchy.
                t.TakeOver(m_Transform);
                m_Components[m_Components.IndexOf(m_Transform)] = t;
                m_Transform.m_Destroyed = true;
                m_Transform = t;
                return t;
            }
            m_Components.Add(comp);
            return comp;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            Component comp = AttachComponent(type);
            if (!m_IsAsset && activeInHierarchy) Wake(comp);
            return comp;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault(c => !((Component)(object)c).m_Destroyed);
        public T[] GetComponents<T>() => m_Components.OfType<T>().Where(c => !((Component)(object)c).m_Destroyed).ToArray();
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy && !m_IsAsset) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!child.gameObject.m_ActiveSelf) continue;
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects on the way up are searched too, unlike Unity's default, which
            // returns only components on active GameObjects.
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string value) => tag == value;

        public void SendMessage(string methodName, object value = null)
        {
            if (!Messages.Broadcast(this, methodName, value))
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/', 2);
                foreach (GameObject root in EngineLoop.Roots())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return EngineLoop.LiveObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
            => EngineLoop.LiveObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public bool CompareTag(string value) => m_GameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                // Turning a behaviour on sends no OnEnable from this setter, while Unity calls
                // OnEnable when an awoken behaviour on an active object is enabled.
                if (!value && m_Awoken && gameObject.activeInHierarchy) Messages.Send(this, "OnDisable");
            }
        }

        public bool isActiveAndEnabled => !m_Destroyed && m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_Done = true;
        }

        public void StopAllCoroutines() => EngineLoop.StopCoroutinesOf(this);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
    }

    public enum Space
    {
        World,
        Self
    }

    /// <summary>Position is the parent's position plus the local offset; rotation is not inherited.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        Transform m_Parent;
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_Rotation = Quaternion.identity;

        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            m_LocalPosition = old.m_LocalPosition;
            m_Rotation = old.m_Rotation;
            m_Children.AddRange(old.m_Children);
            foreach (Transform child in m_Children) child.m_Parent = this;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
        }

        public Vector3 position
        {
            // The parent's rotation and scale are not applied to the local offset, unlike Unity,
            // which transforms it through the parent before adding the parent's position.
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition;
            set => m_LocalPosition = m_Parent == null ? value : value - m_Parent.position;
        }

        public Quaternion rotation { get => m_Rotation; set => m_Rotation = value; }
        public Vector3 forward => m_Rotation * Vector3.forward;

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        internal Transform root => m_Parent == null ? this : m_Parent.root;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            m_Parent?.m_Children.Remove(this);
            m_Parent = newParent;
            newParent?.m_Children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
            => position += relativeTo == Space.World ? translation : m_Rotation * translation;

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.m_Children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1;

        /// <summary>
        /// Up to two required types are taken here, while Unity's attribute also has a constructor
        /// for three.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}

namespace Unity.VisualScripting
{
    /// <summary>Stand-in for Visual Scripting's [Serialize]; it only marks a field.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializeAttribute : System.Attribute
    {
    }
}
