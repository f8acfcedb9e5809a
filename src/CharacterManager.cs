using UnityEngine;
using System.Collections.Generic;
using ChemiJson;
using Spine.Unity;

/// <summary>
/// The character tables (citizen and mutation generation, levels, abilities, happiness, looks,
/// names) that CsvManager fills, and the rules on the player's characters (CharacterOwn).
/// </summary>
public class CharacterManager{

    /// <summary>Kinds of desire a citizen can have; the desire table's desireType column.</summary>
    public enum DesireType
    {
        eLevelUp = 1,
        eExploreTime = 2,
    }

    /// <summary>Where a character is, as GetNowCharacterCount counts them.</summary>
    public enum STATE
    {
        IN,
    }

    /// <summary>A character's look and identity: what the server sends as its base data.</summary>
    public class CharacterBase{
        public string m_strName;
        public int m_iGrade; //1:돌연변이, 2:시민
        public int m_iRareType;
        public int m_iSexType;
        public int m_iSkinColorId;
        public int m_iHairId;
        public int m_iFaceId;
        public int m_iJobId;
        public int m_iStartPollutionLevel;
    }

    /// <summary>A character the player owns, a citizen or a mutant.</summary>
    public class CharacterOwn{
        public int m_iId; // srl
        public CharacterBase m_pData;

        public int m_iHp;
        public int m_iRp;
        public int m_iExp;
        // Base abilities, without the equipped items' bonuses.
        public int m_iCon;
        public int m_iDex;
        public int m_iStr;
        public int m_iLuck;

        public List<ItemManager.Item> m_lEquipItem = new List<ItemManager.Item>();
        public List<ItemManager.Item> m_lHaveItem = new List<ItemManager.Item>(); // 탐험에서 가져온 아이템
        public List<CharacterOwn> m_lRescueCharacter = new List<CharacterOwn>(); // 탐험에서 구출한 캐릭터

        public bool m_isSlotStart;
        public int m_iSlotStartTime;
        public int m_iPlusHp; // 치료실에서 회복 중인 hp
        public int m_iPlusExp; // 인사부에서 쌓는 중인 exp
        public int m_iProductItemRecipeId;
        public int m_iCureCount;
        public int m_iExploreWaitType; //0:없음, 1:탐험 대기, 2:탐험 복귀
        public int m_iLastQuestId;
        public int m_iNamedId;
        public int m_iDesireId;
        public int m_iDesireCnt;

        public bool m_isBattleEnb;
        public int m_iBattleIndex;

        public int GetExp()
        {
            return m_iExp;
        }

        public void SetExp(int exp)
        {
            m_iExp = exp;
        }

        // The abilities with the bonuses of the equipped suit and mask.
        public int GetCon()
        {
            int con = m_iCon;
            if(GetEquipItemData((int)ItemManager.ItemType.CLOTHING) != null)
            {
                con += ItemManager.GetInst().GetSuitItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.CLOTHING).m_iId).m_iCon;
            }
            if(GetEquipItemData((int)ItemManager.ItemType.MASK) != null)
            {
                con += ItemManager.GetInst().GetMaskItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.MASK).m_iId).m_iCon;
            }
            return con;
        }

        public int GetDex()
        {
            int dex = m_iDex;
            if(GetEquipItemData((int)ItemManager.ItemType.CLOTHING) != null)
            {
                dex += ItemManager.GetInst().GetSuitItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.CLOTHING).m_iId).m_iDex;
            }
            if(GetEquipItemData((int)ItemManager.ItemType.MASK) != null)
            {
                dex += ItemManager.GetInst().GetMaskItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.MASK).m_iId).m_iDex;
            }
            return dex;
        }

        public int GetStr()
        {
            int str = m_iStr;
            if(GetEquipItemData((int)ItemManager.ItemType.CLOTHING) != null)
            {
                str += ItemManager.GetInst().GetSuitItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.CLOTHING).m_iId).m_iStr;
            }
            if(GetEquipItemData((int)ItemManager.ItemType.MASK) != null)
            {
                str += ItemManager.GetInst().GetMaskItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.MASK).m_iId).m_iStr;
            }
            return str;
        }

        public int GetLuck()
        {
            int luck = m_iLuck;
            if(GetEquipItemData((int)ItemManager.ItemType.CLOTHING) != null)
            {
                luck += ItemManager.GetInst().GetSuitItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.CLOTHING).m_iId).m_iLuck;
            }
            if(GetEquipItemData((int)ItemManager.ItemType.MASK) != null)
            {
                luck += ItemManager.GetInst().GetMaskItemDataByItemId(GetEquipItemData((int)ItemManager.ItemType.MASK).m_iId).m_iLuck;
            }
            return luck;
        }

        /// <summary>The data of the equipped item of that item type (2:옷, 3:마스크, 4:로봇), or null.</summary>
        public ItemManager.ItemData GetEquipItemData(int itemType)
        {
            for(int i=0; i<m_lEquipItem.Count; i++)
            {
                ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId);
                if(itemData != null && itemData.m_iType == itemType)
                {
                    return itemData;
                }
            }
            return null;
        }

        public bool isEquipItem(int itemType)
        {
            return GetEquipItemData(itemType) != null;
        }

        public void AddHaveItem(int id, int count)
        {
            for(int i=0; i<m_lHaveItem.Count; i++)
            {
                if(m_lHaveItem[i].m_iId == id)
                {
                    m_lHaveItem[i].m_iCount += count;
                    return;
                }
            }

            ItemManager.Item addItem = new ItemManager.Item();
            addItem.m_iId = id;
            addItem.m_iCount = count;
            m_lHaveItem.Add(addItem);
        }

        /// <summary>Counts one step of the character's desire of that type; when the count reaches
        /// the desire's desireRef, the desire is met and goes away.</summary>
        public void IncreaseDesireCondition(DesireType type)
        {
            if(m_iDesireId == 0)
            {
                return;
            }

            HappinessDesire desire = CharacterManager.GetInst().GetDesire(m_iDesireId);
            if(desire.m_eDesireType != type)
            {
                return;
            }

            m_iDesireCnt++;
            if(m_iDesireCnt >= desire.m_iDesireRef)
            {
                m_iDesireId = 0;
                m_iDesireCnt = 0;
            }
        }
    }

    /// <summary>A character met on an exploration, not yet rescued: its look and equipment.</summary>
    public class TempCharacterOwn{
        public CharacterBase m_pData;
        public List<ItemManager.Item> m_lEquipItem = new List<ItemManager.Item>();
    }

    public class CharacterGenData{
        public int m_iId;
        public int[] m_aSexType;
        public int[] m_aSkinColor;
        public int[] m_aJobId;
    }

    public class CitizenGenData{
        public int m_iId;
        public int m_iRareType;
        public int[] m_aConPotentialRange;
        public int[] m_aDexPotentialRange;
        public int[] m_aStrPotentialRange;
        public int[] m_aLuckPotentialRange;
        public int[] m_aMaskId;
        public int[] m_aSuitId;
        public int[] m_aBotId;
    }

    public class CitizenGachaData{
        public int m_iId;
        public int[,] m_aDefaultGenIds; //[id, 비율]
        public int[,] m_aCitizenGenIds; //[id, 비율]
    }

    public class CitizenNamedData{
        public int m_iId;
        public string m_strName;
        public int m_iSexType;
        public int m_iSkinColorId;
        public int m_iJobId;
        public int m_iRareType;
        public int m_iFaceId;
        public int m_iHairId;
        public int m_iCon;
        public int m_iDex;
        public int m_iStr;
        public int m_iLuck;
        public int m_iSuitItemId;
        public int m_iMaskItemId;
        public int m_iBotItemId;
        public int[] m_aBuffIds;
        public bool m_isCollect; // 획득했는지 안했는지
    }

    public class CitizenNamedGachaData{
        public int m_iId;
        public string m_strShowName;
    }

    public class CitizenLevelData{
        public int m_iLevel;
        public int m_iNextExp;
        public int m_iPlusHp;
        public int m_iPlusRp;
        public int m_iPlusCreateGold;
        public int m_iLevelUpGold;
        public int m_iFirstLevelUpRate;
    }

    public class CitizenHpPlusHappiness{
        public int m_iHp; // hp 비율
        public int m_iHappinessBonus;
    }

    public class HappinessCreate{
        public int m_iHappinessRate;
        public int m_iGold;
    }

    public class HappinessDesire{
        public int m_iId;
        public DesireType m_eDesireType;
        public int m_iDesireRefId;
        public int m_iDesireRef;
        public int m_iPlusHappiness;
        public int m_iAccelRuby;
    }

    public class MutationGenData{
        public int m_iId;
        public int[,] m_aStartPollutionLevel; //[level, 비율]
        public int[] m_aMaskId;
        public int[] m_aSuitId;
    }

    public class MutationGachaData{
        public int m_iId;
        public string m_strShowName;
    }

    public class MutationPollutionLevelData{
        public int m_iLevel;
        public int[] m_aCitizenGenIds;
    }

    public class MutationCureData{
        public int m_iCureCnt;
        public int m_iCureTime; // 초
    }

    public class AbilityConData{
        public int m_iValue;
        public int m_iPlusHp;
        public int m_iPlusCreateGold;
    }

    public class AbilityDexData{
        public int m_iValue;
        public int m_iAvoidRate;
        public int m_iPlusCreateGold;
        public int m_iInvasionAvoidRate;
    }

    public class AbilityStrData{
        public int m_iValue;
        public int m_iPlusGetItemMaxCnt;
        public int m_iPlusCreateGold;
    }

    public class AbilityLuckData{
        public int m_iValue;
        public int m_iPlusCreateGold;
        public int m_iRandomEventRate;
        public int m_iMinusItemZeroCntRate;
        public int m_iInvasionCriticalRate;
    }

    public class HairData{
        public int m_iId;
        public string m_strMutationResName;
        public string m_strCitizenResName;
        public int m_iSexType;
    }

    public class FaceData{
        public int m_iId;
        public string m_strMutationResName;
        public string m_strCitizenResName;
        public int m_iSexType;
    }

    private static CharacterManager m_pInst;

    public List<AbilityConData> m_lAbilityConDataList;
    public List<AbilityDexData> m_lAbilityDexDataList;
    public List<AbilityStrData> m_lAbilityStrDataList;
    public List<AbilityLuckData> m_lAbilityLuckDataList;
    public List<CharacterGenData> m_lDefaultGenDataList;
    public List<MutationGenData> m_lMutationGenDataList;
    public List<MutationGachaData> m_lMutationGachaDataList;
    public List<MutationPollutionLevelData> m_lMutationPollutionLevelDataList;
    public List<CitizenGenData> m_lCitizenGenDataList;
    public List<CitizenGachaData> m_lCitizenGachaDataList;
    public List<CitizenNamedData> m_lCitizenNamedDataList;
    public List<CitizenNamedGachaData> m_lCitizenNamedGachaDataList;
    public List<CitizenHpPlusHappiness> m_lCitizenHpPlusHappiness;
    public List<HappinessCreate> m_lHappinessCreate;
    public List<HappinessDesire> m_lHappinessDesire;
    public List<HairData> m_lHairDataList;
    public List<FaceData> m_lFaceDataList;
    public List<CitizenLevelData> m_lCitizenLevelDataList;
    public List<MutationCureData> m_lMutationCureDataList;
    public List<string> m_lFirstNameList;
    public List<string> m_lLastNameList;

    public CharacterManager()
    {
        this.m_lAbilityConDataList = new List<AbilityConData>();
        this.m_lAbilityDexDataList = new List<AbilityDexData>();
        this.m_lAbilityStrDataList = new List<AbilityStrData>();
        this.m_lAbilityLuckDataList = new List<AbilityLuckData>();
        this.m_lDefaultGenDataList = new List<CharacterGenData>();
        this.m_lMutationGenDataList = new List<MutationGenData>();
        this.m_lMutationGachaDataList = new List<MutationGachaData>();
        this.m_lMutationPollutionLevelDataList = new List<MutationPollutionLevelData>();
        this.m_lCitizenGenDataList = new List<CitizenGenData>();
        this.m_lCitizenGachaDataList = new List<CitizenGachaData>();
        this.m_lCitizenNamedDataList = new List<CitizenNamedData>();
        this.m_lCitizenNamedGachaDataList = new List<CitizenNamedGachaData>();
        this.m_lCitizenHpPlusHappiness = new List<CitizenHpPlusHappiness>();
        this.m_lHappinessCreate = new List<HappinessCreate>();
        this.m_lHappinessDesire = new List<HappinessDesire>();
        this.m_lHairDataList = new List<HairData>();
        this.m_lFaceDataList = new List<FaceData>();
        this.m_lCitizenLevelDataList = new List<CitizenLevelData>();
        this.m_lMutationCureDataList = new List<MutationCureData>();
        this.m_lFirstNameList = new List<string>();
        this.m_lLastNameList = new List<string>();
    }

    public static CharacterManager GetInst()
    {
        if(m_pInst == null) m_pInst = new CharacterManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    // ----- table lookups -----

    public CharacterGenData GetDefaultGenData(int id)
    {
        for(int i=0; i<m_lDefaultGenDataList.Count; i++)
        {
            if(m_lDefaultGenDataList[i].m_iId == id)
            {
                return m_lDefaultGenDataList[i];
            }
        }
        return null;
    }

    public CitizenGenData GetCitizenGenData(int id)
    {
        for(int i=0; i<m_lCitizenGenDataList.Count; i++)
        {
            if(m_lCitizenGenDataList[i].m_iId == id)
            {
                return m_lCitizenGenDataList[i];
            }
        }
        return null;
    }

    public CitizenGachaData GetCitizenGachaData(int id)
    {
        for(int i=0; i<m_lCitizenGachaDataList.Count; i++)
        {
            if(m_lCitizenGachaDataList[i].m_iId == id)
            {
                return m_lCitizenGachaDataList[i];
            }
        }
        return null;
    }

    public CitizenNamedData GetCitizenNamedData(int id)
    {
        for(int i=0; i<m_lCitizenNamedDataList.Count; i++)
        {
            if(m_lCitizenNamedDataList[i].m_iId == id)
            {
                return m_lCitizenNamedDataList[i];
            }
        }
        return null;
    }

    /// <summary>The row of that level, or null (level 0 and past the last level).</summary>
    public CitizenLevelData GetCitizenLevelData(int level)
    {
        for(int i=0; i<m_lCitizenLevelDataList.Count; i++)
        {
            if(m_lCitizenLevelDataList[i].m_iLevel == level)
            {
                return m_lCitizenLevelDataList[i];
            }
        }
        return null;
    }

    public MutationPollutionLevelData GetPollutionLevelData(int level)
    {
        for(int i=0; i<m_lMutationPollutionLevelDataList.Count; i++)
        {
            if(m_lMutationPollutionLevelDataList[i].m_iLevel == level)
            {
                return m_lMutationPollutionLevelDataList[i];
            }
        }
        return null;
    }

    /// <summary>The cure row for the cnt-th cure.</summary>
    public MutationCureData GetMutationCureData(int cnt)
    {
        for(int i=0; i<m_lMutationCureDataList.Count; i++)
        {
            if(m_lMutationCureDataList[i].m_iCureCnt == cnt)
            {
                return m_lMutationCureDataList[i];
            }
        }
        return null;
    }

    public HappinessDesire GetDesire(int id)
    {
        for(int i=0; i<m_lHappinessDesire.Count; i++)
        {
            if(m_lHappinessDesire[i].m_iId == id)
            {
                return m_lHappinessDesire[i];
            }
        }
        return null;
    }

    public HairData GetHairData(int id)
    {
        for(int i=0; i<m_lHairDataList.Count; i++)
        {
            if(m_lHairDataList[i].m_iId == id)
            {
                return m_lHairDataList[i];
            }
        }
        return null;
    }

    public FaceData GetFaceData(int id)
    {
        for(int i=0; i<m_lFaceDataList.Count; i++)
        {
            if(m_lFaceDataList[i].m_iId == id)
            {
                return m_lFaceDataList[i];
            }
        }
        return null;
    }

    public AbilityConData GetConData(int value)
    {
        for(int i=0; i<m_lAbilityConDataList.Count; i++)
        {
            if(m_lAbilityConDataList[i].m_iValue == value)
            {
                return m_lAbilityConDataList[i];
            }
        }
        return null;
    }

    public AbilityDexData GetDexData(int value)
    {
        for(int i=0; i<m_lAbilityDexDataList.Count; i++)
        {
            if(m_lAbilityDexDataList[i].m_iValue == value)
            {
                return m_lAbilityDexDataList[i];
            }
        }
        return null;
    }

    public AbilityStrData GetStrData(int value)
    {
        for(int i=0; i<m_lAbilityStrDataList.Count; i++)
        {
            if(m_lAbilityStrDataList[i].m_iValue == value)
            {
                return m_lAbilityStrDataList[i];
            }
        }
        return null;
    }

    public AbilityLuckData GetLuckData(int value)
    {
        for(int i=0; i<m_lAbilityLuckDataList.Count; i++)
        {
            if(m_lAbilityLuckDataList[i].m_iValue == value)
            {
                return m_lAbilityLuckDataList[i];
            }
        }
        return null;
    }

    // ----- character creation -----

    /// <summary>A random look and name from the default generation row id.</summary>
    public CharacterBase CreateCharacterBase(int defaultGenId)
    {
        CharacterGenData genData = GetDefaultGenData(defaultGenId);

        CharacterBase data = new CharacterBase();
        data.m_iSexType = genData.m_aSexType[Random.Range(0, genData.m_aSexType.Length)];
        data.m_iSkinColorId = genData.m_aSkinColor[Random.Range(0, genData.m_aSkinColor.Length)];
        data.m_iJobId = genData.m_aJobId[Random.Range(0, genData.m_aJobId.Length)];

        // 성별에 맞는 헤어와 얼굴
        List<int> hairIds = new List<int>();
        for(int i=0; i<m_lHairDataList.Count; i++)
        {
            if(m_lHairDataList[i].m_iSexType == data.m_iSexType)
            {
                hairIds.Add(m_lHairDataList[i].m_iId);
            }
        }
        data.m_iHairId = hairIds[Random.Range(0, hairIds.Count)];

        List<int> faceIds = new List<int>();
        for(int i=0; i<m_lFaceDataList.Count; i++)
        {
            if(m_lFaceDataList[i].m_iSexType == data.m_iSexType)
            {
                faceIds.Add(m_lFaceDataList[i].m_iId);
            }
        }
        data.m_iFaceId = faceIds[Random.Range(0, faceIds.Count)];

        data.m_strName = m_lFirstNameList[Random.Range(0, m_lFirstNameList.Count)] + " " + m_lLastNameList[Random.Range(0, m_lLastNameList.Count)];
        return data;
    }

    /// <summary>Applies the citizen generation row id (rare type, abilities, equipment) to the character.</summary>
    public void CreateCitizenGen(CharacterOwn characterOwn, int citizenGenId)
    {
        CitizenGenData genData = GetCitizenGenData(citizenGenId);

        characterOwn.m_pData.m_iGrade = 2;
        characterOwn.m_pData.m_iRareType = genData.m_iRareType;

        // 능력치는 [최소, 최대] 범위에서
        characterOwn.m_iCon = Random.Range(genData.m_aConPotentialRange[0], genData.m_aConPotentialRange[genData.m_aConPotentialRange.Length - 1] + 1);
        characterOwn.m_iDex = Random.Range(genData.m_aDexPotentialRange[0], genData.m_aDexPotentialRange[genData.m_aDexPotentialRange.Length - 1] + 1);
        characterOwn.m_iStr = Random.Range(genData.m_aStrPotentialRange[0], genData.m_aStrPotentialRange[genData.m_aStrPotentialRange.Length - 1] + 1);
        characterOwn.m_iLuck = Random.Range(genData.m_aLuckPotentialRange[0], genData.m_aLuckPotentialRange[genData.m_aLuckPotentialRange.Length - 1] + 1);

        characterOwn.m_lEquipItem = new List<ItemManager.Item>();
        AddRandomEquipItem(characterOwn.m_lEquipItem, genData.m_aMaskId);
        AddRandomEquipItem(characterOwn.m_lEquipItem, genData.m_aSuitId);
        AddRandomEquipItem(characterOwn.m_lEquipItem, genData.m_aBotId);
    }

    // One of the ids, 0 being none.
    private void AddRandomEquipItem(List<ItemManager.Item> equipItems, int[] itemIds)
    {
        if(itemIds.Length == 0)
        {
            return;
        }

        int itemId = itemIds[Random.Range(0, itemIds.Length)];
        if(itemId != 0)
        {
            ItemManager.Item item = new ItemManager.Item();
            item.m_iId = itemId;
            item.m_iCount = 1;
            equipItems.Add(item);
        }
    }

    /// <summary>A character from one character object of a server answer.</summary>
    public CharacterOwn CreateCharacterOwn(JsonObjectCollection character)
    {
        CharacterOwn characterOwn = new CharacterOwn();
        characterOwn.m_iId = ParseInt(character, "srl");

        characterOwn.m_pData = new CharacterBase();
        characterOwn.m_pData.m_strName = character["name"].GetValue().ToString();
        characterOwn.m_pData.m_iGrade = ParseInt(character, "grade");
        characterOwn.m_pData.m_iRareType = ParseInt(character, "rareType");
        characterOwn.m_pData.m_iSexType = ParseInt(character, "sexType");
        characterOwn.m_pData.m_iSkinColorId = ParseInt(character, "skinColorId");
        characterOwn.m_pData.m_iHairId = ParseInt(character, "hairId");
        characterOwn.m_pData.m_iFaceId = ParseInt(character, "faceId");
        characterOwn.m_pData.m_iJobId = ParseInt(character, "jobId");
        characterOwn.m_pData.m_iStartPollutionLevel = ParseInt(character, "pollutionLevel");

        characterOwn.m_iHp = ParseInt(character, "hp");
        characterOwn.m_iRp = ParseInt(character, "rp");
        characterOwn.m_iExp = ParseInt(character, "exp");
        characterOwn.m_iCon = ParseInt(character, "con");
        characterOwn.m_iDex = ParseInt(character, "dex");
        characterOwn.m_iStr = ParseInt(character, "str");
        characterOwn.m_iLuck = ParseInt(character, "luck");
        characterOwn.m_lEquipItem = CreateEquipItems(character);

        characterOwn.m_iNamedId = ParseInt(character, "namedId");
        characterOwn.m_iDesireId = ParseInt(character, "desireId");
        characterOwn.m_iDesireCnt = ParseInt(character, "desireCnt");
        characterOwn.m_iCureCount = ParseInt(character, "cureCnt");
        return characterOwn;
    }

    /// <summary>character/equipItem: the worn item of the slot goes back to the inventory, the new one
    /// leaves it, and the character wears what the answer's character object says.</summary>
    public void ParseEquipItem(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["srl"]);
        ItemManager.ItemData wornData = characterOwn.GetEquipItemData((int)request["itemType"]);
        if(wornData != null)
        {
            InventoryManager.GetInst().AddItems(wornData.m_iId, 1);
        }
        if(!(bool)request["isUnequip"])
        {
            InventoryManager.GetInst().MinusItem((int)request["itemId"], 1);
        }
        characterOwn.m_lEquipItem = CreateEquipItems((JsonObjectCollection)data["character"]);
    }

    // The equipped items of a character object: itemSuitId, itemMaskId, itemBotId (0: none).
    private List<ItemManager.Item> CreateEquipItems(JsonObjectCollection character)
    {
        List<ItemManager.Item> equipItems = new List<ItemManager.Item>();
        string[] keys = { "itemSuitId", "itemMaskId", "itemBotId" };
        for(int i=0; i<keys.Length; i++)
        {
            if(ParseInt(character, keys[i]) != 0)
            {
                ItemManager.Item item = new ItemManager.Item();
                item.m_iId = ParseInt(character, keys[i]);
                item.m_iCount = 1;
                equipItems.Add(item);
            }
        }
        return equipItems;
    }

    private static int ParseInt(JsonObjectCollection json, string key)
    {
        return int.Parse(json[key].GetValue().ToString());
    }

    public TempCharacterOwn CreateTempCharacterOwn(int defaultGenId)
    {
        TempCharacterOwn tempCharacterOwn = new TempCharacterOwn();
        tempCharacterOwn.m_pData = CreateCharacterBase(defaultGenId);
        return tempCharacterOwn;
    }

    // ----- level, exp, hp, rp -----

    /// <summary>A level's nextExp is the total exp that ends it; past the last level's, the level
    /// stays the last one.</summary>
    public int GetCitizenLevelByExp(int exp)
    {
        for(int i=0; i<m_lCitizenLevelDataList.Count; i++)
        {
            if(exp < m_lCitizenLevelDataList[i].m_iNextExp)
            {
                return m_lCitizenLevelDataList[i].m_iLevel;
            }
        }
        return m_lCitizenLevelDataList[m_lCitizenLevelDataList.Count - 1].m_iLevel;
    }

    /// <summary>The exp has filled the last level: no more exp is earned.</summary>
    public bool IsMaxLevel(int exp)
    {
        return exp >= m_lCitizenLevelDataList[m_lCitizenLevelDataList.Count - 1].m_iNextExp;
    }

    /// <summary>The level is the last one: there is no next level to buy with gold.</summary>
    public bool IsLastLevel(int exp)
    {
        return GetCitizenLevelData(GetCitizenLevelByExp(exp) + 1) == null;
    }

    /// <summary>The exp with what the room (인사부) has added since the slot started, up to the end of
    /// the level: the rest waits for the level-up.</summary>
    public int GetNowExp(CharacterOwn characterOwn)
    {
        return Mathf.Min(characterOwn.GetExp() + characterOwn.m_iPlusExp, GetCitizenLevelData(GetCitizenLevelByExp(characterOwn.GetExp())).m_iNextExp);
    }

    public int GetMaxHp(CharacterOwn characterOwn)
    {
        return int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_HP"))
            + GetCitizenLevelData(GetCitizenLevelByExp(characterOwn.GetExp())).m_iPlusHp
            + GetConData(characterOwn.GetCon()).m_iPlusHp;
    }

    /// <summary>The hp with what the room (치료실) has cured since the slot started, up to the max.</summary>
    public int GetNowHp(CharacterOwn characterOwn)
    {
        return Mathf.Min(characterOwn.m_iHp + characterOwn.m_iPlusHp, GetMaxHp(characterOwn));
    }

    public int GetMaxRp(CharacterOwn characterOwn)
    {
        int plusRp = 0;
        if(characterOwn.GetEquipItemData((int)ItemManager.ItemType.CLOTHING) != null)
        {
            plusRp += ItemManager.GetInst().GetSuitItemDataByItemId(characterOwn.GetEquipItemData((int)ItemManager.ItemType.CLOTHING).m_iId).m_iPlusRp;
        }
        if(characterOwn.GetEquipItemData((int)ItemManager.ItemType.MASK) != null)
        {
            plusRp += ItemManager.GetInst().GetMaskItemDataByItemId(characterOwn.GetEquipItemData((int)ItemManager.ItemType.MASK).m_iId).m_iPlusRp;
        }

        return int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_RP"))
            + GetCitizenLevelData(GetCitizenLevelByExp(characterOwn.GetExp())).m_iPlusRp
            + plusRp;
    }

    public int GetNowRp(CharacterOwn characterOwn)
    {
        return Mathf.Min(characterOwn.m_iRp, GetMaxRp(characterOwn));
    }

    /// <summary>Attack points (침략): the strength and the equipped bot's attack.</summary>
    public int GetCharacterAp(CharacterOwn characterOwn)
    {
        int ap = characterOwn.GetStr();
        if(characterOwn.GetEquipItemData((int)ItemManager.ItemType.PET) != null)
        {
            ap += ItemManager.GetInst().GetBotItemDataByItemId(characterOwn.GetEquipItemData((int)ItemManager.ItemType.PET).m_iId).m_iAttackDamage;
        }
        return ap;
    }

    /// <summary>Defence points (침략): hp and rp together.</summary>
    public int GetCharacterMaxDp(CharacterOwn characterOwn)
    {
        return GetMaxHp(characterOwn) + GetMaxRp(characterOwn);
    }

    public int GetCharacterNowDp(CharacterOwn characterOwn)
    {
        return GetNowHp(characterOwn) + GetNowRp(characterOwn);
    }

    /// <summary>How many items the character can carry out of an exploration.</summary>
    public int GetItemMaxCount(CharacterOwn characterOwn)
    {
        return GetStrData(characterOwn.GetStr()).m_iPlusGetItemMaxCnt;
    }

    // ----- happiness and desire -----

    /// <summary>BASIC_HAPPINESS, plus the room's bonus for its job and its level's bonus while the
    /// character works there, plus the hp bonus, less the desire's happiness.</summary>
    public int GetNowHappinessRate(CharacterOwn characterOwn)
    {
        int rate = int.Parse(GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS"));

        RoomManager.RoomFloorData floorData = GetWorkFloorData(characterOwn);
        if(floorData != null)
        {
            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId);
            if(roomData.m_iRelationJobId == characterOwn.m_pData.m_iJobId)
            {
                rate += roomData.m_iPlusHappiness;
            }
            rate += RoomManager.GetInst().GetRoomNowLevelData(floorData).m_iPlusHappiness;
        }

        rate += GetPlusHappinessByHp(characterOwn);

        if(characterOwn.m_iDesireId != 0)
        {
            rate -= Mathf.Abs(GetDesire(characterOwn.m_iDesireId).m_iPlusHappiness);
        }
        return rate;
    }

    // The floor whose work slot holds the character, or null.
    private RoomManager.RoomFloorData GetWorkFloorData(CharacterOwn characterOwn)
    {
        List<RoomManager.RoomFloorData> floorDataList = RoomManager.GetInst().m_lRoomFloorData;
        for(int i=0; i<floorDataList.Count; i++)
        {
            if(floorDataList[i].m_dWorkSlotList.ContainsValue(characterOwn))
            {
                return floorDataList[i];
            }
        }
        return null;
    }

    /// <summary>The bonus of the last row (hp rates ascending) whose hp rate the character's now
    /// hp rate reaches; 0 below the first.</summary>
    public int GetPlusHappinessByHp(CharacterOwn characterOwn)
    {
        int hpRate = GetNowHp(characterOwn) * 100 / GetMaxHp(characterOwn);
        int plusHappiness = 0;
        for(int i=0; i<m_lCitizenHpPlusHappiness.Count; i++)
        {
            if(m_lCitizenHpPlusHappiness[i].m_iHp <= hpRate)
            {
                plusHappiness = m_lCitizenHpPlusHappiness[i].m_iHappinessBonus;
            }
        }
        return plusHappiness;
    }

    /// <summary>The gold of the last row (rates ascending) whose rate the happiness rate reaches; 0
    /// below the first.</summary>
    public int GetCreateGoldByHappinessRate(int happinessRate)
    {
        int gold = 0;
        for(int i=0; i<m_lHappinessCreate.Count; i++)
        {
            if(m_lHappinessCreate[i].m_iHappinessRate <= happinessRate)
            {
                gold = m_lHappinessCreate[i].m_iGold;
            }
        }
        return gold;
    }

    /// <summary>DESIRE_TITLE_(desire type).</summary>
    public string GetDesireTitleText(int desireId)
    {
        return LanguageManager.GetInst().GetText("DESIRE_TITLE_" + (int)GetDesire(desireId).m_eDesireType);
    }

    /// <summary>DESIRE_BODY_(desire type), #1 being the desireRef to reach.</summary>
    public string GetDesireBodyText(int desireId)
    {
        HappinessDesire desire = GetDesire(desireId);
        return LanguageManager.GetInst().GetText("DESIRE_BODY_" + (int)desire.m_eDesireType, desire.m_iDesireRef.ToString());
    }

    // ----- state -----

    /// <summary>CHARACTER_STATE_EXPLORE_WAIT, CHARACTER_STATE_ROOM_(room type) or CHARACTER_STATE_WALK.</summary>
    public string GetNowCharacterState(CharacterOwn characterOwn)
    {
        if(characterOwn.m_iExploreWaitType != 0)
        {
            return LanguageManager.GetInst().GetText("CHARACTER_STATE_EXPLORE_WAIT");
        }

        RoomManager.RoomFloorData floorData = GetWorkFloorData(characterOwn);
        if(floorData != null)
        {
            return LanguageManager.GetInst().GetText("CHARACTER_STATE_ROOM_" + RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType);
        }
        return LanguageManager.GetInst().GetText("CHARACTER_STATE_WALK");
    }

    /// <summary>The sort rank of the character's state in the citizen list: 0 explore wait, 1
    /// walking, 1 + room type in a room.</summary>
    public int GetNowCharacterStateRank(CharacterOwn characterOwn)
    {
        if(characterOwn.m_iExploreWaitType != 0)
        {
            return 0;
        }

        RoomManager.RoomFloorData floorData = GetWorkFloorData(characterOwn);
        if(floorData != null)
        {
            return 1 + RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType;
        }
        return 1;
    }

    /// <summary>IN: the citizens (grade 2) living in the shelter.</summary>
    public int GetNowCharacterCount(int state)
    {
        int count = 0;
        if(state == (int)STATE.IN)
        {
            for(int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>The present cure step (cureCnt + 1) has run its time in the cure room.</summary>
    public bool GetIsCure(CharacterOwn characterOwn)
    {
        return characterOwn.m_iSlotStartTime != 0
            && SubUtill.GetServerTime() - characterOwn.m_iSlotStartTime >= GetMutationCureData(characterOwn.m_iCureCount + 1).m_iCureTime;
    }

    /// <summary>One cure per pollution level: all of them are done.</summary>
    public bool GetIsCureComplete(CharacterOwn characterOwn)
    {
        return characterOwn.m_iCureCount == characterOwn.m_pData.m_iStartPollutionLevel;
    }

    // The lock (kept from being sent away) is a setting of this device.
    public bool isLockCitizen(int srl)
    {
        return PlayerPrefs.GetInt("LockCitizen_" + srl, 0) == 1;
    }

    public void LockCitizen(int srl)
    {
        PlayerPrefs.SetInt("LockCitizen_" + srl, 1);
    }

    public void UnLockCitizen(int srl)
    {
        PlayerPrefs.DeleteKey("LockCitizen_" + srl);
    }

    // ----- costume -----

    // Skins by skin colour id 1..3, as the thumbnails name them; women's end in "_w".
    private static readonly string[] m_aSkinColorName = { "caucasian", "asian", "african" };

    private static string GetSexSuffix(int sexType)
    {
        return sexType == 2 ? "_w" : string.Empty;
    }

    /// <summary>The skin (skin colour and sex) and the hair (the mutation's or the citizen's look).</summary>
    public void SetBaseCostume(SkeletonAnimation skeletonAnimation, CharacterBase data)
    {
        skeletonAnimation.Skeleton.SetSkin(m_aSkinColorName[data.m_iSkinColorId - 1] + GetSexSuffix(data.m_iSexType));

        string hair = null;
        if(data.m_iHairId != 0)
        {
            hair = data.m_iGrade == 1 ? GetHairData(data.m_iHairId).m_strMutationResName : GetHairData(data.m_iHairId).m_strCitizenResName;
        }
        skeletonAnimation.Skeleton.SetAttachment("hair", hair);
    }

    /// <summary>The face with an expression: happy, sad or angry.</summary>
    public void SetFaceCostume(SkeletonAnimation skeletonAnimation, CharacterBase data, string face)
    {
        FaceData faceData = GetFaceData(data.m_iFaceId);
        string resName = data.m_iGrade == 1 ? faceData.m_strMutationResName : faceData.m_strCitizenResName;
        skeletonAnimation.Skeleton.SetAttachment("face", resName + "_" + face);
    }

    /// <summary>The suit and the mask; a slot without its item is emptied. Bots are objects of their own.</summary>
    public void SetEquipItemCostume(SkeletonAnimation skeletonAnimation, CharacterBase data, List<ItemManager.Item> equipItems)
    {
        string suit = null;
        string mask = null;
        for(int i=0; i<equipItems.Count; i++)
        {
            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(equipItems[i].m_iId);
            if(itemData.m_iType == (int)ItemManager.ItemType.CLOTHING)
            {
                suit = itemData.m_strResName;
                if(!ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId).m_isSexSharing)
                {
                    suit += GetSexSuffix(data.m_iSexType);
                }
            }
            else if(itemData.m_iType == (int)ItemManager.ItemType.MASK)
            {
                mask = "mask_" + itemData.m_strResName;
            }
        }
        skeletonAnimation.Skeleton.SetAttachment("suit", suit);
        skeletonAnimation.Skeleton.SetAttachment("mask", mask);
    }

    // ----- server answers -----

    /// <summary>The login answer's characters, sorted into the owned, explore-wait and wait lists and seated on their floors.</summary>
    /// <remarks>A character object holds what CreateCharacterOwn reads and where it is: isInside
    /// (false: waiting outside, the wait list), isExplore (back from an exploration, not yet
    /// reported), shelterFloorId (0: no room), shelterRoomSlot, shelterRoomTaskStartTs, and
    /// itemRecipeId (the workshop's item in production, 0: none); an explorer that has not reported yet keeps the
    /// characters it rescued (rescueCharacters).</remarks>
    public void ParseCharacterData(JsonArrayCollection characters, List<CharacterOwn> characterList, List<CharacterOwn> exploreWaitList, List<CharacterOwn> waitCharacterList, List<RoomManager.RoomFloorData> roomFloorData)
    {
        for(int i=0; i<characters.Count; i++)
        {
            JsonObjectCollection character = (JsonObjectCollection)characters[i];
            CharacterOwn characterOwn = CreateCharacterOwn(character);
            characterOwn.m_iSlotStartTime = ParseInt(character, "shelterRoomTaskStartTs");
            characterOwn.m_iProductItemRecipeId = ParseInt(character, "itemRecipeId");

            if(!bool.Parse(character["isInside"].GetValue().ToString()))
            {
                waitCharacterList.Add(characterOwn);
                continue;
            }

            characterList.Add(characterOwn);

            if(bool.Parse(character["isExplore"].GetValue().ToString()))
            {
                characterOwn.m_iExploreWaitType = 1;
                exploreWaitList.Add(characterOwn);
                if(character["rescueCharacters"] != null)
                {
                    JsonArrayCollection rescueCharacters = (JsonArrayCollection)character["rescueCharacters"];
                    for(int j=0; j<rescueCharacters.Count; j++)
                    {
                        characterOwn.m_lRescueCharacter.Add(CreateCharacterOwn((JsonObjectCollection)rescueCharacters[j]));
                    }
                }
            }

            int floorId = ParseInt(character, "shelterFloorId");
            if(floorId != 0)
            {
                RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetRoomFloorData(roomFloorData, floorId);
                floorData.m_dWorkSlotList.Add(ParseInt(character, "shelterRoomSlot"), characterOwn);
                // 작업장은 아이템 제작 중일 때만 시작된 상태
                characterOwn.m_isSlotStart = RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType != RoomManager.ROOM_TYPE.WORKSHOP || characterOwn.m_iProductItemRecipeId != 0;
            }
        }
    }

    // The character of that srl in the list, or null.
    private CharacterOwn FindCharacter(List<CharacterOwn> characterList, object srl)
    {
        for(int i=0; i<characterList.Count; i++)
        {
            if(characterList[i].m_iId == int.Parse(srl.ToString()))
            {
                return characterList[i];
            }
        }
        return null;
    }

    /// <summary>The character leaves its room with the hp the server counted, goes out exploring
    /// (explore wait, coming back) and is the one the exploration plays.</summary>
    public void ParseExploreStart(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]);
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        RoomManager.GetInst().RemoveCitizenFromRoom(characterOwn);
        characterOwn.m_iHp = ParseInt(character, "hp");
        characterOwn.m_iPlusHp = 0;
        characterOwn.m_iPlusExp = 0;

        characterOwn.m_iExploreWaitType = 2;
        PlayerManager.GetInst().m_lExploreWaitList.Add(characterOwn);
        PlayerManager.GetInst().m_pSelectCharacter = characterOwn;
        // The map's missions name it by its id as their quest.
        PlayerManager.GetInst().m_iLastQuestId = ParseInt(character, "lastExploreMapId");
    }

    /// <summary>The explorer comes out: the server's gold, rubies and the explorer's hp, rp and exp,
    /// the items it found and the characters it rescued (both kept on it until it reports back), the
    /// monsters killed, and a cleared map; clearing the last map clears the game. The lobby's steps
    /// follow the return: its ad box may fall, and a boss's rewards wait behind the boss clear box.</summary>
    public void ParseExploreExit(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lExploreWaitList, request["characterSrl"]);
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        PlayerManager.GetInst().SetGold(ParseInt(data, "gold"));
        PlayerManager.GetInst().SetRuby(ParseInt(data, "ruby"));
        characterOwn.m_iHp = ParseInt(character, "hp");
        characterOwn.m_iRp = ParseInt(character, "rp");
        characterOwn.m_iExp = ParseInt(character, "exp");

        characterOwn.m_lHaveItem.Clear();
        JsonArrayCollection haveItems = (JsonArrayCollection)data["haveItems"];
        for(int i=0; i<haveItems.Count; i++)
        {
            ItemManager.Item item = new ItemManager.Item();
            item.m_iId = ParseInt((JsonObjectCollection)haveItems[i], "itemId");
            item.m_iCount = ParseInt((JsonObjectCollection)haveItems[i], "cnt");
            characterOwn.m_lHaveItem.Add(item);
        }

        characterOwn.m_lRescueCharacter.Clear();
        JsonArrayCollection rescueCharacters = (JsonArrayCollection)data["rescueCharacters"];
        for(int i=0; i<rescueCharacters.Count; i++)
        {
            characterOwn.m_lRescueCharacter.Add(CreateCharacterOwn((JsonObjectCollection)rescueCharacters[i]));
        }

        if(request.ContainsKey("killMonsterIds"))
        {
            foreach(int monsterId in (List<int>)request["killMonsterIds"])
            {
                MonsterManager.GetInst().GetMonsterData(monsterId).m_isKill = true;
            }
        }

        if(request.ContainsKey("isClear") && (bool)request["isClear"])
        {
            MapManager.GetInst().GetNowSelectMap().m_isClear = true;
        }
        PlayerManager.GetInst().m_isAllClear = bool.Parse(data["isAllClear"].GetValue().ToString());
        PlayerManager.GetInst().m_isExploreGetAdBox = (bool)request["isWatchableAd"];
        PlayerManager.GetInst().m_isEndExplore = true;
        if(data["rewards"] != null)
        {
            PlayerManager.GetInst().m_isClear = true;
            RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
        }

        MissionManager.GetInst().SaveMissionProgressAfterExplore();
    }

    /// <summary>The character reports back: its items go to the inventory (a quest item opens its
    /// recipes instead), the characters it rescued wait outside.</summary>
    public void ParseReportExploreData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lExploreWaitList, request["srl"]);
        PlayerManager.GetInst().m_lExploreWaitList.Remove(characterOwn);
        characterOwn.m_iExploreWaitType = 0;

        for(int i=0; i<characterOwn.m_lHaveItem.Count; i++)
        {
            ItemManager.Item item = characterOwn.m_lHaveItem[i];
            if(ItemManager.GetInst().GetItemData(item.m_iId).m_iType == (int)ItemManager.ItemType.Quest)
            {
                for(int j=0; j<ItemManager.GetInst().m_lItemRecipeDataList.Count; j++)
                {
                    ItemManager.ItemRecipeData recipeData = ItemManager.GetInst().m_lItemRecipeDataList[j];
                    if(recipeData.m_iRecipeIemId == item.m_iId && recipeData.m_isLock)
                    {
                        recipeData.m_isLock = false;
                        ItemManager.GetInst().m_lNewItemRecipeDataList.Add(recipeData);
                    }
                }
            }
            else
            {
                InventoryManager.GetInst().AddItems(item.m_iId, item.m_iCount);
            }
        }
        characterOwn.m_lHaveItem.Clear();

        PlayerManager.GetInst().m_lWaitCharacterList.AddRange(characterOwn.m_lRescueCharacter);
        characterOwn.m_lRescueCharacter.Clear();
    }

    /// <summary>A cure step starts: the cure count and the start of its time.</summary>
    public void ParseCureData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]);
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        characterOwn.m_iCureCount = ParseInt(character, "cureCnt");
        characterOwn.m_iSlotStartTime = ParseInt(character, "shelterRoomTaskStartTs");
    }

    /// <summary>The cured mutant leaves the cure room as the citizen the server made of it, and
    /// waits outside to be let in.</summary>
    public void ParseCitizenChanageData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]);
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        RoomManager.GetInst().RemoveCitizenFromRoom(characterOwn);
        PlayerManager.GetInst().m_lCharacterList.Remove(characterOwn);

        characterOwn.m_pData.m_iGrade = ParseInt(character, "grade");
        characterOwn.m_pData.m_iRareType = ParseInt(character, "rareType");
        characterOwn.m_iCon = ParseInt(character, "con");
        characterOwn.m_iDex = ParseInt(character, "dex");
        characterOwn.m_iStr = ParseInt(character, "str");
        characterOwn.m_iLuck = ParseInt(character, "luck");
        characterOwn.m_lEquipItem = CreateEquipItems(character);
        characterOwn.m_iHp = ParseInt(character, "hp");
        characterOwn.m_iRp = ParseInt(character, "rp");
        characterOwn.m_iSlotStartTime = 0;

        PlayerManager.GetInst().m_lWaitCharacterList.Add(characterOwn);
    }

    /// <summary>The waiting citizen is let into the shelter.</summary>
    public void ParseConvertInside(Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lWaitCharacterList, request["srl"]);
        PlayerManager.GetInst().m_lWaitCharacterList.Remove(characterOwn);
        PlayerManager.GetInst().m_lCharacterList.Add(characterOwn);
    }

    /// <summary>A workshop craft starts: its recipe, its start, and the items it takes from the inventory.</summary>
    public void ParseProductItemStart(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]);
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        characterOwn.m_iProductItemRecipeId = ParseInt(character, "itemRecipeId");
        characterOwn.m_iSlotStartTime = ParseInt(character, "shelterRoomTaskStartTs");
        characterOwn.m_isSlotStart = true;

        ItemManager.ItemRecipeData recipeData = ItemManager.GetInst().GetItemRecipeData(characterOwn.m_iProductItemRecipeId);
        for(int i=0; i<recipeData.m_aNeedItems.GetLength(0); i++)
        {
            InventoryManager.GetInst().MinusItem(recipeData.m_aNeedItems[i, 0], recipeData.m_aNeedItems[i, 1]);
        }
    }

    /// <summary>The exp room's worker takes the exp it earned (a level up) and starts earning again.</summary>
    public void ParseExpUp(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]);
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        characterOwn.SetExp(ParseInt(character, "exp"));
        characterOwn.m_iPlusExp = 0;
        characterOwn.m_iSlotStartTime = ParseInt(character, "shelterRoomTaskStartTs");
    }

    /// <summary>The rp of the cured characters: one ("character") or all ("characters").</summary>
    public void ParseCureRp(JsonObjectCollection data)
    {
        List<JsonObjectCollection> characters = new List<JsonObjectCollection>();
        if(data["character"] != null)
        {
            characters.Add((JsonObjectCollection)data["character"]);
        }
        else
        {
            JsonArrayCollection array = (JsonArrayCollection)data["characters"];
            for(int i=0; i<array.Count; i++)
            {
                characters.Add((JsonObjectCollection)array[i]);
            }
        }
        for(int i=0; i<characters.Count; i++)
        {
            FindCharacter(PlayerManager.GetInst().m_lCharacterList, ParseInt(characters[i], "srl")).m_iRp = ParseInt(characters[i], "rp");
        }
    }

    public void ParseUpdateName(Dictionary<string, object> request)
    {
        FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["srl"]).m_pData.m_strName = request["name"].ToString().Trim();
    }

    /// <summary>The desire was met for ruby: the citizen has none.</summary>
    public void ParseDesireReset(Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["srl"]);
        characterOwn.m_iDesireId = 0;
        characterOwn.m_iDesireCnt = 0;
    }

    /// <summary>A level bought with gold: the exp the try left, and the count of failed tries.</summary>
    public void ParseLvUpByGold(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection character = (JsonObjectCollection)data["character"];
        FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]).SetExp(ParseInt(character, "exp"));
        PlayerManager.GetInst().m_iLevelUpFailCount = ParseInt(data, "failCount");
    }

    /// <summary>The characters sent away leave the lists: inside, waiting, or rescued by an explorer.</summary>
    public void ParseRemoveCharacter(Dictionary<string, object> request)
    {
        List<int> srls = (List<int>)request["srls"];
        for(int i=0; i<srls.Count; i++)
        {
            PlayerManager.GetInst().m_lCharacterList.Remove(FindCharacter(PlayerManager.GetInst().m_lCharacterList, srls[i]));
            PlayerManager.GetInst().m_lWaitCharacterList.Remove(FindCharacter(PlayerManager.GetInst().m_lWaitCharacterList, srls[i]));
            for(int j=0; j<PlayerManager.GetInst().m_lExploreWaitList.Count; j++)
            {
                List<CharacterOwn> rescueList = PlayerManager.GetInst().m_lExploreWaitList[j].m_lRescueCharacter;
                rescueList.Remove(FindCharacter(rescueList, srls[i]));
            }
        }
    }

    /// <summary>A character's sale (item/sells with its characterSrl): the sold items leave its bag for the
    /// inventory, where InventoryManager.ParseSellsItem sells them and counts the sale.</summary>
    public void ParseSellsHaveItem(Dictionary<string, object> request)
    {
        CharacterOwn characterOwn = FindCharacter(PlayerManager.GetInst().m_lCharacterList, request["characterSrl"]);
        List<object> items = (List<object>)request["items"];
        for(int i=0; i<items.Count; i++)
        {
            List<object> item = (List<object>)items[i];
            ItemManager.Item haveItem = characterOwn.m_lHaveItem.Find(have => have.m_iId == (int)item[0]);
            haveItem.m_iCount -= (int)item[1];
            if(haveItem.m_iCount <= 0)
            {
                characterOwn.m_lHaveItem.Remove(haveItem);
            }
            InventoryManager.GetInst().AddItems((int)item[0], (int)item[1]);
        }
    }
}
