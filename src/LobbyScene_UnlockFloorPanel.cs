/*
 * Shows the unlock requirements for the floor of the lobby's selected room and carries out the
 * unlock. OpenPanel caches the controller and that floor's data, rebuilds the job and item
 * condition grids, toggles their empty placeholders, and greys or lights the open button depending
 * on RoomManager.IsFloorUnlock. UnLockFloorBtn, ClosePanel and GuideBtn rely on those cached
 * fields, so OpenPanel has to run first. During the tutorial the unlock is applied locally.
 * Otherwise it goes through the lobby web request, or a go-to-market prompt appears when gold is
 * short.
 */
using UnityEngine;
using ChemiJson;
using Resources2DDL;

public class LobbyScene_UnlockFloorPanel : MonoBehaviour {

    private LobbyScene_Controller m_pLobbyScene;
    /// <summary>
    /// Set in OpenPanel from the selected room and read by UnLockFloorBtn.
    /// </summary>
    private RoomManager.RoomFloorData m_pRoomFloorData;

    public GameObject m_pItemConditionContent;
    public GameObject m_pJobConditionContent;
    public UIGrid m_pItemConditionGrid;
    public UIGrid m_pJobConditionGrid;

    /*
        해금 패널 열기

        param 

            None

        return 

            None
    */
    public void OpenPanel() {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        this.gameObject.SetActive(true);

        m_pRoomFloorData = m_pLobbyScene.m_pSelectRoom.m_pFloorData;

        // Text keys are built from the room id, so a room id of 3 looks up SHELTER_ROOM_NAME_3 and
        // SHELTER_ROOM_EXPLAIN_3.
        transform.Find("RoomName/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + m_pRoomFloorData.m_iShelterRoomId);
        transform.Find("RoomExplain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SHELTER_ROOM_EXPLAIN_" + m_pRoomFloorData.m_iShelterRoomId);
        transform.Find("OpenBtn/Gold").GetComponent<UILabel>().text = RoomManager.GetInst().GetRoomFloorData(m_pRoomFloorData.m_iId).m_iUnlockGold.ToString();

        // These counters count only the conditions actually added below, and they decide whether
        // each Empty placeholder is shown.
        int jobConditionCount = 0;
        for (int i = 0, count = m_pJobConditionGrid.transform.childCount; i < count; ++i) {
            Transform child = m_pJobConditionGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }

        int itemConditionCount = 0;
        for (int i = 0, count = m_pItemConditionGrid.transform.childCount; i < count; ++i) {
            Transform child = m_pItemConditionGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }

        for (int i = 0; i < m_pRoomFloorData.m_aUnlockConditionId.Length; ++i) {
            RoomManager.FloorUnlockCondition pFloorUnlockCondition = RoomManager.GetInst().GetFloorUnlockCondition(m_pRoomFloorData.m_aUnlockConditionId[i]);

            // Type 1 goes to the job grid and type 2 to the item grid. Any other type is neither
            // shown nor counted.
            if (pFloorUnlockCondition.m_iType == 1) {
                jobConditionCount++;
                GameObject jobCondition = NGUITools.AddChild(m_pJobConditionGrid.gameObject, m_pJobConditionContent);
                jobCondition.GetComponent<LobbyScene_UnlockFloorJobContent>().Init(pFloorUnlockCondition);
                jobCondition.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
            else if (pFloorUnlockCondition.m_iType == 2) {
                itemConditionCount++;
                GameObject itemCondition = NGUITools.AddChild(m_pItemConditionGrid.gameObject, m_pItemConditionContent);
                itemCondition.GetComponent<LobbyScene_UnlockFloorItemContent>().Init(pFloorUnlockCondition);
                itemCondition.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
        }

        m_pJobConditionGrid.Reposition();
        m_pItemConditionGrid.Reposition();

        if (jobConditionCount != 0)
            transform.Find("JobCondition/Empty").gameObject.SetActive(false);
        else
            transform.Find("JobCondition/Empty").gameObject.SetActive(true);

        if (itemConditionCount != 0)
            transform.Find("ItemCondition/Empty").gameObject.SetActive(false);
        else
            transform.Find("ItemCondition/Empty").gameObject.SetActive(true);

        // Focus is cleared first so that a guide highlight from an earlier open does not stay on
        // the button when the checks below fail.
        m_pLobbyScene.GuideFocusOff(transform.Find("OpenBtn"));

        // An unlockable floor gets a white button and a hidden lock mark. Otherwise the button is
        // tinted 0.6 grey and the lock mark is shown.
        if (RoomManager.GetInst().IsFloorUnlock(m_pRoomFloorData)) {
            transform.Find("IsLock").gameObject.SetActive(false);
            transform.Find("OpenBtn").GetComponent<UIButton>().defaultColor = new Color(1, 1, 1);
            transform.Find("OpenBtn").Find("Img").GetComponent<UISprite>().color = new Color(1, 1, 1);
            transform.Find("OpenBtn").Find("Label").GetComponent<UILabel>().color = new Color(1, 1, 1);
            transform.Find("OpenBtn").Find("Gold").GetComponent<UILabel>().color = new Color(1, 1, 1);

            // The guide highlight is added only outside the tutorial, and only when both
            // PlayerPrefs values match.
            if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("CreateGold", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 5) {
                m_pLobbyScene.GuideFocusOn(transform.Find("OpenBtn"), true);
            }
        }
        else {
            transform.Find("IsLock").gameObject.SetActive(true);
            transform.Find("OpenBtn").GetComponent<UIButton>().defaultColor = new Color(0.6f, 0.6f, 0.6f);
            transform.Find("OpenBtn").Find("Img").GetComponent<UISprite>().color = new Color(0.6f, 0.6f, 0.6f);
            transform.Find("OpenBtn").Find("Label").GetComponent<UILabel>().color = new Color(0.6f, 0.6f, 0.6f);
            transform.Find("OpenBtn").Find("Gold").GetComponent<UILabel>().color = new Color(0.6f, 0.6f, 0.6f);
        }
    }

    /*
        해금 버튼

        param 

            None

        return 

            None
    */
    public void UnLockFloorBtn() {
        // When the floor cannot be unlocked, the press does nothing.
        if (RoomManager.GetInst().IsFloorUnlock(m_pRoomFloorData)) {
            if (TutorialManager.Instance.isEnable) {
                // Finds the highest m_iNowFloor among unlocked floors, starting from 0, so with no
                // unlocked floor the target becomes floor 1.
                int maxFloor = 0;
                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i) {
                    if (!RoomManager.GetInst().m_lRoomFloorData[i].m_isLock && maxFloor < RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor)
                        maxFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
                }

                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i) {
                    // Unlocks the floor one above that and subtracts its cost locally; with floors
                    // 1 and 2 unlocked, the target is floor 3. If no floor matches, nothing
                    // changes, but the refresh below still runs.
                    if (maxFloor + 1 == RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor) {
                        RoomManager.RoomFloorData roomFloor = RoomManager.GetInst().GetRoomFloorData(RoomManager.GetInst().m_lRoomFloorData[i].m_iId);
                        PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() - roomFloor.m_iUnlockGold);
                        roomFloor.m_isLock = false;
                        break;
                    }
                }

                SoundManager.Instance.PlayShot("uw_snd_roomup");

                // Every room object re-reads its state so the newly unlocked floor shows up.
                for (int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; ++i)
                    m_pLobbyScene.m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().SetRoom();

                m_pLobbyScene.SetGoodsUI();
                m_pLobbyScene.AddNextRoom();
                m_pLobbyScene.FloorUnlockStateCheck();
                m_pLobbyScene.CloseUnLockRoomPanel();
                if (TutorialManager.Instance.isEnable) {
                    TutorialManager.Instance.NextStep();
                }
            }
            else {
                // The comparison is >=, so having exactly the unlock cost is enough. The floor id
                // is then sent to the server instead of unlocking locally.
                if (PlayerManager.GetInst().GetGold() >= m_pRoomFloorData.m_iUnlockGold)
                    m_pLobbyScene.m_pLobbyWebRequest.UnlockFloor(m_pRoomFloorData.m_iId);
                else {
                    // The prompt data carries a "State" entry with the value UnlockRoom.
                    JsonObjectCollection data = new JsonObjectCollection();
                    data.Add(new JsonStringValue("State", "UnlockRoom"));
                    m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, data);
                }
            }
        }
    }

    /*
        패널 닫기

        param 

            None

        return 

            None
    */
    public void ClosePanel() {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
    }

    /*
        가이드

        param 

            None
        
        return 

            None
    */
    public void GuideBtn() {
        // Closing first hides the backdrop and this panel, then the guide list opens on the unlock
        // topic.
        ClosePanel();
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.UnlockRoom);
    }
}
