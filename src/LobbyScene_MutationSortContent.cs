/*
 * Sort button that passes its own m_eSortType to the mutation list panel and re-sorts it.
 */
using UnityEngine;

public class LobbyScene_MutationSortContent : MonoBehaviour
{
    public LobbyScene_MutationListPanel.SortType m_eSortType;

    public void OnClick()
    {
        LobbyScene_MutationListPanel _pMutationListPanel = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>();
        _pMutationListPanel.SetSortType(m_eSortType);
        _pMutationListPanel.SortTypeBtn();
    }
}
