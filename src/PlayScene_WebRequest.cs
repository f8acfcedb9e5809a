using UnityEngine;
using System.Collections.Generic;
using ChemiJson;
using Resources2DDL;

public class PlayScene_WebRequest : MonoBehaviour {
	
	public PlayScene_Controller m_pPlayScene;

	public void ExploreExit()
	{
		if(m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp != 0)
		{
			AnalyticsManager.GetInst().FirstExploreArriveEnd();
		}
		else
		{
			AnalyticsManager.GetInst().FirstExploreDeadEnd();
			AnalyticsManager.GetInst().CharacterDead(MapManager.GetInst().GetNowSelectMap().m_iId,m_pPlayScene.GetNowStageNum());
		}
		AnalyticsManager.GetInst().ExploreTimeCheck((int)m_pPlayScene.m_fGameTimer);
		AnalyticsManager.GetInst().ExploreEndGetGold(m_pPlayScene.m_iGetGold);
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data.Add ("characterSrl", m_pPlayScene.m_pChar.m_pCharacterOwn.m_iId);
		data.Add ("hp", m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp);
		data.Add ("rp", (int)m_pPlayScene.m_pChar.GetRp());
		data.Add ("exp", m_pPlayScene.m_iGetExp);
		data.Add ("isWatchableAd", m_pPlayScene.m_isGetAdBox);
		if(m_pPlayScene.m_iGetRuby != 0)
			data.Add ("pickupRuby", m_pPlayScene.m_iGetRuby);
		if(m_pPlayScene.m_iGetGold != 0)
			data.Add ("pickupGold", m_pPlayScene.m_iGetGold);
		if(!MapManager.GetInst().GetNowSelectMap().m_isClear)
			data.Add ("isClear", m_pPlayScene.GetClear());
		if(m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp != 0)
		{
			List<object> pickupCharList = new List<object>();
			for(int i = 0; i < m_pPlayScene.m_lGetCharacterList.Count; i++)
			{
				Dictionary<string, object> temp = new Dictionary<string, object> ();
				CharacterManager.TempCharacterOwn charInfo = m_pPlayScene.m_lGetCharacterList[i].m_pTempCharacterOwn;
				temp.Add ("name", charInfo.m_pData.m_strName);
				temp.Add ("grade", charInfo.m_pData.m_iGrade);
				temp.Add ("rareType", charInfo.m_pData.m_iRareType);
				temp.Add ("sexType", charInfo.m_pData.m_iSexType);
				temp.Add ("skinColorId", charInfo.m_pData.m_iSkinColorId);
				temp.Add ("hairId", charInfo.m_pData.m_iHairId);
				temp.Add ("faceId", charInfo.m_pData.m_iFaceId);
				temp.Add ("jobId", charInfo.m_pData.m_iJobId);
				temp.Add ("pollutionLevel", charInfo.m_pData.m_iStartPollutionLevel);
				for(int j = 0; j < charInfo.m_lEquipItem.Count; j ++)
				{
					// 아이템 타입
					if(ItemManager.GetInst().GetItemData(charInfo.m_lEquipItem[j].m_iId).m_iType == 2)
					{
						temp.Add("itemSuitId", charInfo.m_lEquipItem[j].m_iId);
					}
					if(ItemManager.GetInst().GetItemData(charInfo.m_lEquipItem[j].m_iId).m_iType == 3)
					{
						temp.Add("itemMaskId", charInfo.m_lEquipItem[j].m_iId);
					}
				}
				pickupCharList.Add(temp);
			}
			if(pickupCharList.Count != 0)
				data.Add ("pickupCharacters", pickupCharList);
			
			List<object> pickupItemList = new List<object>();
			foreach(KeyValuePair<int, int> Item in m_pPlayScene.m_dGetItemList)
			{
				Dictionary<string, object> temp = new Dictionary<string, object> ();
				temp.Add ("itemId", Item.Key);
				temp.Add ("cnt", Item.Value);
				pickupItemList.Add(temp);
			}
			if(pickupItemList.Count != 0)
				data.Add ("pickupItems", pickupItemList);
			if(m_pPlayScene.m_lKillMonsterList.Count != 0)
				data.Add ("killMonsterIds", m_pPlayScene.m_lKillMonsterList);
		}
		WebServer.Instance.StartWebRequest("explore/exit", data, true, WebServer.RequestData.Type.Play);
	}	
	public void ExploreExitComplete()
	{
		SoundManager.Instance.Stop("uw_snd_heartbeat");
		if(PlayerManager.GetInst().m_isAllClear)
		{
			AutoFade.LoadLevel("EndingScene");
		}
		else
		{
			AutoFade.LoadLevel("LobbyScene");
		}
	}
	public void ExploreExitFail(int failType)
	{
		string content = SubUtill.GetApiCode("explore/exit") + "\n" +LanguageManager.GetInst().GetText("EXPLORE_EXIT_ERROR_" + failType);
		m_pPlayScene.OpenOkPanel(content,UI_Ok.State.Normal);
	}


	public void ExploreResurrection()
	{
		AnalyticsManager.GetInst().CharacterRevival(MapManager.GetInst().GetNowSelectMap().m_iId,m_pPlayScene.GetNowStageNum());
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data.Add ("characterSrl", m_pPlayScene.m_pChar.m_pCharacterOwn.m_iId);
		data.Add ("stageId", m_pPlayScene.GetNowStage().m_iId);
		WebServer.Instance.StartWebRequest("explore/resurrection", data, true, WebServer.RequestData.Type.Play);
	}
	public void ExploreResurrectionComplete()
	{
		m_pPlayScene.m_pResultPanel.SetActive(false);
		m_pPlayScene.m_pChar.StartRevival(m_pPlayScene.m_pChar.GetMaxHp (), m_pPlayScene.m_pChar.GetMaxRp ());
	}
	public void ExploreResurrectionFail(int failType)
	{
		string content = SubUtill.GetApiCode("explore/resurrection") + "\n" + failType;
		m_pPlayScene.OpenOkPanel(content,UI_Ok.State.Normal);
	}
	
	
	public void MarketBuy(int marketId)
	{
		AnalyticsManager.GetInst().MarketBuy(marketId);
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data.Add ("id", marketId);
		WebServer.Instance.StartWebRequest("lobby/buyMarketSale", data, true, WebServer.RequestData.Type.Play);		
	}
	public void MarketBuy(int marketId, string verify)
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data.Add ("id", marketId);
		data.Add ("inAppPaidObj", verify);
		int platformNum = 0;
#if UNITY_ANDROID
		platformNum = 1;
#elif UNITY_IOS
		platformNum = 2;
#endif		
		data.Add ("platformType", platformNum);
		WebServer.Instance.StartWebRequest("lobby/buyMarketSale", data, true, WebServer.RequestData.Type.Play);		
	}
	
	public void MarketBuyComplete(int marketId, bool isInApp)
	{
		MarketManager.MarketSaleData saleData = MarketManager.GetInst().GetMarketSaleData(marketId);
		if(isInApp)
		{
			InAppManager.Instance.ConfirmPendingPurchase(saleData.m_strInAppName);
		}
		m_pPlayScene.CloseMarketPanel();
		LobbyScene_RewardResultPanel.BoxType boxType = LobbyScene_RewardResultPanel.BoxType.Default;
		if(saleData.m_iRewardType == 4) // 스타터 패키지
		{
			if(saleData.m_iRewardRefId == 1)
			{
				boxType = LobbyScene_RewardResultPanel.BoxType.Starter1;
			}
			else
			{
				boxType = LobbyScene_RewardResultPanel.BoxType.Starter2;
			}
		}
		else if(saleData.m_iRewardType == 5)
		{
			if(saleData.m_iGrade == 1)
			{
				boxType = LobbyScene_RewardResultPanel.BoxType.Normal;
			}
			else if(saleData.m_iGrade == 2)
			{
				boxType = LobbyScene_RewardResultPanel.BoxType.Rare;
			}
			else
			{
				boxType = LobbyScene_RewardResultPanel.BoxType.Uniq;
			}
		}
		else if(saleData.m_iRewardType == 1)
		{
			boxType = LobbyScene_RewardResultPanel.BoxType.Gold;		
		}
		else if(saleData.m_iRewardType == 2)
		{
			boxType = LobbyScene_RewardResultPanel.BoxType.Ruby;
		}

		// 최신화
		m_pPlayScene.m_pResultPanel.transform.Find("NowGoods/GoldLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetGold().ToString();
		m_pPlayScene.m_pResultPanel.transform.Find("NowGoods/RubyLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetRuby().ToString();
		m_pPlayScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.PlayMarket, boxType);
		
	}
	public void MarketBuyFail(int failType)
	{
		string content = SubUtill.GetApiCode("lobby/buyMarketSale") + "\n" + LanguageManager.GetInst().GetText("MARKET_BUY_ERROR_" + failType);
		m_pPlayScene.OpenOkPanel(content, UI_Ok.State.Normal);
	}
	
	
	public void ClearTutorial(bool isSkip)
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data.Add ("tutorialProcType", isSkip ? 1 : 2);
		WebServer.Instance.StartWebRequest("user/updateTutorialProcType", data, true, WebServer.RequestData.Type.Play);		
	}
	public void ClearTutorialComplete()
	{
		TutorialManager.Instance.SkipTutorial();
	}
	public void ClearTutorialFail(int failType)
	{
		string content = SubUtill.GetApiCode("user/updateTutorialProcType") +"\n" + failType;
		m_pPlayScene.OpenOkPanel(content, UI_Ok.State.Normal);
	}
}
