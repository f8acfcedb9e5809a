using UnityEngine;

/// <summary>
/// A row of the result panel's list showing one collected item and its count.
/// </summary>
public class PlayScene_ItemContent : MonoBehaviour
{
    public void InitContent(int itemId, int count)
    {
        transform.Find("Icon").GetComponent<UISprite>().spriteName = "item_" + ItemManager.GetInst().GetItemData(itemId).m_strResName;
        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("ITEM_" + itemId);
        transform.Find("Count").GetComponent<UILabel>().text = "X " + count;
    }
}
