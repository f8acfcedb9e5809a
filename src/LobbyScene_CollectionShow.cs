/*
 * Sits on each category toggle of the collection panel and names the category it shows.
 */
using UnityEngine;

public class LobbyScene_CollectionShow : MonoBehaviour
{
    public ShowType m_eShowType;

    /// <summary>NamedCitizen comes first: it is the category the panel opens on.</summary>
    public enum ShowType
    {
        NamedCitizen,
        Material,
        Suit,
        Mask,
        Bot,
        Monster,
    }
}
