using UnityEngine;

/// <summary>
/// Companion robot that follows the player when an item of type 4 is equipped and fires the
/// missile of its ItemBotData.
/// </summary>
public class Bot : MonoBehaviour
{
    public void Init(Character owner, ItemManager.ItemBotData botData)
    {
        throw new System.NotImplementedException();
    }
}
