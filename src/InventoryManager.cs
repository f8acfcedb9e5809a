/*
 * Tracks the player's held items as id and count pairs, a per-level inventory table, the current
 * inventory level, and the pieces produced by the last decomposition, all on one lazily created
 * shared instance. The Parse methods take a server reply and the request that produced it. They
 * change item counts through AddItems and MinusItem, mark items as collected in ItemManager's
 * definitions, and add mission progress by item type. Each add or remove touches only the first
 * entry with a matching id. AddItems also asks the lobby scene controller, when one is present, to
 * re-check floor unlocks.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class InventoryManager{
    public class InventoryData{
        public int m_iLevel;
        public int m_iCount;
        public int m_iUpgrade;
    }

    private static InventoryManager m_pInst;

    public List<InventoryData> m_lInventoryDataList;
    /// <summary>
    /// Held items; an entry is removed as soon as its count falls to zero or below.
    /// </summary>
    public List<ItemManager.Item> m_lItemInventory;
    /// <summary>
    /// Holds only the pieces from the most recent decomposition, since ParseDecomposeItem clears it
    /// before filling it.
    /// </summary>
    public List<ItemManager.Item> m_lDecomposeItemList;

    public int m_iNowInventoryLevel;

    public InventoryManager()
    {
        this.m_lInventoryDataList = new List<InventoryData>();
        this.m_lItemInventory = new List<ItemManager.Item>();
        this.m_lDecomposeItemList = new List<ItemManager.Item>();
    }

    public static InventoryManager GetInst()
    {
        if(m_pInst == null) m_pInst = new InventoryManager();
        return m_pInst;
    }

    /// <summary>
    /// Only drops the shared reference; the next GetInst call builds a new instance with empty
    /// lists and level 0.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Linear search returning the first row whose level matches, or null when none does.
    /// </summary>
    public InventoryData GetInventoryData(int level)
    {
        for(int i=0; i<this.m_lInventoryDataList.Count; i++)
        {
            if(this.m_lInventoryDataList[i].m_iLevel == level)
            {
                return m_lInventoryDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the last row, so this is the highest level only while rows are kept in ascending level
    /// order; an empty table throws ArgumentOutOfRangeException.
    /// </summary>
    public int GetMaxLevel()
    {
        return m_lInventoryDataList[m_lInventoryDataList.Count-1].m_iLevel;
    }

    /// <summary>
    /// Sums counts over all entries whatever their ids, so stacks of 3 and 4 give 7.
    /// </summary>
    public int GetNowItemCount()
    {
        int count=0;
        for(int i=0; i<m_lItemInventory.Count; i++)
        {
            count += m_lItemInventory[i].m_iCount;
        }

        return count;
    }

    /// <summary>
    /// Stacks onto the first entry with this id, otherwise appends a new entry; a negative count
    /// lowers the stack without removing it.
    /// </summary>
    public void AddItems(int id, int count)
    {
        bool first = false;
        for(int i=0; i<m_lItemInventory.Count; i++)
        {
            if(m_lItemInventory[i].m_iId == id)
            {
                first = true;
                m_lItemInventory[i].m_iCount+=count;
                break;
            }
        }

        if(first == false)
        {
            ItemManager.Item addItem = new ItemManager.Item();
            addItem.m_iId = id;
            addItem.m_iCount = count;
            m_lItemInventory.Add(addItem);
        }

        //※예외처리...ㅠㅠㅠ
        if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            // Re-runs the lobby's floor unlock check so unlock state follows the new item counts.
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().FloorUnlockStateCheck();
        }
    }
    /// <summary>
    /// Subtracts from the first entry with this id and drops it at zero or below: 3 minus 5 leaves
    /// -2 and removes it. An unknown id does nothing, and the break after RemoveAt stops the loop
    /// before indices shift.
    /// </summary>
    public void MinusItem(int id, int count)
    {
        for(int i=0; i<m_lItemInventory.Count; i++)
        {
            if(m_lItemInventory[i].m_iId == id)
            {
                m_lItemInventory[i].m_iCount-=count;

                if (m_lItemInventory[i].m_iCount <= 0)
                {
                    m_lItemInventory.RemoveAt(i);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Same stacking rule as AddItems, on the decomposition list and without the lobby check.
    /// </summary>
    public void AddDecomposeItem(int id, int count)
    {
        bool first = false;
        for(int i=0; i<m_lDecomposeItemList.Count; i++)
        {
            if(m_lDecomposeItemList[i].m_iId == id)

            {
                first = true;
                m_lDecomposeItemList[i].m_iCount+=count;
                break;
            }
        }

        if(first == false)
        {
            ItemManager.Item addItem = new ItemManager.Item();
            addItem.m_iId = id;
            addItem.m_iCount = count;
            m_lDecomposeItemList.Add(addItem);
        }
    }

    public void MinusDecomposeItem(int id, int count)
    {
        for(int i=0; i<m_lDecomposeItemList.Count; i++)
        {
            if(m_lDecomposeItemList[i].m_iId == id)
            {
                m_lDecomposeItemList[i].m_iCount-=count;

                if (m_lDecomposeItemList[i].m_iCount <= 0)
                {
                    m_lDecomposeItemList.RemoveAt(i);
                }
                break;
            }
        }
    }

    /// <summary>lobby/upgradeInventory: the level bought.</summary>
    public void ParseUpgradeInventory(JsonObjectCollection data)
    {
        // Goes through ToString before int.Parse, so both a JSON number and a numeric string are
        // accepted.
        m_iNowInventoryLevel = int.Parse(data["inventoryLevel"].GetValue().ToString());
    }

    //판매
    public void ParseSellsItem(Dictionary<string, object> request)
    {
        // Each element of "items" is a two-element list of id then count; the (int) casts unbox,
        // so these must be boxed int values, not long or string.
        List<object> items = (List<object>)request["items"];
        for(int i=0; i<items.Count; i++)
        {
            List<object> item = (List<object>)items[i];

            int id = (int)item[0];
            int count = (int)item[1];

            // The definition is fetched before removing the items; only its type is used, to
            // choose the mission below.
            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(id);

            MinusItem(id, count);

            //백만장자 멍멍이
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellItem, 0, count, 0);

            // Every sale counts toward SellItem; types 1 to 4 also count toward their own sell
            // mission, any other type only toward SellItem.
            if (itemData.m_iType == 1)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellMaterial, 0, count, 0);
            }
            else if (itemData.m_iType == 2)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellCloth, 0, count, 0);
            }
            else if (itemData.m_iType == 3)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellMask, 0, count, 0);
            }
            else if (itemData.m_iType == 4)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellBot, 0, count, 0);
            }
        }
    }

    //연료 사용
    public void ParseFuelItems(Dictionary<string, object> request)
    {
        // Same id and count pairs as a sale, but the items are only removed, with no mission
        // progress.
        List<object> items = (List<object>)request["items"];
        for(int i=0; i<items.Count; i++)
        {
            List<object> item = (List<object>)items[i];

            int id = (int)item[0];
            int count = (int)item[1];

            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(id);

            MinusItem(id, count);
        }
    }

    //인벤토리에 분해 아이템 넣어주기
    public void ParseDecomposeItem(JsonObjectCollection data, Dictionary<string, object> request)
    {
        // Cleared first so the list shows only what this decomposition yielded.
        this.m_lDecomposeItemList.Clear();

        // Every decomposition counts once toward DecomItem; a chosen item of type 2 to 4 also
        // counts toward its own mission.
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomItem, 0, 1, 0);

        if (ItemManager.GetInst().GetItemData(int.Parse(request["id"].ToString())).m_iType == 2)
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomCloth, 0, 1, 0);
        else if (ItemManager.GetInst().GetItemData(int.Parse(request["id"].ToString())).m_iType == 3)
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomMask, 0, 1, 0);
        else if (ItemManager.GetInst().GetItemData(int.Parse(request["id"].ToString())).m_iType == 4)
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomBot, 0, 1, 0);

        //선택한 아이템 빼기
        this.MinusItem(int.Parse(request["id"].ToString()), 1);

        //파싱
        JsonArrayCollection pickItemIds = (JsonArrayCollection)data["pickItemIds"];
        // Each id in pickItemIds is one piece and repeated ids stack, so [5, 5, 7] adds two of
        // item 5 and one of item 7 to both the inventory and the decomposition list.
        for(int i=0; i<pickItemIds.Count; i++)
        {
            int id = int.Parse(pickItemIds[i].ToString());
            AddItems(id, 1);
            AddDecomposeItem(id, 1);

            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(id);
            // Sets the flag on the shared definition, so every later reader of ItemManager sees
            // the piece as collected.
            if(!itemData.m_isCollect) itemData.m_isCollect = true; 

        }
    }

    //조합하기
    public void ParseProductItem(JsonObjectCollection data, Dictionary<string, object> request)
    {
        //PC_ID 도착
        JsonObjectCollection character = (JsonObjectCollection)data["character"];
        // Finds the character whose id equals the request's characterSrl, clears its slot flag and
        // recipe, and takes the slot start time from the server's shelterRoomTaskStartTs; with no
        // match, characters stay untouched.
        for(int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
                if(PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
                {
                    PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = false;
                    PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(character["shelterRoomTaskStartTs"].GetValue().ToString());
                    PlayerManager.GetInst().m_lCharacterList[i].m_iProductItemRecipeId = 0;
                    break;
                }
        }

        //아이템 넣어주기
        ItemManager.ItemRecipeData itemRecipeData = ItemManager.GetInst().GetItemRecipeData(int.Parse(request["itemRecipeId"].ToString()));
        // The request's recipe decides the product; exactly one of it is added and marked
        // collected.
        ItemManager.ItemData itemData =  ItemManager.GetInst().GetItemData(itemRecipeData.m_iProductItemId);
        if(!itemData.m_isCollect) itemData.m_isCollect = true; 

        AddItems(itemData.m_iId, 1);

        // MakeItem counts every craft, and types 2 to 4 also count toward their own make mission.
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeItem, 0, 1, 0);

        if (itemData.m_iType == 2)
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeCloth, 0, 1, 0);
        else if (itemData.m_iType == 3)
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeMask, 0, 1, 0);
        else if (itemData.m_iType == 4)
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeBot, 0, 1, 0);
    }
}
