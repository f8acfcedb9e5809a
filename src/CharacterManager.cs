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

        public int GetCon()
        {
            throw new System.NotImplementedException();
        }

        public int GetDex()
        {
            throw new System.NotImplementedException();
        }

        public int GetStr()
        {
            throw new System.NotImplementedException();
        }

        public int GetLuck()
        {
            throw new System.NotImplementedException();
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

        public void IncreaseDesireCondition(DesireType type)
        {
            throw new System.NotImplementedException();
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

    public int m_iRandomEventGold; // 랜덤 이벤트로 얻는 골드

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
        throw new System.NotImplementedException();
    }

    /// <summary>Applies the citizen generation row id (rare type, abilities, equipment) to the character.</summary>
    public void CreateCitizenGen(CharacterOwn characterOwn, int citizenGenId)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>A character from one character object of a server answer.</summary>
    public CharacterOwn CreateCharacterOwn(JsonObjectCollection character)
    {
        throw new System.NotImplementedException();
    }

    public TempCharacterOwn CreateTempCharacterOwn(int defaultGenId)
    {
        throw new System.NotImplementedException();
    }

    // ----- level, exp, hp, rp -----

    public int GetCitizenLevelByExp(int exp)
    {
        throw new System.NotImplementedException();
    }

    public bool IsMaxLevel(int exp)
    {
        throw new System.NotImplementedException();
    }

    public bool IsLastLevel(int exp)
    {
        throw new System.NotImplementedException();
    }

    public int GetNowExp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetMaxHp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetNowHp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetMaxRp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetNowRp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetCharacterAp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetCharacterMaxDp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetCharacterNowDp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>How many items the character can carry out of an exploration.</summary>
    public int GetItemMaxCount(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    // ----- happiness and desire -----

    public int GetNowHappinessRate(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetPlusHappinessByHp(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetCreateGoldByHappinessRate(int happinessRate)
    {
        throw new System.NotImplementedException();
    }

    public string GetDesireTitleText(int desireId)
    {
        throw new System.NotImplementedException();
    }

    public string GetDesireBodyText(int desireId)
    {
        throw new System.NotImplementedException();
    }

    // ----- state -----

    public string GetNowCharacterState(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The sort rank of the character's state in the citizen list.</summary>
    public int GetNowCharacterStateRank(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public int GetNowCharacterCount(int state)
    {
        throw new System.NotImplementedException();
    }

    public bool GetIsCure(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public bool GetIsCureComplete(CharacterOwn characterOwn)
    {
        throw new System.NotImplementedException();
    }

    public bool isLockCitizen(int srl)
    {
        throw new System.NotImplementedException();
    }

    public void LockCitizen(int srl)
    {
        throw new System.NotImplementedException();
    }

    public void UnLockCitizen(int srl)
    {
        throw new System.NotImplementedException();
    }

    // ----- costume -----

    public void SetBaseCostume(SkeletonAnimation skeletonAnimation, CharacterBase data)
    {
        throw new System.NotImplementedException();
    }

    public void SetFaceCostume(SkeletonAnimation skeletonAnimation, CharacterBase data, string face)
    {
        throw new System.NotImplementedException();
    }

    public void SetEquipItemCostume(SkeletonAnimation skeletonAnimation, CharacterBase data, List<ItemManager.Item> equipItems)
    {
        throw new System.NotImplementedException();
    }

    // ----- server answers -----

    /// <summary>The login answer's characters, sorted into the owned, explore-wait and wait lists and seated on their floors.</summary>
    public void ParseCharacterData(JsonArrayCollection characters, List<CharacterOwn> characterList, List<CharacterOwn> exploreWaitList, List<CharacterOwn> waitCharacterList, List<RoomManager.RoomFloorData> roomFloorData)
    {
        throw new System.NotImplementedException();
    }

    public void ParseExploreStart(JsonObjectCollection data, Dictionary<string, object> request)
    {
        throw new System.NotImplementedException();
    }

    public void ParseReportExploreData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        throw new System.NotImplementedException();
    }

    public void ParseCureData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        throw new System.NotImplementedException();
    }

    public void ParseCitizenChanageData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        throw new System.NotImplementedException();
    }

    public void ParseConvertInside(Dictionary<string, object> request)
    {
        throw new System.NotImplementedException();
    }
}
