using UnityEngine;
using System.Collections.Generic;
using ChemiJson;
using GameDataEditor;
using IgaworksUnityAOS;

public class MarketManager {//싱글톤
    /// <summary>
    /// How a sale is limited in time (MarketSaleData.m_iTimeType): Cnt only by buy count, All
    /// until m_iTimeValue, Day again m_iTimeValue seconds after the last refresh.
    /// </summary>
    public enum TimeType
    {
        Cnt = 1,
        All = 2,
        Day = 3,
    }

    /// <summary>
    /// How a sale is paid (MarketSaleData.m_iBuyType); 2 is ruby and 3 gold.
    /// </summary>
    public enum BuyType
    {
        InApp = 1,
    }

    public class MarketSaleData{
        public int m_iId; //상품 id
        public int m_iGrade; //등장 등급
        public string m_strInAppName; //상품 이름
        public int m_iRewardType; //유물, 함재기, 재화, 로봇, 아이템
            //유물, 함재기, 로봇, 아이템 : 무료, 유료루비(부분 유료 아님), 골드.
            //재화 : 무료, 유료, 골드
        public int m_iRewardRefId; //보상 ref 아이디
        public int m_iRewardRef; //reward type = gold 일 때만 사용함. 갯수.
        public int m_iBuyType; //판매 타입 (광고, 유료루비, 골드)
        public string m_strPrice; //필요한 돈 관련 ref
        public int m_iJpPrice; // 가격 리스트
        public bool m_isConsumable;
        public int m_iTimeType; //시간 타입
        public int m_iTimeValue; // 시간 값
        public int m_iMaxBuyCnt; //최대 구매 횟수
        public int m_iNowBuyCnt; // 현재 구매 횟수
        public int m_iRefreshTs; //초기화 시간
        public string m_strImgName; //이미지 이름
        public bool m_isHot; //핫한 항목인지.
        public int m_iBouns; //보너스 퍼센트
        public bool m_isActive; //퍼블리싱 ㅇㅇㅇ
    }

    private static MarketManager m_pInst;

    public List<MarketSaleData> m_lMarketSaleDataList;
    public List<MarketSaleData> m_lRenewMarketSaleData; //리뉴얼 숨.

    public MarketManager()
    {
        this.m_lMarketSaleDataList = new List<MarketSaleData>();
        this.m_lRenewMarketSaleData = new List<MarketSaleData>();
    }

    public static MarketManager GetInst()
    {
        if(m_pInst == null) m_pInst = new MarketManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public MarketSaleData GetMarketSaleData(int id)
    {
        for(int i=0; i<m_lMarketSaleDataList.Count; i++)
        {
            if(m_lMarketSaleDataList[i].m_iId == id)
            {
                return m_lMarketSaleDataList[i];
            }
        }
        return null;
    }

    //무료 : ref, 유료 : pay
    public void ParseMarketBuy(JsonObjectCollection data, int productId)
    {
        //비용처리
        if(GetMarketSaleData(productId).m_iBuyType == 2) //유료
        {
            int value = int.Parse(GetMarketSaleData(productId).m_strPrice);
            int remainValue = PlayerManager.GetInst().GetFreeRuby() - value;

            if(remainValue >= 0)
            {
                //무료 루비에서 까기
                PlayerManager.GetInst().SetRuby(PlayerManager.GetInst().GetFreeRuby() - value);
            }
            else
            {
                //무료 루비 초기화 후, 유료 루비 나머지 남은 값 처리
                PlayerManager.GetInst().SetRuby(0);
                PlayerManager.GetInst().SetPayRuby(PlayerManager.GetInst().GetPayRuby() + remainValue);
            }
        }
        else if(GetMarketSaleData(productId).m_iBuyType == 3) //무료(골드)
        {
            PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() - int.Parse(GetMarketSaleData(productId).m_strPrice));
        }

        if(data["changed"] != null)
        {
            JsonObjectCollection changed = (JsonObjectCollection)data["changed"];
            if(changed["cnt"] != null)
            {
                //리셋 횟수 처리
                GetMarketSaleData(productId).m_iNowBuyCnt = int.Parse(changed["cnt"].GetValue().ToString());
            }
            if(changed["regTs"] != null)
            {
                //리셋 타이머 처리
                GetMarketSaleData(productId).m_iRefreshTs = int.Parse(changed["regTs"].GetValue().ToString());
            }
        }
    }
}
