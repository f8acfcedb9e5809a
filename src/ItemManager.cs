/*
 * Holds item definitions, grade sale values, recipes and per-kind stat rows in public lists on one
 * lazily created shared instance, and finds entries by linear search that returns the first match
 * or null. Other managers read these definitions and change their flags in place, such as
 * m_isCollect when an item is obtained. ParseRecipeData clears m_isLock on the recipes the server
 * names.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;
using GameDataEditor;

public class ItemManager{
    /// <summary>
    /// Item kinds, the values of ItemData.m_iType. Quest items do not take inventory space when
    /// a citizen brings them back from an exploration.
    /// </summary>
    public enum ItemType
    {
        MATERIAL = 1,
        CLOTHING = 2,
        MASK = 3,
        PET = 4, // robot
        Quest = 6,
    }

    /// <summary>
    /// The item grades that get their own frame (lobby_content_profilebox_rare / _uniq), values of
    /// ItemData.m_iGrade.
    /// </summary>
    public enum Grade
    {
        Rare = 2,
        Unique = 3,
    }

    /// <summary>
    /// Shared definition of one item; m_iType holds the ItemType values and decides which mission a
    /// sale, craft or decomposition counts toward.
    /// </summary>
    public class ItemData{
        public int m_iId;
        public int m_iType; //1:재료 , 2:옷, 3:마스크, 4:로봇
        public int m_iGrade; //1:normal,2:advanced,3:rare,4:hero,5:legend
        public int m_iGradeLevel; //1,2,3,4,5
        public int m_iUseGrade;

        public string m_strResName;

        //분해 [0~4:등급, cnt, 비율][0~4:등급, 타입, 비율]
        public int[,] m_aDecomposeCountRate;
        public int[,] m_aDecomposeItemRate;

        public bool m_isSell; // 팔 수 있는지 없는지
        public bool m_isCollect; // 획득했는지 안했는지
        public bool m_isCollectionShow; // 도감에 나타나Ä 할지.

        public bool m_isPillage; // 융탈 대상
    }

    /// <summary>
    /// Sale yields for one combination of type, grade and grade level; GetItemGrade needs all three
    /// to match.
    /// </summary>
    public class ItemGrade{
        public int m_iId;
        public int m_iType; //1:재료 , 2:옷, 3:마스크, 4:로봇
        public int m_iGrade; //1:normal,2:advanced,3:rare,4:hero,5:legend
        public int m_iGradeLevel; //1,2,3,4,5
        public int m_iSellGold; // 이 아이템 팔면 얻는 돈
        public int m_iClearRuby; //이 아이템 팔면 얻는 루비
        public int m_iSellFuel; // 이 아이템 팔면 얻는 연료
    }

    /// <summary>
    /// m_iProductItemId names the ItemData that crafting with this recipe adds; m_isLock is only
    /// ever cleared, by ParseRecipeData.
    /// </summary>
    public class ItemRecipeData{
        public int m_iId;
        public int m_iRecipeIemId;
        public int m_iProductItemId;

        //요구 재료
        public int[,] m_aNeedItems; //REC_SETITEM_7:[000(종류), 0000(아이템 갯수)]

        public int m_iNeedTime;
        public int m_iNeedGold;

        public bool m_isLock;
    }

    /// <summary>
    /// Linked to its item through m_iSuitItemId, which GetSuitItemDataByItemId matches, not through
    /// m_iId.
    /// </summary>
    public class ItemSuitData{
        public int m_iId;
        public int m_iSuitItemId;
        public bool m_isSexSharing;
        public int m_iCon;
        public int m_iDex;
        public int m_iLuck;
        public int m_iStr;
        public int m_iPlusSpeed;
        public int m_iPlusRp;
    }

    /// <summary>
    /// Linked to its item through m_iMaskItemId, which GetMaskItemDataByItemId matches.
    /// </summary>
    public class ItemMaskData{
        public int m_iId;
        public int m_iMaskItemId;
        public int m_iCon;
        public int m_iDex;
        public int m_iLuck;
        public int m_iStr;
        public int m_iPlusSpeed;
        public int m_iPlusRp;
    }

    /// <summary>
    /// Linked to its item through m_iBotItemId, which GetBotItemDataByItemId matches.
    /// </summary>
    public class ItemBotData{
        public int m_iId;
        public int m_iBotItemId;
        public float m_fDetectRagne;
        public int m_iAttackDamage;
        public float m_fAttackDelay;
        public int m_iMissileId;
    }

    /// <summary>
    /// Id and count pair used as one stack in InventoryManager's held and decomposition lists.
    /// </summary>
    public class Item{
        public int m_iId;
        public int m_iCount;
    }

    private static ItemManager m_pInst;

    public List<ItemData> m_lItemDataList;
    public List<ItemRecipeData> m_lItemRecipeDataList;
    public List<ItemGrade> m_lItemGrade;
    public List<ItemSuitData> m_lItemSuitDataList;
    public List<ItemMaskData> m_lItemMaskDataList;
    public List<ItemBotData> m_lItemBotDataList;

    public List<ItemRecipeData> m_lNewItemRecipeDataList;

    public ItemManager()
    {
        this.m_lItemDataList = new List<ItemData>();
        this.m_lItemRecipeDataList = new List<ItemRecipeData>();
        this.m_lItemGrade = new List<ItemGrade>();
        this.m_lItemSuitDataList = new List<ItemSuitData>();
        this.m_lItemMaskDataList = new List<ItemMaskData>();
        this.m_lItemBotDataList = new List<ItemBotData>();
        this.m_lNewItemRecipeDataList = new List<ItemRecipeData>();
    }

    public static ItemManager GetInst()
    {
        if(m_pInst == null) m_pInst = new ItemManager();
        return m_pInst;
    }

    /// <summary>
    /// Only drops the shared reference; the next GetInst builds a new instance whose tables start
    /// empty.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }

    public ItemSuitData GetSuitItemDataByItemId(int id)
    {
        for(int i=0; i<m_lItemSuitDataList.Count; i++)
        {
            if(m_lItemSuitDataList[i].m_iSuitItemId == id)
            {
                return m_lItemSuitDataList[i];
            }
        }
        return null;
    }

    public ItemMaskData GetMaskItemDataByItemId(int id)
    {
        for(int i=0; i<m_lItemMaskDataList.Count; i++)
        {
            if(m_lItemMaskDataList[i].m_iMaskItemId == id)
            {
                return m_lItemMaskDataList[i];
            }
        }
        return null;
    }

    public ItemBotData GetBotItemDataByItemId(int id)
    {
        for(int i=0; i<m_lItemBotDataList.Count; i++)
        {
            if(m_lItemBotDataList[i].m_iBotItemId == id)
            {
                return m_lItemBotDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown id, so callers that read fields from the result need the id to
    /// exist.
    /// </summary>
    public ItemData GetItemData(int id)
    {
        for(int i=0; i<m_lItemDataList.Count; i++)
        {
            if(m_lItemDataList[i].m_iId == id)
            {
                return m_lItemDataList[i];
            }
        }
        return null;
    }

    public ItemRecipeData GetItemRecipeData(int id)
    {
        for(int i=0; i<m_lItemRecipeDataList.Count; i++)
        {
            if(m_lItemRecipeDataList[i].m_iId == id)
            {
                return m_lItemRecipeDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on all three keys: type 2, grade 3, level 1 returns the first row with exactly those
    /// values, and null if every row differs in any key.
    /// </summary>
    public ItemGrade GetItemGrade(int type, int grade, int gradeLevel)
    {
        for(int i=0; i<m_lItemGrade.Count; i++)
        {
            if(m_lItemGrade[i].m_iType == type && m_lItemGrade[i].m_iGrade == grade
                && m_lItemGrade[i].m_iGradeLevel == gradeLevel)
            {
                return m_lItemGrade[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Each array value is a recipe id, read through ToString so numbers and numeric strings both
    /// parse; matching recipes are unlocked, unknown ids are ignored, and no recipe is locked again
    /// here.
    /// </summary>
    public void ParseRecipeData(JsonArrayCollection datas)
    {
        for(int i=0; i<datas.Count; i++)
        {
            for(int j=0; j<m_lItemRecipeDataList.Count; j++)
            {
                if(int.Parse(datas[i].GetValue().ToString()) == m_lItemRecipeDataList[j].m_iId)
                {
                    m_lItemRecipeDataList[j].m_isLock = false;
                    break;
                }
            }
        }
    }
}
