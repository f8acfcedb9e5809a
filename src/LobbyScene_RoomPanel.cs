/*
 * Shows the selected shelter room's details and its worker slots in one of five modes. It reads
 * everything from the lobby controller's selected room and the RoomManager singleton. OpenPanel
 * stores the mode and the controller, then RoomBaseInfoSet fills the name, ability, current and
 * next level stats and the upgrade button. SlotInfoSet then fills whichever reuse grid the mode
 * needs through RoomSet. The handlers for upgrading, gate repair, the recipe list, the guide and
 * closing all use the controller reference that OpenPanel sets, so OpenPanel must run before any
 * of them.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class LobbyScene_RoomPanel : MonoBehaviour
{
	/// <summary>
	/// Mode chosen by the caller of OpenPanel; RoomSet switches on it to decide which grid, which
	/// list cell state and which extra widgets are shown.
	/// </summary>
	public enum PanelState
	{
		Live,
		Create,
		Cure,
		Product,
		Gate,
	}

	/// <summary>
	/// Stays Live until OpenPanel assigns the requested mode; GetPanelState returns it unchanged.
	/// </summary>
	PanelState m_ePanelState = PanelState.Live;
	/// <summary>
	/// Looked up by name on every OpenPanel and read by every other method here, so the panel must
	/// have been opened at least once before any handler runs.
	/// </summary>
	LobbyScene_Controller m_pLobbyScene;
	public UIGrid           m_pNowLevelGrid;
	public UIGrid           m_pNextLevelGrid;
	/// <summary>
	/// Citizen list used by the Create, Live, Product and Gate modes; the mutation grid below is
	/// used only by Cure.
	/// </summary>
	public UIReuseGrid      m_pCitizenReuseGrid;
	public UIReuseGrid      m_pMutationReuseGrid;
	public GameObject		m_pCitizenScrollBar;
	public GameObject		m_pMutationScrollBar;
	public GameObject       m_pRoomInfoContent;
	/// <summary>
	/// Root of the per-character gold breakdown popup that OpenProductGoldInfo shows and
	/// CloseProductGoldInfo hides.
	/// </summary>
	public GameObject       m_pProductGoldInfoBack;

	public void OpenPanel(PanelState state)
	{
		// Resolving the controller here also provides the selected room that both refresh steps
		// read.
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		// Must be set before SlotInfoSet, because RoomSet picks its branch from it.
		m_ePanelState = state;
		gameObject.SetActive(true);

		RoomBaseInfoSet();
		SlotInfoSet();
	}

	private void RoomBaseInfoSet()
	{
		// The current level's data drives the title, the Now column and the upgrade price shown
		// below.
		RoomManager.RoomFloorData floorData = m_pLobbyScene.m_pSelectRoom.m_pFloorData;
		RoomManager.RoomLevelData nowLevelData = RoomManager.GetInst().GetRoomNowLevelData(floorData);

		// 이름 및 레벨 정보
		transform.Find("Name").GetComponent<UILabel>().text = 
			LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + floorData.m_iShelterRoomId) + " [Lv." + nowLevelData.m_iLevel + "]";

		// Maps the room's related ability stat to a lowercase tag; any other stat value leaves the
		// label empty.
		string strCharVillage = string.Empty;
		if ( RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iRelationAbilityType == (int)eAbilityStatType.CON)
		{
			strCharVillage = "con";
		}
		else if( RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iRelationAbilityType == (int)eAbilityStatType.DEX)
		{
			strCharVillage = "dex";
		}
		else if( RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iRelationAbilityType == (int)eAbilityStatType.STR)
		{
			strCharVillage = "str";
		}
		else if( RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iRelationAbilityType == (int)eAbilityStatType.LUCK)
		{
			strCharVillage = "luck";
		}
		transform.Find("AbilityType/Label").GetComponent<UILabel>().text = strCharVillage;


		// A null next level marks a room at max level. Only the Now column is shown, centred at
		// (0,60) with "Lv.MAX", and the upgrade button swaps its Upgrade child for Max.
		if( RoomManager.GetInst().GetRoomNextLevelData(floorData) == null)
		{
			transform.Find("State").Find("Sprite").gameObject.SetActive(false);
			transform.Find("State").Find("Next").gameObject.SetActive(false);
			transform.Find("State").Find("Now").gameObject.SetActive(true);
			transform.Find("State").Find("Now").transform.localPosition = new Vector3(0,60,0);
			transform.Find("State").Find("Now").GetComponent<UILabel>().text = "Lv.MAX";
			RoomDetailInfoSet(m_pNowLevelGrid, nowLevelData);

			transform.Find("UpgradeBtn").GetComponent<UIButton>().defaultColor = new Color(1,1,1);
			transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(false);
			transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(true);
		}
		else
		{
			// Below max level, both columns are shown side by side with Now moved left to
			// (-150,65), and each grid is filled from its own level data.
			RoomManager.RoomLevelData nextLevelData = RoomManager.GetInst().GetRoomNextLevelData(floorData);

			transform.Find("State").Find("Sprite").gameObject.SetActive(true);
			transform.Find("State").Find("Next").gameObject.SetActive(true);
			transform.Find("State").Find("Now").gameObject.SetActive(true);
			transform.Find("State").Find("Now").transform.localPosition = new Vector3(-150,65,0);

			transform.Find("State").Find("Now").GetComponent<UILabel>().text = "Lv." + nowLevelData.m_iLevel;
			RoomDetailInfoSet(m_pNowLevelGrid, nowLevelData);
			transform.Find("State").Find("Next").GetComponent<UILabel>().text = "Lv." + nextLevelData.m_iLevel;
			RoomDetailInfoSet(m_pNextLevelGrid, nextLevelData);

			transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(true);
			// The price shown is the current level's upgrade cost, the same field UpgradeFloor
			// compares against the player's gold.
			transform.Find("UpgradeBtn").Find("Upgrade").Find("Gold").GetComponent<UILabel>().text = nowLevelData.m_iUpgradeGold.ToString();
			transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds one stat grid. It removes the old children, then adds one content entry per
	/// non-zero stat in a fixed order (slot count, gold output, population, happiness, hp), each
	/// scaled to 0.7, and repositions. Example: a level with 3 slots, output 0 and population 2
	/// yields two entries, Slot with 3 and Population with 2.
	/// </summary>
	private void RoomDetailInfoSet(UIGrid grid, RoomManager.RoomLevelData levelData)
	{
		// The child count is captured once and child 0 is destroyed on each pass, since indices
		// shift as children go. DestroyImmediate removes them at once, so Reposition below only
		// lays out the new entries.
		for( int i = grid.transform.childCount, j=0; j < i; j++)
		{
			Transform ssss = grid.transform.GetChild(0);
			DestroyImmediate(ssss.gameObject);
		}

		// The slot entry uses the length of the slot array; an empty array adds no entry.
		if( levelData.m_aSlot.Length != 0)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
			obj.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Slot, levelData.m_aSlot.Length);
			obj.transform.localScale = new Vector3(0.7f,0.7f);
		}
		if( levelData.m_iCreateGold != 0)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
			obj.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Output, levelData.m_iCreateGold);
			obj.transform.localScale = new Vector3(0.7f,0.7f);
		}
		if( levelData.m_iPlusCitizenLive != 0)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
			obj.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Population, levelData.m_iPlusCitizenLive);
			obj.transform.localScale = new Vector3(0.7f,0.7f);
		}
		if( levelData.m_iPlusHappiness != 0)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
			obj.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Happiness, levelData.m_iPlusHappiness);
			obj.transform.localScale = new Vector3(0.7f,0.7f);
		}
		if( levelData.m_iHp != 0)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
			obj.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Hp, levelData.m_iHp);
			obj.transform.localScale = new Vector3(0.7f,0.7f);
		}
		grid.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Both grids and scroll bars are switched on first because RoomSet only switches off the grid
	/// its mode does not use. After the cells update, a scroll bar is hidden whenever its grid
	/// ended up inactive.
	/// </summary>
	private void SlotInfoSet()
	{
		m_pCitizenReuseGrid.gameObject.SetActive(true);
		m_pMutationReuseGrid.gameObject.SetActive(true);
		m_pCitizenScrollBar.SetActive(true);
		m_pMutationScrollBar.SetActive(true);

		RoomSet();

		m_pCitizenReuseGrid.UpdateAllCellData();
		m_pMutationReuseGrid.UpdateAllCellData();

		if( !m_pCitizenReuseGrid.gameObject.activeSelf)
		{
			m_pCitizenScrollBar.SetActive(false);
		}
		if( !m_pMutationReuseGrid.gameObject.activeSelf)
		{
			m_pMutationScrollBar.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the slot list for the current mode. The four mode-specific widgets and both grids'
	/// items are cleared first so nothing from an earlier mode remains. Each branch then shows its
	/// own widgets and adds one cell per slot of the room, with index i and no character attached.
	/// </summary>
	private void RoomSet()
	{
		RoomManager.RoomFloorData floorData = m_pLobbyScene.m_pSelectRoom.m_pFloorData;
		List<RoomManager.RoomSlotData> slotDataList = RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId);

		transform.Find("GateHp").gameObject.SetActive(false);
		transform.Find("TotalGold").gameObject.SetActive(false);
		transform.Find("RecipeListBtn").gameObject.SetActive(false);
		transform.Find("FitnessStateGrid").gameObject.SetActive(false);

		m_pCitizenReuseGrid.ClearItem(true);
		m_pMutationReuseGrid.ClearItem(true);

		switch( m_ePanelState)
		{
		case PanelState.Create :
			// Create mode shows the room's total production amount, with fitness stars below it.
			transform.Find("TotalGold").gameObject.SetActive(true);
			transform.Find("TotalGold").Find("Label").GetComponent<UILabel>().text = RoomManager.GetInst().GetProductionAmount( m_pLobbyScene.m_pSelectRoom.m_pFloorData).ToString();

			for( int i=0; i<slotDataList.Count; i++)
			{
				LobbyScene_CitizenListContent.CitizenListItemCellData item = new LobbyScene_CitizenListContent.CitizenListItemCellData();
				item.Index = i;
				item.m_pCharacterOwn = null;
				item.m_pSlotData = slotDataList[i];
				item.m_eListType = LobbyScene_CitizenListContent.State.SlotCreate;
				m_pCitizenReuseGrid.AddItem(item, false);
			}
			m_pMutationReuseGrid.gameObject.SetActive(false);
			transform.Find("FitnessStateGrid").gameObject.SetActive(true);
			// Counts this floor's workers whose job id equals the room's related job id; that many
			// stars from the left turn yellow and the rest turn gray. Example: three stars and two
			// matching workers give yellow, yellow, gray, while more matches than stars leave all
			// of them yellow.
			int fitnessState = RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iRelationJobId;
			int fitnessStateNum = 0;
			foreach( var work in floorData.m_dWorkSlotList)
			{
				if( fitnessState == work.Value.m_pData.m_iJobId)
				{
					fitnessStateNum++;
				}
			}

			for( int i = 0; i < transform.Find("FitnessStateGrid").childCount; i++)
			{
				if( i < fitnessStateNum)
				{
					transform.Find("FitnessStateGrid").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_star_yellow";
				}
				else
				{
					transform.Find("FitnessStateGrid").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_star_gray";
				}
			}
			break;
		case PanelState.Live :
			for( int i=0; i<slotDataList.Count; i++)
			{
				LobbyScene_CitizenListContent.CitizenListItemCellData item = new LobbyScene_CitizenListContent.CitizenListItemCellData();
				item.Index = i;
				item.m_pCharacterOwn = null;
				item.m_pSlotData = slotDataList[i];
				item.m_eListType = LobbyScene_CitizenListContent.State.SlotLive;
				m_pCitizenReuseGrid.AddItem(item, false);
			}
			m_pMutationReuseGrid.gameObject.SetActive(false);
			break;
		case PanelState.Cure :
			for( int i=0; i<slotDataList.Count; i++)
			{
				LobbyScene_MutationListContent.MutationListItemCellData item = new LobbyScene_MutationListContent.MutationListItemCellData();
				item.Index = i;
				item.m_pCharacterOwn = null;
				item.m_pSlotData = slotDataList[i];
				item.m_eListType = LobbyScene_MutationListContent.State.Slot;
				m_pMutationReuseGrid.AddItem(item, false);
			}
			m_pCitizenReuseGrid.gameObject.SetActive(false);
			break;
		case PanelState.Product:
			transform.Find("RecipeListBtn").gameObject.SetActive(true);
			// The New badge appears only when the stored NewRecipe flag is 1; a missing key counts
			// as 0.
			if ( PlayerPrefs.GetInt("NewRecipe", 0) == 1)
			{
				transform.Find("RecipeListBtn/New").gameObject.SetActive(true);
			}
			else
			{
				transform.Find("RecipeListBtn/New").gameObject.SetActive(false);
			}

			for( int i=0; i<slotDataList.Count; i++)
			{
				LobbyScene_CitizenListContent.CitizenListItemCellData item = new LobbyScene_CitizenListContent.CitizenListItemCellData();
				item.Index = i;
				item.m_pCharacterOwn = null;
				item.m_pSlotData = slotDataList[i];
				item.m_eListType = LobbyScene_CitizenListContent.State.SlotProduct;
				m_pCitizenReuseGrid.AddItem(item, false);
			}
			m_pMutationReuseGrid.gameObject.SetActive(false);
			break;
		case PanelState.Gate:
			// Gate mode sums hp over every unlocked floor, using each floor's room id and current
			// level. Example: unlocked floors with hp 100 and 50 plus one locked floor give 150
			// after the localized label.
			transform.Find("GateHp").gameObject.SetActive(true);
			int hp = 0;
			for( int i=0; i< RoomManager.GetInst().m_lRoomFloorData.Count; i++)
			{
				if( !RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
				{
					hp += RoomManager.GetInst().GetRoomLevelDataByLevel(
							RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId,
							RoomManager.GetInst().m_lRoomFloorData[i].m_iLevel).m_iHp;
				}
			}
			transform.Find("GateHp").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GATE_HP") + " : " + hp;

			for( int i=0; i<slotDataList.Count; i++)
			{
				LobbyScene_CitizenListContent.CitizenListItemCellData item = new LobbyScene_CitizenListContent.CitizenListItemCellData();
				item.Index = i;
				item.m_pCharacterOwn = null;
				item.m_pSlotData = slotDataList[i];
				item.m_eListType = LobbyScene_CitizenListContent.State.SlotGate;
				m_pCitizenReuseGrid.AddItem(item, false);
			}
			m_pMutationReuseGrid.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Does nothing at max level. With enough gold for the current level's upgrade cost it sends
	/// the upgrade request; otherwise it opens the go-to-market confirm panel and passes a JSON
	/// object whose State is UpgradeRoom.
	/// </summary>
	public void UpgradeFloor()
	{
		if( !RoomManager.GetInst().IsRoomMaxLevel( m_pLobbyScene.m_pSelectRoom.m_pFloorData))		// Not Max Level
		{
			if( PlayerManager.GetInst().GetGold() >= RoomManager.GetInst().GetRoomNowLevelData(m_pLobbyScene.m_pSelectRoom.m_pFloorData).m_iUpgradeGold)
			{
				m_pLobbyScene.m_pLobbyWebRequest.UpgradeFloor();
			}
			else
			{
				JsonObjectCollection jData = new JsonObjectCollection();
				jData.Add( new JsonStringValue("State", "UpgradeRoom"));
				m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, jData);
			}
		}
	}

	/// <summary>
	/// The cost is the gate hp computed from all floors, minus the hp held by SceneTransManager,
	/// times the per-hp price from the constant table. The price is parsed with int.Parse, which
	/// throws on non-numeric text. Example: 500 minus 470 at price 2 costs 60 gold. When gold falls
	/// short a plain notice appears; otherwise a confirm panel shows the price.
	/// </summary>
	public void RepairGate()
	{
		int hpDiff = m_pLobbyScene.m_pLobbyPvP.GetGateHp(RoomManager.GetInst().m_lRoomFloorData) - SceneTransManager.GetInst().GetGateHp();
		int productGold = hpDiff * int.Parse(GlobalManager.GetInst().GetConstValue("GATE_REPAIR_PRICE_PER_HP"));

		if( productGold > PlayerManager.GetInst().GetGold() )
		{
			m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText("LACK_GOLD"), UI_Ok.State.Normal);
		}
		else
		{
			m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText("GATE_REPAIR", productGold.ToString()), UI_OkCancel.State.GateRepair, true, null);
		}
	}

	/// <summary>
	/// Also hides the shared black background, which is why the buttons that switch panels call
	/// this first.
	/// </summary>
	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
	}

	public void ItemRecipeListBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenItemRecipeList(false);
	}

	/// <summary>
	/// Finds the character among this floor's workers and adds up three bonuses. Ability gold comes
	/// from the stat table that matches the room's related stat, happiness gold from the current
	/// happiness rate, and level gold from the level derived from experience. If the character does
	/// not work here, all three stay 0 and the popup shows +0.
	/// </summary>
	public void OpenProductGoldInfo(CharacterManager.CharacterOwn characterOwn)
	{
		m_pProductGoldInfoBack.SetActive(true);

		int abilityGold = 0;
		int happinessGold = 0;
		int levelGold = 0;

		foreach( var work in m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_dWorkSlotList)
		{
			if( work.Value.m_iId == characterOwn.m_iId)
			{
				RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iShelterRoomId); 
				if( roomData.m_iRelationAbilityType == (int)eAbilityStatType.CON)
				{
					abilityGold = CharacterManager.GetInst().GetConData(work.Value.GetCon()).m_iPlusCreateGold;
				}
				else if( roomData.m_iRelationAbilityType == (int)eAbilityStatType.DEX)
				{
					abilityGold = CharacterManager.GetInst().GetDexData(work.Value.GetDex()).m_iPlusCreateGold;
				}
				else if( roomData.m_iRelationAbilityType == (int)eAbilityStatType.STR)
				{
					abilityGold = CharacterManager.GetInst().GetStrData(work.Value.GetStr()).m_iPlusCreateGold;
				}
				else if( roomData.m_iRelationAbilityType == (int)eAbilityStatType.LUCK)
				{
					abilityGold = CharacterManager.GetInst().GetLuckData(work.Value.GetLuck()).m_iPlusCreateGold;
				}

				happinessGold = CharacterManager.GetInst().GetCreateGoldByHappinessRate(CharacterManager.GetInst().GetNowHappinessRate(work.Value));

				levelGold = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp( work.Value.GetExp())).m_iPlusCreateGold;
				break;
			}
		}

		// Example: ability 5, happiness 3 and level 2 show a total of +10, with each part on its
		// own line.
		m_pProductGoldInfoBack.transform.Find("TotalGold/Label").GetComponent<UILabel>().text = "+" + (abilityGold + happinessGold + levelGold);
		m_pProductGoldInfoBack.transform.Find("Grid/HappyGold/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOLD_HAPPINESS_PLUS") + " +" + happinessGold;
		m_pProductGoldInfoBack.transform.Find("Grid/AbilityGold/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOLD_ABILITY_PLUS") + " +" + abilityGold;
		m_pProductGoldInfoBack.transform.Find("Grid/LevelGold/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOLD_LEVEL_PLUS") + " +" + levelGold;
	}

	public void CloseProductGoldInfo()
	{
		m_pProductGoldInfoBack.SetActive(false);
	}

	/// <summary>
	/// Closes this panel first, then opens the guide list at its room section.
	/// </summary>
	public void GuideBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenGuideListPanel( LobbyScene_GuideListPanel.PanelState.RoomList);
	}

	public PanelState GetPanelState()
	{
		return m_ePanelState;
	}
}
