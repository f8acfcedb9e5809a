/*
 * Drives one reusable row in the mutation list. UpdateData takes a MutationListItemCellData and
 * picks one of three layouts by its State: a waiting citizen, a citizen offered for a cure slot,
 * or a shelter cure slot. Slot rows look up the selected room on the scene controller to find
 * whether the slot is open and who occupies it, then show the cure timer, the paid speed-up cost
 * or the swap button. Every button handler first writes the selected character, and sometimes the
 * slot, onto the LobbyScene_Controller, then opens a confirmation panel or sends a web request
 * that reads those selections.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reused scroll-view cell, so every UpdateData call must reset all child objects it may have
/// enabled for an earlier citizen.
/// </summary>
public class LobbyScene_MutationListContent : UIReuseScrollViewCell
{
    /// <summary>
    /// Data of the row currently shown; Update and every click handler read it, so they do nothing
    /// useful before the first UpdateData.
    /// </summary>
    private MutationListItemCellData m_pCellData;
    public UIGrid m_pPollutionLevelGrid;
    public GameObject m_pPollutionLevel;

    /// <summary>
    /// Child roots found by name on each UpdateData; only one of them, or neither, is shown at a
    /// time.
    /// </summary>
    private GameObject m_pWaitState;
    private GameObject m_pSlotState;
    /// <summary>
    /// Set by SlotSet when the slot number belongs to the room's current level; OnClick reads it to
    /// ignore taps on locked slots.
    /// </summary>
    private bool m_isSlotOpen;

    /// <summary>
    /// Row payload; in Slot mode m_pCharacterOwn is filled in by SlotSet from the floor's work
    /// slots and stays null for an empty slot.
    /// </summary>
    public class MutationListItemCellData : IReuseCellData
    {
        public int m_iIndex;
        public CharacterManager.CharacterOwn m_pCharacterOwn;
        public State m_eListType;
        public RoomManager.RoomSlotData m_pSlotData;

        public int Index
        {
            get { return m_iIndex; }
            set { m_iIndex = value; }
        }
    }

    public enum State
    {
        Slot, SlotCure, InComeWait
    }

    public MutationListItemCellData GetCellData()
    {
        return m_pCellData;
    }

    public CharacterManager.CharacterOwn GetCharacterOwn()
    {
        return m_pCellData.m_pCharacterOwn;
    }

    public override void UpdateData(IReuseCellData CellData)
    {
        // A payload of another type becomes null here, and the cell then keeps its previous
        // visuals untouched.
        MutationListItemCellData data = CellData as MutationListItemCellData;
        m_pCellData = data;

        if(m_pCellData == null)
            return;

        // Both state roots are hidden before choosing, because a recycled cell may still show the
        // other mode.
        m_pWaitState = transform.Find("WaitState").gameObject;
        m_pSlotState = transform.Find("SlotState").gameObject;

        m_pWaitState.SetActive(false);
        m_pSlotState.SetActive(false);

        if(m_pCellData.m_eListType == State.InComeWait)
        {
            BaseSet();
            WaitSet();
        }
        else if(m_pCellData.m_eListType == State.Slot)
        {
            SlotSet();
        }
        else if(m_pCellData.m_eListType == State.SlotCure)
        {
            BaseSet();
        }
    }

    /// <summary>
    /// Refreshes the cure timer and ruby cost every frame for occupied slot rows; while the
    /// tutorial is on, the row keeps the values from its last SlotSet.
    /// </summary>
    void Update()
    {
        if(TutorialManager.Instance.isEnable == false)
        {
            if(m_pCellData != null)
            {
                if(m_pCellData.m_eListType == State.Slot)
                {
                    if(m_pCellData.m_pCharacterOwn != null)
                    {
                        CureStateCheck();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the citizen thumbnail and info labels from m_pCharacterOwn, so the caller must ensure
    /// it is not null. Sprite names are put together from resource names plus a "_w" suffix for sex
    /// type 2.
    /// </summary>
    private void BaseSet()
    {
        //피부색 변환
        string _strSpriteName = string.Empty;

        if(m_pCellData.m_pCharacterOwn.m_pData.m_iSexType == 2)//여자
        {
            _strSpriteName = "_w";
        }

        // Only skin ids 1 to 3 set a body sprite; any other id keeps whatever body sprite the cell
        // already had.
        if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 1)
        {
            transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + _strSpriteName;
        }
        else if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 2)
        {
            transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + _strSpriteName;
        }
        else if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 3)
        {
            transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + _strSpriteName;
        }
        //헤어 변환
        transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
        if(m_pCellData.m_pCharacterOwn.m_pData.m_iHairId != 0)
        {
            transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(m_pCellData.m_pCharacterOwn.m_pData.m_iHairId).m_strMutationResName;
        }
        //얼굴 변환
        transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_mu_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strMutationResName + "_happy";
        //옷 변환
        transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
        for(int i=0; i<m_pCellData.m_pCharacterOwn.m_lEquipItem.Count; i++)
        {
            if(ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == (int)ItemManager.ItemType.CLOTHING)
            {
                transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);

                // Suits not shared between sexes have separate art, so they take the same "_w"
                // suffix as the body.
                if(!ItemManager.GetInst().GetSuitItemDataByItemId(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing)
                {
                    transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName + _strSpriteName;
                }
                else
                {
                    transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if(ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == (int)ItemManager.ItemType.MASK)
            {
                transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
                transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mu_mask_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        //시민 정보
        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") + " : " + m_pCellData.m_pCharacterOwn.m_pData.m_strName;

        transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId);
        transform.Find("JobIcon").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId;

        transform.Find("JobIcon/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId);

        transform.Find("CitizenImg/Job").gameObject.SetActive(true);
        transform.Find("CitizenImg/Job").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId;

        // Remaining pollution over starting pollution, e.g. start level 5 with 2 cures done shows
        // "3 / 5".
        transform.Find("PollutionLabel").GetComponent<UILabel>().text = (m_pCellData.m_pCharacterOwn.m_pData.m_iStartPollutionLevel - m_pCellData.m_pCharacterOwn.m_iCureCount) + " / " + m_pCellData.m_pCharacterOwn.m_pData.m_iStartPollutionLevel;
        //오염도 표시 체크
        for(int i = m_pPollutionLevelGrid.transform.childCount, j = 0; j < i; j++)
        {
            Transform _pTrans = m_pPollutionLevelGrid.transform.GetChild(0);
            DestroyImmediate(_pTrans.gameObject);
        }
        // One icon per starting pollution level; Reposition then lays the freshly added icons out
        // in the grid.
        for(int i=0; i<m_pCellData.m_pCharacterOwn.m_pData.m_iStartPollutionLevel; i++)
        {
            NGUITools.AddChild(m_pPollutionLevelGrid.gameObject, m_pPollutionLevel);
        }
        m_pPollutionLevelGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Wait rows hide the job label and show the wait state, which holds the remove button wired to
    /// RemoveWaitCharacter.
    /// </summary>
    private void WaitSet()
    {
        //시민 정보
        transform.Find("Job").gameObject.SetActive(false);

        m_pWaitState.SetActive(true);
    }

    /// <summary>
    /// Requires the controller's m_pSelectRoom to be set, since open slots and occupants come from
    /// that room's floor data.
    /// </summary>
    public void SlotSet()
    {
        LobbyScene_Controller _pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_pSlotState.SetActive(true);

        m_isSlotOpen = false;

        RoomManager.RoomFloorData _pFloorData = _pSceneController.m_pSelectRoom.m_pFloorData;
        List<RoomManager.RoomLevelData> _lLevelData = RoomManager.GetInst().GetRoomLevelData(_pFloorData.m_iShelterRoomId);
        // A slot counts as open only if its number appears in the slot array of the room's current
        // level; otherwise the lock overlay is shown.
        for(int i=0; i<RoomManager.GetInst().GetRoomNowLevelData(_pFloorData).m_aSlot.Length; i++)
        {
            if(m_pCellData.m_pSlotData.m_iSlot == RoomManager.GetInst().GetRoomNowLevelData(_pFloorData).m_aSlot[i]) 
            {
                m_isSlotOpen = true;
            }
        }

        // All three action buttons and both overlays are hidden first; CureStateCheck or the
        // branches below turn on the right one.
        m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(false);
        m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(false);
        m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(false);

        m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(false);
        m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(false);

        if(m_isSlotOpen)
        {
            // The occupant is written back into the cell data, which is what lets Update and the
            // click handlers act on it later.
            if(_pFloorData.m_dWorkSlotList.ContainsKey(m_pCellData.m_pSlotData.m_iSlot))
            {
                m_pCellData.m_pCharacterOwn = _pFloorData.m_dWorkSlotList[m_pCellData.m_pSlotData.m_iSlot];
            }
            else
            {
                m_pCellData.m_pCharacterOwn = null;
            }

            if(m_pCellData.m_pCharacterOwn != null)
            {
                BaseSet();
                transform.Find("Job").gameObject.SetActive(true);
                // In slot rows the job icon is hidden in favour of the job label, the opposite of
                // wait rows.
                transform.Find("JobIcon").gameObject.SetActive(false);
                CureStateCheck();
            }
            else
            {
                m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(true);
                m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CURE_EMPTY_SLOT");
            }
        }
        else
        {
            m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Chooses among three displays: fully cured (swap button), current cure step done (next-cure
    /// button), or still curing (timer and ruby speed-up).
    /// </summary>
    private void CureStateCheck()
    {
        if(!CharacterManager.GetInst().GetIsCureComplete(m_pCellData.m_pCharacterOwn))//완치 상태가 아니면
        {
            if(CharacterManager.GetInst().GetIsCure(m_pCellData.m_pCharacterOwn))//치료 완료
            {
                m_pSlotState.transform.Find("CureTimeBar").Find("Slider").GetComponent<UISlider>().value = 0;
                m_pSlotState.transform.Find("CureTimeBar").Find("RemainTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("COMPLETE");

                m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(false);
                m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(true);
                m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(false);
            }
            else//치료 중
            {
                // Cure time of the next step minus time elapsed since the slot started, e.g. a 600
                // s step started at server time 700, now 1000, leaves 300 s.
                int _iRemainTimeSecond = CharacterManager.GetInst().GetMutationCureData(m_pCellData.m_pCharacterOwn.m_iCureCount + 1).m_iCureTime - (SubUtill.GetServerTime() - m_pCellData.m_pCharacterOwn.m_iSlotStartTime);

                // The bar drains from 1 toward 0; with 300 of 600 s left it shows 0.5.
                m_pSlotState.transform.Find("CureTimeBar").Find("Slider").GetComponent<UISlider>().value = (float)_iRemainTimeSecond / (float)CharacterManager.GetInst().GetMutationCureData(m_pCellData.m_pCharacterOwn.m_iCureCount + 1).m_iCureTime;
                m_pSlotState.transform.Find("CureTimeBar").Find("RemainTime").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(_iRemainTimeSecond);

                m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(true);
                m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(false);
                m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(false);

                // Cost rises by one block for every full POLLUTION_CURE_ACCEL_SECOND left, plus
                // one; e.g. 250 s left with 60 s blocks and 2 rubies per block gives (4 + 1) × 2 =
                // 10.
                int _iRequireRubyCount = (_iRemainTimeSecond / int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_RUBY"));

                // During the tutorial the speed-up is shown as free, matching RubyCure, which then
                // only advances the tutorial.
                if(TutorialManager.Instance.isEnable)
                {
                    m_pSlotState.transform.Find("RubyCureBtn/RubyCount").GetComponent<UILabel>().text = "0";
                }
                else
                {
                    m_pSlotState.transform.Find("RubyCureBtn/RubyCount").GetComponent<UILabel>().text = _iRequireRubyCount.ToString();
                }
            }
        }
        else//완치됨
        {
            m_pSlotState.transform.Find("CureTimeBar").Find("Slider").GetComponent<UISlider>().value = 0;
            m_pSlotState.transform.Find("CureTimeBar").Find("RemainTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_CHANGE");

            m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(false);
            m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(false);
            m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sends this waiting citizen to the first free slot found in an unlocked shelter room; if
    /// there is none, it tells whether the slots are full or no shelter is unlocked.
    /// </summary>
    public void InRoom()
    {
        LobbyScene_Controller _pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        bool _isFind = false;

        for(int i=0; i<RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            RoomManager.RoomFloorData _pFloorData = RoomManager.GetInst().m_lRoomFloorData[i];
            if(!_pFloorData.m_isLock)
            {
                if(RoomManager.GetInst().GetRoomData(_pFloorData.m_iShelterRoomId).m_iType == RoomManager.ROOM_TYPE.SHELTER)
                {
                    RoomManager.RoomLevelData _pLevelData = RoomManager.GetInst().GetRoomNowLevelData(_pFloorData);

                    for(int j=0; j<_pLevelData.m_aSlot.Length; j++)
                    {
                        // A slot is free when the floor's work-slot dictionary has no entry for
                        // it.
                        if(!RoomManager.GetInst().m_lRoomFloorData[i].m_dWorkSlotList.ContainsKey(_pLevelData.m_aSlot[j]))
                        {
                            for(int k=0; k<RoomManager.GetInst().GetRoomSlotData(_pFloorData.m_iShelterRoomId).Count; k++)
                            {
                                if(RoomManager.GetInst().GetRoomSlotData(_pFloorData.m_iShelterRoomId)[k].m_iSlot == _pLevelData.m_aSlot[j])
                                {
                                    _isFind = true;
                                    _pSceneController.m_pSelectRoom = _pSceneController.GetRoomById(_pFloorData.m_iId);
                                    _pSceneController.m_pSelectSlot = RoomManager.GetInst().GetRoomSlotData(_pFloorData.m_iShelterRoomId)[k];
                                    break;
                                }
                            }
                            // Only the first free slot of each floor is tried.
                            break;
                        }
                    }
                }
            }

            if(_isFind)    
            {
                break;
            }
        }

        // RoomSlotEntry reads the room, slot and character just stored on the controller, so those
        // assignments must come first.
        if(_isFind)
        {
            _pSceneController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
            _pSceneController.m_pLobbyWebRequest.RoomSlotEntry(false);
        }
        else
        {
            // Same shelter filter as the search above, run again only to choose the message.
            bool _isHasShelter = false;
            for(int i=0; i<RoomManager.GetInst().m_lRoomFloorData.Count; i++)
            {
                if(!RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
                {
                    if(RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == RoomManager.ROOM_TYPE.SHELTER)
                    {
                        _isHasShelter = true;
                        break;
                    }
                }
            }

            if(_isHasShelter)
            {
                _pSceneController.OpenOkPanel(LanguageManager.GetInst().GetText("CURE_SHELTER_SLOT_LACK"), UI_Ok.State.Normal);
            }
            else
            {
                _pSceneController.OpenOkPanel(LanguageManager.GetInst().GetText("CURE_SHELTER_UNLOCK"), UI_Ok.State.Normal);
            }

            // The tutorial advances even when no slot was found, so a tutorial step never waits on
            // a slot.
            if(TutorialManager.Instance.isEnable)
            {
                TutorialManager.Instance.NextStep();
            }
        }
    }

    /// <summary>
    /// The kick only happens if the player confirms; the panel state tells the controller which
    /// removal to run on m_pSelectCharacter.
    /// </summary>
    public void RemoveSlotCharacter()
    {
        LobbyScene_Controller _pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        _pSceneController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
        _pSceneController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MUTATION_CURE_CANCEL"), UI_OkCancel.State.CureMutationKick, true);
    }

    public void RemoveWaitCharacter()
    {
        LobbyScene_Controller _pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        _pSceneController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
        _pSceneController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MUTATION_BANISH"), UI_OkCancel.State.WaitMutationKick, true);
    }

    /// <summary>
    /// The cost is recomputed from server time at click time, so it can differ from the label last
    /// drawn by CureStateCheck.
    /// </summary>
    public void RubyCure()
    {
        LobbyScene_Controller _pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        _pSceneController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
        _pSceneController.m_pSelectSlot = m_pCellData.m_pSlotData;

        int _iRemainTimeSecond = CharacterManager.GetInst().GetMutationCureData(m_pCellData.m_pCharacterOwn.m_iCureCount + 1).m_iCureTime - (SubUtill.GetServerTime() - m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
        int _iRequireRubyCount = (_iRemainTimeSecond / int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_RUBY"));

        if(TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
        else
        {
            // The balance is checked before the confirmation opens; the confirmed speed-up itself
            // runs from the panel state.
            if(PlayerManager.GetInst().GetRuby() >= _iRequireRubyCount)
            {
                _pSceneController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MUTATION_POLLUTION_LEVEL_ACCEL_CURE", _iRequireRubyCount.ToString(), m_pCellData.m_pCharacterOwn.m_pData.m_strName), UI_OkCancel.State.MutationPollutionLevelAccelCure, true);
            }
            else
            {
                _pSceneController.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
            }
        }
    }

    /// <summary>
    /// Handler for the NextCureBtn and CitizenChangeBtn shown by CureStateCheck: finishes a
    /// completed cure step, or swaps out a fully cured citizen.
    /// </summary>
    public void Cure()
    {
        LobbyScene_Controller _pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        _pSceneController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
        _pSceneController.m_pSelectSlot = m_pCellData.m_pSlotData;

        if(!CharacterManager.GetInst().GetIsCureComplete(m_pCellData.m_pCharacterOwn))//완치 중
        {
            // While a step is still running this does nothing; speeding it up goes through
            // RubyCure.
            if(CharacterManager.GetInst().GetIsCure(m_pCellData.m_pCharacterOwn))//치료 완료
            {
                _pSceneController.m_pLobbyWebRequest.CureMutation(false, false);
            }
        }
        else//치료 완료
        {
            int _iMutationWaitCount = 0;

            // Counts waiting citizens of grade 2 and compares the count with
            // MAX_OUTSIDE_CHARACTER_CNT; the swap is refused once the count reaches that limit.
            for(int i=0; i<PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if(PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
                {
                    _iMutationWaitCount += 1;
                }
            }

            if(TutorialManager.Instance.isEnable)
            {
                TutorialManager.Instance.NextStep();
            }
            else
            {
                if(_iMutationWaitCount < int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
                {
                    _pSceneController.m_pLobbyWebRequest.ChangeMutation(false);
                }
                else
                {
                    _pSceneController.OpenOkPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_LIST_FULL"), UI_Ok.State.Normal);
                }
            }
        }
    }

    void OnClick()
    {
        LobbyScene_Controller _pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        // The selected character is set for every row type, so it holds this row's citizen (null
        // for an empty slot) before any branch runs.
        _pLobbyScene.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        if(m_pCellData.m_eListType == State.SlotCure)
        {
            // At tutorial step 3700 the tap only advances the tutorial instead of sending the
            // entry request.
            if(TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() == 3700)
            {
                //튜토리얼 체크
                TutorialManager.Instance.NextStep();
            }
            else
            {
                _pLobbyScene.m_pLobbyWebRequest.RoomSlotEntry(true);
            }
        }
        else if(m_pCellData.m_eListType == State.InComeWait)
        {
            //대기
        }
        else if(m_pCellData.m_eListType == State.Slot)
        {
            SoundManager.Instance.PlayShot("uw_button");

            // Only open, empty slots react; taps on locked or occupied slots do nothing after the
            // sound.
            if(m_isSlotOpen)
            {
                RoomManager.RoomFloorData _pFloorData = _pLobbyScene.m_pSelectRoom.m_pFloorData;

                if(!_pFloorData.m_dWorkSlotList.ContainsKey(m_pCellData.m_pSlotData.m_iSlot))
                {
                    int _iCureCount = 0;

                    // Opening the cure list is useful only if at least one waiting citizen has
                    // grade 1; with none, a message is shown instead.
                    for(int i=0; i<PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
                    {
                        if(PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                        {
                            _iCureCount += 1;
                        }
                    }

                    if(_iCureCount != 0)
                    {
                        // The slot is stored before the room panel closes, so the cure list opened
                        // next can later send its citizen into this slot.
                        _pLobbyScene.m_pSelectSlot = m_pCellData.m_pSlotData;
                        _pLobbyScene.CloseRoomPanel();

                        _pLobbyScene.OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState.Cure, true);

                        if(TutorialManager.Instance.isEnable)
                        {
                            TutorialManager.Instance.NextStep();
                        }
                    }
                    else
                    {
                        _pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MUTATION_NOT_EXIST"), UI_Ok.State.Normal);
                    }
                }
            }
        }
    }
}
