using UnityEngine;

/// <summary>
/// A missile fired by a monster or the bot. It flies straight at its table speed until it has
/// gone its attack range, hits a wall, or hits a unit of the other side.
/// </summary>
public class MissileObj : MonoBehaviour
{
    /// <summary>
    /// Distance from a unit's centre at which a missile hits it.
    /// </summary>
    const float                                                 HIT_RANGE = 0.5f;

    PlayScene_Controller                                        m_pPlayScene;
    MissileManager.MissileData                                  m_pMissileData;
    Vector2                                                     m_vDir;
    int                                                         m_iDamage;
    bool                                                        m_isPlayerSide;
    float                                                       m_fDistance;

    /// <summary>
    /// Fires the missile of the table id from the position along dir, on the current stage.
    /// </summary>
    public static MissileObj Fire(PlayScene_Controller playScene, Vector3 pos, int missileId, Vector2 dir, int damage, bool isPlayerSide)
    {
        MissileManager.MissileData missileData  = MissileManager.GetInst().GetMissileData(missileId);
        GameObject missile                      = Instantiate(ResourcesManager.GetInst().GetMissileResources(missileData.m_strResName), pos, Quaternion.identity) as GameObject;
        missile.transform.SetParent(playScene.GetNowStage().m_pMap.transform);

        MissileObj missileObj                   = missile.GetComponent<MissileObj>();
        missileObj.m_pPlayScene                 = playScene;
        missileObj.m_pMissileData               = missileData;
        missileObj.m_vDir                       = dir.normalized;
        missileObj.m_iDamage                    = damage;
        missileObj.m_isPlayerSide               = isPlayerSide;

        playScene.GetNowStage().m_pMissileObjs.Add(missileObj);
        return missileObj;
    }

    void FixedUpdate()
    {
        if (!m_pPlayScene.GetUpdate() || !m_pPlayScene.IsStart())
        {
            return;
        }

        float fStep             = m_pMissileData.m_fSpeed * Time.deltaTime;
        transform.position      = transform.position + (Vector3)(m_vDir * fStep);
        m_fDistance             += fStep;

        if (m_fDistance >= m_pMissileData.m_fAttackRange || m_pPlayScene.m_pChar.IsBlocked(transform.position))
        {
            End();
            return;
        }

        if (m_isPlayerSide)
        {
            for (int i = 0; i < m_pPlayScene.GetNowStage().m_pMonsters.Count; ++i)
            {
                Monster monster = m_pPlayScene.GetNowStage().m_pMonsters[i];

                if (monster.GetUnitState() != UnitBase.UnitState.Dead && Vector2.Distance(monster.transform.position, transform.position) < HIT_RANGE)
                {
                    monster.SufferDamage(m_iDamage);
                    End();
                    return;
                }
            }
        }
        else if (Vector2.Distance(m_pPlayScene.m_pChar.transform.position, transform.position) < HIT_RANGE)
        {
            m_pPlayScene.m_pChar.SufferDamage(m_iDamage);

            if (m_pMissileData.m_iBuffId != 0)
            {
                m_pPlayScene.m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(m_pMissileData.m_iBuffId), 0);
            }
            End();
        }
    }

    void End()
    {
        m_pPlayScene.GetNowStage().m_pMissileObjs.Remove(this);
        MissileDestory();
    }

    public void MissileDestory()
    {
        Destroy(gameObject);
    }
}
