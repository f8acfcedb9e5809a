using UnityEngine;

/// <summary>
/// A citizen or mutation waiting on a stage to be rescued; once rescued it goes into the
/// controller's m_lGetCharacterList.
/// </summary>
public class CharacterObj : MonoBehaviour
{
    [HideInInspector]
    public CharacterManager.TempCharacterOwn                    m_pTempCharacterOwn;

    /// <summary>
    /// Seconds the rescue takes, from the stage data.
    /// </summary>
    float                                                       m_fRescueTime;

    public void SetRescueTime(float time)
    {
        m_fRescueTime = time;
    }

    /// <summary>
    /// Puts a tutorial cursor on the citizen.
    /// </summary>
    public void SetCursor()
    {
        throw new System.NotImplementedException();
    }
}
