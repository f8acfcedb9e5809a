using UnityEngine;

/// <summary>
/// A buff pickup on a stage, placed or dropped with a BuffManager buff pack id; the player takes
/// the pack's buffs by touching it.
/// </summary>
public class BuffObj : MonoBehaviour
{
    const float                                                 TOUCH_RANGE = 0.8f;

    int                                                         m_iId;

    PlayScene_Controller                                        m_pPlayScene;

    void Awake()
    {
        gameObject.tag  = "Buff";
        m_pPlayScene    = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
    }

    public void Init(int id)
    {
        m_iId = id;
    }

    void Update()
    {
        Character player = m_pPlayScene.m_pChar;

        // A dropped pickup's collider stays off while it flies out.
        if (player == null || player.GetUnitState() == UnitBase.UnitState.Dead || !GetComponent<BoxCollider2D>().enabled ||
            Vector2.Distance(player.transform.position, transform.position) > TOUCH_RANGE)
        {
            return;
        }

        player.AddBuffPack(m_iId);
        Destroy(gameObject);
    }
}
