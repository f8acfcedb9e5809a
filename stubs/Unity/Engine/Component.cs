// Stand-in for UnityEngine.Component and Behaviour: the part of a GameObject a script or widget is.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_pGameObject;
        internal bool m_isAwoken;
        internal bool m_isStarted;
        internal bool m_isEnableCalled;

        public GameObject gameObject { get { return m_pGameObject; } }
        public Transform transform { get { return m_pGameObject.transform; } }
        public override string name { get { return m_pGameObject.name; } set { m_pGameObject.name = value; } }
        public string tag { get { return m_pGameObject.tag; } set { m_pGameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_pGameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_pGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_pGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_pGameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_pGameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { m_pGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_pGameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool m_isEnabled = true;
        public bool enabled
        {
            get { return m_isEnabled; }
            set
            {
                if (m_isEnabled == value) return;
                m_isEnabled = value;
                StandIn.Player.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_isEnabled && gameObject.activeInHierarchy; } }
    }
}
