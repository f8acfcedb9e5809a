using UnityEngine;

/// <summary>
/// The exploration camera; it follows its target at m_vOffset.
/// </summary>
public class FollowCam : MonoBehaviour
{
    public Vector3                                              m_vOffset = new Vector3(0.0f, 0.0f, -150.0f);

    /// <summary>
    /// Share of the way to the target covered each second.
    /// </summary>
    const float                                                 FOLLOW_RATE = 10.0f;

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
        if (m_pTarget == null)
        {
            return;
        }

        Vector3 vGoal           = m_pTarget.position + m_vOffset;
        float fRate             = Mathf.Min(1.0f, FOLLOW_RATE * Time.deltaTime);

        transform.position      = transform.position + (vGoal - transform.position) * fRate;
    }
}
