/*
 * The room object of one shelter floor (a Shelter_Room_<type>_<kind> prefab under the lobby's
 * m_pRooms): it shows its floor's room, its level and lock state, and holds the elevator door that
 * the citizens walk to.
 */
using UnityEngine;

public class LobbyScene_Room : MonoBehaviour
{
    [HideInInspector]
    public RoomManager.RoomFloorData m_pFloorData;

    /// <summary>The elevator door; it carries a SkeletonAnimation with "open" and "close".</summary>
    public GameObject m_pElevatorDoorAnim;

    public void Init(RoomManager.RoomFloorData floorData)
    {
        m_pFloorData = floorData;
        SetRoom();
    }

    /// <summary>Brings the room's look up to its floor data (lock, level, workers).</summary>
    public void SetRoom()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The local y of the line the citizens walk on in this room.</summary>
    public float GetWalkYPos()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Shows whether the locked floor can be unlocked now.</summary>
    public void SetUnlockCondition(bool isUnlockable)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The elevator door's skin: "green" where the elevator stands, "red" elsewhere.</summary>
    public void SetElevatorSkin(string skinName)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The gate room's HP display.</summary>
    public void UpdateGateState()
    {
        throw new System.NotImplementedException();
    }

    public void UpgradeAnim()
    {
        throw new System.NotImplementedException();
    }
}
