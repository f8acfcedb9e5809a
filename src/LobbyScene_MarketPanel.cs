/*
 * Runs an in-game shop window that can be opened from the lobby or the play scene. OpenPanel
 * filters MarketManager's sale list into m_lRenewMarketSaleData. Each section initializer then
 * rebuilds its grid from that filtered list by reward type, and the table and scroll view are laid
 * out again. OpenBuyFeedBackPanel stores a product in m_pSelectMarketSaleData, and the confirm
 * button passes it to BuyProduct. BuyProduct either starts an in-app purchase or checks the local
 * ruby or gold balance before sending a buy request through whichever scene controller is present.
 * Closing destroys the panel's own object.
 */
using UnityEngine;
using igaworks = IgaworksUnityAOS.IgaworksUnityPluginAOS;

public class LobbyScene_MarketPanel : MonoBehaviour
{
	/// <summary>
	/// Parent table stacking all six sections; it is repositioned only after every grid has been
	/// rebuilt.
	/// </summary>
	public UITable			m_pMarketTable;

	/// <summary>
	/// Section backgrounds whose widget colliders are refreshed after their grids are filled.
	/// </summary>
	public GameObject		m_pPackageBack;
	public GameObject		m_pGachaBack;
	public GameObject		m_pRubyBack;
	public GameObject		m_pGoldBack;
	public GameObject		m_pFuelBack;
	public GameObject		m_pETCBack;
	public GameObject		m_pBuyFeedBackPanel;

	/// <summary>
	/// One grid per section; each is emptied and refilled on every OpenPanel call.
	/// </summary>
	public UIGrid			m_pPackageGrid;
	public UIGrid			m_pGachaGrid;
	public UIGrid			m_pRubyGrid;
	public UIGrid			m_pGoldGrid;
	public UIGrid			m_pFuelGrid;
	public UIGrid			m_pETCGrid;

	/// <summary>
	/// Cell prefab for reward type 4 only; every other section uses m_pNormalContent.
	/// </summary>
	public GameObject		m_pPackageContent;
	public GameObject		m_pNormalContent;

	/// <summary>
	/// Product chosen in the confirmation dialog and read later by BuyFeedBackOkBtn and
	/// ProductsInfoBtn, so OpenBuyFeedBackPanel must run before either of them.
	/// </summary>
	public MarketManager.MarketSaleData			m_pSelectMarketSaleData;

	private PanelState		m_ePanelState	=	PanelState.LobbyScene;

	public enum PanelState
	{
		LobbyScene,
		PlayScene,
	}

	public void OpenPanel( PanelState state )
	{
		m_ePanelState	=	state;

		gameObject.SetActive( true );

		// The filtered list is cleared and rebuilt from scratch each time, so products that sold
		// out or expired since the last opening drop out.
		MarketManager.GetInst().m_lRenewMarketSaleData.Clear();

		for( int i = 0; i < MarketManager.GetInst().m_lMarketSaleDataList.Count; ++i )
		{
			// A product starts out visible and is hidden by any check below that fails.
			bool	bRenwal = true;

			//무제한
			if( MarketManager.GetInst().m_lMarketSaleDataList[i].m_iTimeType == 1 )
			{
				// A cap of 0 means no limit; otherwise the product hides once the bought count
				// reaches the cap, e.g. cap 3 with 3 bought hides it.
				if( MarketManager.GetInst().m_lMarketSaleDataList[i].m_iMaxBuyCnt != 0 && MarketManager.GetInst().m_lMarketSaleDataList[i].m_iMaxBuyCnt <= MarketManager.GetInst().m_lMarketSaleDataList[i].m_iNowBuyCnt )
				{
					bRenwal = false;
				}
			}
			else if( MarketManager.GetInst().m_lMarketSaleDataList[i].m_iTimeType == 2 )
			{
				if( MarketManager.GetInst().m_lMarketSaleDataList[i].m_iMaxBuyCnt != 0 && MarketManager.GetInst().m_lMarketSaleDataList[i].m_iMaxBuyCnt <= MarketManager.GetInst().m_lMarketSaleDataList[i].m_iNowBuyCnt )
				{
					bRenwal = false;
				}

				// Time type 2 also hides the product once m_iTimeValue is earlier than the server
				// time, on top of the same purchase cap check.
				if( MarketManager.GetInst().m_lMarketSaleDataList[i].m_iTimeValue < SubUtill.GetServerTime() )
				{
					bRenwal = false;
				}
			}
			else if( MarketManager.GetInst().m_lMarketSaleDataList[i].m_iTimeType == 3 )
			{
			}

			// Time type 3 gets no cap or time check; for every time type, the inactive flag still
			// hides the product.
			if( !MarketManager.GetInst().m_lMarketSaleDataList[i].m_isActive )
			{
				bRenwal = false;
			}

			if( bRenwal )
			{
				MarketManager.GetInst().m_lRenewMarketSaleData.Add( MarketManager.GetInst().m_lMarketSaleDataList[i] );
			}
		}

		// Each initializer reads m_lRenewMarketSaleData, so the filtering above must finish first;
		// a product whose reward type is none of 4, 5, 13, 1, 12 or 11 appears in no section.
		PackageInit();
		GachaInit();
		RubyInit();
		GoldInit();
		FuelInit();
		ETCInit();

		// The table is laid out last so that it sees the final size of every rebuilt section.
		m_pMarketTable.Reposition();

		// Resets the parent scroll view's drag amount to 0,0 so the shop opens scrolled to its
		// start.
		m_pMarketTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount( 0.0f, 0.0f, false );
	}

	private void PackageInit()
	{
		// The count is captured first and child 0 is removed on each pass: DestroyImmediate
		// detaches the child at once, so the next one shifts to index 0, and indexing by i would
		// skip children.
		int iChildCount = m_pPackageGrid.transform.childCount;
		for( int i = 0; i < iChildCount; ++i )
		{
			Transform pChild = m_pPackageGrid.transform.GetChild( 0 );
			GameObject.DestroyImmediate( pChild.gameObject );
		}

		for( int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; ++i )
		{
			// Only reward type 4 goes into the package section, built from the package prefab.
			if( MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType != 4 )
			{
				continue;
			}

			GameObject pContent = NGUITools.AddChild( m_pPackageGrid.gameObject, m_pPackageContent );

			pContent.GetComponent<LobbyScene_MarketPackageContent>().Init( MarketManager.GetInst().m_lRenewMarketSaleData[i], this );
		}

		// Reposition lays out the new cells, and only after that is the background's collider
		// updated.
		m_pPackageGrid.Reposition();

		NGUITools.UpdateWidgetCollider( m_pPackageBack );
	}

	/// <summary>
	/// Same rebuild steps as PackageInit, but for reward type 5 with the normal cell prefab.
	/// </summary>
	private void GachaInit()
	{
		int iChildCount = m_pGachaGrid.transform.childCount;
		for( int i = 0; i < iChildCount; ++i )
		{
			Transform pChild = m_pGachaGrid.transform.GetChild( 0 );
			GameObject.DestroyImmediate( pChild.gameObject );
		}

		for( int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; ++i )
		{
			if( MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType != 5 )
			{
				continue;
			}

			GameObject pContent = NGUITools.AddChild( m_pGachaGrid.gameObject, m_pNormalContent );

			pContent.GetComponent<LobbyScene_MarketNormalContent>().Init( MarketManager.GetInst().m_lRenewMarketSaleData[i], this );
		}

		m_pGachaGrid.Reposition();

		NGUITools.UpdateWidgetCollider( m_pGachaBack );
	}

    /// <summary>
    /// Same rebuild steps for reward type 13.
    /// </summary>
    private void RubyInit()
    {
        int iChildCount = m_pRubyGrid.transform.childCount;
        for (int i = 0; i < iChildCount; ++i)
        {
            Transform pChild = m_pRubyGrid.transform.GetChild(0);
            GameObject.DestroyImmediate(pChild.gameObject);
        }

        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; ++i)
        {
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType != 13)
            {
                continue;
            }

            GameObject pContent = NGUITools.AddChild(m_pRubyGrid.gameObject, m_pNormalContent);

            pContent.GetComponent<LobbyScene_MarketNormalContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
        }

        m_pRubyGrid.Reposition();

        NGUITools.UpdateWidgetCollider(m_pRubyBack);
    }

	/// <summary>
	/// Same rebuild steps for reward type 1.
	/// </summary>
	private void GoldInit()
	{
		int iChildCount = m_pGoldGrid.transform.childCount;
		for( int i = 0; i < iChildCount; ++i )
		{
			Transform pChild = m_pGoldGrid.transform.GetChild( 0 );
			GameObject.DestroyImmediate( pChild.gameObject );
		}

		for( int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; ++i )
		{
			if( MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType != 1 )
			{
				continue;
			}

			GameObject pContent = NGUITools.AddChild( m_pGoldGrid.gameObject, m_pNormalContent );

			pContent.GetComponent<LobbyScene_MarketNormalContent>().Init( MarketManager.GetInst().m_lRenewMarketSaleData[i], this );
		}

		m_pGoldGrid.Reposition();

		NGUITools.UpdateWidgetCollider( m_pGoldBack );
	}

	/// <summary>
	/// Same rebuild steps for reward type 12.
	/// </summary>
	private void FuelInit()
	{
		int iChildCount = m_pFuelGrid.transform.childCount;
		for( int i = 0; i < iChildCount; ++i )
		{
			Transform pChild = m_pFuelGrid.transform.GetChild( 0 );
			GameObject.DestroyImmediate( pChild.gameObject );
		}

		for( int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; ++i )
		{
			if( MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType != 12 )
			{
				continue;
			}

			GameObject pContent = NGUITools.AddChild( m_pFuelGrid.gameObject, m_pNormalContent );

			pContent.GetComponent<LobbyScene_MarketNormalContent>().Init( MarketManager.GetInst().m_lRenewMarketSaleData[i], this );
		}

		m_pFuelGrid.Reposition();

		NGUITools.UpdateWidgetCollider( m_pFuelBack );
	}

	/// <summary>
	/// Same rebuild steps for reward type 11.
	/// </summary>
	private void ETCInit()
	{
		int iChildCount = m_pETCGrid.transform.childCount;
		for( int i = 0; i < iChildCount; ++i )
		{
			Transform pChild = m_pETCGrid.transform.GetChild( 0 );
			GameObject.DestroyImmediate( pChild.gameObject );
		}

		for( int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; ++i )
		{
			if( MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType != 11 )
			{
				continue;
			}

			GameObject pContent = NGUITools.AddChild( m_pETCGrid.gameObject, m_pNormalContent );

			pContent.GetComponent<LobbyScene_MarketNormalContent>().Init( MarketManager.GetInst().m_lRenewMarketSaleData[i], this );
		}

		m_pETCGrid.Reposition();

		NGUITools.UpdateWidgetCollider( m_pETCBack );
	}

	public void CloseBtn()
	{
		SoundManager.Instance.PlayShot( "uw_button" );

		ClosePanel();
	}

	public void ClosePanel()
	{
		// The panel can live in either scene, so the controller type is probed on the
		// SceneController object, lobby first.
		if( GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>() != null )
		{
			LobbyScene_Controller		pSceneController = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();

			pSceneController.m_pMarketBackPanel.transform.Find( "BlackBack" ).gameObject.SetActive( false );
			// Clearing the controller's reference keeps it from pointing at the panel that is
			// destroyed below.
			pSceneController.m_pMarketPanel	=	null;
		}
		else if( GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>() != null )
		{
			PlayScene_Controller		pSceneController = GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>();

			pSceneController.m_pMarketBackPanel.transform.Find( "BlackBack" ).gameObject.SetActive( false );
			pSceneController.m_pMarketPanel	=	null;
		}

		// The panel destroys itself instead of hiding, so a new instance is needed the next time
		// it opens.
		DestroyImmediate( gameObject );
	}

	public void BuyProduct( MarketManager.MarketSaleData productData )
	{
		//인앱
		if( productData.m_iBuyType == 1 )
		{
			// The purchase is handed to the in-app store by product name; no balance check happens
			// here.
			InAppManager.Instance.BuyProductID( productData.m_strInAppName );
		}
		else if( productData.m_iBuyType == 2 )
		{
			// Buy type 2 is priced in ruby: m_strPrice is parsed as an int and compared to the
			// local balance, so a price of 100 with 99 ruby shows the shortage message and sends
			// no request; int.Parse throws if the price text is not an integer.
			if( PlayerManager.GetInst().GetRuby() >= int.Parse( productData.m_strPrice ) )
			{
				if( GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>() != null )
				{
					// The buy request carries only the product id; if neither controller is found,
					// nothing is sent.
					GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.MarketBuy( productData.m_iId );
				}
				else if( GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>().m_pPlayWebRequest.MarketBuy( productData.m_iId );
				}
			}
			else
			{
				if( GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_RUBY" ), UI_Ok.State.Normal );
				}
				else if( GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>().OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_RUBY" ), UI_Ok.State.Normal );
				}
			}
		}
		else if( productData.m_iBuyType == 3 )
		{
			// Buy type 3 follows the same path against the gold balance, with the gold shortage
			// text.
			if( PlayerManager.GetInst().GetGold() >= int.Parse( productData.m_strPrice ) )
			{
				if( GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.MarketBuy( productData.m_iId );
				}
				else if( GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>().m_pPlayWebRequest.MarketBuy( productData.m_iId );
				}
			}
			else
			{
				if( GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_GOLD" ), UI_Ok.State.Normal );
				}
				else if( GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>().OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_GOLD" ), UI_Ok.State.Normal );
				}
			}
		}
	}

	public void LinkBtn()
	{
        // Opens a fixed LiveOps popup whatever product is selected.
        igaworks.LiveOps.showPopUp( "Special_Product" );
    }

	public void ProductsInfoBtn()
	{
		// Only reward types 4 and 5 have an info popup; any other selection does nothing.
		if( m_pSelectMarketSaleData.m_iRewardType == 4 )
		{
			igaworks.LiveOps.showPopUp( "Market_Product_Info" );
		}
		else if( m_pSelectMarketSaleData.m_iRewardType == 5 )
		{
			igaworks.LiveOps.showPopUp( "Market_Product_Rate" );
		}
	}

	public void OpenBuyFeedBackPanel( MarketManager.MarketSaleData marketSaleData )
	{
		m_pBuyFeedBackPanel.SetActive( true );

		// Stored here so that the confirm and info buttons act on this product.
		m_pSelectMarketSaleData = marketSaleData;

		string strText = string.Empty;

		// Packages build their message from a package explanation keyed by m_iRewardRefId plus the
		// product name keyed by m_iId, and relabel the info button as a product list.
		if( m_pSelectMarketSaleData.m_iRewardType == 4 )
		{
			strText = LanguageManager.GetInst().GetText( "MARKET_PRODUCT_PACKAGE_BUY", LanguageManager.GetInst().GetText( "PACKAGE_EXPLAIN_" + m_pSelectMarketSaleData.m_iRewardRefId ), LanguageManager.GetInst().GetText( "MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId ) );;

			m_pBuyFeedBackPanel.transform.Find( "OkCancelBack/ProductsInfoBtn/Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "MARKET_PRODUCT_LIST" );
		}
		else
		{
			// Non-packages use a ruby or gold template with the raw price text; for any other buy
			// type, strText stays empty and the label is cleared.
			if( m_pSelectMarketSaleData.m_iBuyType == 2 )
			{
				strText = LanguageManager.GetInst().GetText( "MARKET_PRODUCT_ITEM_BUY", m_pSelectMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText( "MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId ) );
			}
			else if( m_pSelectMarketSaleData.m_iBuyType == 3 )
			{
				strText = LanguageManager.GetInst().GetText( "MARKET_PRODUCT_ITEM_BUY_GOLD", m_pSelectMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText( "MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId ) );
			}

			// The info button is relabelled for rates here, but ProductsInfoBtn opens the rate
			// popup only for reward type 5.
			m_pBuyFeedBackPanel.transform.Find( "OkCancelBack/ProductsInfoBtn/Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "MARKET_PRODUCT_RATE" );
		}

		m_pBuyFeedBackPanel.transform.Find( "OkCancelBack/Label" ).GetComponent<UILabel>().text = strText;
	}

	public void BuyFeedBackOkBtn()
	{
		// Hides the dialog, then buys the product stored by OpenBuyFeedBackPanel.
		m_pBuyFeedBackPanel.SetActive( false );

		BuyProduct( m_pSelectMarketSaleData );
	}

	public void BuyFeedBackCancelBtn()
	{
		// Cancelling only hides the dialog; m_pSelectMarketSaleData keeps the last product.
		m_pBuyFeedBackPanel.SetActive( false );
	}
}
