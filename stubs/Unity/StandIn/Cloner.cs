// Instantiate's work in the engine stand-in: the whole hierarchy is cloned
// with its components, and the clone's fields that pointed inside the original point at the
// matching clone objects. A blank object that is cloned is a prefab and leaves the live scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            Dictionary<UnityEngine.Object, UnityEngine.Object> map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            bool isPrefab = source.m_isBlank || source.m_isAsset;
            GameObject copy = Copy(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            // A blank or asset source gives an active clone even when the source is inactive,
            // unlike Unity, where the clone keeps the original's activeSelf.
            copy.m_isActiveSelf = isPrefab || source.m_isActiveSelf;
            if (source.m_isBlank && !source.m_isAsset && source.activeSelf) source.SetActive(false);

            if (parent != null) copy.transform.SetParent(parent, false);
            if (placed) { copy.transform.position = position; copy.transform.rotation = rotation; }
            else if (parent == null) { copy.transform.localPosition = source.transform.position; copy.transform.localRotation = source.transform.rotation; }

            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            List<Component> awake = new List<Component>();
            foreach (KeyValuePair<Component, Component> p in pairs) awake.Add(p.Value);
            Player.RunAwake(awake);
            return copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.name);
            go.m_isBlank = source.m_isBlank;
            go.m_isActiveSelf = source.m_isActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            List<Component> prev = Player.s_lPendingAwake;
            Player.s_lPendingAwake = new List<Component>();
            try
            {
                foreach (Component c in source.m_lComponents)
                {
                    if (c is Transform || c.m_isDestroyed) continue;
                    Component n = Player.Register(go, c.GetType());
                    map[c] = n;
                    pairs.Add(new KeyValuePair<Component, Component>(c, n));
                }
            }
            finally { Player.s_lPendingAwake = prev; }
            foreach (Transform child in source.transform.m_lChildren.ToArray())
                if (!child.m_isDestroyed) Copy(child.gameObject, go.transform, map, pairs);
            return go;
        }

        /// <summary>The game's scripts keep their inspector fields, as Unity serialises them; a stand-in widget keeps all its state.</summary>
        static void CopyFields(Component from, Component to, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            bool standIn = from.GetType().Assembly == typeof(GameObject).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    // Only public fields not marked NonSerialized are copied here, so a private
                    // field marked [SerializeField] keeps its initial value in the clone, unlike
                    // Unity, which copies it.
                    if (!standIn && !(f.IsPublic && (f.Attributes & FieldAttributes.NotSerialized) == 0)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            UnityEngine.Object o = value as UnityEngine.Object;
            UnityEngine.Object mapped;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out mapped) ? mapped : value;
            Array a = value as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            IList l = value as IList;
            if (l != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in l) n.Add(Remap(e, map));
                return n;
            }
            // An instance of a [Serializable] class is returned as it is, so the clone shares it
            // with the original, unlike Unity, which gives the clone its own copy.
            return value;
        }
    }
}
