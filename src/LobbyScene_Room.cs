/*
 * The room object of one shelter floor (a Shelter_Room_<type>_<kind> prefab under the lobby's
 * m_pRooms): it shows its floor's room, its level and lock state, and holds the elevator door that
 * the citizens walk to.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class LobbyScene_Room : MonoBehaviour
{
    [HideInInspector]
    public RoomManager.RoomFloorData m_pFloorData;

    /// <summary>The elevator door; it carries a SkeletonAnimation with "open" and "close".</summary>
    public GameObject m_pElevatorDoorAnim;

    /// <summary>The room's look; its skin is the level's skin.</summary>
    public SkeletonAnimation m_pRoomAnim;
    /// <summary>Covers a locked floor; m_pUnlockAbleObj on it shows that the floor can be unlocked now.</summary>
    public GameObject m_pLockObj;
    public GameObject m_pUnlockAbleObj;
    public TextMesh m_pLevelText;
    /// <summary>The gate room's HP, now / max.</summary>
    public TextMesh m_pGateHpText;

    // The room's height: the gate room (type 4) is 3.8 high, every other room 2.28, as LobbyScene_Controller stacks them.
    const float ROOM_HEIGHT = 2.28f;
    const float GATE_ROOM_HEIGHT = 3.8f;
    // The line the citizens walk on lies this far above the room's floor.
    const float WALK_LINE_HEIGHT = 0.4f;

    public void Init(RoomManager.RoomFloorData floorData)
    {
        m_pFloorData = floorData;
        SetRoom();
    }

    /// <summary>Brings the room's look up to its floor data (lock, level, skin; the gate's HP).</summary>
    public void SetRoom()
    {
        RoomManager.RoomLevelData pLevelData = RoomManager.GetInst().GetRoomNowLevelData(m_pFloorData);

        m_pLockObj.SetActive(m_pFloorData.m_isLock);
        m_pUnlockAbleObj.SetActive(false);
        m_pLevelText.gameObject.SetActive(!m_pFloorData.m_isLock);
        m_pLevelText.text = "Lv." + m_pFloorData.m_iLevel;
        if (pLevelData != null && !string.IsNullOrEmpty(pLevelData.m_strSkinName))
        {
            m_pRoomAnim.Skeleton.SetSkin(pLevelData.m_strSkinName);
        }

        m_pGateHpText.gameObject.SetActive(IsGate() && !m_pFloorData.m_isLock);
        if (IsGate())
        {
            UpdateGateState();
        }
    }

    /// <summary>The local y of the line the citizens walk on in this room.</summary>
    public float GetWalkYPos()
    {
        return -(IsGate() ? GATE_ROOM_HEIGHT : ROOM_HEIGHT) + WALK_LINE_HEIGHT;
    }

    /// <summary>Shows whether the locked floor can be unlocked now.</summary>
    public void SetUnlockCondition(bool isUnlockable)
    {
        m_pUnlockAbleObj.SetActive(m_pFloorData.m_isLock && isUnlockable);
    }

    /// <summary>The elevator door's skin: "green" where the elevator stands, "red" elsewhere.</summary>
    public void SetElevatorSkin(string skinName)
    {
        m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().Skeleton.SetSkin(skinName);
    }

    /// <summary>The gate room's HP display: the gate's HP out of the full HP of the shown shelter's open floors.</summary>
    public void UpdateGateState()
    {
        int iFullHp = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyPvP.GetGateHp(SceneTransManager.GetInst().GetRoomFloorDataList());
        m_pGateHpText.text = SceneTransManager.GetInst().GetGateHp() + "/" + iFullHp;
    }

    /// <summary>After an upgrade: the new level's look, and the room swells once.</summary>
    public void UpgradeAnim()
    {
        SetRoom();
        DOTween.Sequence().Append(transform.DOScale(1.1f, 0.25f)).Append(transform.DOScale(1f, 0.25f));
    }

    bool IsGate()
    {
        return RoomManager.GetInst().GetRoomData(m_pFloorData.m_iShelterRoomId).m_iType == RoomManager.ROOM_TYPE.BUNKER;
    }
}
