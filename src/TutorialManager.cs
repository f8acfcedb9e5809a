    /*
     * Runs a scripted tutorial as a numbered step machine: each NextStep call makes the queued
     * step current, does that step's UI or data work in one switch, and queues the step that
     * follows. StartTutorial keeps references to the player's real room, character, mission, map,
     * inventory and currency data, puts the tutorial lists and one generated character in their
     * place, then loads the lobby. SkipTutorial assigns the kept references back and reloads the
     * lobby. Most steps lock every button under UI Root, unlock one target and attach a scaling
     * cursor to it, then return without advancing, so moving on needs some caller to invoke
     * NextStep. Steps that would normally reach the server instead build a dictionary, round-trip
     * it through MiniJson and JsonTextParser, and pass it to the manager parsers and the lobby or
     * play completion handlers.
     */
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using ChemiJson;

    /// <summary>
    /// Singleton component kept across scene loads; the Instance getter builds a host GameObject on
    /// first use if no instance has registered itself yet.
    /// </summary>
    public class TutorialManager : MonoBehaviour {
	
	    //-------------------------- 튜토리얼 용 -------------------------
	    private bool m_isEnable;
	    /// <summary>
	    /// StartTutorial sets this true and SkipTutorial sets it false; this class only writes it.
	    /// </summary>
	    public bool isEnable { get{ return m_isEnable;} set{ m_isEnable = value;}}
	
	    /// <summary>
	    /// Step being executed; NextStep copies m_iNextStep into it before dispatching, so this
	    /// never changes except through NextStep, StartTutorial and Awake.
	    /// </summary>
	    private int m_iNowStep;
	    /// <summary>
	    /// Step the next NextStep call will run; almost every case overwrites it, and SetNextStep
	    /// lets outside code redirect the sequence, which is the only way 1250 can become current
	    /// because no case queues it.
	    /// </summary>
	    private int m_iNextStep;
	    /// <summary>
	    /// Target count for the current step's condition, set by NowStepSetCondisionValue; stays 0
	    /// until a step sets it.
	    /// </summary>
	    private int m_iCondisionValue;
	    /// <summary>
	    /// Running count compared with m_iCondisionValue; reset to 0 when a target is set and
	    /// raised only by IncreaseNowStep.
	    /// </summary>
	    private int m_iNowConditionValue;
	
	    /// <summary>
	    /// Every cursor spawned by UnlockUIBtn or SpriteCursor, held so DeleteCursor can remove
	    /// them all before the next highlight appears.
	    /// </summary>
	    private List<GameObject> m_pCursorObjList;
	    /// <summary>
	    /// Tutorial versions of floor, mission and map data that StartTutorial installs in the
	    /// managers; Awake only creates them empty, so they have to be filled before StartTutorial
	    /// for the tutorial to have any floors, missions or maps.
	    /// </summary>
	    public List<RoomManager.RoomFloorData> m_lTutoRoomFloorData;
	    public List<MissionManager.MissionData> m_lTutoMissionData;
	    public List<MapManager.MapData> m_lTutoMapData;
	
	    /// <summary>
	    /// References to the managers' live lists taken by StartTutorial; the list objects are not
	    /// copied, and SkipTutorial assigns these same references back.
	    /// </summary>
	    public List<RoomManager.RoomFloorData> m_lOriginRoomFloorData;
	    public List<CharacterManager.CharacterOwn> m_lOriginCharacterData;
	    public List<CharacterManager.CharacterOwn> m_lOriginWaitCharacterData;
	    public List<CharacterManager.CharacterOwn> m_lOriginExploreWaitData;
	    public List<MissionManager.MissionData> m_lOriginMissionData;
	    public List<MissionManager.MissionData> m_lOriginMissionProgressData;
	    public List<MissionManager.MissionData> m_lOriginMissionCompleteData;
	    public List<MapManager.MapData> m_lOriginMapData;
	    public List<ItemManager.Item> m_lOriginInventoryData;
	    /// <summary>
	    /// Gold, free ruby and paid ruby read by StartTutorial before it sets gold and free ruby to
	    /// 0; SkipTutorial writes all three back.
	    /// </summary>
	    public int m_iOriginGold;
	    public int m_iOriginRuby;
	    public int m_iOriginPayRuby;
	
	    /// <summary>
	    /// Latest delay coroutine, kept so SkipTutorial can stop it before it calls NextStep while
	    /// the lobby is being reloaded.
	    /// </summary>
	    private IEnumerator m_cDelayNextStepCorutine;

	    //--------------------------------------------------------------
	
	    public MissionManager.MissionData GetMissionData(int id){
		
		    // Linear search by id over the tutorial mission list only; the first match wins, and
		    // null comes back when no tutorial mission has that id.
		    for(int i=0; i<m_lTutoMissionData.Count;i++){
			    if(m_lTutoMissionData[i].m_iId == id){
				    return m_lTutoMissionData[i];
			    }		
		    }
		    return null;
	    }
	    /// <summary>
	    /// The closed mission id is not used; the pick is always a random eligible tutorial
	    /// mission.
	    /// </summary>
	    public MissionManager.MissionData PickNextMission(int iCloseId) {
		
		    return PickRandomMission();
	    }
	    private MissionManager.MissionData PickRandomMission() {
		
		    // Gathers, for every open condition the mission manager reports as met, the tutorial
		    // missions that are not already in the player's mission list, then returns one of them
		    // uniformly at random.
		    List<MissionManager.MissionData> pPickList = new List<MissionManager.MissionData>();      
		
		    // 오픈조건 만족한 이벤트 리스트 뽑기
		    foreach (MissionManager.MissionOpenCondition pConditionData in MissionManager.GetInst().m_pOpenCondiList) {
			    // 오픈 조건 체크
			    if (MissionManager.GetInst().CheckOpenTypeCondition(pConditionData.m_eOpenType, pConditionData.m_iOpenRef1, pConditionData.m_iOpenRef2)) {
				    // A mission id that appears under two met conditions is added twice, so it
				    // becomes twice as likely to be picked.
				    foreach (int iMissionId in pConditionData.m_aMissionIds) {
					    // 리스트에 추가
					    if(!PlayerManager.GetInst().m_pMissionList.Contains(GetMissionData(iMissionId))){			
						    pPickList.Add(GetMissionData(iMissionId));
					    }
				    }
			    }
		    }
		
		    // 미션을 오픈해줌
		    return pPickList[Random.Range(0, pPickList.Count)];
	    }

	    /// <summary>
	    /// Lazy singleton: returns the registered instance, or creates a GameObject named
	    /// TutorialManager with this component; Awake runs during AddComponent and also assigns
	    /// m_Instance.
	    /// </summary>
	    public static TutorialManager Instance {
		    get {
			    if( m_Instance == null ) {
				    m_Instance = new GameObject("TutorialManager").AddComponent<TutorialManager>();
			    }
			    return m_Instance;
		    }
	    }
	
	    private static TutorialManager m_Instance = null;

	    /// <summary>
	    /// Resets the step machine so the first NextStep runs step 100, keeps the host object
	    /// across scene loads, and allocates the lists; a second instance's Awake would take over
	    /// m_Instance.
	    /// </summary>
	    void Awake() {
		    m_iNowStep = 0;
		    m_iNextStep = 100;
		    DontDestroyOnLoad(this);
		
		    m_Instance = this;
		    m_pCursorObjList = new List<GameObject>();	
		    m_lTutoRoomFloorData = new List<RoomManager.RoomFloorData>();
		    m_lTutoMissionData = new List<MissionManager.MissionData>();
		    m_lTutoMapData = new List<MapManager.MapData>();
	    }
	
	    /// <summary>
	    /// Clears the static reference before destroying the host, so the next Instance access
	    /// creates a fresh manager whose step state starts over.
	    /// </summary>
	    public void Destory() {
		    m_Instance = null;	
		    DestroyImmediate(this.gameObject);	
	    }

	    public int GetNowStep(){
		    return m_iNowStep;
	    }

	    /// <summary>
	    /// Only queues the step; nothing happens until NextStep is called.
	    /// </summary>
	    public void SetNextStep(int step){
		    m_iNextStep = step;
	    }

	    /// <summary>
	    /// Advances the machine: the queued step becomes current, then the switch acts on it and
	    /// queues its successor. Cases that call NextStep themselves run the successor at once in
	    /// the same call, cases using DelayTutorial run it after the delay, and the rest wait for
	    /// an outside call. A step number with no case leaves m_iNextStep equal to m_iNowStep, so
	    /// the next call runs that same number again.
	    /// </summary>
	    public void NextStep() {
		    m_iNowStep = m_iNextStep;
		
		    // Only the controller of the loaded scene is found and the other stays null, so lobby
		    // steps have to run in the lobby and steps 1200 and 1750 in the play scene.
		    LobbyScene_Controller lobbyScene = null;
		    PlayScene_Controller playScene=null;
		    if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null){
			    lobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		    }
		    if(GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null){
			    playScene = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
		    }
		
		    // GameObject.Find only returns active objects, so TutorialPanel has to be active
		    // already for this lookup to succeed; the call keeps it active.
		    GameObject.Find("TutorialPanel").SetActive(true);
		
		    // Shared by the steps that stand in for a server reply: a dictionary is serialized
		    // with MiniJson and reparsed into the JsonObjectCollection the manager Parse methods
		    // take, while itemReceiveParam carries the ids those methods need next to the payload.
		    JsonTextParser parser = new JsonTextParser();
		    JsonObjectCollection collection;
		    Dictionary<string, object> itemReceiveParam = new Dictionary<string, object>();
		
		    switch(m_iNowStep){	
		    // Opening step: hides the skip button, locks the UI, and lets the delay coroutine run
		    // step 150 after 3 seconds.
		    case 100:
			    //로비에서 튜토리얼 시작
			    lobbyScene.m_pTutorialPanel.transform.Find("TutorialSkipBtn").gameObject.SetActive(false);
			    LockAllUIBtn();
			    DelayTutorial(3.0f);
			    m_iNextStep = 150;
			    break;		
		    case 150:
			    // Page ids become prefab names, for example "1" loads TutorialBack_1.
			    OpenTutorialPagePanel("1");
			    m_iNextStep = 200;
			    break;
		    case 200:
			    // The skip button is shown again from this step on; LockChildUIBtn never disables
			    // an object with that name.
			    lobbyScene.m_pTutorialPanel.transform.Find("TutorialSkipBtn").gameObject.SetActive(true);
			    //메뉴버튼을 클릭 하도록함
			    LockAllUIBtn();
			    // The second argument is the cursor's local Y offset under the target: 60 for
			    // single buttons, 40 for scroll-list rows.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/BelowMenus/MenuPopupBtn"),60.0f);
			    m_iNextStep = 300;
			    break;
		    case 300:
			    //맵선택 버튼을 클릭 하도록함
			    DeleteCursor();
			    LockAllUIBtn();
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/BelowMenus/MenuGrid/MapSelectBtn"),60.0f);
			    m_iNextStep = 400;
			    break;
		    case 400:
			    //맵 선택 화면 출력
			    DeleteCursor();
			    OpenTutorialPagePanel("2");
			    m_iNextStep = 500;
			    break;
		    case 500:
			    //출격버튼을 클릭 하도록함
			    LockAllUIBtn();
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MapSelectBack/Start/StartBtn"),60.0f);
			    m_iNextStep = 550;
			    break;
		    case 550:
			    // Selects map 100 locally and runs step 600 within this same call, with no player
			    // input in between.
			    MapManager.GetInst().SetNowSelectMap(100);
			    m_iNextStep = 600;
			    NextStep();
			    break;
		    case 600:
			    //돌발 퀘스트 출력
			    DeleteCursor();
			    OpenTutorialPagePanel("3");
			    m_iNextStep = 700;
			    break;
		    case 700:
			    //시민 리스트 버튼 클릭
			    LockAllUIBtn();
			    // Always highlights the first row of the citizen grid.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject,40.0f);
			    m_iNextStep = 800;
			    break;
		    case 800:
			    //시민 정보창 출력
			    DeleteCursor();
			    OpenTutorialPagePanel("4");
			    m_iNextStep = 900;
			    break;
		    case 900:
			    LockAllUIBtn();	
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenInfoBack/ExploreBack/StartBtn"),60.0f);
			    m_iNextStep = 950;
			    break;
		    case 950:
			    // Queued before the completion handler runs, so anything that handler triggers
			    // already sees 1000 as the next step.
			    m_iNextStep = 1000;
			    // Stands in for the explore-start reply: with map 100 chosen at step 550 the
			    // payload is {"character":{"hp":current
			    // hp,"isExplore":true,"lastExploreMapId":100}}, parsed into the character manager
			    // before the lobby's completion handler runs.
			    itemReceiveParam.Add("characterSrl",lobbyScene.m_pSelectCharacter.m_iId);
			
			    Dictionary<string, object> dicData = new Dictionary<string, object>();
			    Dictionary<string, object> itemInfoData = new Dictionary<string, object>();
			    itemInfoData.Add("hp",CharacterManager.GetInst().GetNowHp(lobbyScene.m_pSelectCharacter));
			    itemInfoData.Add("isExplore",true);
			    itemInfoData.Add("lastExploreMapId",MapManager.GetInst().GetNowSelectMap().m_iId);
			
			    dicData.Add("character",itemInfoData);
			    collection = parser.Parse(MiniJson.Serialize(dicData)) as JsonObjectCollection;			
			    CharacterManager.GetInst().ParseExploreStart(collection,itemReceiveParam);
			
			    lobbyScene.m_pLobbyWebRequest.ExploreStartComplete();
			    break;
		    case 1000:
			    LockAllUIBtn();
			    // Hides the lobby mission list, then the delay coroutine runs 1050 after 3
			    // seconds.
			    GameObject.Find("UI Root/BasicPanel/MissionList").SetActive(false);
			    DelayTutorial(3.0f);
			
			    m_iNextStep = 1050;
			    break;
		    case 1050:
			    DeleteCursor();
			    OpenTutorialPagePanel("5");
			    m_iNextStep = 1200;
			    break;	
		    // Opens all UI for free play, sets a condition target of 3 with the count at 0, and
		    // puts cursors on every item box and character object in every stage, then moves
		    // straight on to 1225.
		    case 1200:
			    DeleteCursor();
			    UnlockAllUIBtn();
			
			    // Because 1225 becomes current right after this, only IncreaseNowStep(1225)
			    // counts: after three such calls the count is 3 and CheckCondition returns true.
			    NowStepSetCondisionValue(3);
			    foreach(KeyValuePair<int,PlayScene_Controller.Stage> dic in playScene.GetStageMap()){
				    for(int i=0; i<dic.Value.m_pItemBoxObjs.Count; i++){
					    dic.Value.m_pItemBoxObjs[i].SetCursor();
				    }
			    }
			    foreach(KeyValuePair<int,PlayScene_Controller.Stage> dic in playScene.GetStageMap()){
				    for(int i=0; i<dic.Value.m_pCharacterObjs.Count; i++){
					    dic.Value.m_pCharacterObjs[i].SetCursor();
				    }
			    }
			
			    m_iNextStep = 1225;
			    NextStep();
			    break;
			
		    case 1225:
			    // Waiting state during play: only queues 1600, so the next NextStep shows page 6.
			    m_iNextStep = 1600;
			    break;
		    case 1250:
			    // Shows the "dead" page; 1275 then unlocks the result OK button and drops back to
			    // 1225, which again queues 1600.
			    OpenTutorialPagePanel("dead");
			    m_iNextStep = 1275;
			    break;
		    case 1275:
			    LockAllUIBtn();
			    UnlockUIBtn(GameObject.Find("UI Root/ResultPanel/OkBtn"),60.0f);
			    m_iNextStep = 1225;
			    NextStep();
			    break;
		    case 1600:
			    DeleteCursor();
			    OpenTutorialPagePanel("6");
			    m_iNextStep = 1700;
			    break;
		    case 1700:
			    //결과 보상 출력창 클릭
			    LockAllUIBtn();	
			    UnlockUIBtn(GameObject.Find("UI Root/ResultPanel/OkBtn"),60.0f);
			    m_iNextStep = 1750;
			    break;
		    case 1750:
			    // Applies the play results locally in place of a server exit call, with 1800
			    // queued first.
			    m_iNextStep = 1800;
			    PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() + playScene.m_iGetGold);
			    // SetRuby receives free ruby plus the earned amount, for example 0 after
			    // StartTutorial plus 5 earned sets 5.
			    PlayerManager.GetInst().SetRuby(PlayerManager.GetInst().GetFreeRuby() + playScene.m_iGetRuby);
			    // An hp below 1 is stored as 1, so the selected character never comes back with
			    // zero or less.
			    if(playScene.m_pChar.GetHp() < 1){
				    PlayerManager.GetInst().m_pSelectCharacter.m_iHp=1;
			    }else{
				    PlayerManager.GetInst().m_pSelectCharacter.m_iHp=(int) playScene.m_pChar.GetHp();
			    }
			    PlayerManager.GetInst().m_pSelectCharacter.m_iRp=(int) playScene.m_pChar.GetRp();
			
			    // Carried items are replaced, not merged: each collected entry becomes one Item
			    // with the key as id and the value as count.
			    PlayerManager.GetInst().m_pSelectCharacter.m_lHaveItem.Clear();
			    foreach(KeyValuePair<int,int> item in playScene.m_dGetItemList){
				    ItemManager.Item itemData = new ItemManager.Item();
				    itemData.m_iId = item.Key;
				    itemData.m_iCount = item.Value;
				    PlayerManager.GetInst().m_pSelectCharacter.m_lHaveItem.Add(itemData);
			    }
			    // For each killed id, the first monster data with that id is marked killed; ids
			    // with no matching monster data change nothing.
			    for(int i=0; i<playScene.m_lKillMonsterList.Count; i++){
				    for(int j=0; j<MonsterManager.GetInst().m_lMonsterDataList.Count; j++){
					    if(MonsterManager.GetInst().m_lMonsterDataList[j].m_iId == playScene.m_lKillMonsterList[i]){
						    MonsterManager.GetInst().m_lMonsterDataList[j].m_isKill = true;
						    break;
					    }
				    }
			    }
			    // Each rescued character is added as a new owner with id 1, taking the data and
			    // equipment of its temporary owner and starting with empty carried-item and rescue
			    // lists.
			    for(int i=0; i<playScene.m_lGetCharacterList.Count; i++){
				    CharacterManager.TempCharacterOwn owner = playScene.m_lGetCharacterList[i].m_pTempCharacterOwn;
				
				    CharacterManager.CharacterOwn rescueOwner = new CharacterManager.CharacterOwn();
				    rescueOwner.m_iId = 1;
				    rescueOwner.m_pData = owner.m_pData;
				    rescueOwner.m_lEquipItem = owner.m_lEquipItem;
				    rescueOwner.m_lHaveItem = new List<ItemManager.Item>();
				    rescueOwner.m_lRescueCharacter = new List<CharacterManager.CharacterOwn>();
				    PlayerManager.GetInst().m_pSelectCharacter.m_lRescueCharacter.Add(rescueOwner);
			    }
			    MissionManager.GetInst().SaveMissionProgressAfterExplore();
			
			    PlayerManager.GetInst().m_isExploreGetAdBox = false;
			
			    playScene.m_pPlayWebRequest.ExploreExitComplete();
			    break;
		    case 1800:
			    LockAllUIBtn();
			    // Locks the UI and runs 1850 after 3 seconds.
			    DelayTutorial(3.0f);
			    m_iNextStep = 1850;
			    break;		
		    case 1850:
			    DeleteCursor();
			    OpenTutorialPagePanel("7");
			    m_iNextStep = 1900;
			    break;
		    case 1900:
			    LockAllUIBtn();	
			    //돌아온 시민 배너 클릭
			    GameObject AlarmGrid = GameObject.Find("UI Root/BasicPanel/BelowMenus/AlarmGrid");
			    for(int i=0;i<AlarmGrid.transform.childCount;i++){
				    if(AlarmGrid.transform.GetChild(i).GetComponent<LobbyScene_AlarmContent>().m_iId == 4){
					    UnlockUIBtn(AlarmGrid.transform.GetChild(i).gameObject,60.0f);
					    break;
				    }
			    }	
			    m_iNextStep = 1950;
			    break;
		    case 1950:
			    DeleteCursor();			
			    OpenTutorialPagePanel("8");
			    m_iNextStep = 2000;
			    break;
		    case 2000:
			    LockAllUIBtn();	
			    //행방불명된 시민정보 출력
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject,40.0f);
			    m_iNextStep = 2100;
			    break;
		    case 2100:
			    DeleteCursor();
			    LockAllUIBtn();	
			    //돌아온 시민 반환
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/ExploreRetrunBack/ReturnBtn"),60.0f);
			    m_iNextStep = 2150;
			    break;
		    case 2150:
			    // Stands in for the explore report: the payload is an empty object, serialized as
			    // "{}", with the character id passed as srl; 2200 then runs in the same call.
			    itemReceiveParam.Add("srl",lobbyScene.m_pSelectCharacter.m_iId);
			    Dictionary<string, object> explorerRexploreInfoData = new Dictionary<string, object>();	
			    collection = parser.Parse(MiniJson.Serialize(explorerRexploreInfoData)) as JsonObjectCollection;						
			    CharacterManager.GetInst().ParseReportExploreData(collection,itemReceiveParam);
			
			    lobbyScene.m_pLobbyWebRequest.ExploreReturnComplete(itemReceiveParam);
			    m_iNextStep = 2200;
			    NextStep();
			    break;
		    case 2200:
			    DeleteCursor();
			    OpenTutorialPagePanel("9");
			    m_iNextStep = 2300;
			    break;
		    case 2300:
			    LockAllUIBtn();	
			    //보급품 도착 배너 클릭
			    AlarmGrid = GameObject.Find("UI Root/BasicPanel/BelowMenus/AlarmGrid");
			    for(int i=0;i<AlarmGrid.transform.childCount;i++){
				    if(AlarmGrid.transform.GetChild(i).GetComponent<LobbyScene_AlarmContent>().m_iId == 3){
					    UnlockUIBtn(AlarmGrid.transform.GetChild(i).gameObject,60.0f);
					    break;
				    }
			    }	
			    m_iNextStep = 2400;
			    break;
		    case 2400:
			    DeleteCursor();
			    //2번째 가이드 미션 완료 버튼 클릭
			    LockAllUIBtn();	
			    // Unlocks the CompleteBtn of the mission row whose mission id is 10000; the search
			    // stops at the first such row.
			    GameObject missionGrid = GameObject.Find("UI Root/BasicPanel/MissionBack/MissionGrid");
			    for(int i=0;i<missionGrid.transform.childCount;i++){
				    if(missionGrid.transform.GetChild(i).GetComponent<LobbyScene_MissionContent>().m_pMissionData.m_iId == 10000){
					    UnlockUIBtn(missionGrid.transform.GetChild(i).Find("CompleteBtn").gameObject,60.0f);
					    break;
				    }
			    }
			    m_iNextStep = 2500;
			    break;
		    case 2500:
			    DeleteCursor();
			    OpenTutorialPagePanel("10");
			    m_iNextStep = 2600;
			    break;
		    case 2600:
			    LockAllUIBtn();	
			    //가이드 미션 완료창 출력
			    GameObject AlarmGrid2 = GameObject.Find("UI Root/BasicPanel/BelowMenus/AlarmGrid");
			    for(int i=0;i<AlarmGrid2.transform.childCount;i++){
				    if(AlarmGrid2.transform.GetChild(i).GetComponent<LobbyScene_AlarmContent>().m_iId == 5){
					    UnlockUIBtn(AlarmGrid2.transform.GetChild(i).gameObject,60.0f);
					    break;
				    }
			    }
			    m_iNextStep = 2650;
			    break;
            case 2650:
                DeleteCursor();
                OpenTutorialPagePanel("11");
                m_iNextStep = 2700;
                break;
            case 2700:
			    LockAllUIBtn();	
			    //돌아온 시민 리스트 버튼 클릭
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MutationListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("WaitState/InRoomBtn").gameObject,40.0f);
			    m_iNextStep = 2800;
			    break;

            case 2800:
                DeleteCursor();
                OpenTutorialPagePanel("12");
                m_iNextStep = 2900;
                break;            
		    case 2900:
			    LockAllUIBtn();	
			    
			    // Unlocks the OK button of the feedback panel.
			    UnlockUIBtn(GameObject.Find("UI Root/FeedbackPanel/OkBack/OkBtn"),60.0f);
			    m_iNextStep = 3000;
			    break;
		    case 3000:
			    DeleteCursor();
			    LockAllUIBtn();	
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MutationListBack/CloseBtn"),60.0f);
			    m_iNextStep = 3100;
			    break;
		    case 3100:
			    DeleteCursor();
			    LockAllUIBtn();	

			    //휴게실 잠금
			    GameObject rooms = GameObject.Find("Rooms");
			    for(int i=0; i<rooms.transform.childCount; i++){
				    RoomManager.RoomFloorData floor = rooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData;
				    if(RoomManager.GetInst().GetRoomData(floor.m_iShelterRoomId).m_iType == 3){
					    SpriteCursor(rooms.transform.GetChild(i).gameObject,new Vector3(0.0f,0.65f,-7.0f));
					    break;
				    }
			    }
			    m_iNextStep = 3200;
			    break;
		    case 3200:	
			    DeleteCursor();
			    LockAllUIBtn();				
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/UnLockRoomBack/OpenBtn"),60.0f);
			    m_iNextStep = 3300;
			    break;
		    case 3300:
			    DeleteCursor();
			    OpenTutorialPagePanel("13");
			    m_iNextStep = 3400;
			    break;
		    case 3400:
			    LockAllUIBtn();		
			    // Repeats the step 3100 room search and cursor.
			    rooms = GameObject.Find("Rooms");
			    for(int i=0; i<rooms.transform.childCount; i++){
				    RoomManager.RoomFloorData floor = rooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData;
				    if(RoomManager.GetInst().GetRoomData(floor.m_iShelterRoomId).m_iType == 3){
					    SpriteCursor(rooms.transform.GetChild(i).gameObject,new Vector3(0.0f,0.65f,-7.0f));
					    break;
				    }
			    }
			    m_iNextStep = 3500;
			    break;
		    case 3500:					
			    DeleteCursor();
			    LockAllUIBtn();	
			    //돌아온 시민 리스트 버튼 클릭
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/RoomBack/Mutation Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject,40.0f);
			    m_iNextStep = 3600;
			    break;
		    case 3600:
			    DeleteCursor();
			    OpenTutorialPagePanel("14");
			    m_iNextStep = 3700;
			    break;
		    case 3700:
			    LockAllUIBtn();
			    // Highlights the first row of the mutation list window.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MutationListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject,40.0f);
			    m_iNextStep = 3725;
			    break;
		    case 3725:
			
			    //방 슬롯에 시민 배치 로드
			    Dictionary<string, object> param = new Dictionary<string, object>();
			    Dictionary<string, object> onEntryCharacter = new Dictionary<string, object>();
			    onEntryCharacter.Add("srl",lobbyScene.m_pSelectCharacter.m_iId);
			
			    Dictionary<string, object> dataData = new Dictionary<string, object>();
			    dataData.Add("shelterFloorId",lobbyScene.m_pSelectRoom.m_pFloorData.m_iId);
			    dataData.Add("shelterRoomSlot",lobbyScene.m_pSelectSlot.m_iSlot);
			    dataData.Add("shelterRoomTaskStartTs",SubUtill.GetServerTime());
			    onEntryCharacter.Add("data",dataData);
			    param.Add("onEntryCharacter",onEntryCharacter);
			
			    collection = parser.Parse(MiniJson.Serialize(param)) as JsonObjectCollection;				
			    RoomManager.GetInst().ParseFloorSlotEntry(collection);
			
			    lobbyScene.m_pLobbyWebRequest.RoomSlotEntryComplete(false);
			    m_iNextStep = 3750;
			    NextStep();

			    break;
		    case 3750:
			    DeleteCursor();
			    OpenTutorialPagePanel("15");
			    m_iNextStep = 3800;
			    break;
		    case 3800:					
			    DeleteCursor();
			    LockAllUIBtn();	
			    // Unlocks the ruby cure button in the first room slot row.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/RoomBack/Mutation Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("SlotState/RubyCureBtn").gameObject,40.0f);
			    m_iNextStep = 3850;
			    break;
		    case 3850:
			    itemReceiveParam.Add("characterSrl",lobbyScene.m_pSelectCharacter.m_iId);
			
			    dicData = new Dictionary<string, object>();
			    Dictionary<string, object> characterInfoData = new Dictionary<string, object>();

			    // The cure count sent is the current count plus one, so 0 becomes 1; the task
			    // start time is the current server time.
			    characterInfoData.Add("cureCnt",lobbyScene.m_pSelectCharacter.m_iCureCount+1);
			    characterInfoData.Add("shelterRoomTaskStartTs",SubUtill.GetServerTime());

			    dicData.Add("character",characterInfoData);			
			
			    collection = parser.Parse(MiniJson.Serialize(dicData)) as JsonObjectCollection;			
			    CharacterManager.GetInst().ParseCureData(collection,itemReceiveParam);			
			    lobbyScene.m_pLobbyWebRequest.CureMutationComplete(false);
			
			    m_iNextStep = 3900;
			    NextStep();
			    break;
		    case 3900:
			    DeleteCursor();
			    OpenTutorialPagePanel("16");
			    m_iNextStep = 4000;
			    break;
		    case 4000:
			    LockAllUIBtn();		
			    // Unlocks the citizen change button in the first room slot row.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/RoomBack/Mutation Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("SlotState/CitizenChangeBtn").gameObject,40.0f);
			    m_iNextStep = 4050;
			    break;
		    case 4050:
			    // Stands in for the citizen-change reply by rolling a replacement citizen locally,
			    // then 4100 runs in the same call.
			    itemReceiveParam.Add("characterSrl",lobbyScene.m_pSelectCharacter.m_iId);

			    //시세별 생성 가능 시민 등급을 가져옴
			    CharacterManager.MutationPollutionLevelData pExploreCitizenGenData = CharacterManager.GetInst().GetPollutionLevelData(lobbyScene.m_pSelectCharacter.m_pData.m_iStartPollutionLevel);
			
			    //생성할 수 있는 시민 중에 하나를 뽑음
			    int iCitizenGenListRandomID = pExploreCitizenGenData.m_aCitizenGenIds[Random.Range(0,pExploreCitizenGenData.m_aCitizenGenIds.Length)];
						
			    //랜덤 시민 생성
			    CharacterManager.CitizenGenData pDefinitionData = CharacterManager.GetInst().GetCitizenGenData(iCitizenGenListRandomID);//대체할 시민에 대한 정보를 가져온다.
			    dicData = new Dictionary<string, object>();
			    characterInfoData = new Dictionary<string, object>();
			    // Grade is always 2 here; rare type comes from the drawn citizen definition.
			    characterInfoData.Add("grade",2);
			    characterInfoData.Add("rareType",pDefinitionData.m_iRareType);
			    // Each stat uses Unity's integer Random.Range between the first and last entries
			    // of its potential array, which excludes the upper bound: an array {3, 5, 7}
			    // yields 3 to 6.
			    int iInitialcon = Random.Range(pDefinitionData.m_aConPotentialRange[0], pDefinitionData.m_aConPotentialRange[pDefinitionData.m_aConPotentialRange.Length - 1]);
			    int iIinitialDex = Random.Range(pDefinitionData.m_aDexPotentialRange[0], pDefinitionData.m_aDexPotentialRange[pDefinitionData.m_aDexPotentialRange.Length - 1]);
			    int iInitialStr = Random.Range(pDefinitionData.m_aStrPotentialRange[0], pDefinitionData.m_aStrPotentialRange[pDefinitionData.m_aStrPotentialRange.Length - 1]);
			    int iInitialLuck = Random.Range(pDefinitionData.m_aLuckPotentialRange[0], pDefinitionData.m_aLuckPotentialRange[pDefinitionData.m_aLuckPotentialRange.Length - 1]);
			    characterInfoData.Add("con",iInitialcon);
			    characterInfoData.Add("dex",iIinitialDex);
			    characterInfoData.Add("str",iInitialStr);
			    characterInfoData.Add("luck",iInitialLuck);
			
			    // Each equipment slot draws a random id from its list when the list is non-empty;
			    // a slot with no item is sent as 0.
			    ItemManager.ItemData pMaskItem = null;
			    if(pDefinitionData.m_aMaskId.Length != 0){
				    pMaskItem = ItemManager.GetInst().GetItemData(pDefinitionData.m_aMaskId[Random.Range(0,pDefinitionData.m_aMaskId.Length)]);
			    }
			
			    characterInfoData.Add("itemMaskId",pMaskItem!=null ? pMaskItem.m_iId : 0);
			
			    ItemManager.ItemData pSuitItem = null;
			    if(pDefinitionData.m_aSuitId.Length != 0){
				    pSuitItem = ItemManager.GetInst().GetItemData(pDefinitionData.m_aSuitId[Random.Range(0,pDefinitionData.m_aSuitId.Length)]);		
			    }
			    characterInfoData.Add("itemSuitId",pSuitItem!=null ? pSuitItem.m_iId : 0);
			
			    ItemManager.ItemData pBotItem = null;
			    if(pDefinitionData.m_aBotId.Length != 0){
				    pBotItem = ItemManager.GetInst().GetItemData(pDefinitionData.m_aBotId[Random.Range(0,pDefinitionData.m_aBotId.Length)]);
			    }
			    characterInfoData.Add("itemBotId",pBotItem!=null ? pBotItem.m_iId : 0);
			
			    // Max hp = DEFAULT_MAX_HP + the level 1 hp bonus + the con-table bonus looked up
			    // at rolled con plus mask and suit con. For example, con 4 with a mask adding 2
			    // reads the con table at 6.
			    int iPlusMaxHPEquipItem = 0;
			    if(pMaskItem != null){
				    iPlusMaxHPEquipItem += ItemManager.GetInst().GetMaskItemDataByItemId(pMaskItem.m_iId).m_iCon;
			    }
			    if(pSuitItem != null){
				    iPlusMaxHPEquipItem += ItemManager.GetInst().GetSuitItemDataByItemId(pSuitItem.m_iId).m_iCon;
			    }
			    int iSendMaxHP = int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_HP")) + CharacterManager.GetInst().GetCitizenLevelData(1).m_iPlusHp + CharacterManager.GetInst().GetConData(iInitialcon + iPlusMaxHPEquipItem).m_iPlusHp;
			    characterInfoData.Add("hp",iSendMaxHP);
			
			    // Max rp follows the same pattern, except that mask and suit rp are added directly
			    // instead of going through a stat table.
			    int iPlusMaxRPEquipItem = 0;
			    if(pMaskItem != null){
				    iPlusMaxRPEquipItem += ItemManager.GetInst().GetMaskItemDataByItemId(pMaskItem.m_iId).m_iPlusRp;
			    }
			    if(pSuitItem != null){
				    iPlusMaxRPEquipItem += ItemManager.GetInst().GetSuitItemDataByItemId(pSuitItem.m_iId).m_iPlusRp;
			    }
			    int iSendMaxRP = int.Parse (GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_RP")) + CharacterManager.GetInst().GetCitizenLevelData(1).m_iPlusRp + iPlusMaxRPEquipItem;
			    characterInfoData.Add("rp",iSendMaxRP);
			
			
			    dicData.Add("character",characterInfoData);
			    collection = parser.Parse(MiniJson.Serialize(dicData)) as JsonObjectCollection;			
			    CharacterManager.GetInst().ParseCitizenChanageData(collection,itemReceiveParam);			
			    lobbyScene.m_pLobbyWebRequest.ChangeMutationComplete(false);	
			    m_iNextStep = 4100;
			    NextStep();
			    break;
		    case 4100:
			    DeleteCursor();
			    OpenTutorialPagePanel("17");
			    m_iNextStep = 4200;
			    break;
		    case 4200:
			    LockAllUIBtn();					
			    // Unlocks the button that moves the cured citizen into the citizen list.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenInfoBack/CureCompleteBack/MoveInCitizenListBtn").gameObject,60.0f);
			    m_iNextStep = 4300;
			    break;
		    case 4300:
			    DeleteCursor();
			    OpenTutorialPagePanel("18");
			    m_iNextStep = 4400;
			    break;
		    case 4400:
			    LockAllUIBtn();		
			    // Unlocks the InRoomBtn in the first citizen list row.
			    UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("WaitState/InRoomBtn").gameObject,40.0f);
			    m_iNextStep = 4450;
			    break;
		 case 4450:
             // Converts the selected citizen locally with its id as srl, runs the lobby completion
             // handler, and shows page 19 after 3 seconds.
             itemReceiveParam.Add("srl", lobbyScene.m_pSelectCharacter.m_iId);
          

                //서버로보내고
                    CharacterManager.GetInst().ParseConvertInside(itemReceiveParam);
                    lobbyScene.m_pLobbyWebRequest.CitizenConvertInsideComplete(itemReceiveParam);
                m_iNextStep = 4500;
			    DelayTutorial(3.0f);
			    break;
		    case 4500:
			    DeleteCursor();
			    OpenTutorialPagePanel("19");
			    m_iNextStep = 4600;
			    break;
		    case 4600:
			    // Last step: hides the tutorial panel and calls ClearTutorial; 4600 stays queued,
			    // so another NextStep would run this step again.
			    lobbyScene.m_pTutorialPanel.SetActive(false);
			    lobbyScene.m_pLobbyWebRequest.ClearTutorial(false,true);
			    break;
		    }
	    }
	
	    /// <summary>
	    /// Instantiates the TutorialBack_ prefab for this id under TutorialPanel at its local
	    /// origin and opens it; the panel is found by name on every call, so it has to be active.
	    /// </summary>
	    private void OpenTutorialPagePanel(string id){
		    GameObject o = ResourcesManager.GetInst().GetUIResources("TutorialBack_"+id) as GameObject;
		    o = Instantiate(o, GameObject.Find("TutorialPanel").transform);
		    o.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		    o.GetComponent<Tutorial_PagePanel>().OpenPanel();
	    }
	
	    //조작 가능 ui들 전부 잠금
	    private void LockAllUIBtn(){			
		    // Walks the whole UI Root hierarchy.
		    LockChildUIBtn(GameObject.Find("UI Root").transform);
	    }
	
	    //조작 가능 ui들 전부 언락
	    public void UnlockAllUIBtn(){			
		    UnlockChildUIBtn(GameObject.Find("UI Root").transform);
	    }
	
	    //조작 가능 ui들 전부 언락 메소드 tranform쪽
	    private void UnlockChildUIBtn(Transform trans){
		    for(int i=0; i<trans.childCount; i++){
			    if(trans.GetChild(i).GetComponent<UIButton>() != null){
				    trans.GetChild(i).GetComponent<UIButton>().enabled = true;
			    }	else if(trans.GetChild(i).GetComponent<BoxCollider>() != null){
				    trans.GetChild(i).GetComponent<BoxCollider>().enabled = true;
			    }
			    if(trans.GetChild(i).childCount!=0){
				    UnlockChildUIBtn(trans.GetChild(i));
			    }
		    }
	    }
	
	    //조작 가능 ui들 잠금 메소드 transform쪽
	    private void LockChildUIBtn(Transform trans){
		    // Same walk as the unlock method, but objects named MainUIBlackBG or TutorialSkipBtn
		    // keep their state; their children are still visited and can be locked.
		    for(int i=0; i<trans.childCount; i++){
			    if(!trans.GetChild(i).name.Equals("MainUIBlackBG") &&
				    !trans.GetChild(i).name.Equals("TutorialSkipBtn")){
				    if(trans.GetChild(i).GetComponent<UIButton>() != null){
					    trans.GetChild(i).GetComponent<UIButton>().enabled = false;
				    }	else if(trans.GetChild(i).GetComponent<BoxCollider>() != null){
					    trans.GetChild(i).GetComponent<BoxCollider>().enabled = false;
				    }
			    }
			    if(trans.GetChild(i).childCount!=0){
				    LockChildUIBtn(trans.GetChild(i));
			    }
		    }
	    }
	
	    /// <summary>
	    /// Enables only the target's BoxCollider.
	    /// </summary>
	    private void UnlockBoxCollider(GameObject target){
		    target.GetComponent<BoxCollider>().enabled = true;
	    }
	
	    //조작 가능 ui 언락 하단 3d 커서출력
	    private void UnlockUIBtn(GameObject target, float yCursorPos){		
		    // Enables the one target (UIButton first, else BoxCollider), then parents a cursor to
		    // it at (0, yCursorPos, 0), tweening from its scale to 1.5 times that scale, at NGUI
		    // depth 100 so it draws over widgets with lower depth.
		    if(target.GetComponent<UIButton>() != null){
			    target.GetComponent<UIButton>().enabled = true;
		    }	else if(target.GetComponent<BoxCollider>() != null){
			    target.GetComponent<BoxCollider>().enabled = true;
		    }		
		
		    GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("NguiTutorialCursor"),GameObject.Find("UI Root").transform) as GameObject;
		    // Re-parents the cursor from UI Root to the target, so it follows the target and is
		    // destroyed with it.
		    cursor.transform.parent = target.transform;
		    cursor.transform.localPosition = new Vector3(0,yCursorPos,0);//이동해야할 타겟의 하단위치
		    cursor.GetComponent<TweenScale>().from = cursor.transform.localScale;
		    cursor.GetComponent<TweenScale>().to = cursor.transform.localScale*1.5f;
		    cursor.GetComponent<UISprite>().depth = 100;
		
		    m_pCursorObjList.Add(cursor);
	    }
	
	    //조작 가능 ui 언락 하단 2d 커서출력	
	    private void SpriteCursor(GameObject target,Vector3 pos){			
		    GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;
		    cursor.transform.parent = target.transform;
		    cursor.transform.localPosition = pos;//이동해야할 타겟의 하단위치
		    cursor.GetComponent<TweenScale>().from = cursor.transform.localScale;
		    cursor.GetComponent<TweenScale>().to = cursor.transform.localScale*1.5f;
		     m_pCursorObjList.Add(cursor);
	    }
	
	    //조작 가능 ui 언락 하단 커서제거
	    private void DeleteCursor(){
		    if(m_pCursorObjList.Count != 0){
			    for(int i=0; i<m_pCursorObjList.Count; i++){
				    DestroyImmediate(m_pCursorObjList[i]);
			    }
			    m_pCursorObjList.Clear();
		    }
	    }
	
	    /// <summary>
	    /// Sets a new target and starts the count over from 0.
	    /// </summary>
	    private void NowStepSetCondisionValue(int value){
		    m_iNowConditionValue =0;
		    m_iCondisionValue = value;
	    }
	
	    /// <summary>
	    /// Counts only while the given step is current, so calls made after the tutorial has moved
	    /// on are ignored.
	    /// </summary>
	    public void IncreaseNowStep(int step){
		    if(m_iNowStep == step){
			    m_iNowConditionValue++;
		    }
	    }
	
	    /// <summary>
	    /// True once the count reaches the target; before any target is set both are 0, so this
	    /// starts out true.
	    /// </summary>
	    public bool CheckCondition(){
		    if(m_iCondisionValue <= m_iNowConditionValue){
			    return true;
		    }
		    return false;
	    }

	    //일정시간 후 튜토리얼 화면 출력
	    private void DelayTutorial(float delay){
		    // Each call replaces the stored reference, so SkipTutorial can stop only the latest
		    // delay.
		    m_cDelayNextStepCorutine = StartDelayTutorial(delay);
		    StartCoroutine(m_cDelayNextStepCorutine);
	    }
	
	    /// <summary>
	    /// After the wait, NextStep runs whatever step is queued at that moment.
	    /// </summary>
	    private IEnumerator StartDelayTutorial(float delay){
		    yield return new WaitForSeconds(delay);
		    NextStep();
	    }
	
	    //튜토리얼 시작&종료
	    public void StartTutorial(){
		    isEnable = true;
		     m_iNowStep = 0; 
		    m_iNextStep = 100;
		    m_lOriginRoomFloorData = RoomManager.GetInst().m_lRoomFloorData;
		    m_lOriginCharacterData = PlayerManager.GetInst().m_lCharacterList;
		    m_lOriginWaitCharacterData = PlayerManager.GetInst().m_lWaitCharacterList;
		    m_lOriginExploreWaitData = PlayerManager.GetInst().m_lExploreWaitList;
		    m_lOriginMissionData = PlayerManager.GetInst().m_pMissionList;
		    m_lOriginMissionProgressData = MissionManager.GetInst().m_pMissionProgressList;
		    m_lOriginMissionCompleteData = MissionManager.GetInst().m_pMissionCompleteList;
		    m_lOriginMapData = MapManager.GetInst().m_lMapDataList;
		    m_lOriginInventoryData = InventoryManager.GetInst().m_lItemInventory;
		    m_iOriginGold = PlayerManager.GetInst().GetGold();
		    m_iOriginRuby = PlayerManager.GetInst().GetFreeRuby();
		    m_iOriginPayRuby = PlayerManager.GetInst().GetPayRuby();
		
		    //실제 시민정보가 아니라 테스트테이블에서 가져옴
		    foreach(RoomManager.RoomFloorData dic in m_lTutoRoomFloorData){
			    dic.m_dWorkSlotList.Clear();
			    dic.m_iLevel = 1;
			    if(dic.m_iNowFloor == 1 || dic.m_iNowFloor == 2){
				    dic.m_isLock = false;
			    }else{
				    dic.m_isLock = true;
			    }
		    }

            // The REGIST_CITIZEN_GEN_ID constant chooses the gacha data: a base character comes
            // from its default gen ids, then a citizen gen from its citizen gen ids is applied to
            // it.
            CharacterManager.CitizenGachaData pGachaData = CharacterManager.GetInst().GetCitizenGachaData(int.Parse(GlobalManager.GetInst().GetConstValue("REGIST_CITIZEN_GEN_ID")));
            int _iId = SubUtill.GetTwoArrayRandomValue(pGachaData.m_aDefaultGenIds);

            CharacterManager.CharacterOwn _pData = new CharacterManager.CharacterOwn();
            _pData.m_pData = CharacterManager.GetInst().CreateCharacterBase(_iId);
            //랜덤하게 시민 1명을 가져옴

            //돌연변이 가능하면 그 시민으로 생성
            int iRandCitizenId = SubUtill.GetTwoArrayRandomValue(pGachaData.m_aCitizenGenIds);
            CharacterManager.GetInst().CreateCitizenGen(_pData, iRandCitizenId);
			
            // The character gets id 0, full hp and rp from the manager's max values, and cleared
            // slot, explore, recipe, quest, desire and named fields.
            _pData.m_iId = 0;
		    _pData.m_iHp = CharacterManager.GetInst().GetMaxHp(_pData);
		    _pData.m_iRp = CharacterManager.GetInst().GetMaxRp(_pData);
		    _pData.m_isSlotStart = false;
		    _pData.m_iSlotStartTime = 0;
		    _pData.m_iExploreWaitType = 0;
		    _pData.m_iProductItemRecipeId = 0;
		    _pData.m_iLastQuestId = 0;
		    _pData.m_iDesireId = 0;
		    _pData.m_iDesireCnt = 0;
		    _pData.m_iNamedId = 0;
		    _pData.m_lHaveItem = new List<ItemManager.Item>();
		    _pData.m_lRescueCharacter = new List<CharacterManager.CharacterOwn>();



		    // The tutorial roster holds exactly this one character; the wait and explore-wait
		    // lists start empty.
		    List<CharacterManager.CharacterOwn> lCharacterContainer = new List<CharacterManager.CharacterOwn>();
		    lCharacterContainer.Add(_pData);
		
		    RoomManager.GetInst().m_lRoomFloorData = m_lTutoRoomFloorData;
		    PlayerManager.GetInst().m_lCharacterList = lCharacterContainer;		
		    PlayerManager.GetInst().m_lWaitCharacterList =new List<CharacterManager.CharacterOwn>();
		    PlayerManager.GetInst().m_lExploreWaitList = new List<CharacterManager.CharacterOwn>();

		    List<MissionManager.MissionData> pContainer = new List<MissionManager.MissionData>();
		    // Only missions 10000, 721, 722, 723 and 724 are kept, each with progress reset to 0;
		    // progress and completed lists start empty.
		    for(int i=0;i<m_lTutoMissionData.Count;i++){
			    if(m_lTutoMissionData[i].m_iId == 10000 ||
				    m_lTutoMissionData[i].m_iId == 721 ||
				    m_lTutoMissionData[i].m_iId == 722 ||
				    m_lTutoMissionData[i].m_iId == 723 ||
                    m_lTutoMissionData[i].m_iId == 724)
                {
				    m_lTutoMissionData[i].m_iProgress =0;
				    pContainer.Add(m_lTutoMissionData[i]);
			    }
		    }
		    PlayerManager.GetInst().m_pMissionList = pContainer;
		    MissionManager.GetInst().m_pMissionProgressList = new List<MissionManager.MissionData>();
		    MissionManager.GetInst().m_pMissionCompleteList = new List<MissionManager.MissionData>();
		
		    // Every tutorial map starts not cleared, and only default maps start unlocked.
		    foreach(MapManager.MapData dic in m_lTutoMapData){
			    dic.m_isClear =false;
			    if(dic.m_isDefault){
				    dic.m_isLock =false;
			    }else{
				    dic.m_isLock = true;
			    }
		    }
			
		    MapManager.GetInst().m_lMapDataList = m_lTutoMapData;
		
		    // Gold and free ruby go to 0; paid ruby is not changed here.
		    PlayerManager.GetInst().SetGold(0);
		    PlayerManager.GetInst().SetRuby(0);
		
		    InventoryManager.GetInst().m_lItemInventory = new List<ItemManager.Item>();
		    // Loads the lobby with the tutorial floors and the one-character roster now held by
		    // the managers.
		    SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
	
	    }
	
	    /// <summary>
	    /// Stops any pending delay so it cannot advance the tutorial, assigns every kept reference
	    /// and currency back to the managers, and reloads the lobby with the restored floors and
	    /// characters.
	    /// </summary>
	    public void SkipTutorial(){
		    isEnable = false;			
		    if (m_cDelayNextStepCorutine != null) {
			    StopCoroutine(m_cDelayNextStepCorutine);
			    m_cDelayNextStepCorutine = null;
		    }
	
		    RoomManager.GetInst().m_lRoomFloorData = m_lOriginRoomFloorData;
		    PlayerManager.GetInst().m_lCharacterList = m_lOriginCharacterData;
		    PlayerManager.GetInst().m_lWaitCharacterList = m_lOriginWaitCharacterData;
		    PlayerManager.GetInst().m_lExploreWaitList = m_lOriginExploreWaitData;
		    PlayerManager.GetInst().m_pMissionList = m_lOriginMissionData;
		    MissionManager.GetInst().m_pMissionProgressList = m_lOriginMissionProgressData;
		    MissionManager.GetInst().m_pMissionCompleteList = m_lOriginMissionCompleteData;
		    MapManager.GetInst().m_lMapDataList = m_lOriginMapData;
		
		    PlayerManager.GetInst().SetGold(m_iOriginGold);
		    PlayerManager.GetInst().SetRuby(m_iOriginRuby);
		    PlayerManager.GetInst().SetPayRuby(m_iOriginPayRuby);
		    InventoryManager.GetInst().m_lItemInventory = m_lOriginInventoryData;
		    SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
	
	    }
    }
