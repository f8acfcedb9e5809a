using UnityEngine;

/// <summary>
/// One row of the exploration's info log; PlayScene_Controller.UpdateExploreInfo shifts the
/// messages up the rows by copying these fields.
/// </summary>
public class PlayScene_ExploreInfoContent : MonoBehaviour
{
    public enum Type
    {
        Normal
    }

    [HideInInspector]
    public string                                               m_strMessage;
    [HideInInspector]
    public Type                                                 m_eType;
    /// <summary>
    /// Item the message is about, 0 for none.
    /// </summary>
    [HideInInspector]
    public int                                                  m_iItemId;

    /// <summary>
    /// Shows the message, with the item's icon when it is about an item.
    /// </summary>
    public void Init(string strMessage, Type type, int itemId = 0)
    {
        m_strMessage    = strMessage;
        m_eType         = type;
        m_iItemId       = itemId;

        transform.Find("Label").GetComponent<UILabel>().text = strMessage;
        transform.Find("Icon").gameObject.SetActive(itemId != 0);

        if (itemId != 0)
        {
            transform.Find("Icon").GetComponent<UISprite>().spriteName = "item_" + ItemManager.GetInst().GetItemData(itemId).m_strResName;
        }
    }
}
