/*
 * Opens a mission window that fills each grid cell with the player's mission at the same index.
 */
using UnityEngine;

public class LobbyScene_MissionPanel : MonoBehaviour
{
	public GameObject		m_pMissionGrid;

	private LobbyScene_Controller	m_pLobbyScene;

	public void OpenPanel()
	{
		m_pLobbyScene	=	GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();

		gameObject.SetActive( true );

		// Cell i reads mission i, so the list needs at least as many missions as there are cells.
		for( int i = 0; i < m_pMissionGrid.transform.childCount; ++i )
		{
			m_pMissionGrid.transform.GetChild( i ).GetComponent<LobbyScene_MissionContent>().Init( PlayerManager.GetInst().m_pMissionList[i] );
		}
	}

	public void ClosePanel()
	{
		// Needs OpenPanel first to set m_pLobbyScene.
		m_pLobbyScene.m_pBlackBG.SetActive( false );

		gameObject.SetActive( false );
	}
}
