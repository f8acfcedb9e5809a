using UnityEngine;

/// <summary>
/// A monster placed on a stage. PlayScene_Controller gives it its MonsterManager id and the scene,
/// moves and updates it each physics step while its stage is current.
/// </summary>
public class Monster : UnitBase
{
    /// <summary>
    /// What the monster does while standing by and after detecting the player. The fire actions
    /// shoot the monster's long attack missile (at random, at the player, or to one side).
    /// </summary>
    public enum Action
    {
        None,
        RandomFire,
        TargetFire,
        LeftFire,
        RightFire,
        BottomFire,
        TopFire
    }

    public Action                                               m_eStandByAction;
    public Action                                               m_eDetectionAfterAction;

    /// <summary>
    /// Leaves pollution liquid behind while it moves (the liquid comes from ObjPoolManager's pool).
    /// </summary>
    public bool                                                 m_isPollutionMove;

    [HideInInspector]
    public bool                                                 m_isBoss;

    int                                                         m_iId;

    public int GetId()
    {
        return m_iId;
    }

    public void SetId(int id)
    {
        m_iId = id;
    }
}
