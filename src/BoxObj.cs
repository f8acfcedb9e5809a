using UnityEngine;

/// <summary>
/// An item box or buff box on a stage; the player opens it by staying at it for the open time.
/// An item box adds its items to what the player carries, a buff box its buffs to the player.
/// </summary>
public class BoxObj : MonoBehaviour
{
    /// <summary>
    /// Distance from the box within which the player opens it.
    /// </summary>
    const float                                                 OPEN_RANGE = 1.0f;

    /// <summary>
    /// Seconds it takes to open, from the stage data: the stage's buff box open time makes it a
    /// buff box, its item box open time an item box.
    /// </summary>
    float                                                       m_fOpenTime;
    float                                                       m_fNowTime;

    PlayScene_Controller                                        m_pPlayScene;

    void Awake()
    {
        gameObject.tag  = "Box";
        m_pPlayScene    = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
    }

    public void SetOpenTime(float time)
    {
        m_fOpenTime = time;
    }

    /// <summary>
    /// Puts a tutorial cursor on the box.
    /// </summary>
    public void SetCursor()
    {
        GameObject cursor               = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor")) as GameObject;
        cursor.transform.parent         = transform;
        cursor.transform.localPosition  = new Vector3(0.0f, 0.8f, -0.7f);
        cursor.layer                    = gameObject.layer;
    }

    void Update()
    {
        Character player = m_pPlayScene.m_pChar;

        if (player == null || !m_pPlayScene.IsStart() || player.GetUnitState() == UnitBase.UnitState.Dead ||
            Vector2.Distance(player.transform.position, transform.position) > OPEN_RANGE)
        {
            m_fNowTime = 0.0f;
            return;
        }

        m_fNowTime += Time.deltaTime;

        if (m_fNowTime >= m_fOpenTime)
        {
            Open(player);
        }
    }

    void Open(Character player)
    {
        StageManager.StageData stageData = StageManager.GetInst().GetStageById(m_pPlayScene.GetNowStage().m_iId);

        if (m_fOpenTime == stageData.m_fBuffBoxOpenTime && m_fOpenTime != stageData.m_fItemBoxOpenTime)
        {
            int cnt = SubUtill.GetTwoArrayRandomValue(stageData.m_aBoxBuffCntRate);
            for (int i = 0; i < cnt; ++i)
            {
                player.AddBuffPack(SubUtill.GetTwoArrayRandomValue(stageData.m_aBoxBuffSetRate));
            }
        }
        else
        {
            int cnt = SubUtill.GetTwoArrayRandomValue(stageData.m_aBoxItemCntRate);
            for (int i = 0; i < cnt; ++i)
            {
                if (!player.AddItem(SubUtill.GetTwoArrayRandomValue(stageData.m_aBoxItemSetRate), 1))
                {
                    break;
                }
            }
        }

        ++m_pPlayScene.m_iGetBoxCnt;
        // The tutorial's exploration step counts each box opened.
        TutorialManager.Instance.IncreaseNowStep(1225);
        m_pPlayScene.AddExpBar(stageData.m_iBoxExp);

        Destroy(gameObject);
    }
}
