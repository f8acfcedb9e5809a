/*
 * Fills one shop entry from sale data and reacts when it is tapped. Init resets the optional
 * parts, then shows the one price label that matches the buy type, the product image, and the hot
 * and bonus badges. SelectProduct uses the sale data and panel stored by Init. In-app purchases go
 * straight to the panel, and other purchases go through a feedback panel or a confirmation dialog
 * on whichever scene controller is present.
 */
using UnityEngine;

public class LobbyScene_MarketNormalContent : MonoBehaviour
{
    /// <summary>
    /// Panel passed to Init; in-app purchases are handed to it.
    /// </summary>
    private LobbyScene_MarketPanel m_pMarketPanel;
    private MarketManager.MarketSaleData m_pMarketSaleData;
    private bool m_isBuy;

    public void Init(MarketManager.MarketSaleData marketSaleData, LobbyScene_MarketPanel panel)
    {
        m_pMarketPanel = panel;
        m_pMarketSaleData = marketSaleData;

        // Background frame by grade: 2 is rare, 3 is unique, and anything else uses the normal
        // one.
        transform.GetComponent<UISprite>().spriteName = "shop_contents_bg_nomal";
        if (m_pMarketSaleData.m_iGrade == 2)
        {
            transform.GetComponent<UISprite>().spriteName = "shop_contents_bg_rare";
        }
        else if (m_pMarketSaleData.m_iGrade == 3)
        {
            transform.GetComponent<UISprite>().spriteName = "shop_contents_bg_uniq";
        }

        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId);

        // All optional children are hidden first so that a reused entry keeps nothing from earlier
        // data; the steps below turn back on only what this product needs.
        transform.Find("InAppPrice").gameObject.SetActive(false);
        transform.Find("RubyPrice").gameObject.SetActive(false);
        transform.Find("GoldPrice").gameObject.SetActive(false);
        transform.Find("Hot").gameObject.SetActive(false);
        transform.Find("Bonus").gameObject.SetActive(false);

        m_isBuy = true;
        if (m_isBuy == true)
        {
            // Buy type 1 treats m_strPrice as a language key and shows its text; types 2 and 3
            // show m_strPrice as written under the ruby or gold label. Any other buy type shows no
            // price.
            if (m_pMarketSaleData.m_iBuyType == 1)
            {
                transform.Find("InAppPrice").gameObject.SetActive(true);
                transform.Find("InAppPrice").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText(m_pMarketSaleData.m_strPrice);
            }
            else if (m_pMarketSaleData.m_iBuyType == 2)
            {
                transform.Find("RubyPrice").gameObject.SetActive(true);
                transform.Find("RubyPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
            }
            else if (m_pMarketSaleData.m_iBuyType == 3)
            {
                transform.Find("GoldPrice").gameObject.SetActive(true);
                transform.Find("GoldPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
            }
        }
        else
        {
            transform.Find("InAppPrice").gameObject.SetActive(true);
            transform.Find("InAppPrice").GetComponent<UILabel>().text = "Sold Out";
        }

        transform.Find("Img").GetComponent<UISprite>().spriteName = m_pMarketSaleData.m_strImgName;
        transform.Find("Img").GetComponent<UISprite>().MakePixelPerfect();

        if (m_pMarketSaleData.m_isHot == true)
        {
            transform.Find("Hot").gameObject.SetActive(true);
        }

        // A nonzero bonus shows as +value, e.g. 50 reads +50.
        if (m_pMarketSaleData.m_iBouns != 0)
        {
            transform.Find("Bonus").gameObject.SetActive(true);
            transform.Find("Bonus/Bonus").GetComponent<UILabel>().text = "+" + m_pMarketSaleData.m_iBouns;
        }
        transform.Find("Img").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Before Init, m_isBuy is false and a tap does nothing.
    /// </summary>
    public void SelectProduct()
    {
        if(m_isBuy)
        {
            if(m_pMarketSaleData.m_iBuyType == 1)
            {
                m_pMarketPanel.BuyProduct(m_pMarketSaleData);
            }
            else
            {
                // Reward type 5 opens the market panel's feedback panel instead of a plain
                // confirmation. The lobby controller is tried first, then the play scene one, and
                // if neither is on SceneController nothing opens.
                if(m_pMarketSaleData.m_iRewardType == 5)
                {
                    if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel(m_pMarketSaleData);
                    }
                    else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel(m_pMarketSaleData);
                    }
                }
                else
                {
                    // The confirmation carries the sale id under the key id, and its message is
                    // built from the price and the product's localized name.
                    ChemiJson.JsonObjectCollection paraObjs = new ChemiJson.JsonObjectCollection();
                    paraObjs.Add(new ChemiJson.JsonNumericValue("id", m_pMarketSaleData.m_iId));
                    
                    if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkCancelPanel(
                             LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY", m_pMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId)),
                             UI_OkCancel.State.MarketProductConfirm,
                             true,
                             paraObjs);
                    }
                    else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkCancelPanel(
                             LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY", m_pMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId)),
                             UI_OkCancel.State.MarketProductConfirm,
                             true,
                             paraObjs);
                    }
                }
            }
        }
    }
}
