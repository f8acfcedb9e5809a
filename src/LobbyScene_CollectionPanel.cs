/*
 * Rebuilds a scrollable NGUI table of collection rows for whichever category toggle is active,
 * then writes a collected/total label. OpenPanel caches the scene controller and turns the
 * named-citizen toggle on. SelectToggle stores the toggle that was turned on in m_pCurrentToggle
 * and calls UpdatePanel. UpdatePanel reads that toggle's LobbyScene_CollectionShow show type to
 * pick a source: ItemManager's item list, CharacterManager's named citizens or MonsterManager's
 * monsters. OpenPanel must run before ClosePanel, since only OpenPanel sets the controller
 * reference.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LobbyScene_CollectionPanel : MonoBehaviour
{
	// Object Controller
	LobbyScene_Controller m_pLobbyScene = null;

	/// <summary>
	/// UpdatePanel renders this toggle's show type, so the field must be set before UpdatePanel
	/// runs; OpenPanel and SelectToggle both set it first.
	/// </summary>
	UIToggle m_pCurrentToggle = null;

	public UITable m_pCollectionListTable = null;

	/// <summary>
	/// Prefab cloned once per listed entry; it must carry a LobbyScene_CollectionContent component,
	/// because each clone is initialised through it.
	/// </summary>
	public GameObject m_pCollectionContent = null;

	public void OpenPanel()
	{
		m_pLobbyScene = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();

		gameObject.SetActive( true );

		// If the named-citizen toggle is already on, assigning true would not change its value, so
		// NGUI would raise no change event; that is why the panel is refreshed directly here.
		if( transform.Find( "ShowGrid/NamedCitizenBtn" ).GetComponent<UIToggle>().value == true )
		{
			m_pCurrentToggle = transform.Find( "ShowGrid/NamedCitizenBtn" ).GetComponent<UIToggle>();
			UpdatePanel();
		}
		else
		{
			// Turning the toggle on makes NGUI raise its change event, so the refresh is left to
			// the handler of that event instead of being called here.
			transform.Find( "ShowGrid/NamedCitizenBtn" ).GetComponent<UIToggle>().value = true;
		}
	}

	public void UpdatePanel()
	{
		// Removes every old row. DestroyImmediate detaches the child at once, so index 0 is always
		// the next remaining child and the loop runs exactly the original child count; a deferred
		// Destroy would leave the same child at index 0 each time.
		for( int i = m_pCollectionListTable.transform.childCount; i > 0; --i )
		{
			Transform t = m_pCollectionListTable.transform.GetChild( 0 );
			DestroyImmediate( t.gameObject );
		}

		int nCollectCount = 0;

		// The four item categories share one path. Each filters ItemManager's list by item type (1
		// Material, 2 Suit, 3 Mask, 4 Bot) and by the collection-show flag, counts collected
		// entries, and buckets entries by grade so the rows come out grouped by grade.
		if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Material ||
		    m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Suit ||
		    m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Mask ||
		    m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Bot )
	    {
			List<ItemManager.ItemData> lNormalList = new List<ItemManager.ItemData>();
			List<ItemManager.ItemData> lRareList = new List<ItemManager.ItemData>();
			List<ItemManager.ItemData> lUniquenessList = new List<ItemManager.ItemData>();

			if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Material )
			{
	    		for( int i = 0; i < ItemManager.GetInst().m_lItemDataList.Count; i++ )
	    		{
	    			if( ItemManager.GetInst().m_lItemDataList[i].m_iType == 1 &&
						ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow == true )
					{
						if( ItemManager.GetInst().m_lItemDataList[i].m_isCollect == true )
						{
							nCollectCount++;
						}

						// Only grades 1, 2 and 3 produce a row; the if-else chain leaves any other
						// grade out of all three lists.
						if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1 )
						{
							lNormalList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2 )
						{
							lRareList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3 )
						{
							lUniquenessList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
					}
	    		}
			}
			else if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Suit )
			{
	    		for( int i = 0; i < ItemManager.GetInst().m_lItemDataList.Count; i++ )
	    		{
	    			// Suit, Mask and Bot entries also require a use grade of 2, while Material
	    			// entries have no such check.
	    			if( ItemManager.GetInst().m_lItemDataList[i].m_iType == 2 &&
		    			ItemManager.GetInst().m_lItemDataList[i].m_iUseGrade == 2 &&		// 시민만 가능
						ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow == true )
					{
						if( ItemManager.GetInst().m_lItemDataList[i].m_isCollect == true )
						{
							nCollectCount++;
						}
						
						if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1 )
						{
							lNormalList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2 )
						{
							lRareList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3 )
						{
							lUniquenessList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
					}
	    		}
			}
			else if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Mask )
			{
	    		for( int i = 0; i < ItemManager.GetInst().m_lItemDataList.Count; i++ )
	    		{
	    			if( ItemManager.GetInst().m_lItemDataList[i].m_iType == 3 &&
						ItemManager.GetInst().m_lItemDataList[i].m_iUseGrade == 2 &&		// 시민만 가능
						ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow == true )
					{
						if( ItemManager.GetInst().m_lItemDataList[i].m_isCollect == true )
						{
							nCollectCount++;
						}
						
						if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1 )
						{
							lNormalList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2 )
						{
							lRareList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3 )
						{
							lUniquenessList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
					}
	    		}
			}
			else if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Bot )
			{
	    		for( int i = 0; i < ItemManager.GetInst().m_lItemDataList.Count; i++ )
	    		{
	    			if( ItemManager.GetInst().m_lItemDataList[i].m_iType == 4 &&
						ItemManager.GetInst().m_lItemDataList[i].m_iUseGrade == 2 &&		// 시민만 가능
						ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow == true )
					{
						if( ItemManager.GetInst().m_lItemDataList[i].m_isCollect == true )
						{
							nCollectCount++;
						}
						
						if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1 )
						{
							lNormalList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2 )
						{
							lRareList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
						else if( ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3 )
						{
							lUniquenessList.Add( ItemManager.GetInst().m_lItemDataList[i] );
						}
					}
	    		}
			}

			// Sorting
			lNormalList.Sort( delegate( ItemManager.ItemData A, ItemManager.ItemData B )
			{
				return A.m_iId.CompareTo( B.m_iId );
			});
			lRareList.Sort( delegate( ItemManager.ItemData A, ItemManager.ItemData B )
			{
				return A.m_iId.CompareTo( B.m_iId );
			});
			lUniquenessList.Sort( delegate( ItemManager.ItemData A, ItemManager.ItemData B )
			{
				return A.m_iId.CompareTo( B.m_iId );
			});

			for( int i = 0; i < lNormalList.Count; i++ )
			{
				// Every item row is initialised with 1, named-citizen rows with 2 and monster rows
				// with 3, each together with the entry's own id.
				GameObject _obj = NGUITools.AddChild( m_pCollectionListTable.gameObject, m_pCollectionContent );
				_obj.GetComponent<LobbyScene_CollectionContent>().Init( 1, lNormalList[i].m_iId );
			}
			for( int i = 0; i < lRareList.Count; i++ )
			{
				GameObject _obj = NGUITools.AddChild( m_pCollectionListTable.gameObject, m_pCollectionContent );
				_obj.GetComponent<LobbyScene_CollectionContent>().Init( 1, lRareList[i].m_iId );
			}
			for( int i = 0; i < lUniquenessList.Count; i++ )
			{
				GameObject _obj = NGUITools.AddChild( m_pCollectionListTable.gameObject, m_pCollectionContent );
				_obj.GetComponent<LobbyScene_CollectionContent>().Init( 1, lUniquenessList[i].m_iId );
			}

			// The total is the sum of the three grade lists. For example, 3 collected among 4
			// normal, 2 rare and 1 uniqueness entries shows 3 / 7.
			transform.Find( "Count" ).GetComponent<UILabel>().text = nCollectCount + " / " + ( lNormalList.Count + lRareList.Count + lUniquenessList.Count ).ToString();
		}
		else if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.NamedCitizen )
		{
			// Named citizens are listed without any filter, so the label reads collected out of
			// every named citizen; the rows are then ordered by ascending m_iRareType.
			List<CharacterManager.CitizenNamedData> lCitizenList = new List<CharacterManager.CitizenNamedData>();
			
			for( int i = 0; i < CharacterManager.GetInst().m_lCitizenNamedDataList.Count; i++ )
			{
				if( CharacterManager.GetInst().m_lCitizenNamedDataList[i].m_isCollect == true )
				{
					nCollectCount++;
				}

				lCitizenList.Add( CharacterManager.GetInst().m_lCitizenNamedDataList[i] );
			}
			
			// Sorting
			lCitizenList.Sort( delegate( CharacterManager.CitizenNamedData A, CharacterManager.CitizenNamedData B )
			{
				return A.m_iRareType.CompareTo( B.m_iRareType );
			});
			
			for( int i = 0; i < lCitizenList.Count; i++ )
			{
				GameObject _obj = NGUITools.AddChild( m_pCollectionListTable.gameObject, m_pCollectionContent );
				_obj.GetComponent<LobbyScene_CollectionContent>().Init( 2, lCitizenList[i].m_iId );
			}
			
			transform.Find( "Count" ).GetComponent<UILabel>().text = nCollectCount + " / " + lCitizenList.Count.ToString();
		}
		else if( m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Monster )
		{
			List<MonsterManager.MonsterData> lMonsterList = new List<MonsterManager.MonsterData>();
			
			// Every monster is listed, and the first number counts those flagged m_isKill, so the
			// label reads defeated out of all monsters; the rows are ordered by ascending
			// m_iGrade.
			for( int i = 0; i < MonsterManager.GetInst().m_lMonsterDataList.Count; i++ )
			{
				if( MonsterManager.GetInst().m_lMonsterDataList[i].m_isKill == true )
				{
					nCollectCount++;
				}
				
				lMonsterList.Add( MonsterManager.GetInst().m_lMonsterDataList[i] );
			}
			
			// Sorting
			lMonsterList.Sort( delegate( MonsterManager.MonsterData A, MonsterManager.MonsterData B )
			{
				return A.m_iGrade.CompareTo( B.m_iGrade );
			});
			
			for( int i = 0; i < lMonsterList.Count; i++ )
			{
				GameObject _obj = NGUITools.AddChild( m_pCollectionListTable.gameObject, m_pCollectionContent );
				_obj.GetComponent<LobbyScene_CollectionContent>().Init( 3, lMonsterList[i].m_iId );
			}
			
			transform.Find( "Count" ).GetComponent<UILabel>().text = nCollectCount + " / " + lMonsterList.Count.ToString();
		}

		// The rows were added after the old ones were destroyed, so the table must be repositioned
		// to lay them out. The scroll view is then reset to its start, so a newly chosen category
		// does not open mid-scroll.
		m_pCollectionListTable.GetComponent<UITable>().Reposition();
		m_pCollectionListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount( 0f, 0f, false );
	}

	public void SelectToggle()
	{
		// UIToggle.current holds the toggle whose change event is being raised. In a toggle group,
		// the toggle being switched off raises it too, so only the toggle that was turned on
		// refreshes the panel.
		UIToggle _toggle = UIToggle.current;

		if( _toggle.value == true )
		{
			m_pCurrentToggle = _toggle;
			UpdatePanel();
		}
	}

	public void ClosePanel()
	{
		// Hides the black backdrop owned by the scene controller; m_pLobbyScene is set only by
		// OpenPanel, so OpenPanel must have run first.
		m_pLobbyScene.m_pBlackBG.SetActive( false );
		gameObject.SetActive( false );
	}
}
