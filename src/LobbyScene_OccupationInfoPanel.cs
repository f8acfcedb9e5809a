/*
 * The panel of the occupation selected in the occupation panel (InvasionManager's
 * m_pNowSelectOccupation).
 */
using UnityEngine;

public class LobbyScene_OccupationInfoPanel : MonoBehaviour
{
    public void OpenPanel()
    {
        throw new System.NotImplementedException();
    }

    public void ClosePanel()
    {
        throw new System.NotImplementedException();
    }
}
