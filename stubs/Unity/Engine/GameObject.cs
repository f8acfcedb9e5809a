// Stand-in for UnityEngine.GameObject: a named object with a Transform and components, active or
// not. Blank objects stand for the unwritten scene and prefab content.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_lComponents = new List<Component>();
        internal Transform m_pTransform;
        internal bool m_isActiveSelf = true;
        internal bool m_isBlank;
        internal bool m_isDontDestroy;
        internal bool m_isAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_pTransform = new Transform();
            m_pTransform.m_pGameObject = this;
            m_lComponents.Add(m_pTransform);
            StandIn.Player.AddRoot(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_pTransform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws a UnityException when
        /// the tag is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return m_isActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_isDestroyed) return false;
                for (Transform t = m_pTransform; t != null; t = t.m_pParent)
                    if (!t.m_pGameObject.m_isActiveSelf || t.m_pGameObject.m_isAsset) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_isActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_isActiveSelf = value;
            StandIn.Player.ActiveChanged(this, before);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_lComponents)
                if (type.IsInstanceOfType(c) && !c.m_isDestroyed) return c;
            // On a blank object, a missing component is created and returned here, where Unity
            // returns null; a game type is created only while the object holds no game-type
            // component.
            if (m_isBlank && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                bool isStandIn = type.Assembly == typeof(GameObject).Assembly;
                if (isStandIn || !m_lComponents.Exists(c => c.GetType().Assembly != typeof(GameObject).Assembly))
                    return AddComponent(type);
            }
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_lComponents)
                if (c is T && !c.m_isDestroyed) list.Add((T)(object)c);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_pTransform.m_lChildren.ToArray()) Collect(child.m_pGameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return StandIn.Player.AddComponent(this, type); }

        public void SendMessage(string methodName) { StandIn.Player.SendMessage(this, methodName, null); }
        public void SendMessage(string methodName, object value) { StandIn.Player.SendMessage(this, methodName, value); }

        /// <summary>The active object at the path; a path that leads nowhere is made of blank objects.</summary>
        public static GameObject Find(string name)
        {
            // Unity returns null when no active object matches; this stub makes blank objects
            // instead.
            return StandIn.Player.FindOrCreate(name);
        }
    }
}
