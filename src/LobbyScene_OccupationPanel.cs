/*
 * The occupation select panel: one LobbyScene_OccupationContent per occupation.
 */
using UnityEngine;

public class LobbyScene_OccupationPanel : MonoBehaviour
{
    /// <summary>The reward preview of an occupation not reached yet; LobbyScene_OccupationContent fills it.</summary>
    public GameObject m_pInvasionRewardBack;

    /// <summary>The map: its Nth child is the tile of the Nth occupation.</summary>
    public GameObject m_pOccupationMap;

    private LobbyScene_Controller m_pLobbyScene;

    public void OpenPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        // 보상 미리보기는 컨트롤러가 닫기 키에서 보는 그 오브젝트
        m_pInvasionRewardBack = m_pLobbyScene.m_pOccupationRewardBack;
        m_pInvasionRewardBack.SetActive(false);

        gameObject.SetActive(true);

        for (int i = 0; i < InvasionManager.GetInst().m_lOccupationDataList.Count; i++)
        {
            m_pOccupationMap.transform.GetChild(i).GetComponent<LobbyScene_OccupationContent>().InitContent(InvasionManager.GetInst().m_lOccupationDataList[i].m_iId);
        }
    }

    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }
}
