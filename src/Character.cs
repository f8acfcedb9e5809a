using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's unit in the exploration scene. PlayScene_Controller spawns it, links it to the
/// selected CharacterOwn and reads its HP, RP, speed and buffs for the bars and the rules.
/// </summary>
public class Character : UnitBase
{
    /// <summary>
    /// Kind of ground under the player; pollution ticks take RP everywhere except on Safe.
    /// </summary>
    public enum TileState
    {
        Pollution,
        Safe
    }

    [HideInInspector]
    public CharacterManager.CharacterOwn                        m_pCharacterOwn;

    float                                                       m_fHp;
    float                                                       m_fMaxHp;
    float                                                       m_fRp;
    float                                                       m_fMaxRp;

    float                                                       m_fMoveSpeed;
    float                                                       m_fNowSpeed;

    bool                                                        m_isMoveLock;

    TileState                                                   m_eTileState;

    public float GetHp()
    {
        return m_fHp;
    }

    public void SetHp(float hp)
    {
        m_fHp = hp;
    }

    public float GetMaxHp()
    {
        return m_fMaxHp;
    }

    public void SetMaxHp(float maxHp)
    {
        m_fMaxHp = maxHp;
    }

    public float GetRp()
    {
        return m_fRp;
    }

    public void SetRp(float rp)
    {
        m_fRp = rp;
    }

    public float GetMaxRp()
    {
        return m_fMaxRp;
    }

    public void SetMaxRp(float maxRp)
    {
        m_fMaxRp = maxRp;
    }

    public float GetMoveSpeed()
    {
        return m_fMoveSpeed;
    }

    /// <summary>
    /// Speed used for the current move; 0 stands still.
    /// </summary>
    public void SetNowSpeed(float speed)
    {
        m_fNowSpeed = speed;
    }

    public bool IsMoveLock()
    {
        return m_isMoveLock;
    }

    public void SetMoveLock(bool isLock)
    {
        m_isMoveLock = isLock;
    }

    public TileState GetTileState()
    {
        return m_eTileState;
    }

    /// <summary>
    /// The first buff of that type in m_lBuffList, or null.
    /// </summary>
    public Buff GetBuff(BuffManager.Type type)
    {
        for (int i = 0; i < m_lBuffList.Count; ++i)
        {
            if (m_lBuffList[i].m_pBuffData.m_eType == type)
            {
                return m_lBuffList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Every buff of that type in m_lBuffList, in list order; empty when there is none.
    /// </summary>
    public List<Buff> GetBuffList(BuffManager.Type type)
    {
        List<Buff> buffs = new List<Buff>();

        for (int i = 0; i < m_lBuffList.Count; ++i)
        {
            if (m_lBuffList[i].m_pBuffData.m_eType == type)
            {
                buffs.Add(m_lBuffList[i]);
            }
        }

        return buffs;
    }

    public void AddBuff(BuffManager.buffData buffData, float fValue)
    {
        throw new System.NotImplementedException();
    }

    public void SufferRp(float damage)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Brings a dead player back with the given HP and RP.
    /// </summary>
    public void StartRevival(float hp, float rp)
    {
        throw new System.NotImplementedException();
    }

    public void StartInvincible(float time)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Ends the run's movement; PlayScene_Controller calls it with true when the player leaves
    /// through the last stage's exit.
    /// </summary>
    public void MoveEnd(bool isClear)
    {
        throw new System.NotImplementedException();
    }

    public void SetSkeletonAnimationLoop(bool isLoop)
    {
        throw new System.NotImplementedException();
    }
}
