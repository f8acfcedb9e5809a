/*
 * Runs in-app purchases through Unity Purchasing and forwards each bought receipt to the game
 * server. Init builds the product catalogue from the market sale list and starts the store, which
 * then calls OnInitialized, ProcessPurchase or OnPurchaseFailed on this listener. BuyProductID
 * starts a purchase. ProcessPurchase packs the receipt into a base64 string and returns Pending.
 * Two seconds later DelayPurchaseResult sends that string with the sale id to the current scene's
 * web request object. The shared field m_ePurchaseProcessingResultType records whether the latest
 * call was initialize, buy or restore, and ProcessPurchase and the coroutine both branch on it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using ChemiJson;
using MiniJSON;

public class InAppManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Records which operation was started last; ProcessPurchase and DelayPurchaseResult read it to
    /// decide how a delivered purchase is handled.
    /// </summary>
    private enum PurchaseProcessingResultType
    {
        Initialize,
        Buy,
        Restore
    }

    private static InAppManager m_pInst;

    /// <summary>
    /// Static, so the controller outlives Destroy and new instances; Init skips re-initializing
    /// once OnInitialized has stored it.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private PurchaseProcessingResultType m_ePurchaseProcessingResultType;

    public static InAppManager Instance
    {
        get
        {
            if (m_pInst == null)
            {
                m_pInst = new GameObject("InAppHandler").AddComponent<InAppManager>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        m_pInst = this;
    }

    /// <summary>
    /// Only clears the static reference; the GameObject and the static store controller stay in
    /// place.
    /// </summary>
    public static void Destroy()
    {
        m_pInst = null;
    }

    public void Init()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    #region Initialize
    public void InitializePurchasing()
    {
        // The mode is set before the early return, so even an already initialized store is left in
        // Initialize mode; purchases delivered in this mode are completed and confirmed instead of
        // sent to the server.
        m_ePurchaseProcessingResultType = PurchaseProcessingResultType.Initialize;
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		// Only sale entries with m_iBuyType 1 become store products; each is Consumable when
		// m_isConsumable is true, NonConsumable otherwise, and uses its m_strInAppName as the id
		// under both store names.
		for (int i = 0; i < MarketManager.GetInst().m_lMarketSaleDataList.Count; i++)
        {
			if (MarketManager.GetInst().m_lMarketSaleDataList [i].m_iBuyType == 1) 
            {
				builder.AddProduct (MarketManager.GetInst().m_lMarketSaleDataList [i].m_strInAppName, (MarketManager.GetInst().m_lMarketSaleDataList [i].m_isConsumable == true) ? ProductType.Consumable : ProductType.NonConsumable, new IDs() 
				{
					{ MarketManager.GetInst().m_lMarketSaleDataList[i].m_strInAppName, "AppleAppStore" },
					{ MarketManager.GetInst().m_lMarketSaleDataList[i].m_strInAppName, "GooglePlay" },
				});
			}
		}
  
        // The result arrives later through OnInitialized or OnInitializeFailed; until
        // OnInitialized runs, BuyProductID and RestorePurchases fail their IsInitialized check.
        UnityPurchasing.Initialize (this, builder);
    }

    private bool IsInitialized ()
	{
		// Both references are assigned together in OnInitialized, so they are either both null or
		// both set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
    #endregion

    #region Buy
    public void BuyProductID(string productId)
	{
        // The loading panel opens first. Each failure branch below closes it and shows the
        // INAPP_ERROR text, while a started purchase leaves it open until OnPurchaseFailed or
        // ConfirmPendingPurchase closes it.
        OpenLoadingPanel(string.Empty);
        m_ePurchaseProcessingResultType = PurchaseProcessingResultType.Buy;
        if (IsInitialized ()) 
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", (product.definition.id)));

                // The outcome comes back through ProcessPurchase on success or through
                // OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                CloseLoadingPanel();
                OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_ERROR"), UI_Ok.State.Normal);
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } 
        else 
        {
            CloseLoadingPanel();
            OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_ERROR"), UI_Ok.State.Normal);
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    #endregion

    #region Confirm
    public void ConfirmPendingPurchase(string productId)
    {
        CloseLoadingPanel();
        // Looks the product up by id and tells the store to finish the transaction that
        // ProcessPurchase left Pending.
        Product product = m_StoreController.products.WithID(productId);
        SubUtill.ShowLog("Confirming purchase of " + product.definition.id);
        m_StoreController.ConfirmPendingPurchase(product);
    }
    #endregion

    #region Restore
    public void RestorePurchases()
	{
		m_ePurchaseProcessingResultType = PurchaseProcessingResultType.Restore;
		if (!IsInitialized()) 
        {
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
    
        // Restoring is only attempted on iOS and macOS players; restored purchases arrive through
        // ProcessPurchase in Restore mode, which completes them without a server call.
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
				Debug.Log("RestorePurchases started ...");

                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    #endregion

    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
	{
        string encodedText = string.Empty;

        // The receipt is read as JSON with Store, Payload and TransactionID; Payload is itself
        // JSON whose json field becomes the signed data and whose signature field becomes the
        // signature. If the receipt does not deserialize, all three strings stay empty.
        var validPurchase = (Dictionary<string, object>)Json.Deserialize(args.purchasedProduct.receipt);

        string sReceiptData = string.Empty;
        string sSignedData = string.Empty;
        string sTransactionID = string.Empty;

        if (validPurchase != null)
        {
            var sStore = (string)validPurchase["Store"];
            var sPayload = (string)validPurchase["Payload"];
            sTransactionID = (string)validPurchase["TransactionID"];

            var payloadData = (Dictionary<string, object>)Json.Deserialize(sPayload);
            sSignedData = (string)payloadData["json"];
            sReceiptData = (string)payloadData["signature"];
        }

        // The verification object holds signed_data, signature and transactionID. Its text is
        // UTF-8 encoded and then base64 encoded, so for example 30 bytes become 40 characters.
        var xml = inAppVerifyObject(sTransactionID, sSignedData, sReceiptData);
        var encodedBytes = System.Text.Encoding.UTF8.GetBytes(xml.ToString());
        encodedText = System.Convert.ToBase64String(encodedBytes);

        // The coroutine runs after this method returns, so the store gets the return value below
        // before any server call is made.
        StartCoroutine(DelayPurchaseResult(args.purchasedProduct.definition.id, encodedText));
     
        // Pending keeps a bought purchase open in the store until ConfirmPendingPurchase; in
        // Initialize and Restore modes the purchase is completed here.
        if (m_ePurchaseProcessingResultType == PurchaseProcessingResultType.Buy)
        {
            return PurchaseProcessingResult.Pending;
        }
        else
        {
            return PurchaseProcessingResult.Complete;
        }
	}

    IEnumerator DelayPurchaseResult(string productId, string encodedText)
    {
        // The mode is read after the wait, so a call that changes m_ePurchaseProcessingResultType
        // within those two seconds changes which branch runs.
        yield return new WaitForSeconds(2.0f);
    
        switch (m_ePurchaseProcessingResultType)
        { 
            case PurchaseProcessingResultType.Initialize:
            {
                ConfirmPendingPurchase(productId);
                break;
            }
            case PurchaseProcessingResultType.Buy:
            {
                // The first sale entry with buy type 1 and the delivered product id goes to the
                // plugin's purchase call as one unit priced m_iJpPrice in yen and is then sent to
                // the server; with no match nothing is sent.
                for (int i = 0; i < MarketManager.GetInst().m_lMarketSaleDataList.Count; i++)
                {
					if (MarketManager.GetInst().m_lMarketSaleDataList[i].m_iBuyType == 1 && MarketManager.GetInst().m_lMarketSaleDataList[i].m_strInAppName.Equals(productId))
                    {
						MarketManager.MarketSaleData data = MarketManager.GetInst().m_lMarketSaleDataList[i];
                        //adbrix 구매 연동
						IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(null, data.m_iId.ToString(), data.m_strInAppName, data.m_iJpPrice, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.JP_JPY, null);
						WebRequestBuy(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iId, encodedText);
                        break;
                    }
                }
                break;
            }
            case PurchaseProcessingResultType.Restore:
            {
                break;
            }
        }
    }

	/// <summary>
	/// Closes the loading panel opened by BuyProductID and shows the generic INAPP_ERROR text
	/// whatever the failure reason.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
        CloseLoadingPanel();
        OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_ERROR"), UI_Ok.State.Normal);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    private JsonObjectCollection inAppVerifyObject(string transactionID, string signed_data, string signature)
    {
        JsonObjectCollection vAddObject = new JsonObjectCollection();

        JsonTextParser vParser = new JsonTextParser();
        // The signed data string must parse as a JSON object; renaming it to signed_data nests it
        // under that key in the result.
        JsonObjectCollection vParseObject = (JsonObjectCollection)vParser.Parse(signed_data);
        vParseObject.Name = "signed_data";
        vAddObject.Add(vParseObject);
        vAddObject.Add(new JsonStringValue("signature", signature));
        vAddObject.Add(new JsonStringValue("transactionID", transactionID));
        return vAddObject;
    }

    #region UI
    /// <summary>
    /// Each UI helper looks for a LobbyScene_Controller first, then a PlayScene_Controller, on the
    /// SceneController object; in any other scene the call does nothing.
    /// </summary>
    private void OpenOkPanel(string str, UI_Ok.State state)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, state);
        }
    }

    private void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, JsonObjectCollection jsonData)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkCancelPanel(str, state, isImg, jsonData);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkCancelPanel(str, state, isImg, jsonData);
        }
    }

    private void OpenLoadingPanel(string str)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenLoadingPanel(str);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenLoadingPanel(str);
        }
    }

    private void CloseLoadingPanel()
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
        }
    }
    #endregion

    #region Request
    /// <summary>
    /// Sends the sale id and base64 receipt through the web request object of whichever of the two
    /// controllers is present.
    /// </summary>
    private void WebRequestBuy(int id, string encodedText)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.MarketBuy(id, encodedText);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pPlayWebRequest.MarketBuy(id, encodedText);
        }
    }
    #endregion
}
