/*
 * The lobby's PvP side (the object "PvPController"): the PvP panel, the season reward panel, the
 * battle units and the replay of a battle from a post message.
 */
using UnityEngine;
using ChemiJson;

public class LobbyScene_PvPControl : MonoBehaviour
{
    public void BattleCreation()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Closes the open PvP panels; false when none was open.</summary>
    public bool CloseAllPanel()
    {
        throw new System.NotImplementedException();
    }

    public void OpenPvPPanel()
    {
        throw new System.NotImplementedException();
    }

    public void ClosePvPPanel()
    {
        throw new System.NotImplementedException();
    }

    public void OpenPvPRewardPanel()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Replays the battle that a PvP result post message (StorageManager's m_jRef) records.</summary>
    public void PvPReplayByPostMsg(JsonObjectCollection jData)
    {
        throw new System.NotImplementedException();
    }
}
