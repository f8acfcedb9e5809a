/*
 * Drives one resident figure in the lobby view: Init picks and dresses its skeleton, UpdateState
 * sets status icons and face, and SetStartState places it according to whether it is off to
 * battle, returning from exploring, wandering, or seated in a room's work slot. Movement is a
 * chain of DOTween steps that all share m_pMoveSequence. MoveStart either leaves a slot or walks
 * toward the elevator door. ElevatorWait joins the scene's shared waiting list, the scene then
 * calls InElevator and OutElevator, and MoveDestinationPos finishes the walk and chooses the next
 * action. m_eCharacterMoveState decides whether a new target from SetNextPos starts at once or
 * waits in m_pRemainPos until the current elevator or slot step ends.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

public class LobbyScene_CharacterUnit : MonoBehaviour
{
 /// <summary>
 /// Set in Init to whichever of the two skeletons below matches the grade; every animation, flip
 /// and costume call goes through it, so Init must run first.
 /// </summary>
 [HideInInspector]
 public SkeletonAnimation m_pSkeletonAnim;

 public SkeletonAnimation m_pPeopleSkeletonAnim;
 public SkeletonAnimation m_pMutationSkeletonAnim;

 public GameObject m_pCureCompleteIcon;
 public GameObject m_pRandomEventIcon;
 public GameObject m_pHpLackIcon;
 public GameObject m_pDesireIcon;
 public GameObject m_pLevelUpIcon;
 public TextMeshOutLine m_pTextMesh;

    /// <summary>
    /// Depth offset for every placement; z is always computed as this plus the local y, so figures
    /// higher in a room get a larger z than those lower down.
    /// </summary>
    [HideInInspector]
    public float m_fBaseZPos = -3;
 /// <summary>
 /// Base speeds in local units per second; move durations are distance divided by these, so a zero
 /// speed gives an infinite duration.
 /// </summary>
 public float m_fMoveXBaseSpeed;
 public float m_fMoveYBaseSpeed;

 private float m_fMoveXNowSpeed;
    private float m_fMoveYNowSpeed;
    /// <summary>
    /// Loop name ("walk" or "run") chosen by SetMoveSpeed and replayed whenever a move leg starts
    /// or the figure leaves the elevator.
    /// </summary>
    private string m_strWalkState;
 private LobbyScene_Controller m_pLobbyScene;
 /// <summary>
 /// One sequence shared by every movement step; each step builds a new one here, and SetNextPos
 /// kills it before starting a new target.
 /// </summary>
 private Sequence m_pMoveSequence;
    /// <summary>
    /// Timer for a one-shot slot animation in StartShotAnimation; a still-playing one is killed
    /// before a new one replaces it.
    /// </summary>
    private Sequence m_pAnimationSequence;

    /// <summary>
    /// Starts as Normal (the enum's first value); SetNextPos only switches target immediately in
    /// Normal or SlotEntry, and queues in every elevator or slot-move state.
    /// </summary>
    private CharacterMoveState m_eCharacterMoveState;
    public enum CharacterMoveState
    {
        Normal,
        SlotEntry,
        SlotMove,
        ElevatorGateWait,
        ElevatorNormalWait,
        ElevatorMove,
        ElevatorEntry,
        Undefined,
    }

    /// <summary>
    /// One movement target: a local position on a floor, plus a type that decides speed and what
    /// MoveDestinationPos or OutElevator does on arrival.
    /// </summary>
    public class NextPos
    {
        public enum DestinationType
        {
            FreeMove,
            BanishMove,
            ExploreReturn,
            NormalSlotEntry,
            GateSlotEntry,
        }

        public DestinationType m_eMoveState;
        public int m_iFloor;
        public Vector2 m_vPos;
    }

    private NextPos m_pNextPos;
    /// <summary>
    /// One-deep queue for a target that arrived mid-move; a newer SetRemainPos overwrites it, and
    /// the end of each move checks it before acting on its own.
    /// </summary>
    private NextPos m_pRemainPos;

    [HideInInspector]
    public CharacterManager.CharacterOwn m_pCharacterOwn;

    [HideInInspector]
    public int m_iNowFloor;

    [HideInInspector]
    public float m_fBattleTimer;

    /// <summary>
    /// Set to 1 when the battle run starts and to 2 once the attack animation begins.
    /// </summary>
    [HideInInspector]
    public int m_iBattleStep;

    [HideInInspector]
    public bool m_isRandomEvent;

    [HideInInspector]
    public AudioSource m_pAudioSources;

    [HideInInspector]
    public string m_strAttackSoundName;

 /// <summary>
 /// Must run before any other member, since it sets the owner data, the scene reference and the
 /// active skeleton that all later calls use.
 /// </summary>
 public void Init(CharacterManager.CharacterOwn characterOwn,LobbyScene_Controller scene)
 {
        m_pAudioSources = new AudioSource();

        m_pAudioSources = (AudioSource)gameObject.AddComponent(typeof(AudioSource));

        m_pNextPos = new NextPos();

        m_pCharacterOwn = characterOwn;

        // Grade 1 uses the mutation skeleton and hides the people one; every other grade uses the
        // people skeleton.
        if (m_pCharacterOwn.m_pData.m_iGrade == 1)
        {
            m_pMutationSkeletonAnim.gameObject.SetActive(true);
            m_pPeopleSkeletonAnim.gameObject.SetActive(false);

            m_pSkeletonAnim = m_pMutationSkeletonAnim;
        }
        else
        { 
         m_pMutationSkeletonAnim.gameObject.SetActive(false);
         m_pPeopleSkeletonAnim.gameObject.SetActive(true);

         m_pSkeletonAnim = m_pPeopleSkeletonAnim;
        }

  m_pLobbyScene = scene;

  //코스튬 초기화
  CharacterManager.GetInst().SetBaseCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData);

  // Equipment costume is applied after the base costume on the same skeleton, then UpdateState
  // sets the face on top of both.
  CharacterManager.GetInst().SetEquipItemCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, m_pCharacterOwn.m_lEquipItem);

  //현재 캐릭터의 상태에 따른 얼굴 변경 및 각종 state 추가 처리
  UpdateState();

  //첫 인원 배치값일수도 있으니(배틀 완료후, 방으로 배치값 운반)
  m_pCharacterOwn.m_iPlusHp = 0;
 }

 /// <summary>
 /// Icons change only in the player view point, but the face is always set: grade 1 always gets
 /// "happy", other grades get angry, sad or happy.
 /// </summary>
 public void UpdateState()
 {
   // For grade 1 the cure-complete icon shows when the cure is complete or, failing that, while
   // GetIsCure is true; it hides only when both are false.
   if (m_pCharacterOwn.m_pData.m_iGrade == 1)
   {
     //돌연변이곡 처리
     if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
     {
      //상태 처리.
      if (CharacterManager.GetInst().GetIsCureComplete(m_pCharacterOwn) == false)
      {
       // Reached only when the cure is not yet complete.
       if (CharacterManager.GetInst().GetIsCure(m_pCharacterOwn) == true)
       {
        m_pCureCompleteIcon.SetActive(true);
       }
       else
       {
        m_pCureCompleteIcon.SetActive(false);
       }
      }
      else
      {
       m_pCureCompleteIcon.SetActive(true);
      }
     }

     //애니메이션 처리.
     CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "happy");
   }
   else
   {
     //일반 인간들 처리.
     if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
     {
      //Hp부족 상태 및 치료 상태 처리
      //-Hp 부족일시 Hp부족이 아이콘 + Desire가 같이 나옴. Hp부족 이미지로 교체
      //-Hp 부족도 아니지만 회복 방에 들어가있을시 치료 완료가 아이콘으로 나옴.
      bool isHpLack = false;
      // Any HP below maximum counts as lack, e.g. 99 of 100.
      if (CharacterManager.GetInst().GetNowHp(m_pCharacterOwn) < CharacterManager.GetInst().GetMaxHp(m_pCharacterOwn))
      {
       isHpLack = true;
      }

      if (isHpLack == true)
      {
       m_pHpLackIcon.SetActive(true);
      }
      else
      {
       // With full HP the cure icon is hidden first and shown again only if the character's room
       // has type 1, so leaving such a room clears it on the next call.
       m_pCureCompleteIcon.SetActive(false);

       if (RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId) != null)
       {
        RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId);

        if (RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType == 1)
        {
         m_pCureCompleteIcon.SetActive(true);
        }
       }

       m_pHpLackIcon.SetActive(false);
      }
	 

      //내보내달라는 조건 상태 처리(Hp 부족 Icon + Desire가 가능한 상태)
      //-내보내달라는 조건 + 내보내달라는 조건이 아닌경우
      //생각해야하는 이벤트 상태
      //1 hp 부족 상태 이벤트 ic_hp_warning이 나옴
      //2 내보내달라는 조건 상태 이벤트 ic_desire가 나옴

      bool isDesireEnb = false;
      // Any non-zero desire id shows the desire icon and later forces the angry face.
      if (m_pCharacterOwn.m_iDesireId != 0)
      {
       isDesireEnb = true;
       m_pDesireIcon.SetActive(true);
      }
      else
      {
       m_pDesireIcon.SetActive(false);
      }

      //두 개다 처리 해주어야할때.
      if (isHpLack	 == true && isDesireEnb == true)
      {
       // When both icons show they are offset side by side; a single icon is centred at x -0.3.
       m_pHpLackIcon.transform.localPosition = new Vector3(-0.4f, 0.8f, 0.0f);
       m_pDesireIcon.transform.localPosition = new Vector3(-0.2f, 0.77f, 0.0f);
      }
      //피가 부족할 경우.
      else if (isHpLack == true)
      {
       m_pHpLackIcon.transform.localPosition = new Vector3(-0.3f, 0.8f, 0.0f);
      }
      else if (isDesireEnb == true)
      {
       m_pDesireIcon.transform.localPosition = new Vector3(-0.3f, 0.77f, 0.0f);
      }

      //레벨업 가능 상태 처리
      if (m_isRandomEvent == false)
      {
       // The level-up icon is left unchanged while a random event is flagged; otherwise it shows
       // only below max level when current exp has reached the current level's m_iNextExp.
       if (CharacterManager.GetInst().IsMaxLevel(m_pCharacterOwn.GetExp()) == false)
       {
        if (CharacterManager.GetInst().GetNowExp(m_pCharacterOwn) >= CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_pCharacterOwn.GetExp())).m_iNextExp)
        {
         m_pLevelUpIcon.SetActive(true);
        }
        else
        {
         m_pLevelUpIcon.SetActive(false);
        }
       }
       else
       {
        m_pLevelUpIcon.SetActive(false);
       }
      }
     }

     //애니메이션 처리.
     // - 현재 Desire 가 가능할시 angry로 변경
     // - happiness가 SAD_HAPPINESS 이하일시 animation상태 sad로 변경
     //상태 변경의 우선순위는. 사망처리(현재 cs에서는 처리안함. 방에 들어가있고 hp가 0일시, 이미지 변경시켜줌?)
     //-Desire > happiness
     if (m_pCharacterOwn.m_iDesireId != 0)
     {
      // The branch below parses the SAD_HAPPINESS constant with int.Parse, which throws if it is
      // not an integer string; a rate equal to the constant already counts as sad.
      CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "angry");
     }
     else if (CharacterManager.GetInst().GetNowHappinessRate(m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
     {
      CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "sad");
     }
     else
     {
      CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "happy");
     }
   }
 }

 //캐릭터 unit이 가진 체력, 랩틴량에 다라 체력바를 갱신시켜준다.
 public void RefreshHPBar()
 {
  // Needs a child named HPBar holding two tk2d progress bars, RP first and HP second; Find returns
  // null if it is absent.
  Transform tr = transform.Find("HPBar");
  tr.gameObject.SetActive(true);

  // Both bars use current/max, e.g. RP 30 of 60 gives 0.5; a zero maximum makes the float division
  // give infinity or NaN.
  tr.GetChild(0).GetComponent<tk2dUIProgressBar> ().Value = (float)m_pCharacterOwn.m_iRp / CharacterManager.GetInst().GetMaxRp(m_pCharacterOwn);
  tr.GetChild(1).GetComponent<tk2dUIProgressBar> ().Value = (float)m_pCharacterOwn.m_iHp / CharacterManager.GetInst().GetMaxHp(m_pCharacterOwn);
 }

 /// <summary>
 /// Call after Init; it refreshes the state, then places the figure in exactly one of three ways:
 /// battle run, free or explore-wait placement, or a work slot.
 /// </summary>
 public void SetStartState()
 {
  UpdateState();

  // Battle overrides slot placement: a battle-enabled character is treated as free even if a room
  // lists it.
  if (RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId) == null || m_pCharacterOwn.m_isBattleEnb == true)
  {
   SetUnitState(CharacterMoveState.Normal);

   if (m_pCharacterOwn.m_isBattleEnb == true)
   {
    // Uses the first room of type 4 in the floor list; if none exists, m_iNowFloor keeps its
    // previous value.
    for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
    {
     if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 4)
     {
      m_iNowFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
      break;
     }
    }

    // Battle runners show only the HP bar, so every status icon is hidden here.
    m_iBattleStep = 1;

	  m_pHpLackIcon.SetActive(false);
    m_pRandomEventIcon.SetActive(false);
    m_pDesireIcon.SetActive(false);
    m_pCureCompleteIcon.SetActive(false);

    RefreshHPBar();

    // Faces right (FlipX true) for the run toward the door.
    m_pSkeletonAnim.Skeleton.FlipX = true;

    // Each battle index starts 0.6 further left, e.g. index 2 starts at x -5.2, so runners queue
    // without overlapping.
    float xPos = -4.0f - (m_pCharacterOwn.m_iBattleIndex * 0.6f);
    float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

    m_pSkeletonAnim.AnimationName = "run";

    transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
    transform.localPosition= new Vector3(xPos, yPos, m_fBaseZPos + yPos);

    // Runs on the fixed update, with the unit itself as the tween id so DOTween.Kill(this) can
    // stop it.
    m_pMoveSequence = DOTween.Sequence();

    m_pMoveSequence.SetUpdate(UpdateType.Fixed);
    m_pMoveSequence.id = this;

    //미전 출구의 xpos을 구하기 위해서 gate한가온드rg를 찾고 그 gate의 elavetor 문의 xPos를 받아옴.
    float fGateCenterXPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).m_pElevatorDoorAnim.transform.localPosition.x;

    // Aims within ±0.4 of the door centre so several runners don't stack on one point.
    float moveXPos = fGateCenterXPos + PvPManager.GetInst().RandomRange(-0.4f, 0.4f);

    // Double base speed: with base speed 1 and a 3-unit gap the run takes 1.5 seconds.
    m_pMoveSequence.Append(transform.DOLocalMoveX(moveXPos, Mathf.Abs(moveXPos - transform.localPosition.x) / (m_fMoveXBaseSpeed * 2f)).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed));
    m_pMoveSequence.AppendCallback(() =>
    {
     // A runner that stopped right of the door centre turns back to face left.
     if (moveXPos > fGateCenterXPos)
     {
      m_pSkeletonAnim.Skeleton.FlipX = false;
     }
    });
    // Rises 0.6 above the walk line, taking 0.6 / (2 × base Y speed) seconds.
    m_pMoveSequence.Append(transform.DOLocalMoveY(yPos + 0.6f, 0.6f / (m_fMoveYBaseSpeed * 2f)).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed));
    m_pMoveSequence.AppendCallback(() =>
    {
			// The random index picks both the attack sound name and the animation, so the two
			// always match.
			int index = PvPManager.GetInst().RandomRange(0, 2);

			string[] arString = { "a1", "a2", "a3"};

			m_strAttackSoundName = arString[index];
      SoundManager.Instance.PlayAudioSource(m_pAudioSources, m_strAttackSoundName,true);

			if (index == 0)
				m_pSkeletonAnim.AnimationName = "attack_bat";
			else if (index == 1)
				m_pSkeletonAnim.AnimationName = "attack_pipewrench";
			else if (index == 2)
				m_pSkeletonAnim.AnimationName = "attack_powersaw";

			m_iBattleStep = 2;
    });
   }
   else
   {
    // Wait type 0 is a free resident: random floor and x, then it starts wandering at once.
    if (m_pCharacterOwn.m_iExploreWaitType == 0)
    {
     m_iNowFloor = RoomManager.GetInst().GetRandomFloor();

     float xPos = Random.Range(-2.8f, 2.8f);
     float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

     m_pSkeletonAnim.AnimationName = "walk";

     transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
     transform.localPosition= new Vector3(xPos, yPos, m_fBaseZPos + yPos);

     // Starts the wander loop; MoveDestinationPos keeps it going by picking a fresh random target
     // on every FreeMove arrival.
     SetRandomNextMove();
    }
    else
    {
     // Explore-wait figures gather on the first type-4 room's floor.
     for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
     {
      if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 4)
      {
       m_iNowFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
       break;
      }
     }

     //엘레베이터로 돌아온 idle
     if (m_pCharacterOwn.m_iExploreWaitType == 1)
     {
      m_pSkeletonAnim.Skeleton.FlipX = true;

      // Waiters line up left of the door, 0.634 apart: with two already waiting, the third stands
      // at door x - 1.268.
      float xPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).m_pElevatorDoorAnim.transform.localPosition.x - (m_pLobbyScene.m_iExploreWaitCharacterCnt * 0.634f);
      float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();	

      m_pSkeletonAnim.AnimationName = "idle";

      transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
      transform.localPosition = new Vector3(xPos, yPos, m_fBaseZPos + yPos);

		  // The shared counter must rise after computing x so the next waiter takes the next place
		  // in line.
		  m_pLobbyScene.m_iExploreWaitCharacterCnt++;

      // Sets the target to the current spot, so a later move resolves as ExploreReturn and ends in
      // idle.
      m_pNextPos.m_eMoveState = NextPos.DestinationType.ExploreReturn;
      m_pNextPos.m_iFloor = m_iNowFloor;
      m_pNextPos.m_vPos = new Vector2(xPos, yPos);
     }
     //귀환 연출 나가는연출.
     else if (m_pCharacterOwn.m_iExploreWaitType == 2)
     {
      // Switching to type 1 means any later SetStartState places this figure directly in line
      // instead of replaying the walk-in.
      m_pCharacterOwn.m_iExploreWaitType = 1;

      // Walk-ins start off to the left, each 0.634 further out, so several returners enter in a
      // row.
      float posStartXPos = -4.0f - (m_pLobbyScene.m_iExploreWaitStartCnt * 0.634f);
      float posStartYPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

      transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
      transform.localPosition = new Vector3(posStartXPos, posStartYPos, m_fBaseZPos + posStartYPos);

      m_pMoveSequence = DOTween.Sequence();

      // The line slot is reserved from the counter before both counters rise, matching the type-1
      // spacing.
      float xDestination = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).m_pElevatorDoorAnim.transform.localPosition.x -  (m_pLobbyScene.m_iExploreWaitCharacterCnt * 0.634f);
      m_pLobbyScene.m_iExploreWaitCharacterCnt++;
      m_pLobbyScene.m_iExploreWaitStartCnt++;

      NextPos pos = new NextPos();
      pos.m_eMoveState = NextPos.DestinationType.ExploreReturn;
      pos.m_iFloor = m_iNowFloor;
      pos.m_vPos = new Vector2(xDestination, posStartYPos);

      // State was set to Normal above, so SetNextPos kills the just-created sequence and starts
      // the run at once.
      SetNextPos(pos);

      // The PlayerPrefs flag makes this camera zoom play only the first time any explorer returns
      // on this device.
      if (PlayerPrefs.GetInt("FirstExploreReturn", 0) == 0)
      {
        PlayerPrefs.SetInt("FirstExploreReturn", 1);

        m_pLobbyScene.m_pBasicPanel.gameObject.SetActive(false);
        m_pLobbyScene.SetRoomScrollLock(true);

        Vector3 originCameraPos = Camera.main.transform.position;
        float originCameraSize = Camera.main.orthographicSize;

        Vector3 destinationCameraPos = originCameraPos;
        destinationCameraPos.x = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform.position.x - 1.3f;
        destinationCameraPos.y = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform.position.y;

        // Moves and zooms to size 4 over 0.5 s, holds 1.5 s, then returns over 0.5 s; the UI panel
        // and room scrolling stay locked the whole 2.5 s.
        Sequence cameraSeq = DOTween.Sequence();
        cameraSeq.Append(Camera.main.transform.DOMove(destinationCameraPos, 0.5f));
        float size = originCameraSize;
        cameraSeq.Join(DOTween.To(() => size, x => { size = x; Camera.main.orthographicSize = size; }, 4, 0.5f));
        cameraSeq.AppendInterval(1.5f);
        cameraSeq.Append(Camera.main.transform.DOMove(originCameraPos, 0.5f));
        cameraSeq.Join(DOTween.To(() => size, x => { size = x; Camera.main.orthographicSize = size; }, originCameraSize, 0.5f));
        cameraSeq.AppendCallback(() =>
          {
            // Position and size are forced back to the saved originals so the tweens leave no
            // leftover offset.
            Camera.main.transform.position = originCameraPos;
            Camera.main.orthographicSize = originCameraSize;

            m_pLobbyScene.SetRoomScrollLock(false);
            m_pLobbyScene.m_pBasicPanel.gameObject.SetActive(true);

            cameraSeq.Kill();
          });
        cameraSeq.Play();
      }
     }
    }
   }
  }
  //미션의 층에 들어가 있다면.
  else
  {
   // The figure sits in a room: find which work slot holds its id and match that slot key to the
   // room's slot data.
   RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId);

   m_iNowFloor = floorData.m_iNowFloor;

   bool isCheck = false;
   // Both loops stop at the first match; if the id is not in the slot list, the position is left
   // unchanged and only SetSlotAnimation runs.
   foreach (KeyValuePair<int, CharacterManager.CharacterOwn> entry in floorData.m_dWorkSlotList)
   {
    if (entry.Value.m_iId == m_pCharacterOwn.m_iId)
    {
     for (int i = 0; i < RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId).Count; ++i)
     {
      int nSlotIndex = RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iSlot;

      if (entry.Key == nSlotIndex)
      {
       // Parented to the room found by room id, not by floor, while the floor number is still
       // stored for later moves.
       transform.SetParent(m_pLobbyScene.GetRoomById(floorData.m_iId).transform);

       m_pNextPos.m_iFloor = floorData.m_iNowFloor;

       // In a type-4 room the figure stands 0.4 below the elevator door at fixed z -1.5 and is
       // marked as a gate-slot occupant.
       if (RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType == 4)
       {
        Vector2 entryPos  = m_pLobbyScene.GetRoomById(floorData.m_iId).m_pElevatorDoorAnim.transform.localPosition;
        transform.localPosition = new Vector3(entryPos.x, entryPos.y - 0.4f,-1.5f);

        m_pNextPos.m_eMoveState = NextPos.DestinationType.GateSlotEntry;
        m_pNextPos.m_vPos = new Vector2(entryPos.x, entryPos.y);

       }
       else
       {
        // Other rooms use the slot's own x and y from slot data, with depth following y.
        float posX = RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_aPosition[0];
        float posY = RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_aPosition[1];
        transform.localPosition = new Vector3(posX, posY, m_fBaseZPos + posY);

        m_pNextPos.m_eMoveState = NextPos.DestinationType.NormalSlotEntry;
        m_pNextPos.m_vPos = new Vector2(posX, posY);
       }

       isCheck = true;
       break;
      }
     }
    }

    if (isCheck == true)
     break;
   }

   // Runs even when no slot matched; it still sets SlotEntry state.
   SetSlotAnimation(floorData);
  }
 }

	//캐릭터의 슬롯에 애니메이션 및 특정 동작을 컨트롤하기 위한 함수.
	public void StartShotAnimation(int index, string name)
	{
    // Plays a named animation on the given track, then after one full length of it restores the
    // regular slot animation.
    if (m_pAnimationSequence != null  && m_pAnimationSequence.IsPlaying())
    {
      m_pAnimationSequence.Kill();
    }
    m_pAnimationSequence = DOTween.Sequence();

		// FindAnimation below must find this name for the duration lookup to work.
		m_pSkeletonAnim.AnimationState.SetAnimation(index, name, true);

    // The wait equals one play-through of the animation.
    m_pAnimationSequence.AppendInterval(m_pSkeletonAnim.Skeleton.Data.FindAnimation(name).Duration);
    m_pAnimationSequence.AppendCallback(() =>
      {
        // Every floor is passed in, and only the floor whose slot list holds this character
        // changes the animation, but each call sets SlotEntry.
        for (int i = 0;  i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
        {
          SetSlotAnimation(RoomManager.GetInst().m_lRoomFloorData[i]);
        }
      });
	}

    /// <summary>
    /// Always sets SlotEntry, then looks up this character's slot to set facing, speed variation
    /// and a looping work animation on track 0.
    /// </summary>
    private void SetSlotAnimation(RoomManager.RoomFloorData floorData)
    {
        // SlotEntry lets MoveStart know it must leave the slot first and reset the random
        // timeScale.
        SetUnitState(CharacterMoveState.SlotEntry);

        foreach (KeyValuePair<int, CharacterManager.CharacterOwn> entry in floorData.m_dWorkSlotList)
        {
            if (entry.Value.m_iId == m_pCharacterOwn.m_iId)
            {
                for (int i = 0; i < RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId).Count; ++i)
                {
                    if (entry.Key == RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iSlot)
                    {
                        // A random 0.9 to 1.1 play speed keeps neighbouring workers out of step.
                        m_pSkeletonAnim.timeScale = Random.Range(0.9f, 1.1f);

                        // Slot direction 1 flips the skeleton; any other value leaves it
                        // unflipped.
                        if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iDirection == 1)
                        {
                            m_pSkeletonAnim.Skeleton.FlipX = true;
                        }
                        else
                        {
                            m_pSkeletonAnim.Skeleton.FlipX = false;
                        }

                        // Animation types 1 to 9 map to fixed animation names; any other value
                        // leaves the current animation running.
                        if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 1)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "cure", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 2)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 3)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "recovery", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 4)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_bag", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 5)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_milk", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 6)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_mine", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 7)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_steamengine", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 8)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_iron", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 9)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_pen", true);
                        }
                    }
                }
            }
        }
    }

 private void DeleteElevatorWait()
 {
 }

 /// <summary>
 /// Applies a target at once only when free or seated; mid-elevator or slot-move targets are queued
 /// and picked up at the end of that step.
 /// </summary>
 public void SetNextPos(NextPos pos)
 {
  // Killing the current sequence first stops its OnComplete from running and overriding the new
  // target.
  if (m_eCharacterMoveState == CharacterMoveState.Normal || m_eCharacterMoveState == CharacterMoveState.SlotEntry)
  {
   m_pMoveSequence.Kill();
   if (m_pAnimationSequence != null)
   {
    m_pAnimationSequence.Kill();
   }
   m_pNextPos = pos;

   NextMove();
  }
  else
  {
   // Only the latest queued target survives.
   SetRemainPos(pos);
  }
 }

 public void SetRemainPos(NextPos pos)
 {
  m_pRemainPos = pos;
 }

 /// <summary>
 /// Callers check m_pRemainPos is non-null first; the queue is cleared before moving, so the move
 /// can queue a new one.
 /// </summary>
 public void SetRemainNextMove()
 {
  m_pNextPos = m_pRemainPos;
  m_pRemainPos = null;
  NextMove();
 }

 /// <summary>
 /// Picks a random x in [-2.8, 2.8] and usually stays on the same floor.
 /// </summary>
 public void SetRandomNextMove()
 {
  float randX = Random.Range(-2.8f, 2.8f);
	// Unity's integer Range excludes 200, so the value is 0 to 199 and only 0 passes the check
	// below: a 1 in 200 chance of trying a floor change.
	float randomFloor = Random.Range(0, 200);

  LobbyScene_Room nextRoom;

	bool isChangeFloor = false;

	if (randomFloor <= 0)
	{
		bool isWaitCitizen = false;
	// A floor change is dropped if anyone on this floor is already waiting for the elevator, so no
	// more than one waiter builds up per floor this way.
	for (int i = 0; i < m_pLobbyScene.m_lElevatorWaitCitizenList.Count; ++i)
	{
		if (m_pLobbyScene.m_lElevatorWaitCitizenList[i].m_iNowFloor == m_iNowFloor)
		{
			isWaitCitizen = true;
			break;
		}
	}

	if (isWaitCitizen == false)
	{
		isChangeFloor = true;
	}
	}

	if (isChangeFloor)
  {
   // The random floor may equal the current one, in which case the move stays on this floor.
   nextRoom = m_pLobbyScene.GetRoomByNowFloor(RoomManager.GetInst().GetRandomFloor());
  }
  else
  {
   nextRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);
  }

  NextPos pos = new NextPos();
  pos.m_eMoveState = NextPos.DestinationType.FreeMove;
  pos.m_iFloor = nextRoom.m_pFloorData.m_iNowFloor;
  // Target y is the walk line of the target floor.
  pos.m_vPos = new Vector2(randX, m_pLobbyScene.GetRoomByNowFloor(pos.m_iFloor).GetWalkYPos());
  SetNextPos(pos);
 }

 //쉘터에서 내보내지는 처리(lv 제한에 걸림)
 public void OutShelter()
 {
  // Sends the figure off to the left edge; on arrival MoveDestinationPos destroys its GameObject.
  float randX = -4.0f;
  float posY = 0.0f;

  for (int i = 0;  i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
  {
   if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 4)
   {
    // Uses the first type-4 room's walk line plus 0.1; with no such room y stays 0.
    posY = m_pLobbyScene.GetRoomByNowFloor(RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor).GetWalkYPos() + 0.1f;
    break;
   }
  }

  NextPos pos = new NextPos();
  pos.m_eMoveState = NextPos.DestinationType.BanishMove;
  // Floor 1 is fixed here, so figures on other floors go via the elevator first.
  pos.m_iFloor = 1;
  pos.m_vPos = new Vector2(randX, posY);

  SetNextPos(pos);
 }

 /// <summary>
 /// Free and banish moves walk at base speed; every other target type runs at triple speed.
 /// </summary>
 public void SetMoveSpeed()
 {
  if (m_pNextPos.m_eMoveState == NextPos.DestinationType.FreeMove || m_pNextPos.m_eMoveState == NextPos.DestinationType.BanishMove)
  {
   m_strWalkState = "walk";

   m_fMoveXNowSpeed = m_fMoveXBaseSpeed;
   m_fMoveYNowSpeed = m_fMoveYBaseSpeed;
  }
  else
  {
   m_strWalkState = "run";

   // E.g. base X speed 1 becomes 3, so a 2.8-unit run takes about 0.93 s.
   m_fMoveXNowSpeed = m_fMoveXBaseSpeed * 3.0f;
   m_fMoveYNowSpeed = m_fMoveYBaseSpeed * 3.0f;
  }
 }

 //다음위치로 이동시킨다.
 public void NextMove()
 {
  SetMoveSpeed();

  // Speed and animation are always updated, but movement starts only for grade 2; other grades
  // keep the new target without moving.
  if (m_pCharacterOwn.m_pData.m_iGrade == 2)
   MoveStart();
 }

 /// <summary>
 /// First leg of every move: walks out of a slot if needed, then in its callback goes to the
 /// elevator or straight to the destination.
 /// </summary>
 private void MoveStart()
 {
  m_pMoveSequence = DOTween.Sequence();

  m_pSkeletonAnim.AnimationName = m_strWalkState;

  LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);
  float nowDestinationXPos;

  //크로스 무브일시.
  if (m_pNextPos.m_iFloor != m_iNowFloor)
  {
   // When the target is on another floor the first goal is this floor's elevator door.
   nowDestinationXPos = nowRoom.m_pElevatorDoorAnim.transform.localPosition.x;
  }
  //일반 무브일시.
  else
  {
   nowDestinationXPos = m_pNextPos.m_vPos.x;
  }

  // Leaving a slot resets the random timeScale; in non-type-4 rooms OutSlot appends a vertical
  // move back to the walk line.
  if (m_eCharacterMoveState == CharacterMoveState.SlotEntry)
  {
		m_pSkeletonAnim.timeScale = 1.0f;

   if (RoomManager.GetInst().GetRoomData(nowRoom.m_pFloorData.m_iShelterRoomId).m_iType != 4)
    {
    OutSlot(nowRoom);
    }
  }

 // In a type-4 room or outside a slot nothing is appended, so the sequence is just this callback.
 m_pMoveSequence.OnComplete(() =>
   {
    SetCharacterDirection(nowDestinationXPos);

    // The callback chooses the next step: elevator for another floor, gate wait for a type-4 slot
    // occupant, elevator for a gate-slot target, else the final walk.
    if (m_pNextPos.m_iFloor != m_iNowFloor)
    {
     MoveNowFloorElevator();
    }
    else
    {
     //현재 그로우 내부로 들어가야할 시.
     if (m_eCharacterMoveState == CharacterMoveState.SlotEntry && RoomManager.GetInst().GetRoomData(nowRoom.m_pFloorData.m_iShelterRoomId).m_iType == 4)
     {
      //엘레베이터에 타기 위해서 행된하는 함수.
      ElevatorWait(true);
     }
     else if (m_pNextPos.m_eMoveState == NextPos.DestinationType.GateSlotEntry)
     {
		  MoveNowFloorElevator();
     }
     else
     {
      //일반 엘레베이터 or 타 위치로 이동일시.
      MoveDestinationPos();
     }
    }
   });
 }

 /// <summary>
 /// Turns toward a target x: FlipX is true when the target is at or right of the current x, e.g. at
 /// 1 heading to 2.
 /// </summary>
 private void SetCharacterDirection(float destinationXPos)
 {
  if (transform.localPosition.x - destinationXPos <= 0)
  {
   m_pSkeletonAnim.Skeleton.FlipX = true;
  }
  else
  {
   m_pSkeletonAnim.Skeleton.FlipX = false;
  }
 }

 //현재 위치한 층의 슬롯에서 나가기(타인의 슬롯에 안부딪히기 위해서 y축으로 나간다).
 //1. 캐릭터의 y축 위치를 현재 위치가 속한 floor의 파이프 위치로 갱신시켜준다.
 private void OutSlot(LobbyScene_Room nowRoom)
 {
  // Moves y back to the walk line with z kept in step, both over distance/speed, e.g. 0.5 units at
  // speed 1.5 takes 0.33 s.
  SetUnitState(CharacterMoveState.SlotMove);
  m_pMoveSequence.Append(transform.DOLocalMoveY(nowRoom.GetWalkYPos(), Mathf.Abs(nowRoom.GetWalkYPos() - transform.localPosition.y) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
  m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + nowRoom.GetWalkYPos(), Mathf.Abs(nowRoom.GetWalkYPos() - transform.localPosition.y) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
 }

 ////다른 층으로 넘어가기 위해서(내부 or 외부) 배치된 층의 엘레베이터로 이동을 시작한다.
 private void MoveNowFloorElevator()
 {
  // Replaces the shared sequence without killing the old one; the caller's sequence has already
  // finished when this runs from its callback.
  m_pMoveSequence = DOTween.Sequence();

  LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

  //그로우 내부에 있던 놈일시.
  if (m_eCharacterMoveState == CharacterMoveState.SlotEntry && RoomManager.GetInst().GetRoomData(nowRoom.m_pFloorData.m_iShelterRoomId).m_iType == 4)
  {
   // A figure inside a type-4 room is already at the door and waits there as a gate occupant.
   ElevatorWait(true);
  }
   else
   {
  // Walks to the door x at the current speed, then joins the normal waiting list.
  m_pMoveSequence.Append(transform.DOLocalMoveX(nowRoom.m_pElevatorDoorAnim.transform.localPosition.x, Mathf.Abs(transform.localPosition.x - nowRoom.m_pElevatorDoorAnim.transform.localPosition.x) / m_fMoveXNowSpeed).SetEase(Ease.Linear));
  m_pMoveSequence.OnComplete(() =>
    {
     ElevatorWait(false);
    });
   }
 }

 //elevator에 도착했을시 elevator을 탈 수 있는 위치까지 도착할때까지 대기한다.
 //탑승 대기가 끝나면 최종적으로 destinationPos의 x값으로 이동한다.
 private void ElevatorWait(bool isGateSlot)
 {
  // The waiting state records whether boarding starts from a type-4 room slot, which InElevator
  // checks.
  if (isGateSlot)
  {
   SetUnitState(CharacterMoveState.ElevatorGateWait);
  }
  else
  {
   SetUnitState(CharacterMoveState.ElevatorNormalWait);
  }

  m_pSkeletonAnim.AnimationName = "idle";

  // The scene's shared waiting list is what SetRandomNextMove and ElevatorWaitCitizenCheck read.
  m_pLobbyScene.m_lElevatorWaitCitizenList.Add(this);
  m_pLobbyScene.ElevatorBtnPushNextMoveCheck(this);
 }
    
 //aelvator을 타기 위해서 문앞으로 이동시킨다.
 //캐릭터를 현재 층에 있는 elevator으로 이동시킨다.
 public void InElevator(float delay)
 {
  // Gate occupants are already at the door, so they board at once; others step up to the door
  // first.
  if (m_eCharacterMoveState == CharacterMoveState.ElevatorGateWait)
  {
   SetUnitState(CharacterMoveState.ElevatorEntry);
   m_pLobbyScene.UpdateGateRoom();
   m_pLobbyScene.CloseElevator();
  }
  else
  {
   // First tween holds at the walk line for the given delay and then switches to the walk or run
   // loop.
   m_pMoveSequence = DOTween.Sequence();

   LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

   float yPos = nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f;

   SetUnitState(CharacterMoveState.ElevatorMove);
   m_pMoveSequence.Append(transform.DOLocalMoveY(nowRoom.GetWalkYPos(), delay).SetEase(Ease.Linear).OnComplete(()=>
     {
      m_pSkeletonAnim.AnimationName = m_strWalkState ;
     }
     ));
   // Then rises to 0.4 below the door with z kept in step.
   m_pMoveSequence.Append(transform.DOLocalMoveY(yPos, Mathf.Abs(nowRoom.GetWalkYPos() - yPos) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
   m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + yPos , Mathf.Abs(nowRoom.GetWalkYPos() - yPos) / m_fMoveYNowSpeed).SetEase(Ease.Linear));

   m_pMoveSequence.OnComplete(() =>
     {
      SetUnitState(CharacterMoveState.ElevatorEntry);

      m_pSkeletonAnim.AnimationName = "idle" ;
			// On arrival the figure is snapped to z -0.5, ahead of the usual y-based depth, before
			// the scene closes the elevator.
			transform.localPosition = new Vector3(transform.localPosition.x, yPos, -0.5f);

      m_pLobbyScene.CloseElevator();
     });
  }
 }

	/// <summary>
	/// Boards the first waiter standing on the elevator's current floor, giving it a 0.1 s delay;
	/// if none is there, the elevator closes.
	/// </summary>
	private void ElevatorWaitCitizenCheck()
	{
		bool isClose = true;
		for (int i = 0; i < m_pLobbyScene.m_lElevatorWaitCitizenList.Count; ++i)
		{
			if (m_pLobbyScene.m_lElevatorWaitCitizenList[i].m_iNowFloor == m_pLobbyScene.GetNowElevatorFloor())
			{
				isClose = false;
				m_pLobbyScene.SetElevatorInCitizen(m_pLobbyScene.m_lElevatorWaitCitizenList[i]);
				m_pLobbyScene.m_lElevatorWaitCitizenList[i].InElevator(0.1f);
				// Removing at the found index is safe because the loop breaks right after.
				m_pLobbyScene.m_lElevatorWaitCitizenList.RemoveAt(i);
				break;
			}
		}

		if (isClose)
		{
			m_pLobbyScene.CloseElevator();
		}
	}

 //캐릭터를 내부 층이 문밖으로 나오는 처리.
 //목적지 층 문쪽으로 이동 및 그로우 or 일반으로 들어가야할지 결정 및 NextMove
 public void OutElevator(float delay)
 {
  // Called when the elevator reaches this figure's target floor; m_iNowFloor must already be that
  // floor, since every position is read from the current room.
  LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

  // A gate-slot target ends inside the elevator: the figure is seated there, and only a queued
  // target moves it on.
  if (m_pNextPos.m_eMoveState == NextPos.DestinationType.GateSlotEntry)
  {
   SetUnitState(CharacterMoveState.SlotEntry);
   m_pLobbyScene.UpdateGateRoom();
		m_pLobbyScene.CloseElevator();

    if (m_pRemainPos != null)
    {
    SetRemainNextMove();
    }
  }
  else
  {
   m_pMoveSequence = DOTween.Sequence();

   float yPos = nowRoom.GetWalkYPos();

     // First tween holds at 0.4 below the door for the given delay, then snaps there, switches to
     // walking and closes the elevator.
     m_pMoveSequence.Append(transform.DOLocalMoveY(nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f, delay).SetEase(Ease.Linear).OnComplete(()=>
        {
      SetUnitState(CharacterMoveState.ElevatorMove);
      m_pSkeletonAnim.AnimationName = m_strWalkState;

      transform.localPosition = new Vector3(transform.localPosition.x, nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f, m_fBaseZPos + nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f);

      m_pLobbyScene.CloseElevator();
      }
      ));
   // Then walks down to the walk line with depth following.
   m_pMoveSequence.Append(transform.DOLocalMoveY(yPos, Mathf.Abs(nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f - yPos) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
   m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + yPos, Mathf.Abs(nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f - yPos) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
   m_pMoveSequence.AppendCallback(() =>
     {
      // Kills its own sequence before choosing the next move, then takes a queued target if there
      // is one, else the final walk to the destination.
      m_pMoveSequence.Kill();

    if (m_pRemainPos != null)
    {
     SetRemainNextMove();
    }
    else
    {
     MoveDestinationPos();
    }
     });
   m_pMoveSequence.Play();
  }
 }

 //목적지로 이동시킨다.
 //목적지가 방 내부의 슬롯일시 슬롯에 진입시킨다.
 private void MoveDestinationPos()
 {
	 // Last leg: walks along x to the target and reacts by target type; a NormalSlotEntry target
	 // also moves down into the slot.
	 SetUnitState(CharacterMoveState.Normal);
  //일반 이동일시.
  SetCharacterDirection(m_pNextPos.m_vPos.x);

  m_pMoveSequence = DOTween.Sequence();

  // This OnComplete belongs to the whole sequence; for NormalSlotEntry it is replaced below, since
  // DOTween keeps one completion callback per tween.
  m_pMoveSequence.Append(transform.DOLocalMoveX(m_pNextPos.m_vPos.x, Mathf.Abs(m_pNextPos.m_vPos.x - transform.localPosition.x) / m_fMoveXNowSpeed).SetEase(Ease.Linear)).OnComplete(()=>
    {
     // A FreeMove arrival takes the queued target or picks a new random one, so free residents
     // never stop.
     if (m_pNextPos.m_eMoveState == NextPos.DestinationType.FreeMove)
     {
      if (m_pRemainPos != null)
      {
       SetRemainNextMove();
      }
      else
      {
       SetRandomNextMove();
      }
     }
     else if (m_pNextPos.m_eMoveState == NextPos.DestinationType.BanishMove)
     {
      // Banished figures are removed here; no further callback runs for them.
      Destroy(gameObject);
     }
     else if (m_pNextPos.m_eMoveState == NextPos.DestinationType.ExploreReturn)
     {
      m_pSkeletonAnim.AnimationName = "idle";
     }

     if (m_pNextPos.m_eMoveState == NextPos.DestinationType.NormalSlotEntry)
     {
    SetUnitState(CharacterMoveState.SlotMove);
     }
    });

  // For a slot target a vertical step into the slot position is appended after the x move.
  if (m_pNextPos.m_eMoveState == NextPos.DestinationType.NormalSlotEntry)
  {
   LobbyScene_Room nextRoom = m_pLobbyScene.GetRoomByNowFloor(m_pNextPos.m_iFloor);
   m_pMoveSequence.Append(transform.DOLocalMoveY(m_pNextPos.m_vPos.y, Mathf.Abs(m_pNextPos.m_vPos.y - transform.localPosition.y) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
   // Depth goes to base plus slot y, timed over the gap between slot y and the floor's walk line.
   m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + m_pNextPos.m_vPos.y, Mathf.Abs(m_pNextPos.m_vPos.y - nextRoom.GetWalkYPos()) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
   m_pMoveSequence.OnComplete(() =>
     {
    // Seating resets state to SlotEntry and starts the slot animation, after which a queued target
    // may move the figure straight out again.
    SetSlotAnimation(nextRoom.m_pFloorData);

      if (m_pRemainPos != null)
      {
       SetRemainNextMove();
      }
     });
  }
 }

 public void SetUnitState(CharacterMoveState state)
 {
  m_eCharacterMoveState = state;
 }

 public CharacterMoveState GetUnitState()
 {
  return m_eCharacterMoveState;
 }

 /// <summary>
 /// Returns the live target object, not a copy, so changes to it affect this unit's move.
 /// </summary>
 public NextPos GetNextPos()
 {
  return m_pNextPos;
 }
}
