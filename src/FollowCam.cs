using UnityEngine;

/// <summary>
/// The exploration camera; it follows its target at m_vOffset.
/// </summary>
public class FollowCam : MonoBehaviour
{
    public Vector3                                              m_vOffset;

    Transform                                                   m_pTarget;

    public void SetTarget(Transform target)
    {
        m_pTarget = target;
    }

    /// <summary>
    /// Moves the camera toward the target; PlayScene_Controller calls it from FixedUpdate or
    /// Update, depending on m_isFixedUpdate.
    /// </summary>
    public void CameraUpdate()
    {
        throw new System.NotImplementedException();
    }
}
