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

    public virtual void Move(Vector2 dir)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Physics-step update; PlayScene_Controller calls it every FixedUpdate.
    /// </summary>
    public virtual void UnitUpdate()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Frame update of the buffs in m_lBuffList.
    /// </summary>
    public virtual void UpdateBuff()
    {
        throw new System.NotImplementedException();
    }
}
