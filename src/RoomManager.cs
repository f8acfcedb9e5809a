/*
 * Holds the room tables (room kinds, per-level stats, slot layouts, unlock conditions and gold
 * timing) and the player's floors, and answers questions about them: citizen capacity, gold
 * output, and whether a room can be upgraded or a floor unlocked. Lookups scan lists or
 * dictionaries by id and return null when nothing matches, so most derived methods expect every
 * floor's room id and level to exist in the tables. The Parse methods apply server responses to
 * floors and work slots, and through PlayerManager and InventoryManager to characters and items.
 * Some queries read the floor list held by SceneTransManager instead of m_lRoomFloorData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ChemiJson;
using UnityEngine.UI;
using DG.Tweening;

public class RoomManager
{
    /// <summary>
    /// Room kinds looked up by m_iId; m_iType decides how a room is counted, with 2 counted for
    /// production and 3 for mutation slots.
    /// </summary>
    public List<RoomsData> m_lRoomsData;
    /// <summary>
    /// Per-room level rows keyed by room id; the last row of a list is taken as that room's top
    /// level.
    /// </summary>
    public Dictionary<int, List<RoomLevelData>> m_dRoomLevelData;
    public Dictionary<int, List<RoomSlotData>> m_dRoomSlotData;

    /// <summary>
    /// Floors of the shelter that most queries and Parse methods here read and change.
    /// </summary>
    public List<RoomFloorData> m_lRoomFloorData;
    public List<RoomFloorData> m_lOriginalRoomFloorData;

    /// <summary>
    /// Conditions referenced by RoomFloorData.m_aUnlockConditionId.
    /// </summary>
    public List<FloorUnlockCondition> m_lFloorUnlockConditionData;

    /// <summary>
    /// Rows that match a count to a number of seconds, read by GetCreateGoldTime.
    /// </summary>
    public List<CreateGoldData> m_lCreateGoldDataList;
    
    /// <summary>
    /// Room kinds, the values of RoomsData.m_iType, as ints since callers compare m_iType directly.
    /// </summary>
    public static class ROOM_TYPE
    {
        public const int BASIC = 1;      // living quarters
        public const int FACILITIES = 2; // production
        public const int SHELTER = 3;    // cure room, the mutants' shelter
        public const int BUNKER = 4;     // bunker gate
        public const int WORKSHOP = 5;   // workshop
    }

    public class RoomsData
    {
        public int m_iId;
        public int m_iType;                 //1.숙소 2.생산 3.돌연변이 4.도전큐브
        public int m_iTypeKind;
        public int m_iRelationJobId;
        public int m_iPlusHappiness;
        /// <summary>
        /// Picks which stat adds gold per worker in GetProductionAmount: 1 Con, 2 Dex, 3 Str, 4
        /// Luck; any other value adds nothing.
        /// </summary>
        public int m_iRelationAbilityType;
        public int m_iPlusExp;
    }

    public class RoomLevelData
    {
        public int m_iLevel;
        /// <summary>
        /// Base gold of a room at this level, before worker bonuses are added.
        /// </summary>
        public int m_iCreateGold;
        public int m_iPlusHappiness;
        /// <summary>
        /// Summed over unlocked floors into the citizen cap.
        /// </summary>
        public int m_iPlusCitizenLive;

        /// <summary>
        /// Cost to leave this level; IsRoomUpgrade compares the current row's value with the
        /// player's gold.
        /// </summary>
        public int m_iUpgradeGold;
        /// <summary>
        /// Summed over unlocked floors into the gate HP after an upgrade.
        /// </summary>
        public int m_iHp;
        /// <summary>
        /// Its length is the slot count used by GetMutationMaxCount.
        /// </summary>
        public int[] m_aSlot;
        public string m_strSkinName;
    }

    public class RoomSlotData
    {
        public int m_iSlot;
        public int m_iAnimationtype;
        public int m_iDirection;
        public float[] m_aPosition;
    }

    public class RoomFloorData
    {
        public int m_iId;
        /// <summary>
        /// Position compared against the open floor count in IsFloorUnlock and matched by
        /// GetRoomFloorDataByFloor.
        /// </summary>
        public int m_iNowFloor;
        /// <summary>
        /// Key into m_lRoomsData and m_dRoomLevelData.
        /// </summary>
        public int m_iShelterRoomId;
        public int m_iLevel;
        public int m_iUnlockGold;
        /// <summary>
        /// Ids into m_lFloorUnlockConditionData; every one of them must be met for IsFloorUnlock to
        /// pass.
        /// </summary>
        public int[] m_aUnlockConditionId;
        public bool m_isLock;
        /// <summary>
        /// Maps a slot number from the server to the character working in it; Dictionary.Add throws
        /// if the slot is already taken.
        /// </summary>
        public Dictionary<int, CharacterManager.CharacterOwn> m_dWorkSlotList;
    }

    public class FloorUnlockCondition
    {
        public int m_iId;
        /// <summary>
        /// 1 counts grade-2 characters whose job is m_iRefId; 2 needs at least m_iRef of item
        /// m_iRefId, and those items are taken away on unlock.
        /// </summary>
        public int m_iType;
        public int m_iRefId;
        public int m_iRef;
    }

    public class CreateGoldData
    {
        public int m_iCnt;
        public int m_iSecond;
    }

    /// <summary>
    /// Shared instance built lazily by GetInst; Destroy clears it, so the next GetInst starts with
    /// empty tables.
    /// </summary>
    private static RoomManager m_pInst = null;

    //==================================================================
    //	생성자
    //==================================================================
    public RoomManager()
    {
        m_lRoomsData = new List<RoomsData>();
        m_dRoomLevelData = new Dictionary<int, List<RoomLevelData>>();
        m_dRoomSlotData = new Dictionary<int, List<RoomSlotData>>();

        m_lRoomFloorData = new List<RoomFloorData>();
        m_lOriginalRoomFloorData = new List<RoomFloorData>();

        m_lFloorUnlockConditionData = new List<FloorUnlockCondition>();

        m_lCreateGoldDataList = new List<CreateGoldData>();
    }

    public static RoomManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new RoomManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Returns the seconds for the row whose count equals cnt, and otherwise the last row's
    /// seconds; the list must hold at least one row.
    /// </summary>
    public int GetCreateGoldTime(int cnt)
    {
        for (int i = 0; i < m_lCreateGoldDataList.Count; i++)
        {
            if(m_lCreateGoldDataList[i].m_iCnt == cnt)
            {
                return m_lCreateGoldDataList[i].m_iSecond;
            }
        }
        return m_lCreateGoldDataList[m_lCreateGoldDataList.Count - 1].m_iSecond;
    }

    public FloorUnlockCondition GetFloorUnlockCondition(int id)
    {
        for (int i = 0; i < m_lFloorUnlockConditionData.Count; i++)
        {
            if (m_lFloorUnlockConditionData[i].m_iId == id)
            {
                return m_lFloorUnlockConditionData[i];
            }
        }
        return null;
    }

    public RoomsData GetRoomData(int id)
    {
        for (int i = 0; i < m_lRoomsData.Count; i++)
        {
            if(m_lRoomsData[i].m_iId == id)
            {
                return m_lRoomsData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Takes the last row of the room's list as its top level; null when the room id has no rows.
    /// </summary>
    public RoomLevelData GetRoomLastLevelData(int id)
    {
        foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
        {
            if (pair.Key == id)
            {
                return pair.Value[pair.Value.Count - 1];
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the row whose m_iLevel equals the floor's level; the room id must have rows, because
    /// the count is read without a null check.
    /// </summary>
    public RoomLevelData GetRoomNowLevelData(RoomFloorData roomFloorData)
    {
        for (int i = 0; i < GetRoomLevelData(roomFloorData.m_iShelterRoomId).Count; i++)
        {
            if (GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i].m_iLevel == roomFloorData.m_iLevel)
            {
                return GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as GetRoomNowLevelData but for level + 1, so a floor already at its top level
    /// gets null.
    /// </summary>
    public RoomLevelData GetRoomNextLevelData(RoomFloorData roomFloorData)
    {
        for(int i = 0; i < GetRoomLevelData(roomFloorData.m_iShelterRoomId).Count; i++)
            if (GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i].m_iLevel == roomFloorData.m_iLevel + 1)
            {
                return GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i];
            }
        return null;
    }

    /// <summary>
    /// Returns the number of rows, which equals the top level only when levels run from 1 without
    /// gaps.
    /// </summary>
    public int GetRoomMaxLevel(int iRoomId)
    {
        foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
        {
            if (pair.Key == iRoomId)
            {
                return pair.Value.Count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Walks the dictionary instead of indexing it, so a missing id gives null rather than an
    /// exception.
    /// </summary>
    public List<RoomLevelData> GetRoomLevelData(int id)
    {
        foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
        {
            if(pair.Key == id)
            {
                return pair.Value;
            }
        }
        return null;
    }

    public RoomLevelData GetRoomLevelDataByLevel(int id, int iLevel)
    {
        foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
        {
            if (pair.Key == id)
            {
                foreach (RoomLevelData p in pair.Value) {
                    if (p.m_iLevel == iLevel)
                    {
                        return p;
                    }
                }
            }
        }
        return null;
    }

    public List<RoomSlotData> GetRoomSlotData(int id)
    {
        foreach (KeyValuePair<int, List<RoomSlotData>> pair in m_dRoomSlotData)
        {
            if (pair.Key == id)
            {
                return pair.Value;
            }
        }
        return null;
    }

    public RoomFloorData GetRoomFloorData(List<RoomFloorData> pRoomFloorData, int id)
    {
        for(int i=0;i<pRoomFloorData.Count;i++)
        {
            if (pRoomFloorData[i].m_iId == id)
            {
                return pRoomFloorData[i];
            }
        }
        return null;
    }

    public RoomFloorData GetRoomFloorDataByFloor(int floor)
    {
        for (int i = 0; i < m_lRoomFloorData.Count; i++)
        {
            if (m_lRoomFloorData[i].m_iNowFloor == floor)
            {
                return m_lRoomFloorData[i];
            }
        }
        return null;
    }

    public RoomFloorData GetRoomFloorData(int id)
    {
        return GetRoomFloorData(m_lRoomFloorData, id);
    }

    /// <summary>
    /// Clears the character from the first slot holding its id and resets its m_isSlotStart. It
    /// returns right after Remove, so the changed dictionary is not enumerated further. Returns
    /// false when the character holds no slot.
    /// </summary>
    public bool RemoveCitizenFromRoom(CharacterManager.CharacterOwn pChar)
    {
        for (int i = 0; i < m_lRoomFloorData.Count; i++)
        {
            foreach (KeyValuePair<int, CharacterManager.CharacterOwn> pair in m_lRoomFloorData[i].m_dWorkSlotList)
            {
                if (pair.Value.m_iId == pChar.m_iId)
                {
                    pChar.m_isSlotStart = false;
                    m_lRoomFloorData[i].m_dWorkSlotList.Remove(pair.Key);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Searches the floor list carried by SceneTransManager, not m_lRoomFloorData, so that list
    /// must be set before this is called.
    /// </summary>
    public RoomFloorData GetIsCharacterFloorData(int characterSrl)
    {
        for (int i = 0; i < SceneTransManager.GetInst().GetRoomFloorDataList().Count; i++)
        {
            foreach (KeyValuePair<int, CharacterManager.CharacterOwn> pair in SceneTransManager.GetInst().GetRoomFloorDataList()[i].m_dWorkSlotList)
            {
                if (pair.Value.m_iId == characterSrl)
                {
                    return SceneTransManager.GetInst().GetRoomFloorDataList()[i];
                }
            }
        }
        return null;
    }

    public int GetNowOpenFloorCount()
    {
        int unlockCount = 0;
        for (int i = 0; i < m_lRoomFloorData.Count; i++)
        {
            if (!m_lRoomFloorData[i].m_isLock)
            {
                unlockCount++;
            }
        }
        return unlockCount;
    }

    /// <summary>
    /// Sums m_iPlusCitizenLive at the current level of every unlocked floor; for example, two open
    /// floors granting 4 and 6 give 10.
    /// </summary>
    public int GetCitizenMaxCount()
    {
        int count = 0;
        for(int i=0;i< m_lRoomFloorData.Count; i++)
        {
            if (!m_lRoomFloorData[i].m_isLock)
            {
                count += GetRoomNowLevelData(m_lRoomFloorData[i]).m_iPlusCitizenLive;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts slots, taken as the m_aSlot length at the current level, over unlocked type-3 rooms.
    /// </summary>
    public int GetMutationMaxCount() //돌연변이실 + 인원수 확인
    {
        int count = 0;
        for (int i = 0; i < m_lRoomFloorData.Count; i++)
        {
            if (!m_lRoomFloorData[i].m_isLock)
            {
                // GetRoomData must find the floor's room id, since m_iType is read without a null
                // check.
                if(GetRoomData(m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 3)
                {
                    count += GetRoomNowLevelData(m_lRoomFloorData[i]).m_aSlot.Length;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Picks a random unlocked floor number other than 1 from the SceneTransManager list.
    /// Random.Range with int bounds excludes the upper bound, so the index stays inside the list.
    /// At least one such floor must exist.
    /// </summary>
    public int GetRandomFloor()
    {
        List<int> list = new List<int>();
        List<RoomFloorData> floorDataList = SceneTransManager.GetInst().GetRoomFloorDataList();
        for (int i = 0; i < floorDataList.Count; i++)
        {
            if (!floorDataList[i].m_isLock && floorDataList[i].m_iNowFloor != 1)
            {
                list.Add(floorDataList[i].m_iNowFloor);
            }
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// An id of 0 counts all unlocked floors; any other id counts only the unlocked floors of that
    /// room.
    /// </summary>
    public int GetFloorUnlockCount(int id)
    {
         int unlockCnt = 0;
        if (id == 0)
        {
            for (int i = 0; i < m_lRoomFloorData.Count; i++)
            {
                if (!m_lRoomFloorData[i].m_isLock)
                {
                    unlockCnt += 1;
                }
            }
        }
        else
        {
            for (int i = 0; i < m_lRoomFloorData.Count; i++)
            {
                if (!m_lRoomFloorData[i].m_isLock && m_lRoomFloorData[i].m_iShelterRoomId == id)
                {
                    unlockCnt += 1;
                }
            }
        }
        return unlockCnt;
    }

    /// <summary>
    /// Adds level - 1 for each floor, locked floors included, so id 0 with levels 1, 3 and 2 gives
    /// 0 + 2 + 1 = 3; a non-zero id limits the sum to floors of that room.
    /// </summary>
    public int GetFloorUpgradeCount(int id)
    {
        int upgradeCnt = 0;
        if (id == 0)
        {
            for (int i = 0; i < m_lRoomFloorData.Count; i++)
            {
                upgradeCnt += m_lRoomFloorData[i].m_iLevel - 1;
            }
        }
        else
        {
            for (int i = 0; i < m_lRoomFloorData.Count; i++)
            {
                if (m_lRoomFloorData[i].m_iShelterRoomId == id)
                {
                    upgradeCnt += m_lRoomFloorData[i].m_iLevel - 1;
                }
            }
        }
        return upgradeCnt;
    }

    /// <summary>
    /// Only unlocked type-2 rooms are counted.
    /// </summary>
    public int GetTotalProductionAmount()
    { 
        int count = 0;
        foreach(RoomFloorData pRoomFloorData in m_lRoomFloorData)
        {
            if (!pRoomFloorData.m_isLock && GetRoomData(pRoomFloorData.m_iShelterRoomId).m_iType == 2)
            {
                count += GetProductionAmount(pRoomFloorData);
            }
        }
        return count;
    }

    /// <summary>
    /// Starts from the level's m_iCreateGold and adds, for each worker, a stat bonus, a happiness
    /// bonus and a citizen-level bonus. For example, a base of 50 with one worker giving 10, 5 and
    /// 3 yields 68.
    /// </summary>
    public int GetProductionAmount(RoomFloorData pFloorData)
    {
        int amount = 0;
        RoomLevelData roomLevelData = GetRoomLevelDataByLevel(pFloorData.m_iShelterRoomId, pFloorData.m_iLevel);
        amount += roomLevelData.m_iCreateGold;
        foreach (KeyValuePair<int, CharacterManager.CharacterOwn> pair in pFloorData.m_dWorkSlotList)
        {
            int iAbilityCreateGold = 0;
            RoomsData roomsData = GetRoomData(pFloorData.m_iShelterRoomId);

            if(roomsData.m_iRelationAbilityType == 1)
            {
                iAbilityCreateGold = CharacterManager.GetInst().GetConData(pair.Value.GetCon()).m_iPlusCreateGold;
            }
            else if (roomsData.m_iRelationAbilityType == 2)
            {
                iAbilityCreateGold = CharacterManager.GetInst().GetDexData(pair.Value.GetDex()).m_iPlusCreateGold;
            }
            else if (roomsData.m_iRelationAbilityType == 3)
            {
                iAbilityCreateGold = CharacterManager.GetInst().GetStrData(pair.Value.GetStr()).m_iPlusCreateGold;
            }
            else if (roomsData.m_iRelationAbilityType == 4)
            {
                iAbilityCreateGold = CharacterManager.GetInst().GetLuckData(pair.Value.GetLuck()).m_iPlusCreateGold;
            }

            int iHappinessGold = 0;
            // CharacterManager converts this worker's happiness rate into gold.
            iHappinessGold = CharacterManager.GetInst().GetCreateGoldByHappinessRate(CharacterManager.GetInst().GetNowHappinessRate(pair.Value));

            int iCitizenLevelGold = 0;
            // The worker's exp is turned into a citizen level, and that level's row gives the
            // bonus.
            iCitizenLevelGold = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(pair.Value.GetExp())).m_iPlusCreateGold;

            amount += iAbilityCreateGold + iHappinessGold + iCitizenLevelGold;
        }
        return amount;
    }

    /// <summary>
    /// Returns true as soon as one unlocked type-2 room is found.
    /// </summary>
    public bool isCreateRoomCheck()
    {
        bool isCreateRoom = false;
        for (int i = 0; i < m_lRoomFloorData.Count; i++)
        {
            if(!m_lRoomFloorData[i].m_isLock && GetRoomData(m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 2)
            {
                isCreateRoom = true;
                break;
            }
        }
        return isCreateRoom;
    }

    /// <summary>
    /// Each entry names a floor by shelterFloorId; that floor takes the given level and is
    /// unlocked. Floors absent from the response keep their state, and every id must exist in
    /// pRoomFloorData.
    /// </summary>
    public void ParseRoomsData(JsonArrayCollection datas, List<RoomFloorData> pRoomFloorData)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            JsonObjectCollection data = (JsonObjectCollection)datas[i];

            int id = int.Parse(data["shelterFloorId"].GetValue().ToString());
            int iLevel = int.Parse(data["level"].GetValue().ToString());

            GetRoomFloorData(pRoomFloorData, id).m_iLevel = iLevel;
            GetRoomFloorData(pRoomFloorData, id).m_isLock = false;
        }
    }

    /// <summary>
    /// Unlocks the floor named by unlockId, then takes away the items that its type-2 conditions
    /// asked for.
    /// </summary>
    public void ParseUnlockFloorData(JsonObjectCollection data)
    {
        RoomFloorData roomFloorData = GetRoomFloorData(int.Parse(data["unlockId"].GetValue().ToString()));
        roomFloorData.m_isLock = false;
        for (int i = 0; i < roomFloorData.m_aUnlockConditionId.Length; i++)
        {
            FloorUnlockCondition tempFloorUnlockCondition = GetFloorUnlockCondition(roomFloorData.m_aUnlockConditionId[i]);
            if(tempFloorUnlockCondition.m_iType == 2)
            {
                //차감
                    for (int j = 0; j < InventoryManager.GetInst().m_lItemInventory.Count; j++)
                    {
                        // Only the first stack with the item id is reduced. An emptied stack is
                        // removed, and the break ends the loop before any shifted index is
                        // visited.
                        if (InventoryManager.GetInst().m_lItemInventory[j].m_iId == tempFloorUnlockCondition.m_iRefId)
                        {
                            InventoryManager.GetInst().m_lItemInventory[j].m_iCount -= tempFloorUnlockCondition.m_iRef;
                            if (InventoryManager.GetInst().m_lItemInventory[j].m_iCount <= 0)
                            {
                                InventoryManager.GetInst().m_lItemInventory.RemoveAt(j);
                            }
                            break;
                        }
                    }
            }
        }
    }

    public void ParseUpgradeFloorData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        // The floor comes from the request id, and the new level comes from the response.
        RoomFloorData roomFloorData = GetRoomFloorData(int.Parse(request["id"].ToString()));
        roomFloorData.m_iLevel = int.Parse(data["level"].GetValue().ToString());

        int hp = 0;

        // Gate HP is rebuilt from scratch as the sum of m_iHp at the current level of every
        // unlocked floor, so it already includes the new level; open floors with 100, 150 and 200
        // give 450.
        for(int i=0;i< m_lRoomFloorData.Count; i++)
        {
            if (!m_lRoomFloorData[i].m_isLock)
            {
                hp += GetRoomLevelDataByLevel(m_lRoomFloorData[i].m_iShelterRoomId, m_lRoomFloorData[i].m_iLevel).m_iHp;
            }
        }
        // PlayerManager and SceneTransManager each keep this value, so both are set.
        PlayerManager.GetInst().m_iGateHP = hp;
        SceneTransManager.GetInst().SetGateHp(hp);


        //특정 건물 레벨업
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SpecificStructure, roomFloorData.m_iShelterRoomId, 1, 0);
        //건설 건물수 증가
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalStructure, 0, 1, 0);
    }

    /// <summary>
    /// Applies onEntryCharacter: the floor comes from shelterFloorId, and the slot number and task
    /// start time come from the nested data.
    /// </summary>
    public void ParseFloorSlotEntry(JsonObjectCollection data)
    {
        if (data["onEntryCharacter"] != null)
        {
            JsonObjectCollection onEntryCharacter = (JsonObjectCollection)data["onEntryCharacter"];
            JsonObjectCollection onEntryCharacterData = (JsonObjectCollection)onEntryCharacter["data"];
            int shelterFloorId = int.Parse(onEntryCharacterData["shelterFloorId"].GetValue().ToString());
            RoomFloorData roomFloorData = GetRoomFloorData(shelterFloorId);
            // Room types 1, 2, 4 and 5 take a character that is already in m_lCharacterList.
            if (GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 1 ||
                GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 2 ||
                GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 4 ||
                GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 5)
            {
                for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
                {
                    if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(onEntryCharacter["srl"].GetValue().ToString()))
                    {
                        // Type 5 seats the character without marking the slot as started.
                        if(GetRoomData(roomFloorData.m_iShelterRoomId).m_iType != 5)
                        {
                            PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = true;
                        }
                        else
                        {
                            PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = false;
                        }
                        PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(onEntryCharacterData["shelterRoomTaskStartTs"].GetValue().ToString());
                        roomFloorData.m_dWorkSlotList.Add(int.Parse(onEntryCharacterData["shelterRoomSlot"].GetValue().ToString()), PlayerManager.GetInst().m_lCharacterList[i]);
                        break;
                    }
                }
            }
            else if (GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 3)
            {
                // Type 3 takes the character from the waiting list, seats it and moves it into
                // m_lCharacterList.
                for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
                {
                    if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_iId == int.Parse(onEntryCharacter["srl"].GetValue().ToString()))
                    {
                        PlayerManager.GetInst().m_lWaitCharacterList[i].m_isSlotStart = true;
                        PlayerManager.GetInst().m_lWaitCharacterList[i].m_iSlotStartTime = int.Parse(onEntryCharacterData["shelterRoomTaskStartTs"].GetValue().ToString());
                        roomFloorData.m_dWorkSlotList.Add(int.Parse(onEntryCharacterData["shelterRoomSlot"].GetValue().ToString()), PlayerManager.GetInst().m_lWaitCharacterList[i]);
                        PlayerManager.GetInst().m_lCharacterList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i]);
                        // RemoveAt comes after the Add and the loop breaks at once, so the shifted
                        // index is never read.
                        PlayerManager.GetInst().m_lWaitCharacterList.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Handles two optional parts of the response: onCharacter ends the task of the requested
    /// character, and onRemoveCharacterSrl drops a character from the roster and from any slot.
    /// </summary>
    public void ParseFloorSlotExit(JsonObjectCollection data, Dictionary<string, object> request)
    {
        if(data["onCharacter"] != null)
        {
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
                {
                    JsonObjectCollection onCharacter = (JsonObjectCollection)data["onCharacter"];

                    PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = false;
                    PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(onCharacter["shelterRoomTaskStartTs"].GetValue().ToString());

                    // The floor is looked up in SceneTransManager's list, and the result is not
                    // checked for null, so the character must be seated there.
                    RoomFloorData floorData = GetIsCharacterFloorData(PlayerManager.GetInst().m_lCharacterList[i].m_iId);
                    RoomsData roomsData = GetRoomData(floorData.m_iShelterRoomId);
                    // The sound plays only for type-1 rooms, and only when the request carried
                    // onAccelIfEffect.
                    if (roomsData.m_iType == 1 && request.ContainsKey("onAccelIfEffect"))
                    {
                        SoundManager.Instance.PlayShot("etc-sound0005");
                    }

                    // Server hp and exp replace the stored values, and the matching pending
                    // bonuses are reset to 0.
                    if (onCharacter["hp"] != null)
                    {
                        PlayerManager.GetInst().m_lCharacterList[i].m_iHp = int.Parse(onCharacter["hp"].GetValue().ToString());
                        PlayerManager.GetInst().m_lCharacterList[i].m_iPlusHp = 0;
                    }
                    if (onCharacter["exp"] != null)
                    {
                        PlayerManager.GetInst().m_lCharacterList[i].SetExp(int.Parse(onCharacter["exp"].GetValue().ToString()));
                        PlayerManager.GetInst().m_lCharacterList[i].m_iPlusExp = 0;
                    }

                    // Breaking right after Remove stops enumeration of the changed dictionary.
                    foreach(KeyValuePair<int, CharacterManager.CharacterOwn> pair in floorData.m_dWorkSlotList)
                    {
                        if(pair.Value.m_iId == PlayerManager.GetInst().m_lCharacterList[i].m_iId)
                        {
                            floorData.m_dWorkSlotList.Remove(pair.Key);
                            break;
                        }
                    }
                    break;
                }
            }
        }
        if(data["onRemoveCharacterSrl"] != null)
        {
            int srl = int.Parse(data["onRemoveCharacterSrl"].GetValue().ToString());
            // Removes the character from the roster first, then clears the first slot in
            // m_lRoomFloorData that holds it.
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == srl)
                {
                    PlayerManager.GetInst().m_lCharacterList.RemoveAt(i);
                    break;
                }
            }
            bool isCheck = false;
            for (int i = 0; i < m_lRoomFloorData.Count; i++)
            {
                foreach (KeyValuePair<int, CharacterManager.CharacterOwn> pair in m_lRoomFloorData[i].m_dWorkSlotList)
                {
                    if (pair.Value.m_iId == srl)
                    {
                        isCheck = true;
                        m_lRoomFloorData[i].m_dWorkSlotList.Remove(pair.Key);
                        break;
                    }
                }
                // isCheck carries the inner break out to the outer loop.
                if (isCheck)
                {
                    break;
                }
            }
        }
    }

    public void ParseProcProduction()
    {

    }

    /// <summary>
    /// One icon per full 100 gold plus one: 0 gives 1, and 250 gives 3.
    /// </summary>
    public int GetGoldIconCnt(int gold)
    {
        return gold / 100 + 1;
    }

    /// <summary>
    /// True only below the top level, and only when the current level's upgrade cost is within the
    /// player's gold.
    /// </summary>
    public bool IsRoomUpgrade(RoomFloorData floorData)
    {
        bool isUpgrade = false;
        if (GetRoomLastLevelData(floorData.m_iShelterRoomId).m_iLevel != floorData.m_iLevel)
        {
            if (GetRoomNowLevelData(floorData).m_iUpgradeGold <= PlayerManager.GetInst().GetGold())
            {
                isUpgrade = true;
            }
        }
        return isUpgrade;
    }

    /// <summary>
    /// Levels at or above the last row's level count as maxed.
    /// </summary>
    public bool IsRoomMaxLevel(RoomFloorData floorData)
    {
        if(GetRoomLastLevelData(floorData.m_iShelterRoomId).m_iLevel <= floorData.m_iLevel)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A floor qualifies by position when it is the next one past the open count or lies below that
    /// count; with 3 open floors, floor 4 passes and floor 5 does not. After that every listed
    /// condition must hold, so a floor with no conditions passes.
    /// </summary>
    public bool IsFloorUnlock(RoomFloorData floorData)
    {
        bool isUnlock = false;
        if (floorData.m_iNowFloor == GetNowOpenFloorCount() + 1 || 
            (floorData.m_iNowFloor < GetNowOpenFloorCount()))
        {
            int unlockCount = 0;
            for (int j = 0; j < floorData.m_aUnlockConditionId.Length; j++)
            {
                FloorUnlockCondition floorUnlockCondition = GetFloorUnlockCondition(floorData.m_aUnlockConditionId[j]);
                // Type 1 counts grade-2 characters whose job id is m_iRefId and compares the total
                // with m_iRef.
                if (floorUnlockCondition.m_iType == 1)
                {
                    int hasCount = 0;
                    for (int k = 0; k < PlayerManager.GetInst().m_lCharacterList.Count; k++)
                    {
                        if (PlayerManager.GetInst().m_lCharacterList[k].m_pData.m_iGrade == 2
                            && floorUnlockCondition.m_iRefId == PlayerManager.GetInst().m_lCharacterList[k].m_pData.m_iJobId)
                        {
                            hasCount++;
                        }
                    }
                    if (hasCount >= floorUnlockCondition.m_iRef)
                    {
                        unlockCount++;
                    }
                }
                else if (floorUnlockCondition.m_iType == 2)
                {
                    // Type 2 is met by one inventory stack of item m_iRefId holding at least
                    // m_iRef pieces; other condition types never add to the count.
                    for (int k = 0; k < InventoryManager.GetInst().m_lItemInventory.Count; k++)
                    {
                        if (InventoryManager.GetInst().m_lItemInventory[k].m_iId == floorUnlockCondition.m_iRefId
                            && InventoryManager.GetInst().m_lItemInventory[k].m_iCount >= floorUnlockCondition.m_iRef)
                        {
                            unlockCount++;
                            break;
                        }
                    }
                }
            }
            if (unlockCount == floorData.m_aUnlockConditionId.Length)
            {
                isUnlock = true;
            }
        }
        return isUnlock;
    }
}
