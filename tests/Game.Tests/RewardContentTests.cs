/*
 * Draws one ranked-battle reward entry: each test clears the player, language and item managers,
 * puts a LobbyScene_PvPRewardContent on a blank object and calls Init, then checks the sprites,
 * atlas and label that Init set. An id listed in ItemManager's item list is drawn as that item
 * with its grade frame, while an id missing from the list falls back to the random box.
 */
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>A ranked-battle reward entry drawn on a blank scene object, as the lobby draws it.</summary>
public class RewardContentTests
{
    static LobbyScene_PvPRewardContent Entry()
    {
        // The managers are destroyed so that each entry starts with no item data; the item test
        // adds the only row it needs.
        Player.Reset();
        LanguageManager.GetInst().Destroy();
        ItemManager.GetInst().Destroy();
        return Player.CreateBlank("PvPRewardContent", null).AddComponent<LobbyScene_PvPRewardContent>();
    }

    [Fact]
    public void AnItemRewardShowsItsGradeFrameAndTheIconOfItsType()
    {
        LobbyScene_PvPRewardContent entry = Entry();
        ItemManager.GetInst().m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 40, m_iType = 3, m_iGrade = 2, m_strResName = "gas" });

        // The second argument is the item id added above and the third the count; the label pairs
        // the item's text key with the count as "ITEM_40 x 2".
        entry.Init(7, 40, 2);

        Transform img = entry.transform.Find("ItemImg");
        Assert.True(img.gameObject.activeSelf);
        Assert.False(entry.transform.Find("Sprite").gameObject.activeSelf);
        Assert.Equal("lobby_content_profilebox_rare", img.GetComponent<UISprite>().spriteName);
        Assert.Equal("inven_mask_gas", img.Find("Img").GetComponent<UISprite>().spriteName);
        Assert.Same(entry.m_pInvenAtlas, img.Find("Img").GetComponent<UISprite>().atlas);
        Assert.Equal("ITEM_40 x 2", entry.transform.Find("Label").GetComponent<UILabel>().text);
    }

    [Fact]
    public void AnUnknownBoxIsTheRandomBoxAtHalfScale()
    {
        LobbyScene_PvPRewardContent entry = Entry();

        // Id 99 is missing from the item list, so the entry shows the random box sprite at half
        // scale with the count 3.
        entry.Init(5, 99, 3);

        Transform sprite = entry.transform.Find("Sprite");
        Assert.Equal("lobby_1_icon_randombox", sprite.GetComponent<UISprite>().spriteName);
        Assert.Equal(new Vector3(0.5f, 0.5f, 1f), sprite.localScale);
        Assert.Equal("RANDOM_BOX x 3", entry.transform.Find("Label").GetComponent<UILabel>().text);
    }
}
