/*
 * Labels a map theme with the text for key MAP_THEMA_NAME_<m_iMapThemaId>.
 */
using UnityEngine;

public class LobbyScene_MapThemaContent : MonoBehaviour
{
    public int m_iMapThemaId;

    public void InitContent()
    {
        transform.Find("NameBack/Name").GetComponent<UILabel>().text = 
            LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + m_iMapThemaId);
    }
}
