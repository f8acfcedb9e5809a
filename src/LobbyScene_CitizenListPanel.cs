/*
 * Builds the citizen list panel of the lobby. Every refresh runs the same path: pick the eligible
 * citizens for the current panel state from the player's lists into one reused buffer, sort that
 * buffer by the chosen field and direction, set the title, counter and empty-hint labels, and then
 * either rebuild the reuse grid or refresh its existing cells. The state, sort type and sort
 * direction are kept in fields, so the sort buttons can refresh the list with the same state.
 * OpenPanel must run before the other methods, because it finds the scene controller and sets the
 * state that later refreshes and ClosePanel depend on.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class LobbyScene_CitizenListPanel : MonoBehaviour
{
    public enum PanelState
    {
        ExploreStart,           //!< 탐사 시작시 인원선택
        ExploreWait,			//!< 리스트에서 보일때
        AllShow,                //!< 건설했을때 리스트에서 보일때
        InComeWait,             //!< 입주시 대기 인원 선택
        Create,                 //!< 건설
        Live,                   //!< 거주
        Product,                //!< 생산
        Gate,                   //!< 혹성탈출
        PvP,                    //!< PvP
    }

    public enum SortType
    {
        Level = 1,
        Name = 2,
        Job = 3,
        State = 4,
        Happiness = 5,
        Ability = 6,
    }

    public enum SortRank
    {
        Up = 0,
        Down,
    }

    /// <summary>
    /// Looked up again by name in OpenPanel, AllRemoveBtn and ClosePanel. If no "SceneController"
    /// object exists, GetComponent is called on null and throws.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene = null;

    /// <summary>
    /// Decides which filter, title, background and empty text UpdateCitizenList uses, and which
    /// panel ClosePanel returns to.
    /// </summary>
    private PanelState m_ePanelState = PanelState.ExploreStart;

    /// <summary>
    /// Kept across openings unless OpenPanel is called with isInit true, which resets it to Level
    /// and Up.
    /// </summary>
    private SortType m_eSortType = SortType.Level;
    private SortRank m_eSortRank = SortRank.Up;

    /// <summary>
    /// Copied into every cell built in the rebuild path, so the list item knows which mode it is
    /// shown in.
    /// </summary>
    private LobbyScene_CitizenListContent.State m_eCitizenListContentType = LobbyScene_CitizenListContent.State.Normal;

    public UIReuseGrid m_pReuseGrid = null;
    public GameObject m_pSortTypeList;

    /// <summary>
    /// Cleared and refilled on every UpdateCitizenList call. It holds references to the objects in
    /// PlayerManager's lists, not copies, and is the only source for the grid cells.
    /// </summary>
    private List<CharacterManager.CharacterOwn> m_lTempCitizenList = new List<CharacterManager.CharacterOwn>();

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    public void SetPanelState(PanelState state)
    {
        m_ePanelState = state;
    }

    /// <summary>
    /// isInit does two jobs here: it resets the sort to Level/Up, and it is passed on as
    /// isReposition, so only an initial open rebuilds the grid. A reopen without init only
    /// refreshes the cells already there. The sort dropdown is always closed on open.
    /// </summary>
    public void OpenPanel(PanelState state, bool isInit)
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_ePanelState = state;
        gameObject.SetActive(true);

        m_pSortTypeList.SetActive(false);

        if (isInit == true)
        {
            m_eSortType = SortType.Level;
            m_eSortRank = SortRank.Up;
        }

        UpdateSortType();
        UpdateSortRank();

        UpdateCitizenList(isInit);
    }

    /// <summary>
    /// Type 1 shows the first background, puts the sort button at x 280 and hides the remove-all
    /// button. Type 2 shows the second background, moves the sort button and its dropdown 170 units
    /// left and shows remove-all. Any other value hides both backgrounds and leaves the buttons
    /// where they were.
    /// </summary>
    void SetBackGround(int type)
    {
        this.transform.Find("BackGround1").gameObject.SetActive(false);
        this.transform.Find("BackGround2").gameObject.SetActive(false);

        if (type == 1)
        {
            this.transform.Find("BackGround1").gameObject.SetActive(true);

            this.transform.Find("SortListBtn").transform.localPosition = new Vector3(280.0f, 448.0f, 0.0f);
            this.transform.Find("SortTypeListPanel").transform.localPosition = new Vector3(0f, 0f, 0f);

            this.transform.Find("AllRemoveBtn").gameObject.SetActive(false);
        }
        else if (type == 2)
        {
            this.transform.Find("BackGround2").gameObject.SetActive(true);

            this.transform.Find("SortListBtn").transform.localPosition = new Vector3(110.0f, 448.0f, 0.0f);
            this.transform.Find("SortTypeListPanel").transform.localPosition = new Vector3(-170f, 0f, 0f);

            this.transform.Find("AllRemoveBtn").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The Count and SelectMap labels are hidden first, so only the branch that needs them turns
    /// them back on.
    /// </summary>
    public void UpdateCitizenList(bool isReposition)
    {
        m_lTempCitizenList.Clear();

        this.transform.Find("Count").gameObject.SetActive(false);
        this.transform.Find("SelectMap").gameObject.SetActive(false);

        // These four states share one filter and the SlotPlace cell mode: grade-2 citizens that
        // have no floor assignment and are not coming back from exploring. In Live, citizens at
        // full HP are also left out.
        if (m_ePanelState == PanelState.Create ||
            m_ePanelState == PanelState.Live ||
            m_ePanelState == PanelState.Product ||
            m_ePanelState == PanelState.Gate)
        {
            SetBackGround(1);

            this.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_SLOT");

            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn tempOwn = PlayerManager.GetInst().m_lCharacterList[i];

                // Only grade-2 entries count as citizens in every branch except ExploreWait, which
                // adds the explore-return list as it is.
                if (tempOwn.m_pData.m_iGrade == 2)
                {
                    bool isAdd = true;

                    // 방이 이미 있는 시민이면 제외
                    if (RoomManager.GetInst().GetIsCharacterFloorData(tempOwn.m_iId) != null)
                    {
                        isAdd = false;
                    }

                    // 탐사갔다오는 중이면 제외
                    if(tempOwn.m_iExploreWaitType != 0)
                    {
                        isAdd = false;
                    }

                    // 체력이 Max인 시민을 제외
                    if(m_ePanelState == PanelState.Live)
                    {
                        // Applies only in Live. A citizen whose current HP equals max HP is
                        // dropped, for example 120/120, while 119/120 stays.
                        if (CharacterManager.GetInst().GetNowHp(tempOwn) == CharacterManager.GetInst().GetMaxHp(tempOwn))
                        {
                            isAdd = false;
                        }
                    }

                    if(isAdd == true)
                    {
                        m_lTempCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
                    }
                }
            }

            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.SlotPlace;
        }
        else if (m_ePanelState == PanelState.AllShow)
		{
            // AllShow filters only by grade, so citizens in rooms or away exploring are listed
            // too.
            SetBackGround(1);

            this.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_ALL");

            // 전체
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
			{
				if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
				{
					m_lTempCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
				}
			}

            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.Normal;
        }
        else if (m_ePanelState == PanelState.ExploreStart)
        {
            SetBackGround(1);

            this.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_EXPLORE_START");

            // 탐사 
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn tempOwn = PlayerManager.GetInst().m_lCharacterList[i];

                // ExploreStart accepts grade-2 citizens that are not returning from exploration,
                // minus two exclusions below.
                if (tempOwn.m_pData.m_iGrade == 2 &&
                    tempOwn.m_iExploreWaitType == 0)
                {
                    // 방에 있으면 제외
                    if(RoomManager.GetInst().GetIsCharacterFloorData(tempOwn.m_iId) != null)
                    {
                        // The floor data is looked up a second time to find the citizen's room.
                        // Only citizens in a room whose m_iType is 5 are skipped; citizens in any
                        // other room stay eligible.
                        RoomManager.RoomFloorData roomfloorData = RoomManager.GetInst().GetIsCharacterFloorData(tempOwn.m_iId);
                        RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(roomfloorData.m_iShelterRoomId);

                        if (roomData.m_iType == 5)
                        {
                            continue;
                        }
                    }

                    // 레벨이 부족하면 제외
                    if (MapManager.GetInst().GetNowSelectMap().m_iLevel > CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp()))
                    {
                        continue;
                    }

                    m_lTempCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
				}
			}

			// 선택맵 표시
			MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();

			this.transform.Find("SelectMap").gameObject.SetActive(true);
			this.transform.Find("SelectMap").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_" + mapData.m_iId) + " (Lv." + mapData.m_iLevel + ")";

			m_eCitizenListContentType = LobbyScene_CitizenListContent.State.Explore;
		}
        else if (m_ePanelState == PanelState.PvP)
        {
            SetBackGround(1);

            this.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_PVP");

            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn tempOwn = PlayerManager.GetInst().m_lCharacterList[i];

                // PvP uses the same checks as ExploreStart except the map-level check, so every
                // citizen not away exploring and not in a type-5 room qualifies.
                if (tempOwn.m_pData.m_iGrade == 2 &&
                    tempOwn.m_iExploreWaitType == 0)
                {
                    // 방에 있으면 제외
                    if(RoomManager.GetInst().GetIsCharacterFloorData(tempOwn.m_iId) != null)
                    {
                        RoomManager.RoomFloorData roomfloorData = RoomManager.GetInst().GetIsCharacterFloorData(tempOwn.m_iId);
                        RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(roomfloorData.m_iShelterRoomId);

                        if (roomData.m_iType == 5)
                        {
                            continue;
                        }
                    }

                    m_lTempCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
                }
            }

            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.PvP;
        }
        else if (m_ePanelState == PanelState.ExploreWait)
		{
            SetBackGround(1);

            this.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_EXPLORE_RETURN");

            // 탐사 복귀
            for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
			{
				m_lTempCitizenList.Add(PlayerManager.GetInst().m_lExploreWaitList[i]);
			}

            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.ExploreWait;
        }
        else
        {
            // The fallback branch serves InComeWait and any state not matched above. It lists
            // grade-2 citizens from the waiting list and uses the second background with the
            // remove-all button.
            SetBackGround(2);

            this.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_MOVE_IN");

            // 대기 
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
                {
                    m_lTempCitizenList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i]);
                }
            }

            // 인원표시 추가
            this.transform.Find("Count").gameObject.SetActive(true);
            // Shows the count against the limit parsed from the MAX_OUTSIDE_CHARACTER_CNT
            // constant. int.Parse throws if that constant is not an integer.
            this.transform.Find("Count").GetComponent<UILabel>().text = m_lTempCitizenList.Count + "/" + int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));

            // Only a count above the limit turns red. With a limit of 10, "11/10" is red and
            // "10/10" keeps the light grey.
            if (m_lTempCitizenList.Count > int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
            {
                this.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
            }
            else
            {
                this.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
            }

            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.InComeWait;
        }

        // Sorting runs before the grid is built, so cell indexes follow the sorted order.
        CitizenListSort();

        // 리스트가 비엇으면 텍스트 표시
        this.transform.Find("Empty").gameObject.SetActive(false);

        // Empty texts are set only for these six states. In AllShow, ExploreWait and the waiting
        // list the label is shown with whatever text it already had.
        if (m_lTempCitizenList.Count == 0)
        {
            this.transform.Find("Empty").gameObject.SetActive(true);

            // 건설할 수 있는 주민이 없습니다.
            // 시설에 배치할 수 있는 주민이 없습니다.
            if (m_ePanelState == PanelState.Live)
            {
                this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_LIVE");
            }
            else if (m_ePanelState == PanelState.Create)
            {
                this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_CREATE");
            }
            else if (m_ePanelState == PanelState.Gate)
            {
                this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_GATE");
            }
            else if (m_ePanelState == PanelState.ExploreStart)
            {
                this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_EXPLORE");
            }
            else if (m_ePanelState == PanelState.Product)
            {
                this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_PRODUCT");
            }
            else if (m_ePanelState == PanelState.PvP)
            {
                this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_PVP");
            }
        }

        // With exactly one entry in either explore state, the same Empty label is shown as a
        // selection prompt next to the single cell.
        if (m_lTempCitizenList.Count == 1)
        {
            // 탐사 갔다 오거나 탐사 떠나는 사람이 한명
            if (m_ePanelState == PanelState.ExploreStart || m_ePanelState == PanelState.ExploreWait)
            {
                this.transform.Find("Empty").gameObject.SetActive(true);

                if (m_ePanelState == PanelState.ExploreStart)
                {
                    this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_START_SELECT_CITIZEN");
                }
                else if (m_ePanelState == PanelState.ExploreWait)
                {
                    this.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_RETURN_SELECT_CITIZEN");
                }
            }
        }

        // The send button for PvP is shown only in the PvP state and is hidden on every other
        // refresh.
        this.transform.Find("SendPvP").gameObject.SetActive(m_ePanelState == PanelState.PvP);

        // The rebuild path clears the grid and adds one cell per sorted citizen, with Index
        // matching the list position and no slot data.
        if (isReposition == true)
        {
            m_pReuseGrid.ClearItem(true);

            for (int i = 0; i < m_lTempCitizenList.Count; i++)
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData cellData = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                cellData.Index = i;

                cellData.m_pCharacterOwn = m_lTempCitizenList[i];
                cellData.m_pSlotData = null;

                cellData.m_eListType = m_eCitizenListContentType;

                m_pReuseGrid.AddItem(cellData, false);
            }

            m_pReuseGrid.UpdateAllCellData();
        }
        else
        {
            // The refresh path keeps each existing cell's own stored data and only redraws it. The
            // newly filtered and sorted buffer is not applied to the cells here.
            for (int i = 0; i < m_pReuseGrid.transform.childCount; i++)
            {
                LobbyScene_CitizenListContent itemContent = m_pReuseGrid.transform.GetChild(i).GetComponent<LobbyScene_CitizenListContent>();
                itemContent.UpdateData(itemContent.GetCellData());
            }
        }
    }

    /// <summary>
    /// sort is -1 for Up and 1 for Down, and each comparer returns it when A ranks "more". So Up
    /// puts the larger value first: with Level and Up, exp 300 sorts before exp 120. List.Sort is
    /// not stable, so equal values may change their relative order between refreshes.
    /// </summary>
    void CitizenListSort()
    {
        int sort = 1;

        if (m_eSortRank == SortRank.Up)
        {
            sort = -1;
        }

        if (m_eSortType == SortType.Level)
        {
            // Level is compared by raw experience, not by the level computed from it, so two
            // citizens of the same level still order by exp.
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                if (A.GetExp() > B.GetExp())
                    return sort;
                else if (A.GetExp() < B.GetExp())
                    return -sort;
                return 0;
            });
        }
        else if(m_eSortType == SortType.Name)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                // Down uses the plain string order (A.CompareTo(B)) and Up the reversed order, the
                // same direction rule as the numeric fields.
                if(sort == 1)
                    return A.m_pData.m_strName.CompareTo(B.m_pData.m_strName);
                else
                    return B.m_pData.m_strName.CompareTo(A.m_pData.m_strName);
            });
        }
        else if (m_eSortType == SortType.Job)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                if (A.m_pData.m_iJobId > B.m_pData.m_iJobId)
                    return sort;
                else if (A.m_pData.m_iJobId < B.m_pData.m_iJobId)
                    return -sort;
                return 0;
            });
        }
        else if (m_eSortType == SortType.State)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                // The comparison is inverted here. A lower state rank returns sort, so Up puts the
                // lowest rank first, unlike the other fields.
                if (CharacterManager.GetInst().GetNowCharacterStateRank(A) < CharacterManager.GetInst().GetNowCharacterStateRank(B))
                    return sort;
                else if (CharacterManager.GetInst().GetNowCharacterStateRank(A) > CharacterManager.GetInst().GetNowCharacterStateRank(B))
                    return -sort;
                return 0;
            });
        }
        else if (m_eSortType == SortType.Happiness)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                if (CharacterManager.GetInst().GetNowHappinessRate(A) > CharacterManager.GetInst().GetNowHappinessRate(B))
                    return sort;
                else if (CharacterManager.GetInst().GetNowHappinessRate(A) < CharacterManager.GetInst().GetNowHappinessRate(B))
                    return -sort;
                return 0;
            });
        }
        else if (m_eSortType == SortType.Ability)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                // Ability is the sum of CON, DEX, STR and Luck. For example, 10+8+6+4 = 28 against
                // 30: AA < BB returns -sort, which is 1 under Up, so B goes first.
                int AA = A.GetCon() + A.GetDex() + A.GetStr() + A.GetLuck();
                int BB = B.GetCon() + B.GetDex() + B.GetStr() + B.GetLuck();

                if (AA > BB)
                    return sort;
                else if (AA < BB)
                    return -sort;
                return 0;
            });
        }
    }

    /// <summary>
    /// Only redraws the direction button's sprite and label from m_eSortRank. It does not re-sort.
    /// </summary>
    public void UpdateSortRank()
    {
        if (m_eSortRank == SortRank.Up)
        {
            this.transform.Find("SortRankBtn").GetComponent<UIButton>().normalSprite = "invasion_button_up";
            this.transform.Find("SortRankBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_CITIZEN_SORT_RANK_UP");
        }
        else
        {
            this.transform.Find("SortRankBtn").GetComponent<UIButton>().normalSprite = "invasion_button_down";
            this.transform.Find("SortRankBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_CITIZEN_SORT_RANK_DOWN");
        }
    }

    /// <summary>
    /// The label stays empty if m_eSortType holds a value outside the six cases.
    /// </summary>
    public void UpdateSortType()
    {
        string sortType = string.Empty;

        if (m_eSortType == SortType.Level)
            sortType = LanguageManager.GetInst().GetText("LEVEL");
        else if (m_eSortType == SortType.Name)
            sortType = LanguageManager.GetInst().GetText("NAME");
        else if (m_eSortType == SortType.Job)
            sortType = LanguageManager.GetInst().GetText("JOB");
        else if (m_eSortType == SortType.State)
            sortType = LanguageManager.GetInst().GetText("STATE");
        else if (m_eSortType == SortType.Happiness)
            sortType = LanguageManager.GetInst().GetText("HAPPINESS");
        else if (m_eSortType == SortType.Ability)
            sortType = LanguageManager.GetInst().GetText("ABILITY");

        this.transform.Find("SortListBtn/Label").GetComponent<UILabel>().text = sortType;
    }

    /// <summary>
    /// Flips the direction and then rebuilds the grid, since the refresh-only path would not
    /// reorder existing cells.
    /// </summary>
    public void UpdateSortRankBtn()
    {
        if (m_eSortRank == SortRank.Up)
        {
            m_eSortRank = SortRank.Down;
        }
        else if (m_eSortRank == SortRank.Down)
        {
            m_eSortRank = SortRank.Up;
        }

        UpdateSortRank();
        UpdateCitizenList(true);
    }

    /// <summary>
    /// Also rebuilds the grid for the new order. The dropdown is not closed here, so it stays open
    /// until SortTypeBtn toggles it.
    /// </summary>
    public void SetSortType(SortType sortType)
    {
        m_eSortType = sortType;

        UpdateSortType();
        UpdateCitizenList(true);
    }

    /// <summary>
    /// Toggles the sort dropdown. OpenPanel always closes it again.
    /// </summary>
    public void SortTypeBtn()
    {
        m_pSortTypeList.SetActive(!m_pSortTypeList.activeSelf);
    }

    /// <summary>
    /// Counts the grade-2 citizens in the waiting list, the same filter the waiting-list view uses.
    /// That count goes into the confirmation text, and the CitizenAllRemove state goes to the
    /// OK/Cancel panel. This method itself removes nobody.
    /// </summary>
    public void AllRemoveBtn()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        int addCnt = 0;

        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
            {
                addCnt++;
            }
        }

        m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_ALL_KICK", addCnt.ToString()), UI_OkCancel.State.CitizenAllRemove, true, null);
    }

    /// <summary>
    /// Hides the shared black background and this panel, then reopens the panel this list was
    /// opened from. AllShow, ExploreWait, PvP and InComeWait reopen nothing.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);

        if (m_ePanelState == PanelState.Create)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Create);
        }
        else if (m_ePanelState == PanelState.Live)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);
        }
        else if (m_ePanelState == PanelState.Product)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
        }
        else if (m_ePanelState == PanelState.ExploreStart)
        {
            // ExploreStart goes back to map selection, where the map checked against citizen
            // levels was chosen.
            m_pLobbyScene.OpenMapSelectPanel();
        }
        else if (m_ePanelState == PanelState.Gate)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
        }
    }
}
