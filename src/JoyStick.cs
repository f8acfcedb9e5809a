using UnityEngine;

/// <summary>
/// The on-screen stick that steers the player: a press sets the stick's centre, and dragging the
/// pointer away from it tilts the stick.
/// </summary>
public class JoyStick : MonoBehaviour
{
    /// <summary>
    /// Screen pixels from the centre at which the stick is fully tilted.
    /// </summary>
    const float                                                 RADIUS      = 100.0f;
    /// <summary>
    /// Share of RADIUS under which the stick counts as resting.
    /// </summary>
    const float                                                 DEAD_ZONE   = 0.1f;

    bool                                                        m_isPress;
    Vector2                                                     m_vCenter;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_isPress       = true;
            m_vCenter       = Input.mousePosition;
        }

        if (!Input.GetMouseButton(0))
        {
            m_isPress       = false;
        }
    }

    /// <summary>
    /// The stick's direction, at most 1 long; Vector2.zero while it rests in the centre.
    /// </summary>
    public Vector2 GetJoyStickVector()
    {
        if (!m_isPress)
        {
            return Vector2.zero;
        }

        Vector2 vDir = ((Vector2)Input.mousePosition - m_vCenter) / RADIUS;

        if (vDir.magnitude < DEAD_ZONE)
        {
            return Vector2.zero;
        }

        return vDir.magnitude > 1.0f ? vDir.normalized : vDir;
    }

    /// <summary>
    /// Lets go of the stick and returns it to the centre; it tilts again from the next press.
    /// </summary>
    public void Release()
    {
        m_isPress = false;
    }
}
