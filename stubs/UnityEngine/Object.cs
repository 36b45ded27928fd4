// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool m_Destroyed = false;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private static bool IsNull(Object a_Object)
        {
            return (object)a_Object == null || a_Object.m_Destroyed;
        }

        public static bool operator ==(Object a_Left, Object a_Right)
        {
            if (IsNull(a_Left) || IsNull(a_Right)) { return IsNull(a_Left) && IsNull(a_Right); }
            return ReferenceEquals(a_Left, a_Right);
        }

        public static bool operator !=(Object a_Left, Object a_Right)
        {
            return !(a_Left == a_Right);
        }

        public static implicit operator bool(Object a_Object)
        {
            return !IsNull(a_Object);
        }

        public override bool Equals(object a_Other)
        {
            return base.Equals(a_Other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static GameObject Instantiate(GameObject a_Original)
        {
            GameObject t_Clone = a_Original.Clone(null);
            t_Clone.name = a_Original.name + "(Clone)";
            return t_Clone;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object a_Object)
        {
            Engine.m_Destroys.Add(a_Object);
        }

        public static void DestroyImmediate(Object a_Object)
        {
            a_Object.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static Object FindObjectOfType(Type a_Type)
        {
            return Array.Find(FindObjectsOfType<Component>(), a_Type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> t_Found = new List<T>();
            // Only components are collected here, so asking for GameObject gives an empty array,
            // unlike Unity, which returns the active game objects; FindObjectOfType(Type) also
            // searches only components.
            foreach (GameObject t_Object in Engine.m_Objects.ToArray())
            {
                if (t_Object.activeInHierarchy) { t_Found.AddRange(t_Object.GetComponents<T>()); }
            }
            return t_Found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        private bool m_Active = true;
        internal List<Component> m_Components = new List<Component>();

        public GameObject(string a_Name)
        {
            name = a_Name;
            Attach(new Transform());
            Engine.m_Objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool a_Active)
        {
            m_Active = a_Active;
        }

        private void Attach(Component a_Component)
        {
            a_Component.gameObject = this;
            m_Components.Add(a_Component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T t_Component = new T();
            if (t_Component is Transform t_Transform)
            {
                t_Transform.TakeOver(transform);
                t_Transform.gameObject = this;
                m_Components[0] = t_Transform;
            }
            else
            {
                Attach(t_Component);
            }
            return t_Component;
        }

        internal List<T> GetComponents<T>()
        {
            List<T> t_Found = new List<T>();
            foreach (Component t_Component in m_Components)
            {
                if (t_Component is T t_Match) { t_Found.Add(t_Match); }
            }
            return t_Found;
        }

        public T GetComponent<T>()
        {
            List<T> t_Found = GetComponents<T>();
            return t_Found.Count > 0 ? t_Found[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t_Node = transform; t_Node != null; t_Node = t_Node.parent)
            {
                T t_Found = t_Node.gameObject.GetComponent<T>();
                if (t_Found != null) { return t_Found; }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] t_Found = GetComponentsInChildren<T>();
            return t_Found.Length > 0 ? t_Found[0] : default(T);
        }

        /// <summary>
        /// Depth first, this object first; inactive children are included.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            // Unity's overload without arguments leaves out components on inactive objects, but
            // this one returns them too.
            List<T> t_Found = GetComponents<T>();
            foreach (Transform t_Child in transform.m_Children)
            {
                t_Found.AddRange(t_Child.gameObject.GetComponentsInChildren<T>());
            }
            return t_Found.ToArray();
        }

        public bool CompareTag(string a_Tag)
        {
            return tag == a_Tag;
        }

        /// <summary>
        /// Copies the hierarchy; each component is copied field by field and given to the copy.
        /// </summary>
        internal GameObject Clone(Transform a_Parent)
        {
            GameObject t_Clone = new GameObject(name);
            t_Clone.tag = tag;
            t_Clone.m_Active = m_Active;
            t_Clone.m_Components.Clear();
            foreach (Component t_Component in m_Components)
            {
                t_Clone.Attach(t_Component.Copy());
            }
            t_Clone.transform.m_Children = new List<Transform>();
            t_Clone.transform.m_Parent = a_Parent;
            if (a_Parent != null) { a_Parent.m_Children.Add(t_Clone.transform); }
            foreach (Transform t_Child in transform.m_Children)
            {
                t_Child.gameObject.Clone(t_Clone.transform);
            }
            return t_Clone;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) { return; }
            base.DestroyNow();
            Engine.m_Objects.Remove(this);
            transform.parent?.m_Children.Remove(transform);
            foreach (Transform t_Child in transform.m_Children.ToArray())
            {
                t_Child.gameObject.DestroyNow();
            }
            foreach (Component t_Component in m_Components)
            {
                t_Component.m_Destroyed = true;
            }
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

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            gameObject.m_Components.Remove(this);
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public bool CompareTag(string a_Tag) { return gameObject.CompareTag(a_Tag); }
    }

    /// <summary>
    /// World position is the parent's position plus the local one; rotation and scale do not
    /// compose.
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_Parent = null;
        internal List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 t_World = position;
                m_Parent?.m_Children.Remove(this);
                m_Parent = value;
                m_Parent?.m_Children.Add(this);
                position = t_World;
            }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int a_Index)
        {
            return m_Children[a_Index];
        }

        public void SetSiblingIndex(int a_Index)
        {
            // On a root transform m_Parent is null and this throws, whereas Unity reorders root
            // objects within the scene.
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(a_Index, this);
        }

        public Vector3 TransformPoint(Vector3 a_Point)
        {
            // Only the world position is added, whereas Unity also applies the transform's
            // rotation and scale to the point.
            return position + a_Point;
        }

        internal void TakeOver(Transform a_Old)
        {
            m_Parent = a_Old.m_Parent;
            m_Children = a_Old.m_Children;
            localPosition = a_Old.localPosition;
            rotation = a_Old.rotation;
            localScale = a_Old.localScale;
            if (m_Parent != null) { m_Parent.m_Children[m_Parent.m_Children.IndexOf(a_Old)] = this; }
            foreach (Transform t_Child in m_Children) { t_Child.m_Parent = this; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    /// <summary>
    /// Awake, Start, Update and OnTriggerEnter are sent by Engine while the object is active.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool m_Awoken = false;
        internal bool m_Started = false;

        internal override Component Copy()
        {
            MonoBehaviour t_Copy = (MonoBehaviour)base.Copy();
            t_Copy.m_Awoken = false;
            t_Copy.m_Started = false;
            return t_Copy;
        }

        public void StartCoroutine(IEnumerator a_Routine)
        {
            Engine.StartRoutine(this, a_Routine);
        }
    }
}
