/*
 * Keeps a row of lobby alarm badges in step with player state. Six check methods each test one
 * condition and make sure a badge with that condition's id (1 to 6) is shown while it holds, or
 * shrink and remove it once it no longer does. Init runs all six once. Update reruns the
 * room-creation and cure checks about once a second, and reruns the mission check whenever
 * MissionManager hands back a completed mission. New badges are cloned from a prefab under the
 * grid and appended to m_lAlarmList. List order is also the left-to-right slot order, with slots
 * 100 units apart starting at x = -300.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class LobbyScene_Alarm : MonoBehaviour {

	/// <summary>
	/// Prefab cloned for each new badge; it must carry LobbyScene_AlarmContent, UIButton and
	/// UIButtonScale, which are fetched without null checks.
	/// </summary>
	public GameObject m_pAlarmContent;
	/// <summary>
	/// Parent of every new badge; the spawn and slot positions below are local to it.
	/// </summary>
	public GameObject m_pAlarmGrid;
	/// <summary>
	/// Used only to put the guide focus on newly created explore (4) and mutation (5) badges.
	/// </summary>
	public LobbyScene_Controller m_pLobbyScene;

	/// <summary>
	/// Accumulates frame time for the once-a-second checks; it is reset to 0 rather than reduced by
	/// 1, so any overshoot past a second is dropped.
	/// </summary>
	private float m_fSecondTimer=0f;

	/// <summary>
	/// Live badges in display order, where index i sits at x = -300 + i*100. An entry stays here
	/// until its delete animation has finished.
	/// </summary>
	private List<LobbyScene_AlarmContent> m_lAlarmList = new List<LobbyScene_AlarmContent>();

	/// <summary>
	/// Each check is independent, so the call order only decides which badge is appended first and
	/// therefore which slot it takes.
	/// </summary>
	public void Init() {
		WaitMutationCheck ();
		WaitCitizenCheck ();
		ExploreWaitCharacterCheck ();
		CompleteCreateCheck ();
		CompleteCureCheck ();
		CompleteMissionCheck ();
	}


	void Update () {
		m_fSecondTimer += Time.deltaTime;
		if (m_fSecondTimer >= 1f) {
			SecondUpdate ();
			m_fSecondTimer = 0;
		}

		// While the tutorial is enabled, mission progress is not advanced here, though completed
		// missions are still polled below.
		if (!TutorialManager.Instance.isEnable)
			MissionManager.GetInst ().Update (Time.deltaTime);
		
		// A non-null result gets its m_bCheckedComp flag set before the mission badge is
		// re-evaluated.
		MissionManager.MissionData getMission = MissionManager.GetInst().GetCheckedMissionComplete();

		if( getMission!=null ){
			getMission.m_bCheckedComp = true;
			CompleteMissionCheck();
		}
	}

	/// <summary>
	/// Only these two checks depend on elapsed server time, so they must be polled rather than
	/// triggered by an event.
	/// </summary>
	private void SecondUpdate(){
		CompleteCreateCheck ();
		CompleteCureCheck ();
	}

	/// <summary>
	/// Linear search by badge id; returns the first match, or null when no badge with that id is
	/// shown.
	/// </summary>
	public LobbyScene_AlarmContent GetAlarm(int id){
		for (int i = 0; i < m_lAlarmList.Count; i++) {
			if(m_lAlarmList [i].m_iId==id) return m_lAlarmList[i];
		}
		return null;
	}

	/// <summary>
	/// Must be called after the badge has been added to m_lAlarmList, because the target slot comes
	/// from the list count. With three badges, the new one slides from its spawn x to -300 + 2*100
	/// = -100 over one second. Also plays the alarm sound.
	/// </summary>
	public void SetAlarm(Transform alarmContent){
		SoundManager.Instance.PlayShot ("uw_alarm");
		float posX = -300f;
		int cnt = 0;
		for (int i = 0; i < m_lAlarmList.Count; i++) {
			cnt ++;
		}
		posX += (m_lAlarmList.Count - 1) * 100f; 

		alarmContent.DOLocalMoveX (posX, 1f).SetEase( Ease.OutQuad ).OnComplete ( delegate {
		}
		);
	}

	/// <summary>
	/// Disables the button so it can't be pressed while the badge shrinks to zero over 0.5 s. Only
	/// when the tween completes is the entry removed by id, the object destroyed and the rest slid
	/// left. Until then, the checks still find the entry in the list.
	/// </summary>
	public void DeleteAlarm(LobbyScene_AlarmContent alarmContent){
		
		alarmContent.GetComponent<UIButton>().enabled = false;
		alarmContent.GetComponent<UIButtonScale>().enabled = false;
		alarmContent.transform.DOScale( new Vector3(0f,0f,0f),0.5f).SetEase( Ease.OutQuad ).OnComplete ( delegate {
			for (int i = 0; i < m_lAlarmList.Count; i++) {
				if(m_lAlarmList [i].m_iId==alarmContent.m_iId) {
					m_lAlarmList.RemoveAt(i);
					break;
				}
			}
			DestroyImmediate(alarmContent.gameObject);
			RemainAlarmMove();
		}
		);
	}

	/// <summary>
	/// Moves every badge to the slot for its index; after slot 1 of three is removed, the badge
	/// formerly at -100 moves to -200.
	/// </summary>
	public void RemainAlarmMove(){
		float posX = -300f;
		for (int i = 0; i < m_lAlarmList.Count; i++) {
			float movePosX = posX + (i*100f);
			m_lAlarmList[i].transform.DOLocalMoveX (movePosX, 1f).SetEase (Ease.OutQuad);
		}
	}

	/// <summary>
	/// Badge 1 is raised when any grade-1 character has m_iCureCount equal to its
	/// m_iStartPollutionLevel. It is also raised when such a character has a nonzero
	/// m_iSlotStartTime and the elapsed server time reaches the cure time of the next step; a cure
	/// count of 2, for example, reads step 3's m_iCureTime. A zero start time skips the timer test.
	/// </summary>
	public void CompleteCureCheck(){
		bool cureComplete = false;
		for( int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i ++ ){
			if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade==1){
				CharacterManager.CharacterOwn character = PlayerManager.GetInst().m_lCharacterList[i];
				if( character.m_iCureCount == character.m_pData.m_iStartPollutionLevel ){
					cureComplete=true;
				}else if( character.m_iSlotStartTime!=0 && SubUtill.GetServerTime()-character.m_iSlotStartTime >= CharacterManager.GetInst().GetMutationCureData(character.m_iCureCount+1).m_iCureTime ){
					cureComplete = true;
				}
			}
		}

		if (cureComplete) {
			bool cureAlarmPass = false;
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==1 ){
					// An existing badge is refreshed through its own SetAlarm instead of being
					// duplicated.
					m_lAlarmList[i].SetAlarm();
					cureAlarmPass = true;
					break;
				}
			}
			
			if( !cureAlarmPass ){
				// New badges spawn at local (430, -360) and are moved into their slot by SetAlarm.
				GameObject alarmContent = (GameObject)Instantiate(m_pAlarmContent,m_pAlarmGrid.transform);
				alarmContent.transform.localPosition = new Vector2(430f,-360f);
				alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = 1;
				m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
				
				SetAlarm(alarmContent.transform);
			}
			
		} else {
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==1 ){
					DeleteAlarm(m_lAlarmList[i]);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Badge 2 is evaluated only while RoomManager.isCreateRoomCheck is true; otherwise it is
	/// neither added nor removed. It shows once the server time since m_iLastCreateTime strictly
	/// exceeds GetCreateGoldTime for the current m_iCreateGoldCount.
	/// </summary>
	public void CompleteCreateCheck(){
		if (RoomManager.GetInst ().isCreateRoomCheck ()) {
			if( SubUtill.GetServerTime()-PlayerManager.GetInst().m_iLastCreateTime 
			   > RoomManager.GetInst ().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount) ){
				
				bool createCheck = false;
				for( int i = 0; i < m_lAlarmList.Count; i ++ ){
					if( m_lAlarmList[i].m_iId==2 ){
						createCheck=true;
						break;
					}
				}
				
				if( !createCheck ){
					GameObject alarmContent = (GameObject)Instantiate(m_pAlarmContent,m_pAlarmGrid.transform);
					alarmContent.transform.localPosition = new Vector2(430f,-360f);
					alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = 2;
					m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
					
					SetAlarm(alarmContent.transform);
				}
			}else{
				for( int i = 0; i < m_lAlarmList.Count; i ++ ){
					if( m_lAlarmList[i].m_iId==2 ){
						DeleteAlarm(m_lAlarmList[i]);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Badge 3 is shown while any listed mission has m_iProgress at or above m_iMissionRef; an
	/// empty mission list clears it.
	/// </summary>
	public void CompleteMissionCheck(){
		bool missionComplete = false;

		for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++) {
			if( PlayerManager.GetInst().m_pMissionList[i].m_iProgress>=PlayerManager.GetInst().m_pMissionList[i].m_iMissionRef ){
				missionComplete = true;
				break;
			}
		}
		
		if (missionComplete) {
			bool missionComplatePass = false;
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==3 ){
					missionComplatePass=true;
					break;
				}
			}
			
			if( !missionComplatePass ){
				GameObject alarmContent = (GameObject)Instantiate(m_pAlarmContent,m_pAlarmGrid.transform);
				alarmContent.transform.localPosition = new Vector2(430f,-360f);
				alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = 3;
				m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
				SetAlarm(alarmContent.transform);
			}
		} else {
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==3 ){
					DeleteAlarm(m_lAlarmList[i]);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Badge 4 is shown while any owned character has m_iExploreWaitType 1 or 2.
	/// </summary>
	public void ExploreWaitCharacterCheck(){

		bool waitCheck = false;
		for( int i =0;i<PlayerManager.GetInst().m_lCharacterList.Count;i++){
			if( PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType == 1 || PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType == 2 ){
				waitCheck = true;
				break;
			}
		}

		if (waitCheck) {
			bool exploreWaitAlarmPass = false;
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==4 ){
					exploreWaitAlarmPass=true;
					break;
				}
			}
			
			if( !exploreWaitAlarmPass ){
				GameObject alarmContent = (GameObject)Instantiate(m_pAlarmContent,m_pAlarmGrid.transform);
				alarmContent.transform.localPosition = new Vector2(430f,-360f);
				alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = 4;
				m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
				SetAlarm(alarmContent.transform);
				// The guide focus is applied only when the badge is first created, outside the
				// tutorial, while the stored ExploreReturn flag is 0 and GuideStep is 2. GuideStep
				// reads as 1 when it is unset.
				if( !TutorialManager.Instance.isEnable ){
					if( PlayerPrefs.GetInt("ExploreReturn",0)==0 && PlayerPrefs.GetInt("GuideStep",0+1)==2)
						m_pLobbyScene.GuideFocusOn(alarmContent.transform,true);
				}
			}
		} else {
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==4 ){
					DeleteAlarm(m_lAlarmList[i]);
					break;
				}
			}
		}

	}

	/// <summary>
	/// Badge 5 is shown while the waiting-character list holds a grade-1 character; an existing
	/// badge is refreshed, as with badge 1.
	/// </summary>
	public void WaitMutationCheck(){
		
		bool waitCheck = false;
		for( int i =0;i<PlayerManager.GetInst().m_lWaitCharacterList.Count;i++){
			if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1 ){
				waitCheck = true;
				break;
			}
		}
		
		if (waitCheck) {
			bool waitMutationCheck = false;
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==5 ){
					m_lAlarmList[i].SetAlarm();
					waitMutationCheck=true;
					break;
				}
			}
			
			if( !waitMutationCheck ){
				GameObject alarmContent = (GameObject)Instantiate(m_pAlarmContent,m_pAlarmGrid.transform);
				alarmContent.transform.localPosition = new Vector2(430f,-360f);
				alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = 5;
				m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
				SetAlarm(alarmContent.transform);
					
				// Gives the same one-time guide focus as badge 4, gated on MutationGet being 0 and
				// GuideStep being 4.
				if( !TutorialManager.Instance.isEnable ){
					if( PlayerPrefs.GetInt("MutationGet",0)==0 && PlayerPrefs.GetInt("GuideStep",0+1)==4)
						m_pLobbyScene.GuideFocusOn(alarmContent.transform,true);
				}
			}
		} else {
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==5 ){
					DeleteAlarm(m_lAlarmList[i]);
					break;
				}
			}
		}
		
	}

	/// <summary>
	/// Badge 6 follows the same pattern as badge 5, for grade-2 waiting characters.
	/// </summary>
	public void WaitCitizenCheck(){
		bool waitCheck = false;
		for( int i =0;i<PlayerManager.GetInst().m_lWaitCharacterList.Count;i++){
			if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2 ){
				waitCheck = true;
				break;
			}
		}
		
		if (waitCheck) {
			bool waitGachaChek = false;
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==6 ){
					m_lAlarmList[i].SetAlarm();
					waitGachaChek=true;
					break;
				}
			}
			
			if( !waitGachaChek ){
				GameObject alarmContent = (GameObject)Instantiate(m_pAlarmContent,m_pAlarmGrid.transform);
				alarmContent.transform.localPosition = new Vector2(430f,-360f);
				alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = 6;
				m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
				SetAlarm(alarmContent.transform);
			}
		} else {
			for( int i = 0; i < m_lAlarmList.Count; i ++ ){
				if( m_lAlarmList[i].m_iId==6 ){
					DeleteAlarm(m_lAlarmList[i]);
					break;
				}
			}
		}
	}
}
