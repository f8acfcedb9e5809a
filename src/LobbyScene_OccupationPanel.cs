/*
 * The occupation select panel: one LobbyScene_OccupationContent per occupation.
 */
using UnityEngine;

public class LobbyScene_OccupationPanel : MonoBehaviour
{
    /// <summary>The reward preview of an occupation not reached yet; LobbyScene_OccupationContent fills it.</summary>
    public GameObject m_pInvasionRewardBack;

    public void OpenPanel()
    {
        throw new System.NotImplementedException();
    }

    public void ClosePanel()
    {
        throw new System.NotImplementedException();
    }
}
