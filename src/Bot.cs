using UnityEngine;

/// <summary>
/// Companion robot that follows the player when an item of type 4 is equipped and fires the
/// missile of its ItemBotData at the nearest living monster within its detect range.
/// </summary>
public class Bot : MonoBehaviour
{
    /// <summary>
    /// Where the bot keeps beside the player, and the share of the way it closes each second.
    /// </summary>
    static readonly Vector3                                     FOLLOW_OFFSET   = new Vector3(-0.6f, 0.6f, 0.0f);
    const float                                                 FOLLOW_RATE     = 5.0f;

    Character                                                   m_pOwner;
    ItemManager.ItemBotData                                     m_pBotData;
    float                                                       m_fAttackTimer;

    public void Init(Character owner, ItemManager.ItemBotData botData)
    {
        m_pOwner        = owner;
        m_pBotData      = botData;
        m_fAttackTimer  = 0.0f;
    }

    void FixedUpdate()
    {
        if (m_pOwner == null)
        {
            return;
        }

        Vector3 vGoal           = m_pOwner.transform.position + FOLLOW_OFFSET;
        transform.position      = transform.position + (vGoal - transform.position) * Mathf.Min(1.0f, FOLLOW_RATE * Time.deltaTime);

        PlayScene_Controller playScene = m_pOwner.GetPlayScene();

        if (!playScene.IsStart() || !playScene.GetUpdate() || m_pOwner.GetUnitState() == UnitBase.UnitState.Dead)
        {
            return;
        }

        m_fAttackTimer += Time.deltaTime;

        if (m_fAttackTimer < m_pBotData.m_fAttackDelay)
        {
            return;
        }

        Monster target      = null;
        float fDistance     = m_pBotData.m_fDetectRagne;

        for (int i = 0; i < playScene.GetNowStage().m_pMonsters.Count; ++i)
        {
            Monster monster = playScene.GetNowStage().m_pMonsters[i];
            float fNow      = Vector2.Distance(monster.transform.position, transform.position);

            if (monster.GetUnitState() != UnitBase.UnitState.Dead && fNow <= fDistance)
            {
                target      = monster;
                fDistance   = fNow;
            }
        }

        if (target != null)
        {
            m_fAttackTimer  = 0.0f;
            MissileObj.Fire(playScene, transform.position, m_pBotData.m_iMissileId, target.transform.position - transform.position, m_pBotData.m_iAttackDamage, true);
        }
    }
}
