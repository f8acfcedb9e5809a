/*
 * Holds map, theme and unlock condition definitions, and applies the server's unlock and clear
 * state to map entries in place. Maps form a chain through m_iNextId, and GetLastOpenMapData walks
 * it from map 100 to the last unlocked link. Unlock conditions compare floor, shelter upgrade and
 * mission counts from other managers. The selected map is kept for screens that read it later.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class MapManager {//싱글톤
    public class MapData{
         public int m_iId;
         public int m_iNextId;
         public string m_strName;
         
         public bool m_isActive;

         public bool m_isLock;
         public bool m_isClear;

         public int[] m_aUnlockCondition; //해금 조건 (개발자 모드용)
         public int m_iUnlockGold; //해금 비용 => 사용 안함..;;

         //[화면 출력]
         public bool m_isDefault; //초기 버튼.
         public int m_iLevel;

         public int[] m_aStageData; //실제 데이터.
         public int m_iAdBoxRate;

         //보스 출현
         public int m_iBossRate;
         public int m_iBossId;
         public int m_iBossClearGachaId;

         //첫 클리어
         public int[,] m_aFirstClearItemCntRate; //0~2:등급, cnt, 비율
         public int[,] m_aFirstClearItemSetRate; //0~2:비율, 0~2:등급, set

         //재 클리어
         public int[,] m_aSecondClearItemCntRate;  //0~2:등급, cnt, 비율
         public int[,] m_aSecondClearItemSetRate;  //0~2:비율, 0~2:등급, set
     }

     public class ThemaData{
        public int m_iId;
        public string m_strName;
        public int[] m_aItemBoxIds;
        public int[] m_aBuffBoxIds;
     }

     public class UnlockConditionData{
        public int m_iId;
        public int m_iType;
        public int m_iRefId;
        public int m_iRef;
     }

    private static MapManager m_pInst;

    public List<MapData> m_lMapDataList;
    public List<ThemaData> m_lThemaDataList;

    /// <summary>
    /// Condition rows that MapData.m_aUnlockCondition refers to by id.
    /// </summary>
    public List<UnlockConditionData> m_lUnlockConditionDataList;

    //맵까지 진행한 최대 (결과 연출)
    public int m_iLastOpenMapId;
    
    //2017/3/1
    //선택한 맵 => 상점까지 됨.... ㅠㅠㅠㅠㅠㅠㅠㅠㅠㅠㅠ
    private MapData m_pNowSelectMap;

    // Use this for initialization
    public MapManager () {
        this.m_lMapDataList = new List<MapData>();
        this.m_lThemaDataList = new List<ThemaData>();
        this.m_lUnlockConditionDataList = new List<UnlockConditionData>();
    }
	
	public static MapManager GetInst ()
     {
        if(null == m_pInst) m_pInst = new MapManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }
    public MapData GetMapData(int id)
    {
        for(int i = 0; i < m_lMapDataList.Count; i++)
        {
            if(m_lMapDataList[i].m_iId == id)
            {
                return m_lMapDataList[i];
            }
        }

        return null;
    }

    public ThemaData GetMapThemaData(int id)
    {
        for(int i = 0; i < m_lThemaDataList.Count; i++)
        {
            if(m_lThemaDataList[i].m_iId == id) return m_lThemaDataList[i];
        }
        return null;
    }

    public UnlockConditionData GetUnlockConditionData(int id)
    {
        for(int i=0; i<m_lUnlockConditionDataList.Count; i++)
        {
            if(m_lUnlockConditionDataList[i].m_iId == id) return m_lUnlockConditionDataList[i];
        }
        return null;
    }

    //개발자 모드, 공장 구멍 갯수, 숙소 업그레이드했는지, 미션을 깼는지
    public bool IsUnlockConditionCheck(MapData mapData)
    {
        // Every listed condition must pass; an empty list gives 0 equal to 0 and so true.
        int nowClearCount = 0;
        for(int i=0; i<mapData.m_aUnlockCondition.Length; i++)
        {
            if(ConditionCheck(mapData.m_aUnlockCondition[i])) 
            {
                nowClearCount++;
            }
        }

        return (nowClearCount == mapData.m_aUnlockCondition.Length) ? true : false;
    }

    /// <summary>
    /// Type 1 compares the unlocked floor count of m_iRefId, type 2 the shelter upgrade count and
    /// type 3 the mission clear count against m_iRef; any other type is false. Example: type 2 with
    /// m_iRef 3 and two upgrades gives false.
    /// </summary>
    public bool ConditionCheck(int id)
    {
        UnlockConditionData unlockCondition = GetUnlockConditionData(id);

        if(unlockCondition.m_iType == 1)
        {
            if(RoomManager.GetInst().GetFloorUnlockCount(unlockCondition.m_iRefId) >= unlockCondition.m_iRef)
            {
                return true;
            }
        }
        else if(unlockCondition.m_iType == 2)
        {
            if(PlayerManager.GetInst().m_iShelterUpgradeCnt >= unlockCondition.m_iRef)
            {
                return true;
            }
        }
        else if(unlockCondition.m_iType == 3)
        {
            if(PlayerManager.GetInst().m_iMissionClearCnt >= unlockCondition.m_iRef)
            {
                return true;
            }
        }

        return false;
    }

    public MapData GetLastOpenMapData()
    {
        return GetNextMapData(GetMapData(100));
    }

    /// <summary>
    /// Recurses while the next map exists, is unlocked and m_iNextId is not 0. Example: 100 to an
    /// unlocked 101 to a locked 102 returns 101.
    /// </summary>
    private MapData GetNextMapData(MapData mapData)
    {
        MapData nextMapData = GetMapData(mapData.m_iNextId);

        //깬것(미오픈) 또는 다음이 0 일때
        if(nextMapData == null || nextMapData.m_isLock || mapData.m_iNextId == 0) return mapData;

        return GetNextMapData(nextMapData);
    }

    /// <summary>
    /// Every listed map is unlocked and gets its clear flag, and each mapId must exist in the
    /// table; bool.Parse accepts True or false in any letter case.
    /// </summary>
    public void ParseMapData(JsonArrayCollection datas)
    {
        for(int i=0; i<datas.Count; i++)
        {
            JsonObjectCollection md = (JsonObjectCollection)datas[i];

            int mapId = int.Parse(md["mapId"].GetValue().ToString());
            MapData mapData = GetMapData(mapId);
            mapData.m_isLock = false;
            mapData.m_isClear = bool.Parse(md["isClear"].GetValue().ToString());
        }
    }

    /////////////////////////////////////////stage///////////////////////////////////////
    public void ParseUnlockMapData(Dictionary<string, object> request)
    {
        // After unlocking, the achievement is reported at 100 percent whenever no map is still
        // locked, so it is sent again on every later call.
        GetMapData(int.Parse(request["mapId"].ToString())).m_isLock = false;

        //모든 스테이지를 깼느지 체크.
        bool isAllStageClear = true;
        for(int i=0; i<m_lMapDataList.Count; i++)
        {
            if(m_lMapDataList[i].m_isLock)
            {
                isAllStageClear = false;
                break;   
            }
        }

        //업적달성, [2]stage 최종보스 해금(MAXSTAGE)
        if(isAllStageClear) SocialManager.GetInst().ReportProgress("Achievement_8", 100.0f, null);	
    }

    /////////////////////////맵 스테이지용(현재 선택한맵, 나가기 버튼같은 것은 여기 있으니 저기는 클릭만하면 됨.)///////////////////////
    //현재 선택한 맵.
    


    public void SetNowSelectMap(int id)
    {
        // Reset first, so an unknown id leaves the selection null.
        m_pNowSelectMap = null;

        for(int i=0; i<m_lMapDataList.Count; i++)
        {
            if(m_lMapDataList[i].m_iId == id)
            {
                m_pNowSelectMap = m_lMapDataList[i];
                break;
            }
        }
    }

    /// <summary>
    /// May return null when nothing, or an unknown id, was selected.
    /// </summary>
    public MapData GetNowSelectMap()
    {
        return m_pNowSelectMap;
    }
}
