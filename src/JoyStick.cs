using UnityEngine;

/// <summary>
/// The on-screen stick that steers the player.
/// </summary>
public class JoyStick : MonoBehaviour
{
    /// <summary>
    /// The stick's direction; Vector2.zero while it rests in the centre.
    /// </summary>
    public Vector2 GetJoyStickVector()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Lets go of the stick and returns it to the centre.
    /// </summary>
    public void Release()
    {
        throw new System.NotImplementedException();
    }
}
