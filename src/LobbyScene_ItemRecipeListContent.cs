/*
 * Fills one recipe entry of the crafting list and starts crafting when it is tapped. Init reads
 * the recipe, looks up the product item for its name, framed icon and stat lines, then walks the
 * recipe's material rows against the inventory to show owned and needed counts and to tally how
 * many are met. SelectRecipe relies on that tally from the last Init, so Init must run before a
 * tap. On a tap it checks gold afresh and either sends the craft request or offers to go to the
 * market.
 */
using UnityEngine;

public class LobbyScene_ItemRecipeListContent : MonoBehaviour
{
    /// <summary>
    /// Recipe from the last Init; SelectRecipe reads its id, gold cost and material table.
    /// </summary>
    private ItemManager.ItemRecipeData m_pItemRecipeData;
    /// <summary>
    /// Atlases assigned in the inspector: m_pItemAtlas holds type 1 item sprites, and m_pInvenAtlas
    /// holds the sprites of every other type.
    /// </summary>
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;
    /// <summary>
    /// Set true by Init only when gold and every material suffice, and reset to false at the start
    /// of each material pass.
    /// </summary>
    private bool m_isProduct;
    /// <summary>
    /// Number of material rows whose owned count meets the need; a tap crafts only when this equals
    /// the row count.
    /// </summary>
    private int m_iCompleteConditionCnt;

    /// <summary>
    /// isProduct only toggles the ProductBtn child; whether crafting is possible is worked out
    /// below from inventory and gold.
    /// </summary>
    public void Init(ItemManager.ItemRecipeData itemRecipe , bool isProduct)
    {
        if(isProduct == true)
        {
            transform.Find("ProductBtn").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("ProductBtn").gameObject.SetActive(false);
        }

        m_pItemRecipeData = itemRecipe;
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemRecipeData.m_iProductItemId);
        // Item names come from language keys of the form ITEM_<id>, shown in square brackets.
        transform.Find("Name").GetComponent<UILabel>().text = "[" + LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId) + "]";

        // The frame defaults to the plain box and is swapped only for grade 2 or 3; any other
        // grade keeps the plain frame.
        transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if(itemData.m_iGrade == 2)
        {
            transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(itemData.m_iGrade == 3)
        {
            transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }
        // Type 1 sprites come from the item atlas with an item_ prefix; every other type uses the
        // inventory atlas with a prefix per type, e.g. type 3 with resource name X gives
        // inven_mask_X. A type outside 1 to 5 gets the inventory atlas but keeps whatever sprite
        // name the Img already had.
        if(itemData.m_iType == 1)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
        }
        else
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
        }
        if(itemData.m_iType == 1)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
        }
        else if(itemData.m_iType == 2)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
        }
        else if(itemData.m_iType == 3)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 4)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 5)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_product_print_" + itemData.m_strResName;
        }

        // Two parallel labels: each shown stat adds a line to the names and the matching ": value"
        // line to the values, so the two columns stay aligned. Stats equal to zero are skipped,
        // e.g. Con 3 and Luck 1 with all else zero gives "Con\nLuck\n" and ": 3\n: 1\n".
        string strName = string.Empty;
        string strValue = string.Empty;

        if (itemData.m_iType == 2)
        {
            ItemManager.ItemSuitData data = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);
            
            if (data.m_iCon != 0)
            {
                strName += "Con\n";
                strValue += ": " + data.m_iCon + "\n";
            }
            if (data.m_iDex != 0)
            {
                strName += "Dex\n";
                strValue += ": " + data.m_iDex + "\n";
            }
            if (data.m_iStr != 0)
            {
                strName += "Str\n";
                strValue += ": " + data.m_iStr + "\n";
            }
            if (data.m_iLuck != 0)
            {
                strName += "Luck\n";
                strValue += ": " + data.m_iLuck + "\n";
            }
            if (data.m_iPlusSpeed != 0)
            {
                strName += "Speed\n";
                strValue += ": " + data.m_iPlusSpeed + "\n";
            }
            if (data.m_iPlusRp != 0)
            {
                strName += "Rp\n";
                strValue += ": " + data.m_iPlusRp + "\n";
            }
        }

        else if (itemData.m_iType == 3)
        {
            // Masks show the same six stats as suits, read from their own table.
            ItemManager.ItemMaskData data = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);

            if (data.m_iCon != 0)
            {
                strName += "Con\n";
                strValue += ": " + data.m_iCon + "\n";
            }
            if (data.m_iDex != 0)
            {
                strName += "Dex\n";
                strValue += ": " + data.m_iDex + "\n";
            }
            if (data.m_iStr != 0)
            {
                strName += "Str\n";
                strValue += ": " + data.m_iStr + "\n";
            }
            if (data.m_iLuck != 0)
            {
                strName += "Luck\n";
                strValue += ": " + data.m_iLuck + "\n";
            }
            if (data.m_iPlusSpeed != 0)
            {
                strName += "Speed\n";
                strValue += ": " + data.m_iPlusSpeed + "\n";
            }
            if (data.m_iPlusRp != 0)
            {
                strName += "Rp\n";
                strValue += ": " + data.m_iPlusRp + "\n";
            }
        }
        else if (itemData.m_iType == 4)
        {
            // Type 4 shows attack damage, attack delay and detect range with localized names;
            // types 1 and 5 leave both labels empty.
            ItemManager.ItemBotData data = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);
            if (data.m_iAttackDamage != 0)
            {
                strName += LanguageManager.GetInst().GetText("ATTACK_DAMAGE") + "\n";
                strValue += ": " + data.m_iAttackDamage + "\n";
            }
            if (data.m_fAttackDelay != 0f)
            {
                strName += LanguageManager.GetInst().GetText("ATTACK_DELAY") + "\n";
                strValue += ": " + data.m_fAttackDelay + "\n";
            }
            if (data.m_fDetectRagne != 0f)
            {
                strName += LanguageManager.GetInst().GetText("DETECT_RANGE") + "\n";
                strValue += ": " + data.m_fDetectRagne + "\n";
            }
        }

        transform.Find("AbilityName").GetComponent<UILabel>().text = strName;
        transform.Find("AbilityValue").GetComponent<UILabel>().text = strValue;

        transform.Find("Gold").GetComponent<UILabel>().text = m_pItemRecipeData.m_iNeedGold.ToString();

        // The crafting time is stored in seconds and is turned into display text by SubUtill.
        transform.Find("RemainTime").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(m_pItemRecipeData.m_iNeedTime);

        // Every material slot is hidden first so that slots left from a recipe with more materials
        // do not stay visible; the loop below reactivates only as many as this recipe has.
        // MaterialItems needs at least as many children as there are material rows, or GetChild
        // throws.
        int iChildCnt = transform.Find("MaterialItems").childCount;
        for (int i = 0; i < iChildCnt; i++)
        {
            transform.Find("MaterialItems").GetChild(i).gameObject.SetActive(false);
        }

        m_isProduct = false;
        m_iCompleteConditionCnt = 0;
        // Each row of m_aNeedItems is [item id, needed count].
        for (int i = 0; i < m_pItemRecipeData.m_aNeedItems.GetLength(0); i++)
        {
            transform.Find("MaterialItems").GetChild(i).gameObject.SetActive(true);

            ItemManager.ItemData matItemData = ItemManager.GetInst().GetItemData(m_pItemRecipeData.m_aNeedItems[i, 0]);

            transform.Find("MaterialItems").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
            if (matItemData.m_iGrade == 2)
            {
                transform.Find("MaterialItems").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
            }
            else if (matItemData.m_iGrade == 3)
            {
                transform.Find("MaterialItems").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
            }

            if (matItemData.m_iType == 1)
            {
                transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
                transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "item_" + matItemData.m_strResName;
            }
            else
            {
                transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
                if(matItemData.m_iType == 2)
                {
                    transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "inven_" + matItemData.m_strResName;
                }
                else if (matItemData.m_iType == 3)
                {
                    transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + matItemData.m_strResName;
                }
                else if (matItemData.m_iType == 4)
                {
                    transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + matItemData.m_strResName;
                }
            }

            // The owned count is taken from the first inventory entry with the material's id, and
            // is 0 if none matches.
            int iHaveItemCount = 0;
            for(int j= 0; j < InventoryManager.GetInst().m_lItemInventory.Count; j++)
            {
                if(InventoryManager.GetInst().m_lItemInventory[j].m_iId == m_pItemRecipeData.m_aNeedItems[i, 0])
                {
                    iHaveItemCount = InventoryManager.GetInst().m_lItemInventory[j].m_iCount;
                    break;
                }
            }
            // Shows owned/needed, e.g. 3 owned of 5 needed reads 3/5 in red, while 5 or more reads
            // green and counts as met.
            transform.Find("MaterialItems").GetChild(i).Find("Count").GetComponent<UILabel>().text = iHaveItemCount + "/" + m_pItemRecipeData.m_aNeedItems[i, 1];

            if(iHaveItemCount >= m_pItemRecipeData.m_aNeedItems[i, 1])
            {
                m_iCompleteConditionCnt++;
                transform.Find("MaterialItems").GetChild(i).Find("Count").GetComponent<UILabel>().color = new Color(0f, 1f, 0f, 1f);
            }
            else
            {
                transform.Find("MaterialItems").GetChild(i).Find("Count").GetComponent<UILabel>().color = new Color(1f, 0f, 0f, 1f);
            }
        }

        // With zero material rows the count condition holds at once, and only gold decides.
        if(PlayerManager.GetInst().GetGold() >= m_pItemRecipeData.m_iNeedGold &&
           m_iCompleteConditionCnt == m_pItemRecipeData.m_aNeedItems.GetLength(0))
        {
            m_isProduct = true;
        }
    }

    /// <summary>
    /// Nothing happens when a material is short. Gold is read again at tap time, so it may differ
    /// from what Init saw. When gold is short, a confirm panel in GoMarket state opens with a
    /// State=ProductItem parameter.
    /// </summary>
    public void SelectRecipe()
    {
        // Requires an object named SceneController that carries a LobbyScene_Controller.
        LobbyScene_Controller lobbyController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        if (m_iCompleteConditionCnt == m_pItemRecipeData.m_aNeedItems.GetLength(0))
        {
            if (PlayerManager.GetInst().GetGold() >= m_pItemRecipeData.m_iNeedGold)
            {
                lobbyController.m_pLobbyWebRequest.ProductItemStart(m_pItemRecipeData.m_iId);
            }
            else
            {
                ChemiJson.JsonObjectCollection paraObjs = new ChemiJson.JsonObjectCollection();
                paraObjs.Add(new ChemiJson.JsonStringValue("State", "ProductItem"));
                lobbyController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"),
                                                  UI_OkCancel.State.GoMarket,
                                                  true,
                                                  paraObjs);
            }
        }
    }

}
