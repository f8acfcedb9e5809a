using UnityEngine;

/// <summary>
/// A row of the result panel's list showing one collected item and its count.
/// </summary>
public class PlayScene_ItemContent : MonoBehaviour
{
    public void InitContent(int itemId, int count)
    {
        throw new System.NotImplementedException();
    }
}
