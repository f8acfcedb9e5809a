using UnityEngine;

/// <summary>
/// The exit door of a stage; PlayScene_Controller opens it when the stage is cleared and plays
/// its animations.
/// </summary>
public class EndTileObj : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation                        m_pSkeletonAnim;

    /// <summary>
    /// Plays the door's "unlock" animation.
    /// </summary>
    public void OpenDoor()
    {
        throw new System.NotImplementedException();
    }
}
