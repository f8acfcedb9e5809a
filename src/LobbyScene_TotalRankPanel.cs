/*
 * Fills the top-ranking panel from PlayerManager's rank list and the player's own rank entry, and
 * handles the filter dropdown and closing. OpenPanel rebuilds the grid from scratch on each call,
 * so calling it again refreshes the panel.
 */
using UnityEngine;
using Resources2DDL;

public class LobbyScene_TotalRankPanel : MonoBehaviour {

    public UIGrid m_pTopRankGrid;
    public GameObject m_pRankInfoContent;

    /*
       패널 열기

       param 
           type - 1 pvp 파워 랭킹
                  2 전투력 랭킹

       return 

           None
    */
    public void OpenPanel(int type) {
        // Only type 1 rewrites the title labels. Any other value leaves the label texts as they
        // already are.
        if (type == 1) {
            transform.Find("NowFilterType").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("TOP_PVP_BATTLE_POINT");
            transform.Find("RankTypeLabel").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_BATTLE_POINT");
        }

        // The filter dropdown is hidden on each open so the panel never opens with it expanded.
        if (transform.Find("FilterTypeListPanel").gameObject.activeSelf)
            transform.Find("FilterTypeListPanel").gameObject.SetActive(false);

        for (int i = 0, count = m_pTopRankGrid.transform.childCount; i < count; ++i)
            DestroyImmediate(m_pTopRankGrid.transform.GetChild(0).gameObject);

        // Alternates the plain row backgrounds. It only flips for rows past the top three, so
        // ranks 1 to 6 get gold, silver, bronze, bg_1, bg_2, bg_1.
        bool rare = true;
        for (int i = 0; i < PlayerManager.GetInst().m_lTopRankList.Count; ++i) {
            GameObject rankInfo = NGUITools.AddChild(m_pTopRankGrid.gameObject, m_pRankInfoContent);
            rankInfo.transform.Find("Rank").GetComponent<UILabel>().text = PlayerManager.GetInst().m_lTopRankList[i].m_iRank.ToString();
            rankInfo.transform.Find("Name").GetComponent<UILabel>().text = PlayerManager.GetInst().m_lTopRankList[i].m_strName;
            rankInfo.transform.Find("Value").GetComponent<UILabel>().text = PlayerManager.GetInst().m_lTopRankList[i].m_iValue.ToString();

            // The medal sprite follows the stored rank value, not the list position, so two
            // entries that both have rank 1 both get gold.
            if (PlayerManager.GetInst().m_lTopRankList[i].m_iRank == 1)
                rankInfo.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_gold";
            else if (PlayerManager.GetInst().m_lTopRankList[i].m_iRank == 2)
                rankInfo.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_silver";
            else if (PlayerManager.GetInst().m_lTopRankList[i].m_iRank == 3)
                rankInfo.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_bronze";
            else {
                if (rare)
                    rankInfo.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_1";
                else
                    rankInfo.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_2";

                rare = !rare;
            }
        }

        m_pTopRankGrid.Reposition();

        // The player's own row sits outside the grid and is filled separately from
        // m_pMyTopRankData.
        transform.Find("MyRankInfo/Rank").GetComponent<UILabel>().text = PlayerManager.GetInst().m_pMyTopRankData.m_iRank.ToString();
        transform.Find("MyRankInfo/Name").GetComponent<UILabel>().text = PlayerManager.GetInst().m_pMyTopRankData.m_strName;
        transform.Find("MyRankInfo/Value").GetComponent<UILabel>().text = PlayerManager.GetInst().m_pMyTopRankData.m_iValue.ToString();
    }

    /*
       필터 종류 선택 버튼

       param 

           None

       return 

           None
    */
    public void SelectRankTypeBtn() {
        // Each press flips the dropdown, so a second press closes what the first one opened.
        if (transform.Find("FilterTypeListPanel").gameObject.activeSelf)
            transform.Find("FilterTypeListPanel").gameObject.SetActive(false);
        else
            transform.Find("FilterTypeListPanel").gameObject.SetActive(true);
    }

    /*
       패널 닫기

       param 

           None

       return 

           None
    */
    public void ClosePanel() {
        // The controller is looked up on each close, so closing works even if OpenPanel was never
        // called.
        LobbyScene_Controller pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
    }
}
