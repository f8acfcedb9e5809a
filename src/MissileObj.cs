using UnityEngine;

/// <summary>
/// A missile fired by a monster or the bot.
/// </summary>
public class MissileObj : MonoBehaviour
{
    public void MissileDestory()
    {
        throw new System.NotImplementedException();
    }
}
