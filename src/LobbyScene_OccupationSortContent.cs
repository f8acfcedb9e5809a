/*
 * Sort button: on click it passes its inspector-set sort type to the citizen list panel held by
 * the scene controller, then calls SortTypeBtn.
 */
using UnityEngine;

public class LobbyScene_OccupationSortContent : MonoBehaviour
{
    public LobbyScene_OccuaptionCitizenPanel.SortType m_eSortType;

    public void OnClick()
    {
        LobbyScene_OccuaptionCitizenPanel pPanel = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>()
            .m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>();
        pPanel.SetSortType( m_eSortType );
        pPanel.SortTypeBtn();
    }
}
