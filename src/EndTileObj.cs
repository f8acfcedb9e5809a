using UnityEngine;

/// <summary>
/// The exit door of a stage; PlayScene_Controller opens it when the stage is cleared and plays
/// its animations. The player goes through it only once it is open.
/// </summary>
public class EndTileObj : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation                        m_pSkeletonAnim;

    bool                                                        m_isOpen;

    public bool IsOpen()
    {
        return m_isOpen;
    }

    /// <summary>
    /// Plays the door's "unlock" animation.
    /// </summary>
    public void OpenDoor()
    {
        m_isOpen                    = true;
        m_pSkeletonAnim.loop        = false;
        m_pSkeletonAnim.AnimationName = "unlock";
    }
}
