using UnityEngine;

/// <summary>
/// A pickup on a stage: gold, rubies, an item, or the ad box. The player takes it by touching it;
/// an item past the carrying limit stays where it is.
/// </summary>
public class ItemObj : MonoBehaviour
{
    public enum Type
    {
        Gold,
        Ruby,
        Items,
        AdBox
    }

    /// <summary>
    /// What the pickup gives: m_iRef of gold or rubies, or m_iRef of the item m_iRefId.
    /// </summary>
    public class Item
    {
        public Type                                             m_iType;
        public int                                              m_iRefId;
        public int                                              m_iRef;
    }

    const float                                                 TOUCH_RANGE = 0.8f;

    Item                                                        m_pItem;

    PlayScene_Controller                                        m_pPlayScene;

    void Awake()
    {
        gameObject.tag  = "Item";
        m_pPlayScene    = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
    }

    public void Init(Item item)
    {
        m_pItem = item;
    }

    void Update()
    {
        Character player = m_pPlayScene.m_pChar;

        // A dropped pickup's collider stays off while it flies out.
        if (m_pItem == null || player == null || player.GetUnitState() == UnitBase.UnitState.Dead || !GetComponent<BoxCollider2D>().enabled ||
            Vector2.Distance(player.transform.position, transform.position) > TOUCH_RANGE)
        {
            return;
        }

        if (m_pItem.m_iType == Type.Gold)
        {
            m_pPlayScene.GetGold(m_pItem.m_iRef);
        }
        else if (m_pItem.m_iType == Type.Ruby)
        {
            m_pPlayScene.GetRuby(m_pItem.m_iRef);
        }
        else if (m_pItem.m_iType == Type.Items)
        {
            if (!player.AddItem(m_pItem.m_iRefId, m_pItem.m_iRef))
            {
                return;
            }
        }
        else
        {
            // The ad is offered with the results in the lobby (isWatchableAd).
            m_pPlayScene.m_isGetAdBox = true;
        }

        Destroy(gameObject);
    }
}
