/*
 * Builds one unlock-condition line for a map. It looks up the condition, writes its localized text
 * followed by progress as (current/target), and shows the Check child once current reaches the
 * target. Types 1 to 3 read progress from floor unlocks, shelter upgrades and cleared missions;
 * any other type leaves the label empty and the check hidden.
 */
using UnityEngine;

public class LobbyScene_MapUnlockConditionContent : MonoBehaviour
{
    public void Init(int conditionId)
    {
        MapManager.UnlockConditionData data = MapManager.GetInst().GetUnlockConditionData(conditionId);
        bool isComplete = false;
        string text = string.Empty;

        if (data.m_iType == 1) //FloorUnlock
        {
            string strRoomName = string.Empty;
            // A reference id of 0 uses the TOTAL text instead of a room name.
            if (data.m_iRefId == 0)
            {
                strRoomName = LanguageManager.GetInst().GetText("TOTAL");
            }
            else
            {
                strRoomName = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + data.m_iRefId);
            }
            text = LanguageManager.GetInst().GetText("MAP_UNLOCK_CONDITION_1", strRoomName, data.m_iRef.ToString());
            // For example, 2 floors unlocked against a target of 3 appends (2/3) and leaves the
            // condition incomplete.
            text += " (" + RoomManager.GetInst().GetFloorUnlockCount(data.m_iRefId) + "/" + data.m_iRef + ")";

            if (RoomManager.GetInst().GetFloorUnlockCount(data.m_iRefId) >= data.m_iRef)
            {
                isComplete = true;
            }
        }
        else if(data.m_iType == 2) //ShelterUpgrade
        {
            string strRoomName = string.Empty;
            if (data.m_iRefId == 0)
            {
                strRoomName = LanguageManager.GetInst().GetText("TOTAL");
            }
            else
            {
                strRoomName = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + data.m_iRefId);
            }
            text = LanguageManager.GetInst().GetText("MAP_UNLOCK_CONDITION_2", strRoomName, data.m_iRef.ToString());
            // Progress here is the player's overall upgrade count, whatever room m_iRefId names.
            text += " (" + PlayerManager.GetInst().m_iShelterUpgradeCnt + "/" + data.m_iRef + ")";

            if(PlayerManager.GetInst().m_iShelterUpgradeCnt >= data.m_iRef)
            {
                isComplete = true;
            }
        }
        else if(data.m_iType == 3) //MissionClear
        {
            text = LanguageManager.GetInst().GetText("MAP_UNLOCK_CONDITION_3", data.m_iRef.ToString());
            text += " (" + PlayerManager.GetInst().m_iMissionClearCnt + "/" + data.m_iRef + ")";
            
            if(PlayerManager.GetInst().m_iMissionClearCnt >= data.m_iRef)
            {
                isComplete = true;
            }
        }

        GetComponent<UILabel>().text = text;

        if(isComplete)
        {
            transform.Find("Check").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Check").gameObject.SetActive(false);
        }
    }
}
