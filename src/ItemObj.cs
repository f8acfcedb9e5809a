using UnityEngine;

/// <summary>
/// A pickup on a stage: gold, rubies, an item, or the ad box.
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

    public void Init(Item item)
    {
        throw new System.NotImplementedException();
    }
}
