using UnityEngine;

/// <summary>
/// A monster placed on a stage. PlayScene_Controller gives it its MonsterManager id and the scene,
/// moves and updates it each physics step while its stage is current. Standing by, it wanders;
/// once the player comes within its detect range it chases the player, hurts it on touch, and
/// does its detection action.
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

    /// <summary>
    /// Distance at which the monster detects the player, and at which its touch hurts.
    /// </summary>
    const float                                                 DETECT_RANGE    = 4.0f;
    const float                                                 TOUCH_RANGE     = 0.8f;
    /// <summary>
    /// Seconds between two wandering turns, and between two touch hits.
    /// </summary>
    const float                                                 WANDER_TIME     = 2.0f;
    const float                                                 TOUCH_DELAY     = 1.0f;

    public Action                                               m_eStandByAction;
    public Action                                               m_eDetectionAfterAction;

    /// <summary>
    /// A monster that leaves pollution liquid; PlayScene_Controller counts these to size ObjPoolManager's
    /// pollution liquid pool.
    /// </summary>
    public bool                                                 m_isPollutionMove;

    [HideInInspector]
    public bool                                                 m_isBoss;

    int                                                         m_iId;

    float                                                       m_fHp;
    bool                                                        m_isDetection;
    float                                                       m_fWanderTimer;
    float                                                       m_fTouchTimer;
    float                                                       m_fFireTimer;

    void Awake()
    {
        gameObject.tag = "Monster";
    }

    public int GetId()
    {
        return m_iId;
    }

    /// <summary>
    /// Takes the monster of that id, at its full HP.
    /// </summary>
    public void SetId(int id)
    {
        m_iId   = id;
        m_fHp   = MonsterManager.GetInst().GetMonsterData(id).m_iHp;
    }

    public float GetHp()
    {
        return m_fHp;
    }

    /// <summary>
    /// Steps along the direction at the monster's table speed while the run goes on and it is not
    /// stunned or dead.
    /// </summary>
    public override void Move(Vector2 dir)
    {
        base.Move(dir);

        if (m_eUnitState == UnitState.Normal && m_pPlayScene.IsStart())
        {
            Step(dir, MonsterManager.GetInst().GetMonsterData(m_iId).m_iSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// While the run goes on: detects the player, picks the move direction, hurts the player on
    /// touch and does the stand-by or detection action when its delay is over.
    /// </summary>
    public override void UnitUpdate()
    {
        if (m_eUnitState == UnitState.Dead || !m_pPlayScene.IsStart() || !m_pPlayScene.GetUpdate())
        {
            return;
        }

        Character target    = m_pPlayScene.m_pChar;
        float fDistance     = Vector2.Distance(target.transform.position, transform.position);

        if (!m_isDetection && fDistance <= DETECT_RANGE)
        {
            m_isDetection   = true;
            m_fFireTimer    = 0.0f;
        }

        if (m_isDetection)
        {
            m_vMoveDir      = ((Vector2)(target.transform.position - transform.position)).normalized;
        }
        else
        {
            m_fWanderTimer  += Time.deltaTime;
            if (m_fWanderTimer >= WANDER_TIME)
            {
                m_fWanderTimer  = 0.0f;
                m_vMoveDir      = UnityEngine.Random.Range(0, 2) == 0 ? Vector2.zero : SubUtill.GetRandomMoveDir();
            }
        }

        m_fTouchTimer += Time.deltaTime;
        if (fDistance <= TOUCH_RANGE && m_fTouchTimer >= TOUCH_DELAY)
        {
            m_fTouchTimer = 0.0f;
            target.SufferDamage(MonsterManager.GetInst().GetMonsterData(m_iId).m_iCollisionDamage);
        }

        MonsterManager.MonsterData monsterData = MonsterManager.GetInst().GetMonsterData(m_iId);
        m_fFireTimer += Time.deltaTime;
        if (monsterData.m_iLongAttackMissileId != 0 && m_fFireTimer >= monsterData.m_fLongAttackDelay)
        {
            m_fFireTimer = 0.0f;
            Fire(m_isDetection ? m_eDetectionAfterAction : m_eStandByAction);
        }
    }

    void Fire(Action action)
    {
        Vector2 vDir;

        if (action == Action.RandomFire)
        {
            vDir = SubUtill.GetRandomMoveDir();
        }
        else if (action == Action.TargetFire)
        {
            vDir = m_pPlayScene.m_pChar.transform.position - transform.position;
        }
        else if (action == Action.LeftFire)
        {
            vDir = new Vector2(-1.0f, 0.0f);
        }
        else if (action == Action.RightFire)
        {
            vDir = Vector2.right;
        }
        else if (action == Action.BottomFire)
        {
            vDir = new Vector2(0.0f, -1.0f);
        }
        else if (action == Action.TopFire)
        {
            vDir = Vector2.up;
        }
        else
        {
            return;
        }

        MonsterManager.MonsterData monsterData = MonsterManager.GetInst().GetMonsterData(m_iId);
        MissileObj.Fire(m_pPlayScene, transform.position, monsterData.m_iLongAttackMissileId, vDir, monsterData.m_iLongAttackDamage, false);
    }

    /// <summary>
    /// A hit from the bot's missile; a monster whose HP runs out dies.
    /// </summary>
    public void SufferDamage(float damage)
    {
        if (m_eUnitState == UnitState.Dead)
        {
            return;
        }

        m_fHp -= damage;
        m_isDetection = true;

        PlayScene_Controller.ShowUpMessage message = new PlayScene_Controller.ShowUpMessage();
        message.m_str   = "-" + (int)damage;
        message.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
        m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f), message, Color.white, Color.black);

        if (m_fHp <= 0)
        {
            Dead();
        }
    }

    /// <summary>
    /// Counts the kill, gives its exp, drops gold, rubies and its items (a boss also its map's
    /// first or later clear items) and clears the stage when it was the last one living.
    /// </summary>
    void Dead()
    {
        m_fHp               = 0;
        m_eUnitState        = UnitState.Dead;
        m_vMoveDir          = Vector2.zero;
        GetComponent<CapsuleCollider2D>().enabled = false;

        MonsterManager.MonsterData monsterData  = MonsterManager.GetInst().GetMonsterData(m_iId);
        StageManager.StageData stageData        = StageManager.GetInst().GetStageById(m_pPlayScene.GetNowStage().m_iId);

        m_pPlayScene.KillMonster(m_iId);
        m_pPlayScene.AddExpBar(monsterData.m_iExp);
        m_pPlayScene.DropGold(transform);
        m_pPlayScene.DropRuby(transform);
        m_pPlayScene.DropItemSet(transform, stageData.m_aMonsterItemCntRate, stageData.m_aMonsterItemSetRate);

        if (m_isBoss)
        {
            MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();
            if (mapData.m_isClear)
            {
                m_pPlayScene.DropItemSet(transform, mapData.m_aSecondClearItemCntRate, mapData.m_aSecondClearItemSetRate);
            }
            else
            {
                m_pPlayScene.DropItemSet(transform, mapData.m_aFirstClearItemCntRate, mapData.m_aFirstClearItemSetRate);
            }
        }

        gameObject.SetActive(false);
        m_pPlayScene.SetMonsterLabel();

        PlayScene_Controller.Stage stage = m_pPlayScene.GetNowStage();
        for (int i = 0; i < stage.m_pMonsters.Count; ++i)
        {
            if (stage.m_pMonsters[i].GetUnitState() != UnitState.Dead)
            {
                return;
            }
        }

        // The last monster: the stage is cleared, and the camera shows its door opening.
        stage.m_isClear = true;
        m_pPlayScene.SetUpdate(false);
        m_pPlayScene.m_pJoyStick.Release();
        m_pPlayScene.m_pJoyStick.gameObject.SetActive(false);
        m_pPlayScene.m_pChar.SetNowSpeed(0);
        m_pPlayScene.SetPollutionLabel();
        m_pPlayScene.MoveCameraEndTile();
    }
}
