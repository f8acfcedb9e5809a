/*
 * Drives the lobby's citizen detail panel. It shows the character held in
 * LobbyScene_Controller.m_pSelectCharacter and hosts the popups and buttons that act on that
 * citizen. OpenPanel is the entry point: it looks up the scene controller, fills the shared
 * sections (thumbnail, stats, abilities, equipment, location), resets the layout, then enables the
 * sections and buttons the given PanelState allows. Most button handlers check a cost or condition
 * and pass the action to the controller's dialogs or web request, or hide this panel and open
 * another lobby panel. The stored PanelState is shared by the layout code, KickBtn and ClosePanel,
 * and Update refreshes the HP and exp bars once per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChemiJson;
using DG.Tweening;

/// <summary>
/// Lives on the panel root and is shown and hidden with SetActive, so Unity calls Update only while
/// the panel is visible. Every handler reads the selected character through m_pLobbyScene, which
/// OpenPanel sets.
/// </summary>
public class LobbyScene_CitizenInfoPanel : MonoBehaviour {

    /// <summary>
    /// Mode passed to OpenPanel. ListSelect and DirectSelect show desire and skill sections with
    /// kick and rename buttons. ExploreSelect shows skill and prepare-buff selection. ChangeCitizen
    /// shows the cure-complete layout with only the kick button. InvasionSelect gets just the
    /// common layout and matters mainly to ClosePanel, which uses it to reopen the occupation list.
    /// </summary>
    public enum PanelState{
        ListSelect = 0,
        DirectSelect = 1,
        ExploreSelect = 2,
        ChangeCitizen = 3,
        InvasionSelect = 4
    }

    /// <summary>
    /// Found by name at the start of every OpenPanel call. Every other method reaches the selected
    /// character through it, so those methods assume OpenPanel has run at least once; SecondUpdate
    /// is the one path that checks it for null first.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene = null;
    /// <summary>
    /// Seconds gathered from Time.deltaTime since the last SecondUpdate. Update resets it to 0 at
    /// each refresh, so the fraction past one second is dropped.
    /// </summary>
    private float m_fSecondTimer = 0.0f;
    
    /// <summary>
    /// Written by OpenPanel and read later: LockBtn reopens in the same state, KickBtn picks the
    /// wait-citizen dialog when it is ChangeCitizen, and ClosePanel uses it to choose which list
    /// panel to reopen.
    /// </summary>
    private LobbyScene_CitizenInfoPanel.PanelState m_ePanelState = PanelState.ListSelect;

	/// <summary>
	/// Main card holding the character info, equipment slots, state row and action buttons; most
	/// child paths looked up below are relative to it.
	/// </summary>
	public GameObject m_pBackGroundBack = null;
    /// <summary>
    /// Desire section, enabled by CharacterDesireSet only when the character has a non-zero desire
    /// id.
    /// </summary>
    public GameObject m_pDesireBack = null;
    /// <summary>
    /// Prepare-buff section for the explore start flow; its children PrepareBuff1 to PrepareBuff4
    /// match buff ids 1 to 4.
    /// </summary>
    public GameObject m_pExploreBack = null;
    /// <summary>
    /// Shown only in the ChangeCitizen layout built by CharacterCureCompleteSet.
    /// </summary>
    public GameObject m_pCureCompleteBack = null;
    /// <summary>
    /// Skill section, enabled by CharacterSkillSet only when the character has a non-zero named id.
    /// </summary>
    public GameObject m_pSkillBack = null;
    /// <summary>
    /// Happiness breakdown popup opened by OpenHappinessInfo and closed by CloseHappinessInfo.
    /// </summary>
    public GameObject m_pHappinessInfoBack = null;
    /// <summary>
    /// Rename popup; its ChangeName child carries the UIInput read by ChangeNameBtn and trimmed by
    /// OnNameInputed.
    /// </summary>
    public GameObject m_pChangeNameBack = null;
    /// <summary>
    /// Level-up popup whose contents UpdateLevelUpInfoCount rebuilds for both the info view and the
    /// result view.
    /// </summary>
    public GameObject m_pLevelUpBack = null;

    /// <summary>
    /// DOTween sequence for the level-up result icon. It is kept so a sequence that is still
    /// playing can be killed before a new result starts another one on the same sprite.
    /// </summary>
    private Sequence m_pLevelEffectSeq = null;
	
    /// <summary>
    /// Rebuilds the whole panel for the selected character in the given mode. The order matters:
    /// the controller is fetched first because every Set method reads through it, and the common
    /// widgets are reset to default positions and visibility before the state branch, because
    /// CharacterCureCompleteSet moves and hides them and a later open in another mode would
    /// otherwise keep that layout.
    /// </summary>
    public void OpenPanel(PanelState state){
		
        // GameObject.Find only returns active objects, so an active object named SceneController
        // carrying LobbyScene_Controller must exist when the panel opens.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);
        m_ePanelState = state;
        // Sections shared by every mode; these set text, sprites and sliders, while the positions
        // they depend on are set further down.
        CharacterThumbnailSet();
        CharacterInfoSet();
        CharacterAbilitySet();
        CharacterItemSet();
        CharacterStateSet();

        // Optional sections start hidden, and the state branch below turns back on only the ones
        // it fills; each of CharacterDesireSet, CharacterSkillSet, CharacterExploreSet and
        // CharacterCureCompleteSet activates its own section.
        m_pDesireBack.SetActive(false);
        m_pExploreBack.SetActive(false);
        m_pCureCompleteBack.SetActive(false);
        m_pHappinessInfoBack.SetActive(false);
        m_pSkillBack.SetActive(false);
        

        // Default card offset of 110. The desire/skill and explore branches raise it to 200 or 270
        // when more sections stack below it.
        transform.Find("BackGround").localPosition = new Vector3(0, 110, 0);

        // Removes a cure effect left by an earlier ChangeCitizen open. Instantiate names its
        // copies with the (Clone) suffix, which is what this path matches; one copy is removed per
        // open.
        if(m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/CureEffect(Clone)") != null){
            Destroy(m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/CureEffect(Clone)").gameObject);
        }


        // Restores the state row and equipment slots that CharacterCureCompleteSet hides.
        m_pBackGroundBack.transform.Find("StateLabel").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("StateSprite").gameObject.SetActive(true);
		m_pBackGroundBack.transform.Find("Mask").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("Suit").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("Bot").gameObject.SetActive(true);

        // The cure button appears only while Rp is below its maximum, for example max 100 with Rp
        // 80 shows it and Rp 100 hides it; RpCureBtn repeats the same test before pricing the
        // cure.
        if(CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter) > m_pLobbyScene.m_pSelectCharacter.m_iRp){
            m_pBackGroundBack.transform.Find("RpCureBtn").gameObject.SetActive(true);
        }
        else{
			m_pBackGroundBack.transform.Find("RpCureBtn").gameObject.SetActive(false);
        }

        // Ap as a single number and Dp as now/max, for example "12/20".
        m_pBackGroundBack.transform.Find("Ap/Ap").GetComponent<UILabel>().text = CharacterManager.GetInst().GetCharacterAp(m_pLobbyScene.m_pSelectCharacter).ToString();
        m_pBackGroundBack.transform.Find("Dp/Dp").GetComponent<UILabel>().text = CharacterManager.GetInst().GetCharacterNowDp(m_pLobbyScene.m_pSelectCharacter) + "/" + CharacterManager.GetInst().GetCharacterMaxDp(m_pLobbyScene.m_pSelectCharacter);
        // Default CharacterInfo arrangement. CharacterCureCompleteSet writes its own values to
        // these same children, so the two sets of coordinates work as a pair.
        m_pBackGroundBack.transform.Find("CharacterInfo").localPosition = new Vector3(0, -30, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Happiness").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("CharacterInfo/Level").localPosition = new Vector3(-95,145,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Exp").localPosition = new Vector3(25,145,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Job").localPosition = new Vector3(0,190,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid").localPosition = new Vector3(25,60,0);
        // Cure message and action buttons start hidden; the state branches and LevelUpBtnCheck
        // turn on the ones each mode allows.
        m_pBackGroundBack.transform.Find("CureMessage").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("NameChangeBtn").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("KickBtn").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.SetActive(false);

        // The lock icon mirrors the stored lock flag; LockBtn flips that flag and reopens the
        // panel to refresh this sprite.
        if(CharacterManager.GetInst().isLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId)){
            transform.Find("BackGround/LockBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_lock";
        }
        else{
            transform.Find("BackGround/LockBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_unlock";
        }

        // List and direct selection show the kick and rename buttons plus the desire and skill
        // sections, which are positioned by which of the two texts exist.
        if(m_ePanelState == PanelState.ListSelect || m_ePanelState == PanelState.DirectSelect){
            m_pBackGroundBack.transform.Find("KickBtn").gameObject.SetActive(true);
            m_pBackGroundBack.transform.Find("NameChangeBtn").gameObject.SetActive(true);
            CharacterDesireSet();
            CharacterSkillSet();
            // With both a named skill and a desire, the card moves up to 200 and the skill sits at
            // -190 above the desire at -370. With only one of them, that section takes the -280
            // slot and the card stays at 110. With neither, both stay hidden.
            if(m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0 && m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0){
                //텍스트가 두개인경우
                transform.Find("BackGround").localPosition = new Vector3(0, 200, 0);
                m_pSkillBack.transform.localPosition = new Vector3(0, -190, 0);
                m_pDesireBack.transform.localPosition = new Vector3(0, -370, 0);
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0){
                m_pSkillBack.transform.localPosition = new Vector3(0, -280, 0);
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0){
                m_pDesireBack.transform.localPosition = new Vector3(0, -280, 0);
            }
        }
        else if(m_ePanelState == PanelState.ExploreSelect){ 
            transform.Find("BackGround").localPosition = new Vector3(0, 200, 0);
            CharacterExploreSet();
            CharacterSkillSet();
            if(m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0){
                transform.Find("BackGround").localPosition = new Vector3(0, 270, 0);
                m_pSkillBack.transform.localPosition = new Vector3(0, -70, 0);
                m_pExploreBack.transform.localPosition = new Vector3(0, -180, 0);
            }
            else{
                m_pExploreBack.transform.localPosition = new Vector3(0, -100, 0);
            }
        }
        else if(m_ePanelState == PanelState.ChangeCitizen){
            m_pBackGroundBack.transform.Find("KickBtn").gameObject.SetActive(true);
            CharacterCureCompleteSet();
        }

        // In ChangeCitizen and ExploreSelect the level-up button keeps the hidden state set above.
        // In every other mode LevelUpBtnCheck shows it unless the character is already at the last
        // level.
        if(m_ePanelState != PanelState.ChangeCitizen  && m_ePanelState != PanelState.ExploreSelect){//치료완료일시엔 레벨업 불가
            LevelUpBtnCheck();
        }
    }
    /// <summary>
    /// Flips the lock flag of the selected character and rebuilds the panel in the same mode, which
    /// redraws every section as well as the lock icon. KickBtn refuses a locked citizen outside
    /// ChangeCitizen mode.
    /// </summary>
    public void LockBtn(){
        if(CharacterManager.GetInst().isLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId)){
            CharacterManager.GetInst().UnLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId);
        }
        else{
            CharacterManager.GetInst().LockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId);
        }

        OpenPanel(m_ePanelState);
    }

    /// <summary>
    /// Shows the level-up button unless IsLastLevel reports that the character's total exp is
    /// already at the top level.
    /// </summary>
    private void LevelUpBtnCheck(){
        if(CharacterManager.GetInst().IsLastLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()) == true){
            m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.SetActive(false);
        }
        else{
            m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the skill section from the character's named data. Every pass of the loop writes the
    /// same Name, Explain and sprite widgets, so with several buff ids the last one in m_aBuffIds
    /// is what stays on screen. Text keys are built from the id, so id 5 reads BUFF_NAME_5 and
    /// BUFF_EXPLAIN_5.
    /// </summary>
    private void CharacterSkillSet(){
        if(m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0){
            CharacterManager.CitizenNamedData nameData =  CharacterManager.GetInst().GetCitizenNamedData(m_pLobbyScene.m_pSelectCharacter.m_iNamedId);

            m_pSkillBack.SetActive(true);

            for(int i = 0 ; i < nameData.m_aBuffIds.Length ; i++){
                BuffManager.buffData tempData = BuffManager.GetInst().GetBuffData(nameData.m_aBuffIds[i]);

                m_pSkillBack.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_NAME_"+nameData.m_aBuffIds[i]);
                m_pSkillBack.transform.Find("Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_EXPLAIN_"+nameData.m_aBuffIds[i]); ;
                // The icon name is the buff's resource name with the ingame_buff_item_ prefix.
                m_pSkillBack.transform.Find("SkillImg/Sprite").GetComponent<UISprite>().spriteName = "ingame_buff_item_"+tempData.m_strResName;
            }
        }
    }



    /// <summary>
    /// Prices a full Rp refill in gold as missing Rp times the RP_CURE_BY_GOLD constant. For
    /// example max 100, Rp 70 and a constant of 5 gives 30 × 5 = 150 gold. With enough gold a
    /// confirm dialog opens in RpCureInfo state; otherwise a go-to-market dialog opens. Nothing
    /// happens when Rp is already full. int.Parse throws if the constant is not an integer string.
    /// </summary>
    public void RpCureBtn(){
        if(CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter) > m_pLobbyScene.m_pSelectCharacter.m_iRp){
            int diffRp = CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter) - m_pLobbyScene.m_pSelectCharacter.m_iRp;
            int coinCure = diffRp * int.Parse(GlobalManager.GetInst().GetConstValue("RP_CURE_BY_GOLD"));

            if(PlayerManager.GetInst().GetGold() >= coinCure){
				m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RP_COIN_CURE", coinCure.ToString()), UI_OkCancel.State.RpCureInfo, true);
            }
            else{
                // Payload handed to the GoMarket dialog; its State entry carries RpCureInfo along
                // with it.
                JsonObjectCollection objectCollection = new JsonObjectCollection();
                objectCollection.Add(new JsonStringValue("State", "RpCureInfo"));
                m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, objectCollection);
            }
        }
    }

    /// <summary>
    /// Ends the cure-complete view: closes this panel, opens the citizen list in InComeWait state,
    /// and advances the tutorial when one is running.
    /// </summary>
    public void CitizenCureCompleteBtn(){
        // In ChangeCitizen mode ClosePanel only hides the background and this panel and reopens no
        // list, so the InComeWait list opened next is the only one shown.
        ClosePanel();
        m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.InComeWait, true);
        if(TutorialManager.Instance.isEnable == true){
            TutorialManager.Instance.NextStep();
        }
    }

    /// <summary>
    /// Builds the cure-complete layout: it spawns the CureEffect prefab on the thumbnail, moves
    /// CharacterInfo and its children into a compact arrangement, and hides happiness, the state
    /// row, the equipment slots and the Rp cure button. The next OpenPanel call removes the effect
    /// and restores the defaults.
    /// </summary>
    private void CharacterCureCompleteSet(){
        m_pCureCompleteBack.SetActive(true);
        GameObject effectObj = Instantiate(ResourcesManager.GetInst().GetEffectResources("CureEffect")) as GameObject;
        // Setting transform.parent keeps the world position by default, which is why the local
        // position is zeroed right after to center the effect on the thumbnail.
        effectObj.transform.parent = m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").transform;
        effectObj.transform.localPosition = new Vector3(0,0,0);

        m_pBackGroundBack.transform.Find("CharacterInfo").localPosition = new Vector3(90,45,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Happiness").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("CharacterInfo/Level").localPosition = new Vector3(-95,30,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Exp").localPosition = new Vector3(25,30,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Job").localPosition = new Vector3(10,80,0);
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid").localPosition = new Vector3(25,-60,0);
		m_pBackGroundBack.transform.Find("StateLabel").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("StateSprite").gameObject.SetActive(false);
		m_pBackGroundBack.transform.Find("Mask").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Suit").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Bot").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("RpCureBtn").gameObject.SetActive(false);
		m_pBackGroundBack.transform.Find("CureMessage").gameObject.SetActive(true);
    }
	
    /// <summary>
    /// Shows how many of each of the four prepare buffs are owned and clears all four selection
    /// marks, so every explore open starts with nothing selected. The explanation area defaults to
    /// buff 1 with Point1 highlighted.
    /// </summary>
    private void CharacterExploreSet(){
        m_pExploreBack.SetActive(true);

        for(int i = 1 ; i <= 4 ; i ++){
            string tempString = "PrepareBuff" + i;
            // Count label reads "X " plus the owned count, for example "X 3".
            m_pExploreBack.transform.Find(tempString+"/Count").GetComponent<UILabel>().text = "X " + BuffManager.GetInst().GetPrepareBuffData(i).m_iCount;
            m_pExploreBack.transform.Find(tempString+"/Select").gameObject.SetActive(false);
        }
        // Focuses the guide on the start button only outside the tutorial, when the ExploreStart
        // preference is 0 and GuideStep is 1; unset preferences fall back to 0 and 1, so a fresh
        // install meets both conditions.
        if(TutorialManager.Instance.isEnable == false){
            if(PlayerPrefs.GetInt("ExploreStart", 0) == 0){
                if(PlayerPrefs.GetInt("GuideStep", 1) == 1){
                    m_pLobbyScene.GuideFocusOn(m_pExploreBack.transform.Find("StartBtn"), true);
                }
            }
        }

        
        // Same explanation setup as SelectPrepareBuff1 but without toggling a selection.
        m_pExploreBack.transform.Find("PrepareBuffExplain").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_1");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_1");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point1").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point2").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point3").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point4").gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows buff 1's name and explanation with Point1 highlighted, then toggles its Select mark.
    /// The toggle happens only when the owned count is not zero, so a buff with none owned can be
    /// read about but not picked. GameStartBtn later turns the visible Select marks into the chosen
    /// buff list.
    /// </summary>
    public void SelectPrepareBuff1(){
        m_pExploreBack.transform.Find("PrepareBuffExplain").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_1");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_1");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point1").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point2").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point3").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point4").gameObject.SetActive(false);

        // The Select child's activeSelf is the only record of the choice; the toggle flips it on
        // each tap.
        if(BuffManager.GetInst().GetPrepareBuffData(1).m_iCount != 0){
            if(m_pExploreBack.transform.Find("PrepareBuff1/Select").gameObject.activeSelf == true){
                m_pExploreBack.transform.Find("PrepareBuff1/Select").gameObject.SetActive(false);
            }
            else{
                m_pExploreBack.transform.Find("PrepareBuff1/Select").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same as SelectPrepareBuff1 for buff 2, with Point2 highlighted and the PrepareBuff2 mark
    /// toggled.
    /// </summary>
    public void SelectPrepareBuff2(){
        m_pExploreBack.transform.Find("PrepareBuffExplain").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_2");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_2");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point1").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point2").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point3").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point4").gameObject.SetActive(false);

        if(BuffManager.GetInst().GetPrepareBuffData(2).m_iCount != 0){
            if(m_pExploreBack.transform.Find("PrepareBuff2/Select").gameObject.activeSelf == true){
                m_pExploreBack.transform.Find("PrepareBuff2/Select").gameObject.SetActive(false);
            }
            else{
                m_pExploreBack.transform.Find("PrepareBuff2/Select").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same as SelectPrepareBuff1 for buff 3, with Point3 highlighted and the PrepareBuff3 mark
    /// toggled.
    /// </summary>
    public void SelectPrepareBuff3(){
        m_pExploreBack.transform.Find("PrepareBuffExplain").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_3");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_3");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point1").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point2").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point3").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point4").gameObject.SetActive(false);

        if(BuffManager.GetInst().GetPrepareBuffData(3).m_iCount != 0){
            if(m_pExploreBack.transform.Find("PrepareBuff3/Select").gameObject.activeSelf == true){
                m_pExploreBack.transform.Find("PrepareBuff3/Select").gameObject.SetActive(false);
            }
            else{
                m_pExploreBack.transform.Find("PrepareBuff3/Select").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same as SelectPrepareBuff1 for buff 4, with Point4 highlighted and the PrepareBuff4 mark
    /// toggled.
    /// </summary>
    public void SelectPrepareBuff4(){
        m_pExploreBack.transform.Find("PrepareBuffExplain").gameObject.SetActive(true);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_4");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_4");
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point1").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point2").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point3").gameObject.SetActive(false);
        m_pExploreBack.transform.Find("PrepareBuffExplain/Point4").gameObject.SetActive(true);

        if(BuffManager.GetInst().GetPrepareBuffData(4).m_iCount != 0){
            if(m_pExploreBack.transform.Find("PrepareBuff4/Select").gameObject.activeSelf == true){
                m_pExploreBack.transform.Find("PrepareBuff4/Select").gameObject.SetActive(false);
            }
            else{
                m_pExploreBack.transform.Find("PrepareBuff4/Select").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Plays the feedback for the chosen prepare buffs and then enters PlayScene. For each id in
    /// m_lSelectPrepareBuffIds it rewrites the count from BuffManager's current value, shows that
    /// buff's Minus marker and slides it to local y 40 over one second. With at least one buff, the
    /// scene loads after a one-second wait; with an empty list it loads at once.
    /// </summary>
    public void MinusPrepareBuff(){
        bool bStart = false;
        for(int i = 0 ; i < BuffManager.GetInst().m_lSelectPrepareBuffIds.Count ; i++){
            int tempId = BuffManager.GetInst().m_lSelectPrepareBuffIds[i];
            // The id becomes part of the child path, so only ids with a matching PrepareBuffN
            // child, which are 1 to 4 here, resolve to a widget.
            m_pExploreBack.transform.Find("PrepareBuff"+tempId+"/Count").GetComponent<UILabel>().text = "X " + BuffManager.GetInst().GetPrepareBuffData(tempId).m_iCount;
            m_pExploreBack.transform.Find("PrepareBuff"+tempId+"/Minus").gameObject.SetActive(true);
            m_pExploreBack.transform.Find("PrepareBuff"+tempId+"/Minus").DOLocalMoveY(40, 1f);
            bStart = true;
        }
        if(bStart == true){
            StartCoroutine(StartPlayScene());
        }
        else{
            AutoFade.LoadLevel("PlayScene");
        }
    }

    /// <summary>
    /// Waits the same one second as the Minus slide so the animation finishes before the fade
    /// starts.
    /// </summary>
    private IEnumerator StartPlayScene(){
        yield return new WaitForSeconds(1f);
        AutoFade.LoadLevel("PlayScene");
    }

    /// <summary>
    /// During the tutorial this only advances the tutorial, and only at step 900; no buff list is
    /// built and no request is sent. Otherwise it rebuilds m_lSelectPrepareBuffIds from the four
    /// Select marks in ascending id order, for example marks on 1 and 3 give [1, 3], then asks the
    /// web request to start the exploration.
    /// </summary>
    public void GameStartBtn(){
        if(TutorialManager.Instance.isEnable){
            if(TutorialManager.Instance.GetNowStep() == 900){
                TutorialManager.Instance.NextStep();
            }
        }
        else{
            // Clearing first keeps an earlier press from leaving stale or duplicate ids in the
            // shared list.
            BuffManager.GetInst().m_lSelectPrepareBuffIds.Clear();
            if(m_pExploreBack.transform.Find("PrepareBuff1/Select").gameObject.activeSelf == true){
                BuffManager.GetInst().m_lSelectPrepareBuffIds.Add(1);
            }
            if(m_pExploreBack.transform.Find("PrepareBuff2/Select").gameObject.activeSelf == true){
                BuffManager.GetInst().m_lSelectPrepareBuffIds.Add(2);
            }
            if(m_pExploreBack.transform.Find("PrepareBuff3/Select").gameObject.activeSelf == true){
                BuffManager.GetInst().m_lSelectPrepareBuffIds.Add(3);
            }
            if(m_pExploreBack.transform.Find("PrepareBuff4/Select").gameObject.activeSelf == true){
                BuffManager.GetInst().m_lSelectPrepareBuffIds.Add(4);
            }

            m_pLobbyScene.m_pLobbyWebRequest.ExploreStart();
        }
    }
	
    /// <summary>
    /// Builds the layered thumbnail on the main card: frame by rarity, body by skin and grade,
    /// hair, then suit and mask from equipped items. UpdateLevelUpInfoCount builds the same layers
    /// under the level-up popup with the same naming rules, so the two stay in step.
    /// </summary>
    private void CharacterThumbnailSet(){        
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        // Rare type 2 selects the _rare frame and 3 the _uniq frame; any other value keeps the
        // plain frame set just above.
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 2){
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 3){
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }
       
        // Suffix _w is added for sex type 2 and nothing otherwise; for example skin 2, grade 2 and
        // sex 2 give thumbnail_asian_w.
        string strSex = string.Empty;
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSexType == 2){
            strSex = "_w";
        }
        // Grade 1 uses the thumbnail_mu_ body names and grade 2 the plain ones. A skin id or grade
        // outside these cases leaves the Body sprite as it was from the previous character.
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 1){
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian"+strSex;
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian"+strSex;
            }
        }
        else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 2){
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian"+strSex;
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian"+strSex;
            }
        }
        else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 3){
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african"+strSex;
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african"+strSex;
            }
        }
        
        // Hair starts hidden and is shown only for a non-zero hair id. Grade 1 takes the hair's
        // mutation resource name with the mu prefix, while any other grade takes the citizen
        // resource name.
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").gameObject.SetActive (false);
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId != 0){
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").gameObject.SetActive (true);
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").GetComponent<UISprite>().spriteName 
                    = "thumbnail_mu_hair_"+CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strMutationResName;
            }
            else{
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").GetComponent<UISprite>().spriteName 
                    = "thumbnail_hair_"+CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strCitizenResName;
            }
        }
        
        // Suit and mask start hidden and are turned on by a matching equipped item. Item type 2
        // feeds the suit layer and type 3 the mask layer, and other types are skipped. If two
        // items share a type, the later one in the list decides the sprite.
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").gameObject.SetActive (false);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Mask").gameObject.SetActive(false);
        for(int i = 0 ; i < m_pLobbyScene.m_pSelectCharacter.m_lEquipItem.Count ; i ++){
            if(ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 2){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").gameObject.SetActive (true);
                // Suits that are not sex-shared get the same _w suffix as the body; shared suits
                // use one sprite for both.
                if(ItemManager.GetInst().GetSuitItemDataByItemId(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_isSexSharing == false){
                    m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_"+ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName+strSex;
                }
                else{
                    m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_"+ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if(ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 3){
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Mask").gameObject.SetActive(true);
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_"+ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
            }
        }
    }

    /// <summary>
    /// Fills the name, HP, exp, level, Rp, job, happiness and face for the selected character.
    /// SecondUpdate repeats the HP and exp part every second, so their formulas appear twice.
    /// </summary>
    private void CharacterInfoSet(){
        m_pBackGroundBack.transform.Find("Name").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;
        // HP bar is now over max as floats, for example 45 of 60 gives 0.75; the label shows both
        // values, as in "45 / 60".
        m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter) / (float)CharacterManager.GetInst().GetMaxHp(m_pLobbyScene.m_pSelectCharacter);
        m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter) + " / " + CharacterManager.GetInst().GetMaxHp(m_pLobbyScene.m_pSelectCharacter);      
		//Exp부분만 현재 레벨 구하면 되니까 사용했다!
		int nowLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
		// The exp bar shows progress within the current level only. lstExp is the previous level's
		// m_iNextExp, or 0 when no previous level data exists. With a previous threshold of 100, a
		// current threshold of 250 and exp of 160, the bar is (160 - 100) / (250 - 100) = 0.4.
		int lstExp = CharacterManager.GetInst().GetCitizenLevelData(nowLevel - 1) == null ? 0 : CharacterManager.GetInst().GetCitizenLevelData(nowLevel - 1).m_iNextExp;
		float charExpValue = (float)(CharacterManager.GetInst().GetNowExp(m_pLobbyScene.m_pSelectCharacter) - lstExp) / (float)(CharacterManager.GetInst().GetCitizenLevelData(nowLevel).m_iNextExp - lstExp);
        m_pBackGroundBack.transform.Find("CharacterInfo/Exp/Slider").GetComponent<UISlider>().value = charExpValue;

        // Shows MAX when IsMaxLevel holds, otherwise "Lv." plus the level taken from exp, such as
        // "Lv.7".
        if (CharacterManager.GetInst().IsMaxLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()) == true){
            m_pBackGroundBack.transform.Find("CharacterInfo/Level").GetComponent<UILabel>().text = "MAX";
        }
        else{
            m_pBackGroundBack.transform.Find("CharacterInfo/Level").GetComponent<UILabel>().text = "Lv."+ CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
        }

        // Rp bar uses the same now/max ratio as HP; the label puts the current Rp cast to float
        // before the maximum.
        m_pBackGroundBack.transform.Find("CharacterInfo/Rp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter) / (float)CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter);
		m_pBackGroundBack.transform.Find("CharacterInfo/Rp/Label").GetComponent<UILabel>().text = (float)CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter) + " / " + CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter);      

        // Job text and icon are both keyed by the job id, as JOB_ plus id and
        // lobby_icon_facilities_ plus id.
        m_pBackGroundBack.transform.Find("CharacterInfo/Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_"+m_pLobbyScene.m_pSelectCharacter.m_pData.m_iJobId);

        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Job").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Job").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_"+m_pLobbyScene.m_pSelectCharacter.m_pData.m_iJobId;

        m_pBackGroundBack.transform.Find("CharacterInfo/Happiness/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) + "%";

        // Face choice: any active desire gives the angry face, regardless of happiness. Otherwise
        // a happiness rate at or below SAD_HAPPINESS gives sad, and anything above gives happy.
        // With a threshold of 30, a rate of 30 is sad and 31 is happy.
        if(m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0){
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" +CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName+ "_angry";
        }
        else if(CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))){
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" +CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName+ "_sad";
        }
        else{
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" +CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName+ "_happy";
        }

        // The happiness icon uses the same inclusive threshold but ignores desire, so an angry
        // face can sit next to a smiling icon.
        if(CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))){
            m_pBackGroundBack.transform.Find("CharacterInfo/Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else{
            m_pBackGroundBack.transform.Find("CharacterInfo/Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
    }

    /// <summary>
    /// Each ability bar is the stat divided by its ABILITY_*_MAX constant, for example Str 12 with
    /// a max of 20 gives 0.6 and the label "12/20". The label shows the constant string exactly as
    /// stored.
    /// </summary>
    private void CharacterAbilitySet(){
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Con/Slider").GetComponent<UISlider>().value = (float)m_pLobbyScene.m_pSelectCharacter.GetCon() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX"));
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Dex/Slider").GetComponent<UISlider>().value = (float)m_pLobbyScene.m_pSelectCharacter.GetDex() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX"));
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Str/Slider").GetComponent<UISlider>().value = (float)m_pLobbyScene.m_pSelectCharacter.GetStr() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX"));
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Luck/Slider").GetComponent<UISlider>().value = (float)m_pLobbyScene.m_pSelectCharacter.GetLuck() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX"));

        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Con/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetCon() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Dex/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetDex() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Str/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetStr() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Luck/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetLuck() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");   
    }

    /// <summary>
    /// Equipment slots are reset to default images and plain frames first, so a character with an
    /// empty slot does not inherit the previous character's item. Slot 2 feeds Suit, slot 3 Mask
    /// and slot 4 Bot, each using its own inven_ sprite prefix.
    /// </summary>
    private void CharacterItemSet(){
        m_pBackGroundBack.transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_default_mask";
        m_pBackGroundBack.transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_default_clothing";
        m_pBackGroundBack.transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_default_bot";

        m_pBackGroundBack.transform.Find("Suit").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox";
        m_pBackGroundBack.transform.Find("Mask").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox";
        m_pBackGroundBack.transform.Find("Bot").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox";

        // A null result means the slot is empty and keeps the defaults. Grade 2 gives the rare
        // frame and grade 3 the unique frame.
        if(m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2) != null){
            ItemManager.ItemData equipedItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2);
            if(equipedItemData.m_iGrade == 2){
                m_pBackGroundBack.transform.Find("Suit").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_rare";
            }
            else if(equipedItemData.m_iGrade == 3){
                m_pBackGroundBack.transform.Find("Suit").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_uniq";
            }

            m_pBackGroundBack.transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_"+equipedItemData.m_strResName;
        }
		
		if(m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3) != null){
            ItemManager.ItemData equipedItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3);
            if(equipedItemData.m_iGrade == 2){
                m_pBackGroundBack.transform.Find("Mask").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_rare";
            }
            else if(equipedItemData.m_iGrade == 3){
                m_pBackGroundBack.transform.Find("Mask").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_uniq";
            }

            m_pBackGroundBack.transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_mask_"+equipedItemData.m_strResName;
        }
		
		if(m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4) != null){
            ItemManager.ItemData equipedItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4);
            if(equipedItemData.m_iGrade == 2){
                m_pBackGroundBack.transform.Find("Bot").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_rare";
            }
            else if(equipedItemData.m_iGrade == 3){
                m_pBackGroundBack.transform.Find("Bot").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_uniq";
            }
            m_pBackGroundBack.transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_pet_"+equipedItemData.m_strResName;
        }
    }

    /// <summary>
    /// Sets the state text and a location icon. Without floor data the character counts as walking
    /// unless they appear in the explore wait list, which shows the residence icon. With floor data
    /// the icon follows the room type: 1 room, 2 the facility kind, 4 bunker gate, 5 workshop. Any
    /// other type leaves the previous sprite.
    /// </summary>
    private void CharacterStateSet(){
        m_pBackGroundBack.transform.Find("StateLabel").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowCharacterState(m_pLobbyScene.m_pSelectCharacter);

        if(RoomManager.GetInst().GetIsCharacterFloorData(m_pLobbyScene.m_pSelectCharacter.m_iId) == null){
            bool isWalk = true;
            // The loop runs over the whole wait list; any entry with a matching id switches the
            // icon to residence.
            for(int i = 0 ; i < PlayerManager.GetInst().m_lExploreWaitList.Count ; i++){
                if(PlayerManager.GetInst().m_lExploreWaitList[i].m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId){
                    isWalk = false;
                }
            }

            if(isWalk){
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_walk";
            }
            else{
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_residence";
            }
        }
        else{
            // The room comes from the floor data's shelter room id, so the icon describes the room
            // the citizen is placed in.
            RoomManager.RoomsData tempData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pLobbyScene.m_pSelectCharacter.m_iId).m_iShelterRoomId);

            if(tempData.m_iType == 1){
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_room";
            }
            else if(tempData.m_iType == 2){
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_"+tempData.m_iTypeKind;
            }
            else if(tempData.m_iType == 4){
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_bunkergate";
            }
            else if(tempData.m_iType == 5){
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_workshop";
            }
        }
    }

    /// <summary>
    /// Fills the desire section when the character has a desire. The clear button shows that
    /// desire's m_iAccelRuby, the same value DesireClearBtn compares with the player's ruby.
    /// </summary>
    private void CharacterDesireSet(){
        if(m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0){
            m_pDesireBack.SetActive(true);
            m_pDesireBack.transform.Find("Title").GetComponent<UILabel>().text = CharacterManager.GetInst().GetDesireTitleText(m_pLobbyScene.m_pSelectCharacter.m_iDesireId);
            m_pDesireBack.transform.Find("Body").GetComponent<UILabel>().text = CharacterManager.GetInst().GetDesireBodyText(m_pLobbyScene.m_pSelectCharacter.m_iDesireId);

            m_pDesireBack.transform.Find("DesireClearBtn/Label").GetComponent<UILabel>().text = (CharacterManager.GetInst().GetDesire(m_pLobbyScene.m_pSelectCharacter.m_iDesireId).m_iAccelRuby).ToString();
        }
    }

    /// <summary>
    /// The button sits inside m_pDesireBack, which is shown only for a non-zero desire id. With
    /// enough ruby a DesireClear confirm dialog opens with the cost in its text; otherwise a plain
    /// LACK_RUBY message opens.
    /// </summary>
    public void DesireClearBtn(){
        int requireCash = CharacterManager.GetInst().GetDesire(m_pLobbyScene.m_pSelectCharacter.m_iDesireId).m_iAccelRuby;
        if(PlayerManager.GetInst().GetRuby() >= requireCash){
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("DESIRE_CLEAR", requireCash.ToString()), UI_OkCancel.State.DesireClear, true);
        }
        else{
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
        }
    }




    /// <summary>
    /// Hides the dimming background and this panel, then returns to the panel the user came from.
    /// ListSelect reopens the full citizen list, ExploreSelect the explore-start list, and
    /// InvasionSelect the occupation list. DirectSelect and ChangeCitizen open nothing here.
    /// </summary>
    public void ClosePanel(){
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        if(m_ePanelState == PanelState.ListSelect){
            m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.AllShow, false);
        }
        else if(m_ePanelState == PanelState.ExploreSelect){
            m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreStart, false);
        }
        else if(m_ePanelState == PanelState.InvasionSelect){
            // The occupation panel's own current state is passed back so it reopens as it was
            // left.
            m_pLobbyScene.OpenOccuatpionCitizenListPanel(m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().GetPanelState());
        }
        
    }

    /// <summary>
    /// Counts frame time and calls SecondUpdate once it reaches a second. With 0.4-second frames
    /// the timer reads 0.4, 0.8, then 1.2, triggers a refresh, and restarts at 0, so refreshes land
    /// about once per second rather than exactly.
    /// </summary>
    void Update () {
        m_fSecondTimer += Time.deltaTime;
        if(m_fSecondTimer >= 1){
            SecondUpdate();
            m_fSecondTimer = 0;
        }
    }

    /// <summary>
    /// The three equipment slot handlers hide this panel and its background, then open the
    /// equipment list filtered to the tapped slot: Suit here, Mask and Bot below.
    /// </summary>
    public void OpenCharacterInfoSuit(){
        m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
        m_pLobbyScene.OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState.Suit);
    }

    public void OpenCharacterInfoMask(){
        m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
        m_pLobbyScene.OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState.Mask);
    }

    public void OpenCharacterInfoBot(){
        m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
        m_pLobbyScene.OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState.Bot);
    }

    /// <summary>
    /// Refreshes only the HP and exp bars, the values that can change while the panel stays open.
    /// It does nothing until OpenPanel has set the controller and a character is selected. The HP
    /// label casts to int and drops the fraction, so 45.7 shows as 45.
    /// </summary>
    private void SecondUpdate(){
        if(m_pLobbyScene != null && m_pLobbyScene.m_pSelectCharacter != null){
			float tempNowche = CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter);
            float tempMaxhp = CharacterManager.GetInst().GetMaxHp(m_pLobbyScene.m_pSelectCharacter);
            m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Slider").GetComponent<UISlider>().value = tempNowche / tempMaxhp;
            m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Label").GetComponent<UILabel>().text = ((int)tempNowche) + " / " + ((int)tempMaxhp);

			int nowLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
			int lstExp = CharacterManager.GetInst().GetCitizenLevelData(nowLevel - 1) == null ? 0 : CharacterManager.GetInst().GetCitizenLevelData(nowLevel - 1).m_iNextExp;
			float charExpValue = (float)(CharacterManager.GetInst().GetNowExp(m_pLobbyScene.m_pSelectCharacter) - lstExp) / (float)(CharacterManager.GetInst().GetCitizenLevelData(nowLevel).m_iNextExp - lstExp);
            m_pBackGroundBack.transform.Find("CharacterInfo/Exp/Slider").GetComponent<UISlider>().value = charExpValue;
        }
    }

    /// <summary>
    /// Lets other panels read the mode this panel was last opened in.
    /// </summary>
    public LobbyScene_CitizenInfoPanel.PanelState GetPanelState(){
        return m_ePanelState;
    }

    //행복도
    public void OpenHappinessInfo(){
        // Shows the happiness breakdown: the total with the same sad-threshold icon, the fixed
        // living bonus from BASIC_HAPPINESS, the job and room bonuses, the HP bonus, and the
        // desire penalty. Each signed row gets a bad icon when negative and a smile otherwise.
        m_pHappinessInfoBack.SetActive(true);
        CharacterManager.CharacterOwn character = m_pLobbyScene.m_pSelectCharacter;
        if(CharacterManager.GetInst().GetNowHappinessRate(character) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))){
            m_pHappinessInfoBack.transform.Find("TotalHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else{
            m_pHappinessInfoBack.transform.Find("TotalHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }

        m_pHappinessInfoBack.transform.Find("TotalHappy/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHappinessRate(character) + "%";

        m_pHappinessInfoBack.transform.Find("Grid/LiveHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_LIVE_PLUS") + " +" +GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS") + "%";

        // Both bonuses stay 0 for a citizen with no floor data, such as one walking or waiting.
        int jobPlusHappy = 0;
		int roomPlusHppy = 0;

        if(RoomManager.GetInst().GetIsCharacterFloorData(character.m_iId) != null){
            int roomId = RoomManager.GetInst().GetIsCharacterFloorData(character.m_iId).m_iShelterRoomId;
            // The job bonus applies only when the room's related job equals the citizen's job; for
            // example room job 3 with citizen job 3 adds the room's m_iPlusHappiness, and any
            // other job adds 0.
            if(RoomManager.GetInst().GetRoomData(roomId).m_iRelationJobId == character.m_pData.m_iJobId){
                jobPlusHappy = RoomManager.GetInst().GetRoomData(roomId).m_iPlusHappiness;
            }

            RoomManager.RoomFloorData rFloorData = RoomManager.GetInst().GetIsCharacterFloorData(character.m_iId);
            roomPlusHppy = RoomManager.GetInst().GetRoomNowLevelData(rFloorData).m_iPlusHappiness;
        }

        // Sign formatting: a negative value gets a space before its own minus, as in " -5%", while
        // zero or positive gets " +", as in " +0%" or " +5%".
        if(jobPlusHappy < 0){
            m_pHappinessInfoBack.transform.Find("Grid/JobHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else{
            m_pHappinessInfoBack.transform.Find("Grid/JobHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("Grid/JobHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_JOB_PLUS")+(jobPlusHappy < 0 ? " " : " +")+   jobPlusHappy + "%";
        if(roomPlusHppy < 0){
            m_pHappinessInfoBack.transform.Find("Grid/RoomHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else{
            m_pHappinessInfoBack.transform.Find("Grid/RoomHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("Grid/RoomHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_ROOM_PLUS")+ (roomPlusHppy < 0 ? " " : " +") + roomPlusHppy + "%";

        int hpPlusHappy = CharacterManager.GetInst().GetPlusHappinessByHp(character);

        if(hpPlusHappy < 0){
            m_pHappinessInfoBack.transform.Find("Grid/HpHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else{
            m_pHappinessInfoBack.transform.Find("Grid/HpHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("Grid/HpHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_HP_PLUS")+ (hpPlusHappy < 0 ? " " : " +") + hpPlusHappy + "%";

		int desirePlusHappy = 0;
		// The desire row always shows a minus sign. Mathf.Abs gives the same text whether the
		// penalty is stored as 10 or -10, " -10%", and 0 is shown when there is no desire.
		if(character.m_iDesireId != 0){
			desirePlusHappy = Mathf.Abs(CharacterManager.GetInst().GetDesire(character.m_iDesireId).m_iPlusHappiness);
		}
		m_pHappinessInfoBack.transform.Find("Grid/DesireHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_DESIRE_PLUS")+" -"+ desirePlusHappy + "%";
    }

    /// <summary>
    /// Hides only the breakdown popup; the main panel stays open.
    /// </summary>
    public void CloseHappinessInfo(){
        m_pHappinessInfoBack.SetActive(false);
    }

    /// <summary>
    /// Opens the rename popup with the current name shown, sets the input label's text from
    /// NAME_CHANGE_INPUT, and empties the typed value.
    /// </summary>
    public void OpenChangeName(){
        m_pChangeNameBack.SetActive(true);
        m_pChangeNameBack.transform.Find("NowName").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;
        m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>().label.text = LanguageManager.GetInst().GetText("NAME_CHANGE_INPUT");
        m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>().value = "";
    }

    public void CloseChangeName(){
        m_pChangeNameBack.SetActive(false);
    }

    /// <summary>
    /// Sends the selected character's id and the typed name through ChangeCharacterName. The popup
    /// is not closed here.
    /// </summary>
    public void ChangeNameBtn(){
        UIInput input = m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>();

        m_pLobbyScene.m_pLobbyWebRequest.ChangeCharacterName(m_pLobbyScene.m_pSelectCharacter.m_iId, input.value);
    }

    /// <summary>
    /// Opens the level-up popup in its info view. The failure count lives in PlayerManager and is
    /// sent with each GoldLevelUp request, so resetting it here starts every session with no
    /// accumulated bonus.
    /// </summary>
    public void OpenLevelUp(){
        m_pLevelUpBack.SetActive(true);
        PlayerManager.GetInst().m_iLevelUpFailCount = 0;
        UpdateLevelUpInfoCount(false);
    }

    /// <summary>
    /// After a result, closes the popup once the last level is reached; otherwise it returns to the
    /// info view for the next attempt.
    /// </summary>
    public void LevelUpResultOkBtn(){
        if(CharacterManager.GetInst().IsLastLevel(m_pLobbyScene.m_pSelectCharacter.GetExp())){
            CloseLevelUp();
        }
        else{
            UpdateLevelUpInfoCount(false);
        }
    }

    /// <summary>
    /// Rebuilds the level-up popup. It redraws the thumbnail, then shows either the result view
    /// (true) with effect, title, new level and a scale pop, or the info view (false) with current
    /// and next level, success rate, failures and gold cost. Both child views are hidden first so
    /// only one is visible.
    /// </summary>
    public void UpdateLevelUpInfoCount(bool isResult){
        // Removes a previous CureEffect clone so repeated results do not stack effects on the
        // thumbnail.
        if(m_pLevelUpBack.transform.Find("CitizenImg/CureEffect(Clone)") != null){
            Destroy(m_pLevelUpBack.transform.Find("CitizenImg/CureEffect(Clone)").gameObject);
        }

        m_pLevelUpBack.transform.Find("Info").gameObject.SetActive(false);
        m_pLevelUpBack.transform.Find("Result").gameObject.SetActive(false);
        // From here to the face choice this follows the same layering rules as
        // CharacterThumbnailSet and CharacterInfoSet, applied to the popup's CitizenImg.
        m_pLevelUpBack.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 2){
            m_pLevelUpBack.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 3){
            m_pLevelUpBack.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }
        
        string strSex = string.Empty;
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSexType == 2){
            strSex = "_w";
        }
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 1){
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian"+strSex;
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2){
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian"+strSex;
            }
        }
        else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 2){
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian"+strSex;
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2){
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian"+strSex;
            }
        }
        else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 3){
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african"+strSex;
            }
            else if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2){
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african"+strSex;
            }
        }

        m_pLevelUpBack.transform.Find("CitizenImg/Hair").gameObject.SetActive (false);
        if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId != 0){
            m_pLevelUpBack.transform.Find("CitizenImg/Hair").gameObject.SetActive (true);
            if(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1){
                m_pLevelUpBack.transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName 
                    = "thumbnail_mu_hair_"+CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strMutationResName;
            }
            else{
                m_pLevelUpBack.transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName 
                    = "thumbnail_hair_"+CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strCitizenResName;
            }
        }

        m_pLevelUpBack.transform.Find("CitizenImg/Suit").gameObject.SetActive (false);
        m_pLevelUpBack.transform.Find("CitizenImg/Mask").gameObject.SetActive(false);
        for(int i = 0 ; i < m_pLobbyScene.m_pSelectCharacter.m_lEquipItem.Count ; i ++){
            if(ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 2){
                m_pLevelUpBack.transform.Find("CitizenImg/Suit").gameObject.SetActive (true);
                if(ItemManager.GetInst().GetSuitItemDataByItemId(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_isSexSharing == false){
                    m_pLevelUpBack.transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_"+ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName+strSex;
                }
                else{
                    m_pLevelUpBack.transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_"+ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if(ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 3){
                m_pLevelUpBack.transform.Find("CitizenImg/Mask").gameObject.SetActive(true);
                m_pLevelUpBack.transform.Find("CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_"+ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        if(m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0){
            m_pLevelUpBack.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" +CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName+ "_angry";
        }
        else if(CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))){
            m_pLevelUpBack.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" +CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName+ "_sad";
        }
        else{
            m_pLevelUpBack.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" +CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName+ "_happy";
        }
        
        // Result view: the effect is parented and centered as in CharacterCureCompleteSet.
        if(isResult == true){
			m_pLevelUpBack.transform.Find("Result").gameObject.SetActive(true);
			GameObject effectObj = Instantiate(ResourcesManager.GetInst().GetEffectResources("CureEffect")) as GameObject;
			effectObj.transform.parent = m_pLevelUpBack.transform.Find("CitizenImg").transform;
			effectObj.transform.localPosition = new Vector3(0,0,0);

            // Title reads MAX_LEVEL once the new exp is at the last level, otherwise
            // LEVELUP_SUCCESS.
            if(CharacterManager.GetInst().IsLastLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()) == true){
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAX_LEVEL");
            }
            else{
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LEVELUP_SUCCESS");
            }

            m_pLevelUpBack.transform.Find("Result/NowLevel").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp()).ToString();
            
            // Kills a sequence that is still playing before the field is replaced, so two tweens
            // never scale the same sprite at once.
            if(m_pLevelEffectSeq != null){
                if(m_pLevelEffectSeq.IsPlaying()){
                    m_pLevelEffectSeq.Kill();
				}
            }
            m_pLevelEffectSeq = DOTween.Sequence();
			
            // The result icon scales from 0 to 1 over half a second; the appended callback kills
            // the sequence once the scale finishes.
            m_pLevelUpBack.transform.Find("Result/Sprite").transform.localScale = new Vector3(0,0,0);
            m_pLevelEffectSeq.Append(m_pLevelUpBack.transform.Find("Result/Sprite").DOScale(1, 0.5f));
            m_pLevelEffectSeq.AppendCallback(delegate(){
                m_pLevelEffectSeq.Kill();
				});
				
            m_pLevelEffectSeq.Play();
        }else{
            // Info view built from the current level's data and the next level's data, if any.
            m_pLevelUpBack.transform.Find("Info").gameObject.SetActive(true);
            int nowLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
            CharacterManager.CitizenLevelData nowLevelData = CharacterManager.GetInst().GetCitizenLevelData(nowLevel);
            CharacterManager.CitizenLevelData nextLevelData = CharacterManager.GetInst().GetCitizenLevelData(nowLevel+1);

            m_pLevelUpBack.transform.Find("Info/NowLevel").GetComponent<UILabel>().text = "Lv."+nowLevel;
            // Next level shows MAX when there is no level data for the level after this one.
            if(nextLevelData != null){
                m_pLevelUpBack.transform.Find("Info/NextLevel").GetComponent<UILabel>().text = "Lv."+nextLevelData.m_iLevel;
            }
            else{
                m_pLevelUpBack.transform.Find("Info/NextLevel").GetComponent<UILabel>().text = "MAX";
            }

            // The success rate is failures times LEVEL_UP_PLUS_RATE plus the level's base rate.
            // With 2 failures, a plus rate of 5 and a base of 40, plusRate is 10. The two ints are
            // added before "%" is appended, giving "50%", and the bonus row reads "(+10%)".
            int plusRate = PlayerManager.GetInst().m_iLevelUpFailCount * int.Parse(GlobalManager.GetInst().GetConstValue("LEVEL_UP_PLUS_RATE"));
            m_pLevelUpBack.transform.Find("Info/SuccessRate").GetComponent<UILabel>().text = plusRate+CharacterManager.GetInst().GetCitizenLevelData(nowLevel).m_iFirstLevelUpRate+"%";
            m_pLevelUpBack.transform.Find("Info/FailCount").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("FAIL_COUNT", PlayerManager.GetInst().m_iLevelUpFailCount.ToString());
            m_pLevelUpBack.transform.Find("Info/FailPlusRate").GetComponent<UILabel>().text = "(+"+plusRate+"%)";
            // With no failures the plain LEVELUP title is shown and the failure rows are hidden;
            // after any failure the title switches to LEVELUP_FAIL and both rows appear.
            if(PlayerManager.GetInst().m_iLevelUpFailCount == 0){
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LEVELUP");
                m_pLevelUpBack.transform.Find("Info/FailCount").gameObject.SetActive(false);
                m_pLevelUpBack.transform.Find("Info/FailPlusRate").gameObject.SetActive(false);
            }
            else{
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LEVELUP_FAIL");
                m_pLevelUpBack.transform.Find("Info/FailCount").gameObject.SetActive(true);
                m_pLevelUpBack.transform.Find("Info/FailPlusRate").gameObject.SetActive(true);
            }
            // The cost shown is the same m_iLevelUpGold that LevelUpBtn checks against the
            // player's gold.
            m_pLevelUpBack.transform.Find("Info/LevelUpBtn/Label").GetComponent<UILabel>().text = nowLevelData.m_iLevelUpGold.ToString();
        }        
    }

    /// <summary>
    /// Closing after failures asks for confirmation first, since OpenLevelUp resets the failure
    /// count and its bonus on the next open; with no failures it closes straight away.
    /// </summary>
    public void CloseLevelUpBtn(){
        if(PlayerManager.GetInst().m_iLevelUpFailCount != 0){
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LEVELUP_CLOSE"), UI_OkCancel.State.LevelUpClose, true);
        }
        else{
            CloseLevelUp();
        }
    }

    public void CloseLevelUp(){
        m_pLevelUpBack.SetActive(false);
    }

    /// <summary>
    /// Attempts a gold level-up. With gold at or above the current level's cost, the request goes
    /// out with the character id and the current failure count; otherwise a go-to-market dialog
    /// opens, here with no payload.
    /// </summary>
    public void LevelUpBtn(){
        int nowLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
        CharacterManager.CitizenLevelData nowLevelData = CharacterManager.GetInst().GetCitizenLevelData(nowLevel);   

        if(PlayerManager.GetInst().GetGold() >= nowLevelData.m_iLevelUpGold){
            m_pLobbyScene.m_pLobbyWebRequest.GoldLevelUp(m_pLobbyScene.m_pSelectCharacter.m_iId, PlayerManager.GetInst().m_iLevelUpFailCount);
        }
        else{
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true);
        }
    }

    /// <summary>
    /// Banishes the selected citizen after checks. ChangeCitizen mode skips the checks and opens
    /// the WaitCitizenKick dialog. Otherwise the player must own more than one grade-2 character
    /// and the citizen must be unlocked. For example, two grade-2 characters give pushCount 2 and
    /// allow the kick, while one gives the CITIZEN_MINIMUM message. The count covers the whole list
    /// whatever the selected character's grade.
    /// </summary>
    public void KickBtn(){
        int pushCount = 0;
        for(int i = 0 ; i < PlayerManager.GetInst().m_lCharacterList.Count ; i ++){
            if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2){
                pushCount ++;
            }
        }
        if(m_ePanelState == PanelState.ChangeCitizen){
            JsonObjectCollection objectCollection = new JsonObjectCollection();
            // Flag passed to the confirm dialog with isListKick set to false; the list panel's own
            // kick path is a different caller.
            objectCollection.Add(new JsonBooleanValue("isListKick", false));
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), UI_OkCancel.State.WaitCitizenKick, true, objectCollection);
        }
        else if(pushCount > 1){
            if(!CharacterManager.GetInst().isLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId)){
				JsonObjectCollection objectCollection = new JsonObjectCollection();
				objectCollection.Add(new JsonBooleanValue("isListKick", false));
				m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), UI_OkCancel.State.CitizenKick, true, objectCollection);
            }
            else{
				m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LOCK_CHARACTER"), UI_Ok.State.Normal);
            }
        }
        else{
			m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("CITIZEN_MINIMUM"), UI_Ok.State.Normal);
        }
    }

    /// <summary>
    /// Trims the typed name one character at a time from the end while the input label is wider
    /// than 256, stopping early if the value becomes empty.
    /// </summary>
    public void OnNameInputed(){
        UIInput input = m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>();

        while(input.label.width > 256){
            if(input.value.Equals(string.Empty)){
                break;
            }
            input.value = input.value.Substring(0, input.value.Length-1);
        }
    }

    /// <summary>
    /// Hides this panel and its background and opens the guide list at its CitizenInfo entry.
    /// </summary>
    public void GuideBtn(){
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.CitizenInfo);
    }

    /// <summary>
    /// Same hiding as GuideBtn, but it opens guide data 10 directly in CitizenInfo mode instead of
    /// the list.
    /// </summary>
    public void DirectGuideBtn(){
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        m_pLobbyScene.OpenGuidePanel(GuideManager.GetInst().GetGuideData(10), LobbyScene_GuidePanel.PanelState.CitizenInfo);
    }

}
