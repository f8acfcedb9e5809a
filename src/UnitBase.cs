using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the player's Character and the Monsters share: the scene that drives them, their state,
/// their move direction, their buffs and the slot of their last floating text.
/// </summary>
public class UnitBase : MonoBehaviour
{
    public enum UnitState
    {
        Normal,
        Stun,
        Dead
    }

    protected PlayScene_Controller                              m_pPlayScene;

    protected UnitState                                         m_eUnitState;

    protected Vector2                                           m_vMoveDir;

    [HideInInspector]
    public List<Buff>                                           m_lBuffList;

    /// <summary>
    /// Direction slot (1 to 4) of the last floating text shown on this unit, 0 before the first;
    /// PlayScene_Controller.ShowUpStringEffect picks another slot for the next one.
    /// </summary>
    [HideInInspector]
    public int                                                  m_iNowShowUpMessageIndex;

    public void SetPlayScene(PlayScene_Controller playScene)
    {
        m_pPlayScene = playScene;
    }

    public PlayScene_Controller GetPlayScene()
    {
        return m_pPlayScene;
    }

    public UnitState GetUnitState()
    {
        return m_eUnitState;
    }

    public Vector2 GetMoveDir()
    {
        return m_vMoveDir;
    }

    /// <summary>
    /// Sets the depth from the height, z = y * 0.1, the rule every placed object follows.
    /// </summary>
    public void SetZPos()
    {
        Vector3 vPos    = transform.position;
        vPos.z          = vPos.y * 0.1f;
        transform.position = vPos;
    }

    /// <summary>
    /// Sets the move direction; the unit steps along it in UnitUpdate.
    /// </summary>
    public virtual void Move(Vector2 dir)
    {
        m_vMoveDir = dir;
    }

    /// <summary>
    /// Physics-step update; PlayScene_Controller calls it every FixedUpdate.
    /// </summary>
    public virtual void UnitUpdate()
    {
    }

    /// <summary>
    /// Frame update of the buffs in m_lBuffList: a timed buff runs down by the frame time, and a
    /// buff with nothing left is removed.
    /// </summary>
    public virtual void UpdateBuff()
    {
        for (int i = m_lBuffList.Count - 1; i >= 0; --i)
        {
            Buff buff = m_lBuffList[i];

            if (buff.m_pBuffData.m_iConsumeType == Buff.CONSUME_TIME)
            {
                buff.m_fNowConsumeValue -= Time.deltaTime;
            }

            if (buff.m_pBuffData.m_iConsumeType != Buff.CONSUME_NONE && buff.m_fNowConsumeValue <= 0)
            {
                RemoveBuff(buff);
            }
        }
    }

    protected virtual void RemoveBuff(Buff buff)
    {
        m_lBuffList.Remove(buff);
    }

    /// <summary>
    /// Steps the unit by the distance unless the cell it would reach is blocked on the current map.
    /// </summary>
    protected void Step(Vector2 dir, float distance)
    {
        if (dir == Vector2.zero || distance <= 0)
        {
            return;
        }

        Vector3 vPos = transform.position + (Vector3)(dir.normalized * distance);

        if (!IsBlocked(vPos))
        {
            vPos.z = vPos.y * 0.1f;
            transform.position = vPos;
        }
    }

    /// <summary>
    /// True when the cell under the point holds a colliding tile in one of the map's three layers,
    /// or lies outside the map's ground.
    /// </summary>
    public bool IsBlocked(Vector2 pos)
    {
        PlayScene_MapGenerator mapGenerator = m_pPlayScene.GetNowStage().m_pMapGenerator;

        int iX = (int)System.Math.Floor(pos.x / mapGenerator.m_pMap.Tilemaps[0].CellSize.x);
        int iY = (int)System.Math.Floor(pos.y / mapGenerator.m_pMap.Tilemaps[0].CellSize.y);

        if (mapGenerator.m_pMap.Tilemaps[0].GetTileData(iX, iY) == PlayScene_MapGenerator.EMPTY_BLOCK)
        {
            return true;
        }

        for (int i = 0; i < 3; ++i)
        {
            if (mapGenerator.m_pMap.Tilemaps[i].GetTileData(iX, iY) != PlayScene_MapGenerator.EMPTY_BLOCK &&
                mapGenerator.m_pMap.Tilemaps[i].GetTile(iX, iY).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
            {
                return true;
            }
        }

        return false;
    }
}
