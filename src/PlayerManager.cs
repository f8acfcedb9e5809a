/*
 * Holds the player's currencies, account and channel identity, PvP, ad and tutorial state, owned
 * character lists and rank tables in one lazily created singleton. ParseLoginData reads the login
 * answer into these fields and also pushes parts of it into the MissionManager, InventoryManager,
 * BuffManager, RoomManager, CharacterManager, MapManager, ItemManager, MonsterManager,
 * InvasionManager and MarketManager singletons, in an order where later steps read what earlier
 * ones filled. The smaller Parse methods update single areas from later server answers or from the
 * request that was sent. Destroy drops the static instance, so the next GetInst starts over with
 * empty lists.
 */
using System;
using System.Collections.Generic;
using ChemiJson;
using UnityEngine;

public class PlayerManager//플레이어 정보(재화수 등)를 가지고 있습니다.
{
    private int m_iGold;
    private int m_iRuby;
    private int m_iPayRuby;
    private int m_iFuel;
    private string m_strNickName;
    public string m_strNationCode;


    private static PlayerManager m_pInst;

    /// <summary>
    /// The values of RoomManager.RoomsData.m_iRelationAbilityType (as ints) under the names
    /// LobbyScene_CitizenListContent gives them: its STR picks the Con data and label, its CON the
    /// Str ones. LobbyScene_RoomPanel names the same values by eAbilityStatType.
    /// </summary>
    public static class ABILITY_TYPE
    {
        public const int STR = 1;
        public const int DEX = 2;
        public const int CON = 3;
        public const int LUCK = 4;
    }

    //싱글톤으로 생성
    public PlayerManager()
    {
        // The constructor creates every list and the own rank entry, so they are never null on a
        // fresh instance, and the nation code starts empty rather than null.
        m_lCharacterList = new List<CharacterManager.CharacterOwn>();
        m_lWaitCharacterList = new List<CharacterManager.CharacterOwn>();
        m_lExploreWaitList = new List<CharacterManager.CharacterOwn>();
        m_pMissionList = new List<MissionManager.MissionData>();
        m_lTopRankList = new List<TopRankData>();
        m_pMyTopRankData = new TopRankData();
        m_strNationCode = string.Empty;
    }

    public string m_strSessionId; //세션ID


    public int ChannelType
    {
        get { return m_iChannelType; }
        set { m_iChannelType = value; }
    }

    public string ChannelId
    {
        get { return m_strChannelId; }
        set { m_strChannelId = value; }
    }

    public string ChannelEmail
    {
        get { return m_strChannelEmail; }
        set { m_strChannelEmail = value; }
    }

    public string UserSrl
    {
        get { return m_strSrl; }
        set { m_strSrl = value; }
    }

    public static PlayerManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new PlayerManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public int GetGold()
    {
        return m_iGold;
    }

    public int GetRuby()
    {
        // The total is free plus paid ruby, e.g. 30 free and 20 paid give 50; GetFreeRuby and
        // GetPayRuby return the two parts.
        return m_iRuby + m_iPayRuby;
    }

    public int GetFreeRuby()
    {
        return m_iRuby;
    }

    public int GetPayRuby()
    {
        return m_iPayRuby;
    }

    public int GetFuel()
    {
        return m_iFuel;
    }

    public void SetGold(int gold)
    {
        var subGold = gold - m_iGold;

        m_iGold = gold;
    }

    public void SetRuby(int ruby)
    {
        m_iRuby = ruby;
    }

    public void SetPayRuby(int ruby)
    {
        m_iPayRuby = ruby;
    }

    public void SetFuel(int fuel)
    {
        m_iFuel = fuel;
    }

    public void SetNickName(string name)
    {
        m_strNickName = name;
    }

    public void SetLastCreateTime(int time)
    {
        m_iLastCreateTime = time;
    }
    public int GetCitizenCount()
    {
        var iCount = 0;
        // Counts owned characters whose data grade equals 2; other grades are skipped, and an
        // empty list gives 0.
        foreach (var characterOwn in m_lCharacterList)
        {
            if (characterOwn.m_pData.m_iGrade == 2)
            {
                iCount++;
            }
        }

        return iCount;
    }

    public void ParseAssetBundleVer(JsonObjectCollection data)
    {
        // Every value goes through ToString and Parse, so a missing key or a non-numeric value
        // throws instead of leaving the old version.
        var clientVer = int.Parse(data["clientVer"].GetValue().ToString());
        var assetBundleVer = uint.Parse(data["assetBundleVer"].GetValue().ToString());

        var minClientVer = int.Parse(data["minClientVer"].GetValue().ToString());
        var minAssetBundleVer = uint.Parse(data["minAssetBundleVer"].GetValue().ToString());

        m_iClientVer = clientVer;
        // Each stored version is raised to its minimum, e.g. clientVer 5 with minClientVer 7
        // stores 7, while clientVer 9 stays 9.
        if (m_iClientVer < minClientVer)
        {
            m_iClientVer = minClientVer;
        }

        m_iAssetBundleVer = assetBundleVer;
        if (m_iAssetBundleVer < minAssetBundleVer)
        {
            m_iAssetBundleVer = minAssetBundleVer;
        }
    }
    
    //로그인 정보 파싱
    public void ParseLoginData(JsonObjectCollection data, bool isRegist, Dictionary<string, object> request = null)
    {
        // serverTime is divided by 1000 and the local UTC time from SubUtill.DateTimeToSecondTime
        // is subtracted, leaving an offset; e.g. 1,000,500,000 against a local 1,000,480 gives 20.
        SubUtill.m_iServerTimeStamp = (int) (double.Parse(data["serverTime"].GetValue().ToString())/1000) -
                                      SubUtill.DateTimeToSecondTime(DateTime.UtcNow);
        m_strSessionId = data["sessId"].GetValue().ToString();
        var user = (JsonObjectCollection)data["user"];
        m_strSrl = user["srl"].GetValue().ToString();
        ChannelType = int.Parse(user["channelType"].GetValue().ToString());
        ChannelId = user["channelRefId"].GetValue().ToString();
        m_iLastCreateTime = int.Parse(user["lastProductTs"].GetValue().ToString());
        m_iLastDesireTime = int.Parse(user["lastDesireTs"].GetValue().ToString());   
        m_iCreateGoldCount = int.Parse(user["productCnt"].GetValue().ToString());
        m_isSkipAdVideo = bool.Parse(user["isSkipAdMovie"].GetValue().ToString());
        m_isSkipAdFront = bool.Parse(user["isSkipAdForward"].GetValue().ToString());
        MissionManager.GetInst().m_iLastFreeMissionChangeTs = int.Parse(user["lastRefreshMissionTs"].GetValue().ToString());
        InventoryManager.GetInst().m_iNowInventoryLevel = int.Parse(user["inventoryLevel"].GetValue().ToString());

        
        // Types 0, 1 and 2 each save the channel id under their own preference key together with
        // the login type; any other type writes nothing here.
        if (ChannelType == 0)
        {
            PlayerPrefs.SetString("GuestLoginID", ChannelId);
            PlayerPrefs.SetString("LoginType", "GUEST");
        }
        else if (ChannelType == 1)
        {
            PlayerPrefs.SetString("GoogleLoginID", ChannelId);
            PlayerPrefs.SetString("LoginType", "GOOGLE");
        }
        else if (ChannelType == 2)
        {
            PlayerPrefs.SetString("IosLoginId", ChannelId);
            PlayerPrefs.SetString("LoginType", "GAMECENTER");
        }
        
        
        m_strNickName = user["name"].GetValue().ToString();
        PlayerPrefs.SetString("NickName", m_strNickName);

        SetGold(int.Parse(user["gold"].GetValue().ToString()));
        SetRuby(int.Parse(user["ruby"].GetValue().ToString()));
        SetPayRuby(int.Parse(user["pay_ruby"].GetValue().ToString()));
        SetFuel(int.Parse(user["fuel"].GetValue().ToString()));

        m_iTodayLobbyAdCnt = int.Parse(user["lobbyAdCnt"].GetValue().ToString());
        m_iLastLobbyAdTs = int.Parse(user["lastLobbyAdTs"].GetValue().ToString());
        m_isPvPMatch = bool.Parse(user["isMatchAllow"].GetValue().ToString());
        // Both flags come from the same isMatchAllow value, so the alarm flag is always its
        // opposite after login.
        m_isPvPMatchAlram = !bool.Parse(user["isMatchAllow"].GetValue().ToString());

        m_iPvPWin = int.Parse(user["pvpWinCnt"].GetValue().ToString());
        m_iPvPLose = int.Parse(user["pvpLoseCnt"].GetValue().ToString());
        m_iPvPBP = int.Parse(user["bp"].GetValue().ToString());

        m_iProtectTime = int.Parse(user["expireProtectTs"].GetValue().ToString());
        
        m_iMissionClearCnt = int.Parse(user["missionClearCnt"].GetValue().ToString());
        m_iShelterUpgradeCnt = int.Parse(user["shelterUpgradeCnt"].GetValue().ToString());
        
        // Any nonzero tutorialProcType counts as cleared; only 0 means not cleared.
        m_isClearTutorial = int.Parse(user["tutorialProcType"].GetValue().ToString()) == 0 ? false : true;
        m_isTutorialFirstClear = false;
        
        m_iLastDailyRewardDay = int.Parse(user["lastProcDailyRewardDay"].GetValue().ToString());
        // This reads data rather than user, and the flag is true whenever the key is present,
        // whatever its value.
        m_isGetDailyReward = data["isGetDailyReward"] != null;
        
        // Without a country code the existing value stays, which after construction is the empty
        // string.
        if (user["countryCode"].GetValue() !=  null)
        {
            m_strNationCode = user["countryCode"].GetValue().ToString();
        }

        m_strMappingId = user["id"].GetValue().ToString();
        m_strMappingPw = user["pw"].GetValue().ToString();

        StorageManager.GetInst().m_iOldStorageCount = 0;
        
        // Creates prepare buffs with ids 1 to 4 and count 0; they are appended to BuffManager's
        // list, which is not cleared here, and the counts sent in prepareBuffCntPerId are handed
        // to ParsePrepareBuff only when present.
        for (int i = 0; i < 4; i++)
        {
            var buff = new BuffManager.PrepareBuff();
            
            buff.m_iId = i + 1;
            buff.m_strShowName = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_"+buff.m_iId);
            buff.m_strExplain = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_"+buff.m_iId);
            buff.m_iCount = 0;

            BuffManager.GetInst().m_lPrepareBuffDataList.Add(buff);
        }

        if (user["prepareBuffCntPerId"].GetValue() != null)
        {
            BuffManager.GetInst().ParsePrepareBuff((JsonObjectCollection) user["prepareBuffCntPerId"]);
        }

        // Room floors must be parsed first because the gate HP sum and the character parse both
        // read m_lRoomFloorData.
        RoomManager.GetInst().ParseRoomsData((JsonArrayCollection)data["shelterFloors"], RoomManager.GetInst().m_lRoomFloorData);

        var iHP = 0;
        // Gate HP adds the level HP of every unlocked floor and ignores locked ones, e.g. unlocked
        // floors worth 100 and 150 give 250; gateHp from the server replaces the sum when present.
        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            if (RoomManager.GetInst().m_lRoomFloorData[i].m_isLock == false)
            {
                iHP += RoomManager.GetInst()
                    .GetRoomLevelDataByLevel(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId, RoomManager.GetInst().m_lRoomFloorData[i].m_iLevel).m_iHp;
            }
        }

        m_iGateHP = iHP;
        if (user["gateHp"] != null) m_iGateHP = int.Parse(user["gateHp"].GetValue().ToString()); // what a PvP fight left, until the repair

        // CharacterManager fills the owned, explore wait and wait lists; the item loop below
        // depends on the owned list already being filled.
        CharacterManager.GetInst().ParseCharacterData((JsonArrayCollection)data["characters"], m_lCharacterList, m_lExploreWaitList, m_lWaitCharacterList, RoomManager.GetInst().m_lRoomFloorData);
        MissionManager.GetInst().ParseMissionData((JsonArrayCollection)data["missions"]);
        MapManager.GetInst().ParseMapData((JsonArrayCollection) data["maps"]);
        
        //아이템 파싱쪽
        var items = (JsonArrayCollection)data["items"];
        
        for (int i = 0; i < items.Count; i++)
        {
            var item = (JsonObjectCollection)items[i];
            
            // Items with a nonzero characterSrl go to the owned character whose id matches; if
            // none matches, the item is added nowhere. Items with characterSrl 0 go to the
            // inventory.
            if (int.Parse(item["characterSrl"].GetValue().ToString()) != 0)//캐릭터 아이템
            {
                for (int j = 0; j < m_lCharacterList.Count; j++)
                {
                    if (m_lCharacterList[j].m_iId == int.Parse(item["characterSrl"].GetValue().ToString()))//캐릭터 찾기
                    {
                        m_lCharacterList[j].AddHaveItem(int.Parse(item["itemId"].GetValue().ToString())//아이템찾기
                            , int.Parse(item["cnt"].GetValue().ToString()));//더해주기
                        
                        break;
                    }
                }
            }
            else//인벤토리 아이템
            {
                InventoryManager.GetInst().AddItems(int.Parse(item["itemId"].GetValue().ToString())//아이템찾기
                    , int.Parse(item["cnt"].GetValue().ToString()));//더해주기
            }
        }
        
        ItemManager.GetInst().ParseRecipeData((JsonArrayCollection)data["itemRecipeIds"]);
        
        var collections = (JsonArrayCollection) data["collections"];

        for (int i = 0; i < collections.Count; i++)
        {
            var collect = (JsonObjectCollection) collections[i];

            // Type 1 marks an item, 2 a monster and 3 a citizen named entry as collected; other
            // types are ignored. The lookups need their tables loaded already: MonsterManager's
            // returns null for an unknown id, and setting the flag then throws.
            var type = int.Parse(collect["type"].GetValue().ToString());
            var refId = int.Parse(collect["refId"].GetValue().ToString());

            if (type == 1)//아이템 도감
            {
                ItemManager.GetInst().GetItemData(refId).m_isCollect = true;
            }
            else if (type == 2)
            {
                MonsterManager.GetInst().GetMonsterData(refId).m_isKill = true;
            }
            else if (type == 3)
            {
                CharacterManager.GetInst().GetCitizenNamedData(refId).m_isCollect = true;
            }
        }

        var occupations = (JsonArrayCollection) data["occupations"];

        for (int i = 0; i < occupations.Count; i++)
        {
            var occupation = (JsonObjectCollection) occupations[i];

            InvasionManager.GetInst().GetOccupationData(int.Parse(occupation["areaId"].GetValue().ToString()))
                .m_isClear = true;
        }

        //한 번만 구매 마켓정보
        var onceMarketSales = (JsonArrayCollection) data["onceMarketSales"];

        // Each once-only sale found by marketSaleId gets its bought count and refresh timestamp
        // from the server.
        for (int i = 0; i < onceMarketSales.Count; i++)
        {
            var jCol = (JsonObjectCollection) onceMarketSales[i];
            MarketManager.MarketSaleData marketSaleData =
                MarketManager.GetInst()
                    .GetMarketSaleData(int.Parse(jCol["marketSaleId"].GetValue().ToString()));

            marketSaleData.m_iNowBuyCnt = int.Parse(jCol["cnt"].GetValue().ToString());
            marketSaleData.m_iRefreshTs = int.Parse(jCol["regTs"].GetValue().ToString());
        }

        // These flags reset on every login regardless of what the answer contains.
        m_isShowIgaworksPopup = true;
        m_isLobbySceneRandomEventCheck = true;
        m_isEndExplore = false;
        m_iLastLobbyRandomAdBoxTs = int.Parse(user["lastLobbyRandomAdTs"].GetValue().ToString());
        
        AnalyticsManager.GetInst().FirstLoginSuccess();
    }

    //국가 코드
    public void ParseNationData(JsonObjectCollection data)
    {
        // Only the status "success" updates the nation code; any other status keeps the current
        // value.
        if (data["status"].GetValue().ToString().Equals("success"))
        {
            m_strNationCode = data["countryCode"].GetValue().ToString();
        }
    }

    public string GetNickName()
    {
        return m_strNickName;
    }

//채널 정보 업데이트
    public void ParseUpdateChannel(Dictionary<string, object> request)
    {
        var channel = (List<object>)request["channel"];

        // The casts unbox directly, so channel[0] must be a boxed int and channel[1] a string, or
        // an InvalidCastException follows.
        ChannelType = (int)channel[0];
        ChannelId = (string)channel[1];
        
        // Only a switch to type 1 touches preferences: the guest id is blanked and the channel id
        // saved as the Google id with login type GOOGLE.
        if (ChannelType == 1)
        {
            PlayerPrefs.SetString("GuestLoginID", string.Empty);
            PlayerPrefs.SetString("GoogleLoginID", ChannelId);
            PlayerPrefs.SetString("LoginType", "GOOGLE");
        }
    }
    
    /// <summary>The goods an answer carries after a change made on the server (gold, ruby, pay_ruby, fuel).</summary>
    public void ParseGoodsData(JsonObjectCollection data)
    {
        // Each currency is optional; a key missing from the answer leaves that value as it was.
        if (data["gold"] != null) SetGold(int.Parse(data["gold"].GetValue().ToString()));
        if (data["ruby"] != null) SetRuby(int.Parse(data["ruby"].GetValue().ToString()));
        if (data["pay_ruby"] != null) SetPayRuby(int.Parse(data["pay_ruby"].GetValue().ToString()));
        if (data["fuel"] != null) SetFuel(int.Parse(data["fuel"].GetValue().ToString()));
    }

    /// <summary>user/getNameByChannel: the name of the user already on the channel.</summary>
    public void ParseChannelUserName(JsonObjectCollection data)
    {
        m_strTempNickName = data["name"].GetValue().ToString();
    }

    /// <summary>user/setIdPw: the id and password are the account's now.</summary>
    public void ParseMappingRegist(Dictionary<string, object> request)
    {
        // The stored pair comes from the request that was sent, not from the server answer.
        m_strMappingId = request["id"].ToString();
        m_strMappingPw = request["pw"].ToString();
    }

    public void ParseTotalRankData(JsonObjectCollection data)
    {
        // The list is cleared first, so it holds only the latest answer's entries.
        m_lTopRankList.Clear();

        var topRankList = (JsonArrayCollection) data["top100Ranks"];

        for (int i = 0; i < topRankList.Count; i++)
        {
            var top = (JsonObjectCollection)topRankList[i];

            TopRankData topRankData = new TopRankData();

            topRankData.m_iRank = int.Parse(top["rank"].GetValue().ToString());
            topRankData.m_strName = top["name"].GetValue().ToString();
            topRankData.m_iValue = int.Parse(top["value"].GetValue().ToString());
            
            m_lTopRankList.Add(topRankData);
        }

        // Sorts by rank ascending, e.g. ranks 3, 1, 2 become 1, 2, 3; List.Sort is not stable, so
        // equal ranks may end up in either order.
        m_lTopRankList.Sort((A, B) =>
        {
            if (A.m_iRank > B.m_iRank)
            {
                return 1;
            }
            else if (A.m_iRank < B.m_iRank)
            {
                return -1;
            }

            return 0;
        });

        var myTopRankData = (JsonObjectCollection) data["myRanks"];

        // The own entry is updated in place rather than replaced, so any code holding
        // m_pMyTopRankData sees the new values.
        m_pMyTopRankData.m_iRank = int.Parse(myTopRankData["rank"].GetValue().ToString());
        m_pMyTopRankData.m_strName = myTopRankData["name"].GetValue().ToString();
        m_pMyTopRankData.m_iValue = int.Parse(myTopRankData["value"].GetValue().ToString());

    }

    /// <summary>
    /// These three lists are filled by CharacterManager.ParseCharacterData during login.
    /// </summary>
    public List<CharacterManager.CharacterOwn> m_lCharacterList; //보유 캐릭터 리스트
    public List<CharacterManager.CharacterOwn> m_lWaitCharacterList; //대기중인 캐릭터 리스트
    public List<CharacterManager.CharacterOwn> m_lExploreWaitList; // 대기 캐릭터 리스트

    public CharacterManager.CharacterOwn m_pSelectCharacter; //선택된 캐릭터

    public List<MissionManager.MissionData> m_pMissionList; //미션 리스트
    public int m_iMissionClearCnt; //미션 클리어 횟수
    public int m_iShelterUpgradeCnt; //대피소 업그레이드 횟수
    public int m_iTempLastCharacterSrl;

    private int m_iChannelType;

    private string m_strChannelId;
    private string m_strChannelEmail;
    private string m_strSrl;

    public int m_iLastCreateTime;
    public int m_iLastDesireTime;

    public int m_iLastQuestId;
    
    public int m_iGateHP;
    
    public int m_iPvPWin;
    public int m_iPvPLose;
    public int m_iPvPBP;
    
    public int m_iProtectTime;
    
    public bool m_isPvPMatch;
    public bool m_isPvPMatchAlram;

    public bool m_isEndExplore;
    public bool m_isExploreGetAdBox;

    public bool m_isLobbyRandomAdBox;
    public int m_iLastLobbyRandomAdBoxTs;
    
    public int m_iTodayLobbyAdCnt;
    public int m_iLastLobbyAdTs;

    public int m_iCreateGoldCount;//금생산시 생산 카운트
    
    public bool m_isSkipAdVideo;
    public bool m_isSkipAdFront;

    public bool m_isShowIgaworksPopup;

    /// <summary>
    /// Unsigned, like the parsed assetBundleVer, while the client version is a signed int.
    /// </summary>
    public uint m_iAssetBundleVer;
    public int m_iClientVer;
    
    public bool m_isClearTutorial;
    public bool m_isTutorialFirstClear;
    public bool m_isAllClear;
    public bool m_isClear;

    public string m_strTempNickName;
    
    public bool m_isLobbySceneRandomEventCheck;//로비에서 돌아간 여부 체크
    public int m_iRandomEventGold;
    public bool m_isGetDailyReward;
    public int m_iLastDailyRewardDay;

    public int m_iLevelUpFailCount;
    public int m_iLiveOpsPopUpIndex;

    public string m_strMappingId;
    public string m_strMappingPw;
    

    /// <summary>
    /// One row of the rank table: position, the ranked value and the player name.
    /// </summary>
    public class TopRankData
    {
        public int m_iRank;
        public int m_iValue;
        public string m_strName;
    }

    public List<TopRankData> m_lTopRankList;

    public TopRankData m_pMyTopRankData;
}
