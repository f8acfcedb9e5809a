using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of inactive game objects made by one factory, as ObjPoolManager loads them for the
/// pollution liquid, the missiles and the explosions.
/// </summary>
public class ObjPool
{
    /// <summary>
    /// Every object the pool made, whether taken or waiting.
    /// </summary>
    List<GameObject>                                            m_lAllObject;
    /// <summary>
    /// The objects waiting to be taken.
    /// </summary>
    Stack<GameObject>                                           m_lPoolObject;

    public ObjPool()
    {
        m_lAllObject    = new List<GameObject>();
        m_lPoolObject   = new Stack<GameObject>();
    }

    /// <summary>
    /// Makes count objects with createFunc and keeps them waiting.
    /// </summary>
    public ObjPool(int count, Func<GameObject> createFunc) : this()
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject obj = createFunc();

            m_lAllObject.Add(obj);
            m_lPoolObject.Push(obj);
        }
    }

    /// <summary>
    /// Turns every object off and puts it back to wait, taken or not.
    /// </summary>
    public void AllPushObject()
    {
        m_lPoolObject.Clear();

        for (int i = 0; i < m_lAllObject.Count; ++i)
        {
            if (m_lAllObject[i] != null)
            {
                m_lAllObject[i].SetActive(false);
                m_lPoolObject.Push(m_lAllObject[i]);
            }
        }
    }

    /// <summary>
    /// Destroys every object the pool made and empties it.
    /// </summary>
    public void Dispose()
    {
        for (int i = 0; i < m_lAllObject.Count; ++i)
        {
            if (m_lAllObject[i] != null)
            {
                UnityEngine.Object.Destroy(m_lAllObject[i]);
            }
        }

        m_lAllObject.Clear();
        m_lPoolObject.Clear();
    }
}
