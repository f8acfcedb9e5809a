/*
 * Drives one row of the mission list. Init shows the mission text, map name and progress bar, plus
 * either a close or a complete button, and sets the reward icon for gold rewards. OnClickComplete
 * claims a finished mission: locally while the tutorial runs, or through a web request otherwise.
 * ChangeMission opens the confirmation or shortage dialog for swapping the mission.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class LobbyScene_MissionContent : MonoBehaviour 
{
    /// <summary>
    /// Set by Init; OnClickComplete also reads this field on the other rows to match them by m_iId.
    /// </summary>
    [HideInInspector]
	public MissionManager.MissionData m_pMissionData;

	public void Init(MissionManager.MissionData data)
	{
		m_pMissionData = data;

		transform.Find("MissionName").GetComponent<UILabel>().text = MissionManager.GetInst().GetMissionText(m_pMissionData);
        string place = string.Empty;
        // With a quest id of zero, the place label is set to an empty string.
        if(m_pMissionData.m_iQuestId != 0)
        {
            place = LanguageManager.GetInst().GetText("MAP_" + m_pMissionData.m_iQuestId);
        }
        transform.Find("Place").GetComponent<UILabel>().text = place;
		// The slider takes progress as a fraction, e.g. 3 of 10 gives 0.3. The same comparison
		// then picks either the progress text with the close button or the COMPLETE text with the
		// complete button.
		transform.Find("ProgressBar/Progress").GetComponent<UISlider>().value = ((float)m_pMissionData.m_iProgress) / ((float)m_pMissionData.m_iMissionRef);
		if(m_pMissionData.m_iProgress < m_pMissionData.m_iMissionRef) 
		{
			transform.Find("ProgressBar/Label").GetComponent<UILabel>().text = MissionManager.GetInst().GetMissionProgressText(m_pMissionData);
			transform.Find("CloseBtn").gameObject.SetActive(true);
			transform.Find("CompleteBtn").gameObject.SetActive(false);
		}
		else
		{
			transform.Find("ProgressBar/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("COMPLETE");
			transform.Find("CloseBtn").gameObject.SetActive(false);
			transform.Find("CompleteBtn").gameObject.SetActive(true);
		}

        // Only gold rewards set the icons and amounts; other reward types leave the prefab's
        // sprites and labels as they are.
        switch(m_pMissionData.m_eRewardType)
        {
			case RewardManager.Type.Gold:
	            {
	                transform.Find("Reward").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
					transform.Find("Reward/Label").GetComponent<UILabel>().text = m_pMissionData.m_iRewardRef.ToString();
					transform.Find("CompleteBtn/Reward").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
					transform.Find("CompleteBtn/Reward/Label").GetComponent<UILabel>().text = m_pMissionData.m_iRewardRef.ToString();
	            }
	            break;
        }
	}

    public void OnClickComplete()
    {												  
        // Clicks on an unfinished mission do nothing.
        if(m_pMissionData.m_iProgress >= m_pMissionData.m_iMissionRef)
        {
            LobbyScene_Controller controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
            if(TutorialManager.Instance.isEnable == true)
            {
                int deleteIndex = 0;
                // In the tutorial the claim is done locally. The matching player mission is
                // removed from the complete and progress lists, its flags and progress are reset
                // and its reward is added to gold. Its index is kept so the next tutorial mission
                // takes the same slot.
                for(int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)    
				{
                    if(PlayerManager.GetInst().m_pMissionList[i].m_iId == m_pMissionData.m_iId)
                    {
                        MissionManager.GetInst().m_pMissionCompleteList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
                        MissionManager.GetInst().m_pMissionProgressList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
                        PlayerManager.GetInst().m_pMissionList[i].m_bCheckedComp = false;
                        PlayerManager.GetInst().m_pMissionList[i].m_bCheckedProg = false;
                        PlayerManager.GetInst().m_pMissionList[i].m_iProgress = 0;

                        PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() + PlayerManager.GetInst().m_pMissionList[i].m_iRewardRef);
                        deleteIndex = i;
						break;
                    }
                }

                PlayerManager.GetInst().m_pMissionList.RemoveAt(deleteIndex);
                PlayerManager.GetInst().m_pMissionList.Insert(deleteIndex, TutorialManager.Instance.GetMissionData(TutorialManager.Instance.PickNextMission(m_pMissionData.m_iId).m_iId));

                LobbyScene_MissionPanel panel = controller.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>();

				// The gold effect starts at the reward icon of the row whose mission id matches,
				// and the icon count comes from the reward amount.
				for(int i = 0; i < panel.m_pMissionGrid.transform.childCount; i++)    
				{
					LobbyScene_MissionContent element = panel.m_pMissionGrid.transform.GetChild(i).GetComponent<LobbyScene_MissionContent>();
					if(element.m_pMissionData.m_iId == m_pMissionData.m_iId)
                    {
						controller.GettingGoldEffect(element.transform.Find("Reward").transform.position, 0, 360, 50, 80, RoomManager.GetInst().GetGoldIconCnt(element.m_pMissionData.m_iRewardRef));
                        break;
                    }
                }

                // The alarm check, panel close and tutorial step run only after the mission list
                // and gold have been updated.
                controller.m_pLobbyAlarm.CompleteMissionCheck();
                controller.CloseMissionPanel();
                TutorialManager.Instance.NextStep();
            }
            else
            {
                // Outside the tutorial, the claim goes through the lobby web request with this
                // mission's id and the id MissionManager picks as its successor.
                controller.m_pLobbyWebRequest.MissionComplete(m_pMissionData.m_iId, MissionManager.GetInst().PickNextMission(m_pMissionData.m_iId).m_iId);
            }
        }
    }

	public void ChangeMission()
	{
		// The selected mission is stored in MissionManager before any dialog opens.
		MissionManager.GetInst().m_pSelectMissionData = m_pMissionData;
		// The ruby cost is parsed even when the change is free, and the constant must be an
		// integer string or int.Parse throws.
		int ruby = int.Parse(GlobalManager.GetInst().GetConstValue("MISSION_CHANGE_RUBY"));
		LobbyScene_Controller controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		if(MissionManager.GetInst().IsFreeChangeMission())
		{
			controller.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MISSION_CHANGE_FREE"), UI_OkCancel.State.MissionChange, true);
		}
		else
		{
			// A paid change is offered only when the player has at least the cost, e.g. 30 rubies
			// against a cost of 30. Otherwise only an OK panel reporting the shortage appears.
			if(PlayerManager.GetInst().GetRuby() >= ruby)
			{
				controller.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MISSION_CHANGE", ruby.ToString()), UI_OkCancel.State.MissionChange, true);
			}
			else
			{
				controller.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
			}
		}
	}
}
