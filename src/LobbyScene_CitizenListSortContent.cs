/*
 * A click hands this button's sort type to the citizen list panel found through the scene
 * controller, then calls SortTypeBtn.
 */
using UnityEngine;

public class LobbyScene_CitizenListSortContent : MonoBehaviour
{	
    public LobbyScene_CitizenListPanel.SortType m_eSortType;

	public void OnClick()
    {
        LobbyScene_CitizenListPanel cScript = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>();
        cScript.SetSortType(m_eSortType);
        cScript.SortTypeBtn();
    }
}
