/*
 * Fills and shows a lobby panel reporting a crafted item, looking up the item's data by id and
 * writing its name, rarity frame, icon and stat bonuses into named child widgets. OpenPanel does
 * all the work in one pass: it caches the scene controller, picks the frame sprite from the grade
 * and the icon atlas and sprite from the type, then builds two parallel stat columns from the
 * type-specific data. ClosePanel uses the controller cached by OpenPanel to hide the dark
 * backdrop, so it must only run after the panel has been opened at least once.
 */
using UnityEngine;

public class LobbyScene_ProductItemResultPanel : MonoBehaviour
{
    /// <summary>
    /// Set on every OpenPanel call; ClosePanel and the icon atlases depend on it.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene;

	public void OpenPanel(int itemId)
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);

        ItemManager.ItemData id = ItemManager.GetInst().GetItemData(itemId);
        // The item's display name comes from the text key "ITEM_" plus its id and is passed as the
        // argument of the success message.
        transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("ITEM_PRODUCT_SUCCESS", LanguageManager.GetInst().GetText("ITEM_" + id.m_iId));

        // The default frame is set first so a reused panel does not keep a rare or unique frame
        // from an earlier item; any other grade keeps this default.
        transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if(id.m_iGrade == (int)ItemManager.Grade.Rare)
        {
            transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(id.m_iGrade == (int)ItemManager.Grade.Unique)
        {
            transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // Plain items take their icon from the item atlas; every other type uses the inventory
        // atlas with a type-specific prefix, e.g. a mask with resource name "x" becomes
        // "inven_mask_x".
        if (id.m_iType == (int)ItemManager.ItemType.MATERIAL)
        {
            transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pLobbyScene.m_pItemAtlas;
            transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "item_" + id.m_strResName;
        }
        else
        {
            transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pLobbyScene.m_pInvenAtlas;
            if(id.m_iType == (int)ItemManager.ItemType.CLOTHING)
            {
                transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_" + id.m_strResName;
            }
            else if(id.m_iType == (int)ItemManager.ItemType.MASK)
            {
                transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + id.m_strResName;
            }
            else if(id.m_iType == (int)ItemManager.ItemType.PET)
            {
                transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + id.m_strResName;
            }
        }


        // Names and values are built as two columns with one line per nonzero stat, so rows stay
        // aligned: Con 3, Dex 0, Speed 2 gives "Con\nSpeed\n" and ": 3\n: 2\n". Types without a
        // stat branch leave both empty.
        string abilityName = string.Empty;
        string abilityValue = string.Empty;
        if(id.m_iType == (int)ItemManager.ItemType.CLOTHING)
        {
            ItemManager.ItemSuitData itemSuitData = ItemManager.GetInst().GetSuitItemDataByItemId(id.m_iId);
            if(itemSuitData.m_iCon != 0)
            {
                abilityName += "Con\n";
                abilityValue += ": " + itemSuitData.m_iCon + "\n";
            }
            if(itemSuitData.m_iDex != 0)
            {
                abilityName += "Dex\n";
                abilityValue += ": " + itemSuitData.m_iDex + "\n";
            }
            if(itemSuitData.m_iStr != 0)
            {
                abilityName += "Str\n";
                abilityValue += ": " + itemSuitData.m_iStr + "\n";
            }
            if(itemSuitData.m_iLuck != 0)
            {
                abilityName += "Luck\n";
                abilityValue += ": " + itemSuitData.m_iLuck + "\n";
            }
            if(itemSuitData.m_iPlusSpeed != 0)
            {
                abilityName += "Speed\n";
                abilityValue += ": " + itemSuitData.m_iPlusSpeed + "\n";
            }
            if(itemSuitData.m_iPlusRp != 0)
            {
                abilityName += "Rp\n";
                abilityValue += ": " + itemSuitData.m_iPlusRp + "\n";
            }
        }
        else if(id.m_iType == (int)ItemManager.ItemType.MASK)
        {
            ItemManager.ItemMaskData itemMaskData = ItemManager.GetInst().GetMaskItemDataByItemId(id.m_iId);
            if(itemMaskData.m_iCon != 0)
            {
                abilityName += "Con\n";
                abilityValue += ": " + itemMaskData.m_iCon + "\n";
            }
            if(itemMaskData.m_iDex != 0)
            {
                abilityName += "Dex\n";
                abilityValue += ": " + itemMaskData.m_iDex + "\n";
            }
            if(itemMaskData.m_iStr != 0)
            {
                abilityName += "Str\n";
                abilityValue += ": " + itemMaskData.m_iStr + "\n";
            }
            if(itemMaskData.m_iLuck != 0)
            {
                abilityName += "Luck\n";
                abilityValue += ": " + itemMaskData.m_iLuck + "\n";
            }
            if (itemMaskData.m_iPlusSpeed != 0)
            {
                abilityName += "Speed\n";
                abilityValue += ": " + itemMaskData.m_iPlusSpeed + "\n";
            }
            if (itemMaskData.m_iPlusRp != 0)
            {
                abilityName += "Rp\n";
                abilityValue += ": " + itemMaskData.m_iPlusRp + "\n";
            }
        }
        else if (id.m_iType == (int)ItemManager.ItemType.PET)
        {
            // Pet stats use localized labels instead of fixed English names, and the float stats
            // are skipped only when exactly zero.
            ItemManager.ItemBotData itemBotData = ItemManager.GetInst().GetBotItemDataByItemId(id.m_iId);
            if (itemBotData.m_iAttackDamage != 0)
            {
                abilityName += LanguageManager.GetInst().GetText("ATTACK_DAMAGE") + "\n";
                abilityValue += ": " + itemBotData.m_iAttackDamage + "\n";
            }
            if (itemBotData.m_fAttackDelay != 0)
            {
                abilityName += LanguageManager.GetInst().GetText("ATTACK_DELAY") + "\n";
                abilityValue += ": " + itemBotData.m_fAttackDelay + "\n";
            }
            if (itemBotData.m_fDetectRagne != 0)
            {
                abilityName += LanguageManager.GetInst().GetText("DETECT_RANGE") + "\n";
                abilityValue += ": " + itemBotData.m_fDetectRagne + "\n";
            }
        }

        // Writing the strings even when empty clears stats left over from a previously shown item.
        transform.Find("AbilityName").GetComponent<UILabel>().text = abilityName;
        transform.Find("AbilityValue").GetComponent<UILabel>().text = abilityValue;
    }

    public void ClosePanel()
    {
        // The backdrop belongs to the scene controller, so closing hides it there as well as
        // deactivating this panel.
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }
}
