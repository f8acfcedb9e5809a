using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's unit in the exploration scene. PlayScene_Controller spawns it, links it to the
/// selected CharacterOwn and reads its HP, RP, speed and buffs for the bars and the rules. Its
/// UnitUpdate walks it, picks up what it touches and steps it onto the start and end tiles.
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

    /// <summary>
    /// Units a second at full stick.
    /// </summary>
    const float                                                 MOVE_SPEED          = 4.0f;
    /// <summary>
    /// Seconds the door takes to let the player through before the next map.
    /// </summary>
    const float                                                 NEXT_MAP_DELAY      = 1.0f;
    /// <summary>
    /// Seconds of invincibility after each hit.
    /// </summary>
    const float                                                 HIT_INVINCIBLE_TIME = 0.5f;

    CharacterManager.CharacterOwn                               m_pOwn;

    /// <summary>
    /// The explored citizen; setting it takes its HP and RP and their maxima.
    /// </summary>
    public CharacterManager.CharacterOwn                        m_pCharacterOwn
    {
        get { return m_pOwn; }
        set
        {
            m_pOwn      = value;
            m_fMaxHp    = CharacterManager.GetInst().GetMaxHp(m_pOwn);
            m_fMaxRp    = CharacterManager.GetInst().GetMaxRp(m_pOwn);
            m_fHp       = Mathf.Min(m_pOwn.m_iHp, m_fMaxHp);
            m_fRp       = Mathf.Min(m_pOwn.m_iRp, m_fMaxRp);
        }
    }

    float                                                       m_fHp;
    float                                                       m_fMaxHp;
    float                                                       m_fRp;
    float                                                       m_fMaxRp;

    float                                                       m_fMoveSpeed;
    float                                                       m_fNowSpeed;

    bool                                                        m_isMoveLock;

    float                                                       m_fInvincibleTime;

    TileState                                                   m_eTileState;

    /// <summary>
    /// The start and end tiles the player stands on.
    /// </summary>
    List<PassTileObj>                                           m_lPassTiles = new List<PassTileObj>();

    /// <summary>
    /// The buff list row of each buff that shows one.
    /// </summary>
    Dictionary<Buff, GameObject>                                m_dBuffContents = new Dictionary<Buff, GameObject>();

    void Awake()
    {
        gameObject.tag  = "Player";
        m_fMoveSpeed    = MOVE_SPEED;
        GetComponent<CapsuleCollider2D>().size = new Vector2(0.6f, 0.6f);
        GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
        GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "idle";
    }

    /// <summary>
    /// A run offers one revival through an ad, when an ad is ready as it starts.
    /// </summary>
    void Start()
    {
        m_pPlayScene.m_isAdRevival = AdManager.Instance.IsReady();
    }

    public float GetHp()
    {
        return m_fHp;
    }

    /// <summary>
    /// The explored citizen keeps the HP it has left (rounded up), which explore/exit reports.
    /// </summary>
    public void SetHp(float hp)
    {
        m_fHp = hp;
        m_pOwn.m_iHp = (int)System.Math.Ceiling(hp);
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

    /// <summary>
    /// A walk starts the run (m_isStart) once the player moves off where it was put; the start or
    /// end tile it was put on counts as already entered.
    /// </summary>
    public override void Move(Vector2 dir)
    {
        base.Move(dir);

        if (dir != Vector2.zero && m_fNowSpeed > 0 && !m_pPlayScene.IsStart())
        {
            PassTileCheck();
            m_pPlayScene.SetStart(true);
        }
    }

    /// <summary>
    /// Walks at the current speed (SpeedUp and SpeedDown change it by their percent), counts down
    /// the invincibility, and checks the start and end tiles under the player.
    /// </summary>
    public override void UnitUpdate()
    {
        if (m_eUnitState == UnitState.Dead)
        {
            return;
        }

        if (m_fInvincibleTime > 0)
        {
            m_fInvincibleTime -= Time.deltaTime;
        }

        float fRate = 1.0f;
        List<Buff> speedUps = GetBuffList(BuffManager.Type.SpeedUp);
        for (int i = 0; i < speedUps.Count; ++i)
        {
            fRate += speedUps[i].m_fValue / 100.0f;
        }
        List<Buff> speedDowns = GetBuffList(BuffManager.Type.SpeedDown);
        for (int i = 0; i < speedDowns.Count; ++i)
        {
            fRate -= speedDowns[i].m_fValue / 100.0f;
        }

        Step(m_vMoveDir, m_fNowSpeed * System.Math.Max(0.0f, fRate) * Time.deltaTime);

        if (m_vMoveDir != Vector2.zero && m_fNowSpeed > 0)
        {
            GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "run";
            GetComponent<Spine.Unity.SkeletonAnimation>().Skeleton.FlipX = m_vMoveDir.x < 0;
        }
        else
        {
            GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "idle";
        }

        PassTileCheck();
    }

    /// <summary>
    /// The player is Safe on the start and end tiles. Stepping onto the start tile while exploring
    /// goes back a map, or on the first map ends the run; stepping onto the end tile goes through
    /// the door when it is open or a master key opens it.
    /// </summary>
    void PassTileCheck()
    {
        List<PassTileObj> tiles = new List<PassTileObj>();
        Collider2D[] colliders = Physics2D.OverlapBoxAll(transform.position, GetComponent<CapsuleCollider2D>().size, 0f);

        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].GetComponent<PassTileObj>() != null)
            {
                tiles.Add(colliders[i].GetComponent<PassTileObj>());
            }
        }

        for (int i = 0; i < m_lPassTiles.Count; ++i)
        {
            if (!tiles.Contains(m_lPassTiles[i]))
            {
                m_lPassTiles[i].SetIncomeCount(0);
            }
        }

        m_lPassTiles    = tiles;
        m_eTileState    = tiles.Count != 0 ? TileState.Safe : TileState.Pollution;

        for (int i = 0; i < tiles.Count; ++i)
        {
            if (tiles[i].GetIncomeCount() != 0)
            {
                continue;
            }

            tiles[i].SetIncomeCount(1);

            if (!m_pPlayScene.IsStart() || m_isMoveLock)
            {
                continue;
            }

            if (tiles[i].CompareTag("PrevPos"))
            {
                if (m_pPlayScene.GetNowStageNum() > 1)
                {
                    m_pPlayScene.PrevMap();
                }
                else
                {
                    SetMoveLock(true);
                    SetNowSpeed(0);
                    m_pPlayScene.ShowResultUI();
                }
                return;
            }

            if (tiles[i].CompareTag("NextPos"))
            {
                EndTileObj endTile = tiles[i].GetComponent<EndTileObj>();

                if (!endTile.IsOpen() && m_pPlayScene.IsMasterKey())
                {
                    m_pPlayScene.MinusMasterKey();
                    endTile.OpenDoor();
                }

                if (endTile.IsOpen())
                {
                    SetMoveLock(true);
                    SetNowSpeed(0);
                    GetComponent<CapsuleCollider2D>().enabled = false;
                    endTile.m_pSkeletonAnim.loop            = false;
                    endTile.m_pSkeletonAnim.AnimationName   = "open";
                    m_pPlayScene.DelayNextMapStart(NEXT_MAP_DELAY, endTile);
                }
                else
                {
                    PlayScene_Controller.ShowUpMessage message = new PlayScene_Controller.ShowUpMessage();
                    message.m_str   = LanguageManager.GetInst().GetText("LOCK_DOOR");
                    message.m_eType = PlayScene_Controller.ShowUpMessageType.LockDoor;
                    m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f), message, Color.white, Color.black);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Adds the buff; fValue 0 takes the table's value. HpPlus and RpPlus heal their percent of the
    /// maximum at once; a buff already held of the same id starts over unless its value adds up.
    /// A buff that shows its effect gets a row in the buff list.
    /// </summary>
    public void AddBuff(BuffManager.buffData buffData, float fValue)
    {
        float value = fValue != 0 ? fValue : buffData.m_fValue;

        if (buffData.m_eType == BuffManager.Type.HpPlus)
        {
            SetHp(Mathf.Min(m_fMaxHp, m_fHp + m_fMaxHp * value / 100.0f));
            m_pPlayScene.SetHpBar();
        }
        else if (buffData.m_eType == BuffManager.Type.RpPlus)
        {
            m_fRp = Mathf.Min(m_fMaxRp, m_fRp + m_fMaxRp * value / 100.0f);
            m_pPlayScene.SetShieldBar();
        }
        else
        {
            Buff buff = null;
            for (int i = 0; i < m_lBuffList.Count; ++i)
            {
                if (m_lBuffList[i].m_pBuffData.m_iId == buffData.m_iId && !buffData.m_isValueAccrue)
                {
                    buff = m_lBuffList[i];
                }
            }

            if (buff == null)
            {
                buff                    = new Buff();
                buff.m_pBuffData        = buffData;
                m_lBuffList.Add(buff);

                if (buffData.m_isActiveEffectShow)
                {
                    GameObject pContent = NGUITools.AddChild(m_pPlayScene.m_pBuffGrid.gameObject, m_pPlayScene.m_pBuffContent);
                    m_dBuffContents.Add(buff, pContent);
                }
            }

            buff.m_fValue               = value;
            buff.m_iConsumeValue        = buffData.m_iConsumeValue;
            buff.m_fNowConsumeValue     = buffData.m_iConsumeValue;

            if (m_dBuffContents.ContainsKey(buff))
            {
                m_dBuffContents[buff].GetComponent<PlayScene_BuffListContent>().Init(buff);
                m_pPlayScene.m_pBuffGrid.Reposition();
            }

            if (buffData.m_eType == BuffManager.Type.Stun)
            {
                m_eUnitState = UnitState.Stun;
            }

            m_pPlayScene.SetPollutionLabel();
        }

        if (buffData.m_isGetEffectShow)
        {
            PlayScene_Controller.ShowUpMessage message = new PlayScene_Controller.ShowUpMessage();
            message.m_str   = LanguageManager.GetInst().GetText("BUFF_NAME_" + buffData.m_iId);
            message.m_eType = PlayScene_Controller.ShowUpMessageType.Buff;
            m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f), message, Color.white, Color.black);
        }
    }

    /// <summary>
    /// Adds every buff of the buff pack.
    /// </summary>
    public void AddBuffPack(int id)
    {
        BuffManager.BuffSetData pBuffPack = BuffManager.GetInst().GetBuffPackData(id);

        for (int i = 0; i < pBuffPack.m_aBuffIds.Length; ++i)
        {
            AddBuff(BuffManager.GetInst().GetBuffData(pBuffPack.m_aBuffIds[i]), 0);
        }
    }

    protected override void RemoveBuff(Buff buff)
    {
        base.RemoveBuff(buff);

        if (m_dBuffContents.ContainsKey(buff))
        {
            Destroy(m_dBuffContents[buff]);
            m_dBuffContents.Remove(buff);
        }

        if (buff.m_pBuffData.m_eType == BuffManager.Type.Stun && GetBuff(BuffManager.Type.Stun) == null && m_eUnitState == UnitState.Stun)
        {
            m_eUnitState = UnitState.Normal;
        }

        m_pPlayScene.SetPollutionLabel();
    }

    /// <summary>
    /// Adds count of the item to what the run carries while the total stays within the citizen's
    /// carrying limit, and logs it; at the limit it shows the ItemMax message and answers false.
    /// </summary>
    public bool AddItem(int itemId, int count)
    {
        int total = 0;
        foreach (KeyValuePair<int, int> iter in m_pPlayScene.GetItemList())
        {
            total += iter.Value;
        }

        if (total + count > CharacterManager.GetInst().GetItemMaxCount(m_pOwn))
        {
            PlayScene_Controller.ShowUpMessage message = new PlayScene_Controller.ShowUpMessage();
            message.m_str   = LanguageManager.GetInst().GetText("ITEM_MAX");
            message.m_eType = PlayScene_Controller.ShowUpMessageType.ItemMax;
            m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f), message, Color.white, Color.black);
            return false;
        }

        if (m_pPlayScene.GetItemList().ContainsKey(itemId))
        {
            m_pPlayScene.GetItemList()[itemId] += count;
        }
        else
        {
            m_pPlayScene.GetItemList().Add(itemId, count);
        }

        m_pPlayScene.SetItemCntLabel();
        m_pPlayScene.UpdateExploreInfo(LanguageManager.GetInst().GetText("ITEM_" + itemId) + " X " + count, PlayScene_ExploreInfoContent.Type.Normal, itemId);
        return true;
    }

    /// <summary>
    /// Pollution takes RP; what RP cannot take comes off HP.
    /// </summary>
    public void SufferRp(float damage)
    {
        if (m_eUnitState == UnitState.Dead)
        {
            return;
        }

        m_fRp -= damage;

        if (m_fRp < 0)
        {
            float hp = m_fHp + m_fRp;
            m_fRp = 0;
            SetHp(hp < 0 ? 0 : hp);
            m_pPlayScene.SetHpBar();
        }

        m_pPlayScene.SetShieldBar();

        if (m_fHp <= 0)
        {
            Dead();
        }
    }

    /// <summary>
    /// A hit by a monster or its missile takes HP, unless the player is invincible.
    /// </summary>
    public void SufferDamage(float damage)
    {
        if (m_eUnitState == UnitState.Dead || m_fInvincibleTime > 0)
        {
            return;
        }

        m_fInvincibleTime = HIT_INVINCIBLE_TIME;
        SetHp(m_fHp > damage ? m_fHp - damage : 0);
        m_pPlayScene.SetHpBar();

        PlayScene_Controller.ShowUpMessage message = new PlayScene_Controller.ShowUpMessage();
        message.m_str   = "-" + (int)damage;
        message.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
        m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f), message, new Color(1.0f, 0.2f, 0.2f), Color.black);

        if (m_fHp <= 0)
        {
            Dead();
        }
    }

    /// <summary>
    /// The player falls: the run stops and the revival check follows.
    /// </summary>
    void Dead()
    {
        m_eUnitState    = UnitState.Dead;
        SetHp(0);
        SetNowSpeed(0);
        m_pPlayScene.SetStart(false);
        m_pPlayScene.m_pJoyStick.Release();

        GetComponent<Spine.Unity.SkeletonAnimation>().loop = false;
        GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "dead";

        m_pPlayScene.GameOver(1.0f);
    }

    /// <summary>
    /// Brings a dead player back with the given HP and RP, free to move.
    /// </summary>
    public void StartRevival(float hp, float rp)
    {
        m_eUnitState    = UnitState.Normal;
        m_isMoveLock    = false;
        SetHp(hp);
        m_fRp           = rp;
        m_pPlayScene.SetHpBar();
        m_pPlayScene.SetShieldBar();

        GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "idle";

        m_pPlayScene.RevivalStart();
    }

    public void StartInvincible(float time)
    {
        m_fInvincibleTime = time;
    }

    /// <summary>
    /// Ends the run's movement; PlayScene_Controller calls it with true when the player leaves
    /// through the last stage's exit. The results follow.
    /// </summary>
    public void MoveEnd(bool isClear)
    {
        m_pPlayScene.SetClear(isClear);
        SetMoveLock(true);
        SetNowSpeed(0);
        m_pPlayScene.ShowResultUI();
    }

    public void SetSkeletonAnimationLoop(bool isLoop)
    {
        GetComponent<Spine.Unity.SkeletonAnimation>().loop = isLoop;
    }
}
