/*
 * The panel of the occupation selected in the occupation panel (InvasionManager's
 * m_pNowSelectOccupation): its name, what it holds, its defence and its rewards. From here the
 * player picks the group of citizens that goes to take it.
 */
using UnityEngine;

public class LobbyScene_OccupationInfoPanel : MonoBehaviour
{
    private LobbyScene_Controller m_pLobbyScene;

    public void OpenPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);

        InvasionManager.OccupationData pData = InvasionManager.GetInst().m_pNowSelectOccupation;
        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_NAME_" + pData.m_iId);
        transform.Find("Gold").GetComponent<UILabel>().text = pData.m_iGold.ToString();
        transform.Find("Fuel").GetComponent<UILabel>().text = pData.m_iFuel.ToString();
        transform.Find("Dp").GetComponent<UILabel>().text = "DP " + pData.m_iTotalDp;
        transform.Find("Ap").GetComponent<UILabel>().text = "AP " + pData.m_iAp;
        transform.Find("UnitCount").GetComponent<UILabel>().text = pData.m_iUnitCount.ToString();

        // 보상: 종류, 아이디, 값
        for (int i = 0; i < pData.m_aRewards.GetLength(0); i++)
        {
            transform.Find("Rewards").GetChild(i).GetComponent<LobbyScene_PvPRewardContent>().Init(pData.m_aRewards[i, 0], pData.m_aRewards[i, 1], pData.m_aRewards[i, 2]);
        }
    }

    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        m_pLobbyScene.OpenOccupationPanel();
    }

    /// <summary>The group button: closes the panel and opens the citizen list to pick the group.</summary>
    public void SelectCitizenBtn()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        m_pLobbyScene.OpenOccupationCitizenListPanelBtn();
    }
}
