/*
 * The lobby's PvP side (the object "PvPController"): the PvP panel, the season reward panel, the
 * battle units and the replay of a battle from a post message.
 */
using UnityEngine;
using ChemiJson;

public class LobbyScene_PvPControl : MonoBehaviour
{
    /// <summary>Sets up the battle that an attacker's or defender's view of the lobby shows; the player's own view has none.</summary>
    public void BattleCreation()
    {
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            return;
        }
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
