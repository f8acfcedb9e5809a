/*
 * Keeps the floors, characters, battle units, gate HP and lobby view point that must outlive a
 * scene load. GoToLobbyScene stores them and then loads LobbyScene through AutoFade, and the lobby
 * reads them back through the getters; until that call the lists are null. Gate HP can still be
 * set or offset afterwards, as RoomManager does after an upgrade.
 */
using System.Collections.Generic;

public class SceneTransManager
{
    #region 싱글톤
    private static SceneTransManager m_pInst = null;

    //==================================================================
    //	생성자
    //==================================================================
    public SceneTransManager()
    {
        // Default view point, used until GoToLobbyScene sets one.
        m_eLobbyViewPoint = ViewPoint.ePlayerView;
    }

    public static SceneTransManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new SceneTransManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }
    #endregion

    public enum ViewPoint
    {
        ePlayerView = 1,
        eAttackerView = 2,
        eDefenderView = 3
    }

    /// <summary>
    /// Stored as references, so changes made to these lists elsewhere show through.
    /// </summary>
    private List<RoomManager.RoomFloorData> m_lRoomFloorData = null;
    private List<CharacterManager.CharacterOwn> m_lCharacterList = null;
    private List<CharacterManager.CharacterOwn> m_lBattleUnitList = null;
    private int m_iGateHp = 0;

    private ViewPoint m_eLobbyViewPoint;

    public void GoToLobbyScene(ViewPoint eViewPoint, List<RoomManager.RoomFloorData> pRoomFloorData, List<CharacterManager.CharacterOwn> pCharacterList, List<CharacterManager.CharacterOwn> pBattleUnitList, int iGateHp)
    {
        m_lRoomFloorData = pRoomFloorData;
        m_lCharacterList = pCharacterList;
        m_lBattleUnitList = pBattleUnitList;
        m_eLobbyViewPoint = eViewPoint;
        m_iGateHp = iGateHp;
        AutoFade.LoadLevel("LobbyScene");
    }

    public List<RoomManager.RoomFloorData> GetRoomFloorDataList()
    {
        return m_lRoomFloorData;
    }

    public List<CharacterManager.CharacterOwn> GetCharacterOwnList()
    {
        return m_lCharacterList;
    }

    public List<CharacterManager.CharacterOwn> GetBattleUnitList()
    {
        return m_lBattleUnitList;
    }

    public int GetGateHp()
    {
        return m_iGateHp;
    }

    public void SetGateHp(int iValue)
    {
        m_iGateHp = iValue;
    }

    /// <summary>
    /// Adds the offset and clamps the result at 0, returning true when nothing is left; 30 with -50
    /// becomes 0 and returns true.
    /// </summary>
    public bool OffsetGateHp(int iValue)
    {
        m_iGateHp += iValue;
        m_iGateHp = System.Math.Max(0, m_iGateHp);

        return m_iGateHp <= 0;
    }

    public ViewPoint GetLobbyViewPoint()
    {
        return m_eLobbyViewPoint;
    }
}
