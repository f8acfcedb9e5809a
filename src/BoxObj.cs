using UnityEngine;

/// <summary>
/// An item box or buff box on a stage; the player opens it by staying at it for the open time.
/// </summary>
public class BoxObj : MonoBehaviour
{
    /// <summary>
    /// Seconds it takes to open, from the stage data.
    /// </summary>
    float                                                       m_fOpenTime;

    public void SetOpenTime(float time)
    {
        m_fOpenTime = time;
    }

    /// <summary>
    /// Puts a tutorial cursor on the box.
    /// </summary>
    public void SetCursor()
    {
        throw new System.NotImplementedException();
    }
}
