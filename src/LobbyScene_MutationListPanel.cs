/*
 * Shows the player's waiting characters of grade 1 in a reusable grid, sorted by pollution level,
 * name or job in a chosen direction. OpenPanel records the state and, when isInit is true, resets
 * sorting to pollution level; otherwise the previous sort survives reopening. UpdateMutationList
 * filters and sorts the list, refreshes the count label and the layout for the state, then either
 * rebuilds the grid cells or refreshes the existing ones. The Cure and InComeWait states differ in
 * background, button placement, the remove-all button and the cell type handed to each row.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_MutationListPanel : MonoBehaviour
{
	public enum PanelState
	{
		InComeWait,
		Cure,
	}

	public enum SortType
	{
		PollutionLevel = 1,		///오염도
		Name = 2,				///이름
		Job = 3,				///직업
	}

	public enum SortRank
	{
		Up,						///오름차순
		Down,					///내림차순
	}

	private LobbyScene_Controller		m_pLobbyScene;

	private PanelState					m_ePanelState;
	private SortType					m_eSortType;
	private SortRank					m_eSortRank;

	/// <summary>
	/// Cell mode passed to each row, chosen from the panel state in UpdateMutationList.
	/// </summary>
	private LobbyScene_MutationListContent.State		m_eMutationListContentType;

	public UIReuseGrid					m_pReuseGrid;

	public GameObject					m_pSortTypeList;

	/// <summary>
	/// Working copy of the filtered and sorted characters, rebuilt on every UpdateMutationList
	/// call.
	/// </summary>
	private List<CharacterManager.CharacterOwn>			m_lTempMutationList = new List<CharacterManager.CharacterOwn>();

	public void OpenPanel( PanelState state, bool isInit )
	{
		m_pLobbyScene	=	GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
		m_ePanelState	=	state;

		gameObject.SetActive( true );

		// The sort-type dropdown always starts closed.
		m_pSortTypeList.SetActive( false );

		if( isInit )
		{
			m_eSortType		=	LobbyScene_MutationListPanel.SortType.PollutionLevel;
			m_eSortRank		=	LobbyScene_MutationListPanel.SortRank.Up;
		}

		// Labels are refreshed even without isInit so they match the sort kept from the last
		// opening.
		UpdateSortType();
		UpdateSortRank();

		// isInit also serves as the rebuild flag, so a non-initial open only refreshes cells
		// already in the grid.
		UpdateMutationList( isInit );
	}

	/// <summary>
	/// Type 1 is the Cure layout and type 2 the InComeWait layout; each moves the sort button and
	/// dropdown and toggles the remove-all button. Any other value leaves both backgrounds hidden.
	/// </summary>
	private void SetBackGround( int type )
	{
		transform.Find( "BackGround1" ).gameObject.SetActive( false );
		transform.Find( "BackGround2" ).gameObject.SetActive( false );

		if( type == 1 )
		{
			transform.Find( "BackGround1" ).gameObject.SetActive( true );
			transform.Find( "SortListBtn" ).transform.localPosition = new Vector3( 280.0f, 448.0f, 0.0f );
			transform.Find( "SortTypeListPanel" ).transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			transform.Find( "AllRemoveBtn" ).gameObject.SetActive( false );
		}
		else if( type == 2 )
		{
			transform.Find( "BackGround2" ).gameObject.SetActive( true );
			transform.Find( "SortListBtn" ).transform.localPosition = new Vector3( 110.0f, 448.0f, 0.0f );
			transform.Find( "SortTypeListPanel" ).transform.localPosition = new Vector3( -170.0f, 0.0f, 0.0f );

			transform.Find( "AllRemoveBtn" ).gameObject.SetActive( true );
		}
	}

	public void UpdateMutationList( bool isReposition )
	{
		m_lTempMutationList.Clear();

		for( int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i )
		{
			// Only grade 1 characters are listed; AllRemoveBtn counts by the same rule.
			if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1 )
			{
				m_lTempMutationList.Add( PlayerManager.GetInst().m_lWaitCharacterList[i] );
			}
		}

		MutationListSort();

		// The limit is read as a constant string and parsed as an int, e.g. 21 characters against
		// a limit of 20 shows "21/20".
		transform.Find( "Count" ).GetComponent<UILabel>().text = m_lTempMutationList.Count + "/" + int.Parse( GlobalManager.GetInst().GetConstValue( "MAX_OUTSIDE_CHARACTER_CNT" ) );

		// Red only when strictly over the limit; a count exactly at the limit stays light grey.
		if( m_lTempMutationList.Count > int.Parse( GlobalManager.GetInst().GetConstValue( "MAX_OUTSIDE_CHARACTER_CNT" ) ) )
		{
			transform.Find( "Count" ).GetComponent<UILabel>().color = new Color( 0.9f, 0.21f, 0.21f );
		}
		else
		{
			transform.Find( "Count" ).GetComponent<UILabel>().color = new Color( 0.94f, 0.94f, 0.94f );
		}

		if( m_ePanelState == PanelState.Cure )
		{
			SetBackGround( 1 );
			transform.Find( "Title" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "MUTATION_LIST_MOVE_IN" );
			m_eMutationListContentType = LobbyScene_MutationListContent.State.SlotCure;
		}
		else if( m_ePanelState == PanelState.InComeWait )
		{
			SetBackGround( 2 );
			transform.Find( "Title" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "MUTATION_LIST_MOVE_IN" );
			m_eMutationListContentType = LobbyScene_MutationListContent.State.InComeWait;
		}

		// A rebuild clears all cells and adds one per character in sorted order, with Index
		// matching its position in m_lTempMutationList.
		if( isReposition )
		{
			m_pReuseGrid.ClearItem( true );
		
			for( int i = 0; i < m_lTempMutationList.Count; ++i )
			{
				LobbyScene_MutationListContent.MutationListItemCellData		cellData = new LobbyScene_MutationListContent.MutationListItemCellData();

				cellData.Index = i;
				cellData.m_pCharacterOwn = m_lTempMutationList[i];
				cellData.m_pSlotData = null;
				cellData.m_eListType = m_eMutationListContentType;

				m_pReuseGrid.AddItem( cellData, false );
			}

			m_pReuseGrid.UpdateAllCellData();
		}
		else
		{
			// Without a rebuild, each existing cell is refreshed from its own stored cell data, so
			// a new sort order does not show in these cells.
			for( int i = 0; i < m_pReuseGrid.transform.childCount; ++i )
			{
				LobbyScene_MutationListContent		pMutationListContent = m_pReuseGrid.transform.GetChild( i ).GetComponent<LobbyScene_MutationListContent>();
				pMutationListContent.UpdateData( pMutationListContent.GetCellData() );
			}
		}
	}

	private void MutationListSort()
	{
		// With rank Up the sign becomes -1, which puts larger values first: for pollution levels 7
		// and 3, comparing 7 with 3 returns -1, so 7 sorts ahead; Down gives ascending order.
		int		sort = 1;

		if( m_eSortRank == SortRank.Up )
		{
			sort = -1;
		}

		//오염도
		if( m_eSortType == SortType.PollutionLevel )
		{
			m_lTempMutationList.Sort( delegate( CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B )
				                                      {
						if( A.m_pData.m_iStartPollutionLevel > B.m_pData.m_iStartPollutionLevel )
						{
							return sort;
						}
						else if( A.m_pData.m_iStartPollutionLevel < B.m_pData.m_iStartPollutionLevel )
						{
							return -sort;
						}

						// List.Sort is not stable, so characters with equal values may come out in
						// any order.
						return 0;
			});
		}
		//이름
		else if( m_eSortType == SortType.Name )
		{
			// For names, Down (sort 1) compares A to B for ascending order, and Up swaps the
			// operands for descending, matching the numeric cases.
			m_lTempMutationList.Sort( delegate( CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B )
				                                      {
						if( sort == 1 )
						{
							return A.m_pData.m_strName.CompareTo( B.m_pData.m_strName );
						}
						else
						{
							return B.m_pData.m_strName.CompareTo( A.m_pData.m_strName );
						}
			});
		}
		//직업
		else if( m_eSortType == SortType.Job )
		{
			m_lTempMutationList.Sort( delegate( CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B )
				                                      {
						if( A.m_pData.m_iJobId > B.m_pData.m_iJobId )
						{
							return sort;
						}
						else if( A.m_pData.m_iJobId < B.m_pData.m_iJobId )
						{
							return -sort;
						}

						return 0;
			});
		}
	}

	public void UpdateSortRank()
	{
		if( m_eSortRank == SortRank.Up )
		{
			transform.Find( "SortRankBtn" ).GetComponent<UIButton>().normalSprite = "invasion_button_up";
			transform.Find( "SortRankBtn/Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "INVASION_CITIZEN_SORT_RANK_UP" );
		}
		else
		{
			transform.Find( "SortRankBtn" ).GetComponent<UIButton>().normalSprite = "invasion_button_down";
			transform.Find( "SortRankBtn/Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "INVASION_CITIZEN_SORT_RANK_DOWN" );
		}
	}

	public void UpdateSortType()
	{
		string		strSortType = string.Empty;

		if( m_eSortType == LobbyScene_MutationListPanel.SortType.PollutionLevel )
		{
			strSortType = LanguageManager.GetInst().GetText( "POLLUTION_LEVEL" );
		}
		else if( m_eSortType == LobbyScene_MutationListPanel.SortType.Name )
		{
			strSortType = LanguageManager.GetInst().GetText( "NAME" );
		}
		else if( m_eSortType == LobbyScene_MutationListPanel.SortType.Job )
		{
			strSortType = LanguageManager.GetInst().GetText( "JOB" );
		}

		transform.Find( "SortListBtn/Label" ).GetComponent<UILabel>().text = strSortType;
	}

	/// <summary>
	/// Flips the direction and forces a full rebuild so the grid shows the new order.
	/// </summary>
	public void UpdateSortRankBtn()
	{
		if( m_eSortRank == SortRank.Up )
		{
			m_eSortRank = SortRank.Down;
		}
		else if( m_eSortRank == SortRank.Down )
		{
			m_eSortRank = SortRank.Up;
		}

		UpdateSortRank();

		UpdateMutationList( true );
	}

	/// <summary>
	/// Setting a type also forces a rebuild but leaves the dropdown open.
	/// </summary>
	public void SetSortType( SortType sortType )
	{
		m_eSortType = sortType;

		UpdateSortType();
		UpdateMutationList( true );
	}

	public void SortTypeBtn()
	{
		m_pSortTypeList.SetActive( !m_pSortTypeList.activeSelf );
	}

	public void AllRemoveBtn()
	{
		// The controller is fetched here rather than relying on OpenPanel having set it.
		m_pLobbyScene = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();

		int		iMutationCount = 0;

		for( int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i )
		{
			if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1 )
			{
				++iMutationCount;
			}
		}

		// Only the count goes into the confirm text; nothing is removed here, and the dialog is
		// opened with state MutationAllRemove.
		m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "WAIT_MUTATION_ALL_KICK", iMutationCount.ToString() ), UI_OkCancel.State.MutationAllRemove, true );
	}

	public void ClosePanel()
	{
		// Needs OpenPanel or AllRemoveBtn to have set m_pLobbyScene first.
		m_pLobbyScene.m_pBlackBG.SetActive( false );

		gameObject.SetActive( false );

		// Closing in the Cure state returns to the room panel in its Cure state.
		if( m_ePanelState == PanelState.Cure )
		{
			m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Cure );
		}	

		// When the tutorial is at step 3000, closing this panel advances it.
		if( TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() == 3000 )
		{
			TutorialManager.Instance.NextStep();
		}
	}
}
