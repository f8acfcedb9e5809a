/*
 * Loads the game's prefabs from Resources by kind and name, and keeps the ones loaded in a map per
 * kind so that each is loaded once; a scene clears a map once it has built what it needed from it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one instance, made by GetInst, with one dictionary per cached kind. The shelter room, map,
/// box, monster and character getters build a folder path and pass it to LoadToMap. That method
/// returns the kept object or loads and stores it. The bot, missile, explosion, effect, etc and UI
/// getters skip the maps and load on every call. No loader here fills the map piece map; it is
/// reached only through its getter.
/// </summary>
public class ResourcesManager
{
    /// <summary>
    /// Destroy sets this back to null, so the next GetInst builds a fresh instance whose six maps
    /// start empty.
    /// </summary>
    private static ResourcesManager m_pInst;

    Dictionary<string, Object> m_dShelterRoomMap;
    Dictionary<string, Object> m_dMapMap;
    Dictionary<string, Object> m_dMapPieceMap;
    Dictionary<string, Object> m_dBoxMap;           // item boxes and buff boxes
    Dictionary<string, Object> m_dMonsterMap;
    Dictionary<string, Object> m_dCharacterMap;

    public ResourcesManager()
    {
        m_dShelterRoomMap = new Dictionary<string, Object>();
        m_dMapMap = new Dictionary<string, Object>();
        m_dMapPieceMap = new Dictionary<string, Object>();
        m_dBoxMap = new Dictionary<string, Object>();
        m_dMonsterMap = new Dictionary<string, Object>();
        m_dCharacterMap = new Dictionary<string, Object>();
    }

    public static ResourcesManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new ResourcesManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Keeps the instance but empties all six maps, so the next call to a cached getter loads its
    /// prefab from Resources again.
    /// </summary>
    public void ClearResourcesMap()
    {
        m_dShelterRoomMap.Clear();
        m_dMapMap.Clear();
        m_dMapPieceMap.Clear();
        m_dBoxMap.Clear();
        m_dMonsterMap.Clear();
        m_dCharacterMap.Clear();
    }

    public Dictionary<string, Object> GetShelterRoomMap()
    {
        // Returns the live dictionary, not a copy, so a caller's additions or removals change what
        // LoadToMap finds later.
        return m_dShelterRoomMap;
    }

    public Dictionary<string, Object> GetMapMap()
    {
        return m_dMapMap;
    }

    public Dictionary<string, Object> GetMapPieceMap()
    {
        return m_dMapPieceMap;
    }

    public Dictionary<string, Object> GetBoxMap()
    {
        return m_dBoxMap;
    }

    public Dictionary<string, Object> GetMonsterMap()
    {
        return m_dMonsterMap;
    }

    public Dictionary<string, Object> GetCharacterMap()
    {
        return m_dCharacterMap;
    }

    // The map keeps each prefab by its path, so item and buff boxes of the same name stay apart.
    Object LoadToMap(Dictionary<string, Object> map, string path)
    {
        Object obj;
        if (!map.TryGetValue(path, out obj))
        {
            // A path that Resources.Load cannot find is stored as null as well, so later calls
            // return null without loading again until the maps are cleared.
            obj = Resources.Load(path);
            map.Add(path, obj);
        }
        return obj;
    }

    public Object GetShelterRoomResources(string name)
    {
        // For example, GetShelterRoomResources("Shelter_Room_1_0") keys and loads
        // "ShelterRoom/Shelter_Room_1_0".
        return LoadToMap(m_dShelterRoomMap, "ShelterRoom/" + name);
    }

    public Object GetMapResources(string name)
    {
        return LoadToMap(m_dMapMap, "Map/" + name);
    }

    public Object GetItemBoxResources(string name)
    {
        return LoadToMap(m_dBoxMap, "ItemBox/" + name);
    }

    public Object GetBuffBoxResources(string name)
    {
        // Shares m_dBoxMap with item boxes, and the "BuffBox/" prefix keeps the keys apart.
        return LoadToMap(m_dBoxMap, "BuffBox/" + name);
    }

    public Object GetMonsterResources(string name)
    {
        return LoadToMap(m_dMonsterMap, "Monster/" + name);
    }

    public Object GetCharacterResources(string name)
    {
        return LoadToMap(m_dCharacterMap, "Character/" + name);
    }

    /// <summary>
    /// This getter and every one below it are uncached: each call goes straight to Resources.Load.
    /// </summary>
    public Object GetBotResources(string name)
    {
        return Resources.Load("Bot/" + name);
    }

    public Object GetMissileResources(string name)
    {
        return Resources.Load("Missile/" + name);
    }

    public Object GetExplosionResources(string name)
    {
        return Resources.Load("Explosion/" + name);
    }

    public Object GetEffectResources(string name)
    {
        return Resources.Load("Effect/" + name);
    }

    public Object GetEtcResources(string name)
    {
        return Resources.Load("Etc/" + name);
    }

    public Object GetUIResources(string name)
    {
        return Resources.Load("UI/" + name);
    }
}
