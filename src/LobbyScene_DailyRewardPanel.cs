/*
 * Fills a fixed grid of reward slots from the daily reward list and marks at most one slot as
 * today's. On close it hides the panel and reopens the settings panel if the panel was opened from
 * there.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyScene_DailyRewardPanel : MonoBehaviour
{
	public GameObject m_pDailyRewardGrid = null;

	// Object Controller
	LobbyScene_Controller m_pLobbyScene = null;
	
	bool m_isSettingOpen = false;

	public void OpenPanel( bool isSettingOpen )
	{
		m_pLobbyScene = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();

		m_isSettingOpen = isSettingOpen;
		gameObject.SetActive( true );

		for( int i = 0; i < RewardManager.GetInst().m_lDailyRewardDataList.Count; i++ )
		{
			bool isGetTody = false;

			// The pending-reward flag is cleared at the first slot whose day matches the last
			// reward day, so only that slot is marked and a later reopen marks none. The grid
			// needs a child i for every reward entry.
			if( PlayerManager.GetInst().m_isGetDailyReward == true && RewardManager.GetInst().m_lDailyRewardDataList[i].m_iDay == PlayerManager.GetInst().m_iLastDailyRewardDay )
			{
				isGetTody = true;
				PlayerManager.GetInst().m_isGetDailyReward = false;
			}

			m_pDailyRewardGrid.transform.GetChild( i ).GetComponent<LobbyScene_DailyRewardContent>().Init( RewardManager.GetInst().m_lDailyRewardDataList[i], isGetTody );
		}
	}

	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive( false );
		gameObject.SetActive( false );

		if( m_isSettingOpen == true )
		{
			m_pLobbyScene.OpenSettingPanel();
		}
	}
}
