/*
 * Shows one market sale entry. Init fills the entry's image, name and a grid of reward lines from
 * the package's reward list, then StateUpdate works out whether the entry can be bought.
 * StateUpdate shows either the price or "Sold Out", along with the remaining-count and time
 * labels. Update calls StateUpdate about once a second, so limits and countdowns refresh while the
 * entry is visible. StateUpdate alone writes m_isBuy, which SelectPackage checks before asking the
 * scene's market panel to open the buy dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class LobbyScene_MarketPackageContent : MonoBehaviour
{
	private LobbyScene_MarketPanel m_pMarketPanel;
	private MarketManager.MarketSaleData m_pMarketSaleData;
	public UIGrid m_pPackageInfoGrid;
	public GameObject m_pPackageInfoContent;
	/// <summary>
	/// Whether the entry can be bought right now; StateUpdate recomputes it from scratch each time.
	/// </summary>
	private bool m_isBuy = false;
	private float m_fTimer = 0.0f;

	void Update ()
	{
		m_fTimer += Time.deltaTime;
		if(m_fTimer >= 1.0f)
		{
			// Resetting to zero rather than subtracting one drops the overshoot, so a 1.03 s total
			// starts the next count at 0, not 0.03. Init must have run before the first tick,
			// since StateUpdate reads the sale data it stores.
			m_fTimer = 0.0f;
			SecondUpdate();
		}
	}

	private void SecondUpdate()
	{
		StateUpdate();
	}

	public void Init(MarketManager.MarketSaleData marketSaleData, LobbyScene_MarketPanel panel)
	{
		m_pMarketPanel = panel;
		m_pMarketSaleData = marketSaleData;

		transform.Find("GradeBack").Find("Img").GetComponent<UISprite>().spriteName = m_pMarketSaleData.m_strImgName;
		transform.Find("GradeBack").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
		transform.Find("GradeBack").Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId);

		// The loop has no increment on purpose. DestroyImmediate removes child 0 at once and
		// lowers childCount, so the loop keeps deleting the first child until the grid is empty.
		for(int j = 0; j < m_pPackageInfoGrid.transform.childCount;)
		{
			Transform t = m_pPackageInfoGrid.transform.GetChild(0);
			DestroyImmediate(t.gameObject);
		}

		// Each reward becomes one label cloned from m_pPackageInfoContent, formatted as "<name> x
		// <amount>" with m_strRef parsed as an integer. A non-numeric m_strRef makes int.Parse
		// throw and stops Init partway through.
		List<RewardManager.RewardData> rewardDataList = RewardManager.GetInst().GetRewardPackgeComponent(m_pMarketSaleData.m_iRewardRefId);
		for(int i = 0; i < rewardDataList.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(m_pPackageInfoGrid.gameObject, m_pPackageInfoContent);
			if(rewardDataList[i].m_eType == RewardManager.Type.Gold)
			{
				obj.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NORMAL_GOODS") + " x " + int.Parse(rewardDataList[i].m_strRef);
			}
			else if(rewardDataList[i].m_eType == RewardManager.Type.Ruby)
			{
				obj.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SPECIAL_GOODS") + " x " + int.Parse(rewardDataList[i].m_strRef);
			}
			else if(rewardDataList[i].m_eType == RewardManager.Type.PayRuby)
			{
				obj.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SPECIAL_GOODS") + " x " + int.Parse(rewardDataList[i].m_strRef);
			}
			else if(rewardDataList[i].m_eType == RewardManager.Type.Gacha)
			{
				obj.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + rewardDataList[i].m_iRefId) + " x " + int.Parse(rewardDataList[i].m_strRef);
			}
			else if(rewardDataList[i].m_eType == RewardManager.Type.Item)
			{
				// Item names come from an ITEM_ key built from the ref id, and pet items get the
				// BOT text appended before the amount.
				string strName = LanguageManager.GetInst().GetText("ITEM_" + rewardDataList[i].m_iRefId);
				if(ItemManager.GetInst().GetItemData(rewardDataList[i].m_iRefId).m_iType == (int)ItemManager.ItemType.PET)
				{
					strName = strName + " " + LanguageManager.GetInst().GetText("BOT");
				}
				obj.GetComponent<UILabel>().text = strName + " x " + int.Parse(rewardDataList[i].m_strRef);
			}
			else if(rewardDataList[i].m_eType == RewardManager.Type.Fuel)
			{
				obj.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("FUEL") + " x " + int.Parse(rewardDataList[i].m_strRef);
			}
			else if(rewardDataList[i].m_eType == RewardManager.Type.Entity)
			{
				// For entity rewards only ref id 3 gets a formatted line: its m_strRef is read as
				// a number of seconds and shown in days. Every other id shows the literal
				// "default".
				if(rewardDataList[i].m_iRefId == 3)
				{
					obj.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_SHIELD") + " x " + SubUtill.GetStringDayBySecond(int.Parse(rewardDataList[i].m_strRef));
				}
				else
				{
					obj.GetComponent<UILabel>().text = "default";
				}
			}
			else
			{
				obj.GetComponent<UILabel>().text = "default";
			}
		}
        // Reposition lays out the new labels, then StateUpdate sets the price and limits so the
        // entry is correct before the first timer tick.
        m_pPackageInfoGrid.Reposition();

        StateUpdate();
	}

	private void StateUpdate()
	{
		// Each pass starts from buyable with both labels hidden, and the branches below can only
		// show a label or clear the flag, so no earlier state carries over.
		m_isBuy = true;
		transform.Find("RemainCnt").gameObject.SetActive(false);
		transform.Find("RemainTime").gameObject.SetActive(false);

		if(m_pMarketSaleData.m_iTimeType == (int)MarketManager.TimeType.Cnt)
		{
			// A maximum of zero skips the count check, so no count limit applies. In this Cnt
			// branch a used-up count leaves the label hidden, while the All and Day branches show
			// EXIT instead.
			if(m_pMarketSaleData.m_iMaxBuyCnt != 0)
			{
				if(m_pMarketSaleData.m_iNowBuyCnt < m_pMarketSaleData.m_iMaxBuyCnt)
				{
					transform.Find("RemainCnt").gameObject.SetActive(true);
					transform.Find("RemainCnt").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " " + m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iMaxBuyCnt;
				}
				else
				{
					m_isBuy = false;
				}
			}
		}
		else if(m_pMarketSaleData.m_iTimeType == (int)MarketManager.TimeType.All)
		{
			if(m_pMarketSaleData.m_iMaxBuyCnt != 0)
			{
				if(m_pMarketSaleData.m_iNowBuyCnt < m_pMarketSaleData.m_iMaxBuyCnt)
				{
					transform.Find("RemainCnt").gameObject.SetActive(true);
					transform.Find("RemainCnt").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " " + m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iMaxBuyCnt;
				}
				else
				{
					transform.Find("RemainCnt").gameObject.SetActive(true);
					transform.Find("RemainCnt").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXIT");
					m_isBuy = false;
				}
			}

			// The deadline m_iTimeValue is compared with server time, and the countdown shown is
			// their difference, e.g. 5000 − 4400 = 600 seconds. Once server time passes it, the
			// entry cannot be bought and shows EXIT.
			if(m_pMarketSaleData.m_iTimeValue >= SubUtill.GetServerTime())
			{
				transform.Find("RemainTime").gameObject.SetActive(true);
				transform.Find("RemainTime/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_REMAIN_TIME");
				transform.Find("RemainTime/Time").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond(m_pMarketSaleData.m_iTimeValue - SubUtill.GetServerTime()) + " " + LanguageManager.GetInst().GetText("PVP_REMAIN_TIME");
			}
			else
			{
				m_isBuy = false;
				transform.Find("RemainTime").gameObject.SetActive(true);
				transform.Find("RemainTime/Time").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXIT");
			}
		}
		else if(m_pMarketSaleData.m_iTimeType == (int)MarketManager.TimeType.Day)
		{
			if(m_pMarketSaleData.m_iMaxBuyCnt != 0)
			{
				if(m_pMarketSaleData.m_iNowBuyCnt < m_pMarketSaleData.m_iMaxBuyCnt)
				{
					transform.Find("RemainCnt").gameObject.SetActive(true);
					transform.Find("RemainCnt").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " " + m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iMaxBuyCnt;
				}
				else
				{
					transform.Find("RemainCnt").gameObject.SetActive(true);
					transform.Find("RemainCnt").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXIT");
					m_isBuy = false;
				}
			}

			// The entry cannot be bought while server time is at or before m_iTimeValue +
			// m_iRefreshTs. For example, 1000 + 86400 = 87400 against a server time of 50000
			// blocks the purchase and shows a renew countdown of 37400 seconds. After that point
			// the time label stays hidden and only the count limit applies.
			if(m_pMarketSaleData.m_iTimeValue + m_pMarketSaleData.m_iRefreshTs >= SubUtill.GetServerTime())
			{
				m_isBuy = false;
				transform.Find("RemainTime").gameObject.SetActive(true);
				transform.Find("RemainTime/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_RENEW_TIME");
				transform.Find("RemainTime/Time").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond((m_pMarketSaleData.m_iTimeValue + m_pMarketSaleData.m_iRefreshTs) - SubUtill.GetServerTime()) + " " + LanguageManager.GetInst().GetText("PVP_REMAIN_TIME");
			}
		}

		transform.Find("GradeBack").Find("InAppPrice").gameObject.SetActive(false);
		transform.Find("GradeBack").Find("RubyPrice").gameObject.SetActive(false);
		
		if(m_isBuy)
		{
			if(m_pMarketSaleData.m_iBuyType == (int)MarketManager.BuyType.InApp)
			{
				transform.Find("GradeBack").Find("InAppPrice").gameObject.SetActive(true);
				// In-app prices go through LanguageManager as a text key, while ruby prices are
				// shown as the raw string.
				transform.Find("GradeBack").Find("InAppPrice").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText(m_pMarketSaleData.m_strPrice);
			}
			else
			{
				transform.Find("GradeBack").Find("RubyPrice").gameObject.SetActive(true);
				transform.Find("GradeBack").Find("RubyPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
			}
		}
		else
		{
			// When the entry cannot be bought, the in-app price label is reused to show "Sold
			// Out".
			transform.Find("GradeBack").Find("InAppPrice").gameObject.SetActive(true);
			transform.Find("GradeBack").Find("InAppPrice").GetComponent<UILabel>().text = "Sold Out";
		}
	}

    public void SelectPackage()
    {
		if(m_isBuy)
		{
			// The entry can sit in either the lobby or the play scene. Whichever controller is on
			// SceneController supplies the market panel that opens the buy dialog for this sale
			// data.
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
			{
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel(m_pMarketSaleData);
			}
			else if(GameObject.Find ("SceneController").GetComponent<PlayScene_Controller>() != null)
			{
				GameObject.Find ("SceneController").GetComponent<PlayScene_Controller>().m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel(m_pMarketSaleData);
			}
		}
    }
}
