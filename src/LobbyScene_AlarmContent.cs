/*
 * Drives one lobby alarm button whose look and click action depend on the integer id. SetAlarm
 * runs from Start and sets the sprite for the button's normal state. For ids 1, 5 and 6 it also
 * shows a count label built from the player's character lists; for ids 2 to 4 it hides that label.
 * SelectAlarm maps the same id to a scene-controller action. The id must be set before Start runs,
 * and ids outside 1 to 6 leave the button unchanged and make a click do nothing.
 */
using UnityEngine;

public class LobbyScene_AlarmContent : MonoBehaviour
{
    [HideInInspector]
    public int m_iId;

    // Start is called before the first frame update
    void Start()
    {
        // Start runs only once, so counts shown here go stale until SetAlarm is called again.
        SetAlarm();
    }

    public void SetAlarm()
    {
        // Id 1 counts grade-1 characters from the owned list whose cure step is ready to claim.
        if(m_iId == 1)
        {
            ((UISprite)GetComponent(typeof(UISprite))).spriteName = "lobby_alarm_cure";
            ((UIButton)GetComponent(typeof(UIButton))).normalSprite = "lobby_alarm_cure";
            transform.Find("Label").gameObject.SetActive(true);
            int iCount = 0;
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 1)
                {
                    CharacterManager.CharacterOwn pCharater = PlayerManager.GetInst().m_lCharacterList[i];
                    // A character is ready outright when its cure count already equals its
                    // starting pollution level.
                    if(pCharater.m_iCureCount == pCharater.m_pData.m_iStartPollutionLevel)
                    {
                        iCount++;
                    }
                    else
                    {
                        // Otherwise it is ready when a slot timer is running (nonzero start time)
                        // and the elapsed server time reaches the cure time of the next step,
                        // cureCount + 1. Example: start 1000, server time 1600, next-step cure
                        // time 500: 600 >= 500, so it counts.
                        if (pCharater.m_iSlotStartTime != 0 && SubUtill.GetServerTime() - pCharater.m_iSlotStartTime >= CharacterManager.GetInst().GetMutationCureData(pCharater.m_iCureCount + 1).m_iCureTime)
                        {
                            iCount++;
                        }
                    }
                }
            }
            transform.Find("Label").GetComponent<UILabel>().text = iCount.ToString();
        }
        else if(m_iId == 2)
        {
            ((UISprite)GetComponent(typeof(UISprite))).spriteName = "lobby_alarm_goods";
            ((UIButton)GetComponent(typeof(UIButton))).normalSprite = "lobby_alarm_goods";
            // Ids 2, 3 and 4 show only an icon, with no number.
            transform.Find("Label").gameObject.SetActive(false);
        }
        else if (m_iId == 3)
        {
            ((UISprite)GetComponent(typeof(UISprite))).spriteName = "lobby_alarm_mission";
            ((UIButton)GetComponent(typeof(UIButton))).normalSprite = "lobby_alarm_mission";
            transform.Find("Label").gameObject.SetActive(false);
        }
        else if (m_iId == 4)
        {
            ((UISprite)GetComponent(typeof(UISprite))).spriteName = "lobby_alarm_explore";
            ((UIButton)GetComponent(typeof(UIButton))).normalSprite = "lobby_alarm_explore";
            transform.Find("Label").gameObject.SetActive(false);
        }
        else if (m_iId == 5)
        {
            ((UISprite)GetComponent(typeof(UISprite))).spriteName = "lobby_alarm_mutant";
            ((UIButton)GetComponent(typeof(UIButton))).normalSprite = "lobby_alarm_mutant";
            transform.Find("Label").gameObject.SetActive(true);
            int iCount = 0;
            // Id 5 counts grade-1 entries in the waiting list rather than the owned list.
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                {
                    iCount++;
                }
            }
            transform.Find("Label").GetComponent<UILabel>().text = iCount.ToString();
        }
        else if (m_iId == 6)
        {
            ((UISprite)GetComponent(typeof(UISprite))).spriteName = "lobby_alarm_citizen";
            ((UIButton)GetComponent(typeof(UIButton))).normalSprite = "lobby_alarm_citizen";
            transform.Find("Label").gameObject.SetActive(true);
            int iCount = 0;
            // Id 6 uses the same waiting list but counts grade-2 entries.
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
                {
                    iCount++;
                }
            }
            transform.Find("Label").GetComponent<UILabel>().text = iCount.ToString();
        }
    }

    public void SelectAlarm()
    {
        // The controller is found by object name on every click, so the lobby must contain an
        // object named SceneController.
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        switch(m_iId)
        {
            case 1:
                // Case 1 repeats the readiness test from SetAlarm and keeps the first ready
                // character in list order. If none is ready, the click does nothing.
                CharacterManager.CharacterOwn pSelectCharacter = null;
                for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
                {
                    CharacterManager.CharacterOwn pCharater = PlayerManager.GetInst().m_lCharacterList[i];
                    if (pCharater.m_pData.m_iGrade == 1)
                    {
                        if (pCharater.m_iCureCount == pCharater.m_pData.m_iStartPollutionLevel)
                        {
                            pSelectCharacter = pCharater;
                            break;
                        }
                        else
                        {
                            if (pCharater.m_iSlotStartTime != 0 && SubUtill.GetServerTime() - pCharater.m_iSlotStartTime >= CharacterManager.GetInst().GetMutationCureData(pCharater.m_iCureCount + 1).m_iCureTime)
                            {
                                pSelectCharacter = pCharater;
                                break;
                            }
                        }
                    }
                }
                if (pSelectCharacter != null)
                {
                    // Selects the room found through the character's floor data, then opens the
                    // cure panel there. The room must be selected first.
                    pController.m_pSelectRoom = pController.GetRoomById(RoomManager.GetInst().GetIsCharacterFloorData(pSelectCharacter.m_iId).m_iId);
                    pController.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Cure);
                }
                break;
            case 2:
                pController.CreateGold();
                break;
            case 3:
                pController.OpenMissionPanel();
                // Cases 3, 4 and 5 advance the tutorial by one step when it is enabled; cases 2
                // and 6 never do.
                if(TutorialManager.Instance.isEnable)
                    TutorialManager.Instance.NextStep();
                break;
            case 4:
                pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreWait, true);
                if(TutorialManager.Instance.isEnable)
                    TutorialManager.Instance.NextStep();
                break;
            case 5:
                pController.OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState.InComeWait, true);
                if(TutorialManager.Instance.isEnable)
                    TutorialManager.Instance.NextStep();
                break;
            case 6:
                pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.InComeWait, true);
                break;
        }
    }
}
