using UnityEngine;

/// <summary>
/// A citizen or mutation waiting on a stage to be rescued; once rescued it goes into the
/// controller's m_lGetCharacterList. The player rescues it by staying at it for the rescue time.
/// </summary>
public class CharacterObj : MonoBehaviour
{
    /// <summary>
    /// Distance within which the player rescues it.
    /// </summary>
    const float                                                 RESCUE_RANGE = 1.0f;

    [HideInInspector]
    public CharacterManager.TempCharacterOwn                    m_pTempCharacterOwn;

    /// <summary>
    /// Seconds the rescue takes, from the stage data.
    /// </summary>
    float                                                       m_fRescueTime;
    float                                                       m_fNowTime;

    PlayScene_Controller                                        m_pPlayScene;

    void Awake()
    {
        gameObject.tag  = "Citizen";
        m_pPlayScene    = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
    }

    public void SetRescueTime(float time)
    {
        m_fRescueTime = time;
    }

    /// <summary>
    /// Puts a tutorial cursor on the citizen.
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
            Vector2.Distance(player.transform.position, transform.position) > RESCUE_RANGE)
        {
            m_fNowTime = 0.0f;
            return;
        }

        m_fNowTime += Time.deltaTime;

        if (m_fNowTime >= m_fRescueTime)
        {
            m_pPlayScene.GetCharacterList().Add(this);
            ++m_pPlayScene.m_iRescueCnt;
            // The tutorial's exploration step counts each rescue.
            TutorialManager.Instance.IncreaseNowStep(1225);
            m_pPlayScene.AddExpBar(StageManager.GetInst().GetStageById(m_pPlayScene.GetNowStage().m_iId).m_iRescueExp);
            m_pPlayScene.UpdateExploreInfo(m_pTempCharacterOwn.m_pData.m_strName, PlayScene_ExploreInfoContent.Type.Normal);

            // Kept, hidden, for the rescue list and explore/exit.
            gameObject.SetActive(false);
        }
    }
}
