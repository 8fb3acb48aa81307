// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform and the inspector attributes). Plain C#:
// a destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int instanceId = ++nextId;
        internal bool destroyed;
        private string objName = "";

        public virtual string name
        {
            get { return objName; }
            set { objName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Prefab.Instantiate(original);
        }

        public static Object Instantiate(Object original)
        {
            return Prefab.Instantiate(original);
        }

        // 与 Unity 一样在帧末销毁
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.dontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal bool dontDestroy;
        public Transform transform { get; internal set; }

        public GameObject(string name) : this(name, false, false)
        {
        }

        internal GameObject(string name, bool isAsset, bool rect)
        {
            this.name = name;
            this.isAsset = isAsset;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isAsset)
            {
                Engine.roots.Add(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Engine.ChangeActive(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Prefab.CreateComponent(this, type);
            if (activeInHierarchy)
            {
                Engine.Activate(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        internal bool isActiveAndEnabled
        {
            get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, routine);
        }

        // 只停按名字启动的协程；游戏不按名字启动协程，所以这里什么都不停
        public void StopCoroutine(string methodName)
        {
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private Vector3 m_LocalEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        // 世界坐标 = 父物体世界坐标 + 本地坐标
        public Vector3 position
        {
            // The parent's position is only added, so the parent's rotation and scale are ignored
            // here, unlike Unity, which applies both when turning local into world position.
            get { return parentTransform == null ? m_LocalPosition : parentTransform.position + m_LocalPosition; }
            set { m_LocalPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalEulerAngles; }
            set { m_LocalEulerAngles = value; }
        }

        public Vector3 eulerAngles
        {
            // Euler angles are added per axis here, unlike Unity, which combines the parent's and
            // the local rotation as rotations.
            get { return parentTransform == null ? m_LocalEulerAngles : parentTransform.eulerAngles + m_LocalEulerAngles; }
            set { m_LocalEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            Vector3 world = position;
            Vector3 worldAngles = eulerAngles;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else if (!gameObject.isAsset)
            {
                Engine.roots.Add(gameObject);
            }
            // Only world position and angles are restored here; localScale keeps its value, unlike
            // Unity, which also adjusts the scale to keep the world scale.
            if (worldPositionStays)
            {
                position = world;
                eulerAngles = worldAngles;
            }
            if (was != gameObject.activeInHierarchy)
            {
                Engine.ChangeActive(gameObject, !was);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // 支持 "a/b/c" 路径，只查直接子物体
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place in this stub, unlike Unity, which reorders the scene's
            // root objects.
            if (parentTransform == null)
            {
                return;
            }
            parentTransform.children.Remove(this);
            index = index < 0 ? 0 : index;
            index = index > parentTransform.children.Count ? parentTransform.children.Count : index;
            parentTransform.children.Insert(index, this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// In this stub anchoredPosition, sizeDelta, offsetMin and offsetMax are separate fields
        /// and setting one leaves the others as they are, unlike Unity, where they are derived from
        /// one another.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        public Rect rect
        {
            // This stub always centres the rect on the pivot and sizes it by sizeDelta alone,
            // unlike Unity, where pivot and anchors also shape it.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
