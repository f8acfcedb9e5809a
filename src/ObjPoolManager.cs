/*
 * Keeps pools of inactive prefab copies: one pollution liquid pool, missile pools keyed by
 * resource name and explosion pools keyed by numeric id. Each Load method gives ObjPool a count
 * and a factory that instantiates the prefab from ResourcesManager and deactivates it. Lookups
 * return null for keys never loaded, and UnLoadObj disposes every pool and empties both
 * dictionaries. Destroy drops the static instance, so the next GetInst builds a new, empty
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjPoolManager
{
    public ObjPool m_pPollutionLiquidPool = new ObjPool();

    public Dictionary<string, ObjPool> m_pMissilePool = new Dictionary<string, ObjPool>();

    public Dictionary<int, ObjPool> m_pExplosionPool = new Dictionary<int, ObjPool>();

    private static ObjPoolManager m_pInst;

    //싱글톤으로 생성
    public ObjPoolManager()
    {

    }

    public static ObjPoolManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new ObjPoolManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public void LoadPool(ref ObjPool pool, int count, Object obj)
    {
        // The result goes back through ref, so the caller's own field or variable receives the new
        // pool.
        pool = new ObjPool(count, () =>
        {
            // The cast yields null when obj is not a GameObject, and SetActive would then throw,
            // so obj must be a GameObject prefab.
            var obj1 = Object.Instantiate(obj) as GameObject;
            obj1.SetActive(false);

            return obj1;
        });
    }

    public void LoadPollutionLiquidPool(int count)
    {
        m_pPollutionLiquidPool = new ObjPool(count, () =>
        {
            var obj1 = Object.Instantiate(ResourcesManager.GetInst().GetEtcResources("Pollution_liquid")) as GameObject;
            obj1.SetActive(false);

            return obj1;
        });
    }

    public void LoadMissilePool(string key, int count)
    {
        ObjPool pPool = new ObjPool(count, () =>
        {
            var obj1 = Object.Instantiate(ResourcesManager.GetInst().GetMissileResources(key)) as GameObject;
            obj1.SetActive(false);

            return obj1;
        });

        // Dictionary.Add throws ArgumentException for a key already present, so each key loads
        // once until UnLoadObj clears the dictionary.
        m_pMissilePool.Add(key, pPool);
    }

    public void LoadExplosionPool(int id, int count)
    {
        ObjPool pPool = new ObjPool(count, () =>
        {
            // The id becomes its decimal string for the resource lookup, e.g. 12 becomes "12".
            var obj1 = Object.Instantiate(ResourcesManager.GetInst().GetExplosionResources(id + "")) as GameObject;
            obj1.SetActive(false);

            return obj1;
        });

        m_pExplosionPool.Add(id, pPool);
    }

    public ObjPool GetMissilePool(string key)
    {
        foreach (var item in m_pMissilePool)
        {
            if (item.Key.Equals(key) == true)
            {
                return item.Value;
            }
        }

        return null;
    }

    public ObjPool GetExplosionPool(int id)
    {
        foreach (var item in m_pExplosionPool)
        {
            if (item.Key == id)
            {
                return item.Value;
            }
        }

        return null;
    }

    public void MissilePoolAllPush(string key)
    {
        // The indexer throws KeyNotFoundException when no pool was loaded under key.
        m_pMissilePool[key].AllPushObject();
    }

    public void UnLoadObj()
    {
        m_pPollutionLiquidPool.Dispose();

        foreach (var item in m_pMissilePool)
        {
            item.Value.Dispose();
        }

        m_pMissilePool.Clear();

        foreach (var item in m_pExplosionPool)
        {
            item.Value.Dispose();
        }

        m_pExplosionPool.Clear();
    }
}
