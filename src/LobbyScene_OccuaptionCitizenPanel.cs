/*
 * The list of citizens to pick from for an occupation (invasion): the player's group info on top
 * and the citizen cards (LobbyScene_OccuaptionCitizenContent) below, sorted by the chosen sort type.
 */
using UnityEngine;

public class LobbyScene_OccuaptionCitizenPanel : MonoBehaviour
{
    public enum SortType
    {
    }

    public enum PanelState
    {
        Normal,
    }

    PanelState m_ePanelState;
    SortType m_eSortType;

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    public void OpenPanel(PanelState state)
    {
        throw new System.NotImplementedException();
    }

    public void ClosePanel()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Closes the list without leaving the occupation flow (a citizen was picked).</summary>
    public void OnlyClosePanel()
    {
        throw new System.NotImplementedException();
    }

    public void SetSortType(SortType sortType)
    {
        m_eSortType = sortType;
        UpdateCitizenList();
    }

    /// <summary>Opens or closes the sort type list.</summary>
    public void SortTypeBtn()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateCitizenList()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateMyGroupInfo()
    {
        throw new System.NotImplementedException();
    }
}
