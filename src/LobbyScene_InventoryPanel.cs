/*
 * Shows the player's inventory as a filtered, rebuilt list and runs bulk selling or fuel charging
 * from the same list. OpenPanel records the mode and the calling panel, then UpdatePanel refreshes
 * the capacity and upgrade labels, destroys and recreates one row per matching item for the
 * current filter toggle, and hands off to PanelStateUpdate. PanelStateUpdate switches the rows and
 * the bundle footer between normal, sell and fuel modes. While selling or charging,
 * UpdateBundleTotal and BundleOkBtn read the per-row counts back from the table's children.
 * ClosePanel hides the panel and reopens whichever panel m_ePanelState names.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_InventoryPanel : MonoBehaviour {

	/// <summary>
	/// Which panel opened the inventory; ClosePanel reopens that panel, and Normal reopens nothing.
	/// </summary>
	public enum PanelState {
		Normal,
		ExploreRetrun,
		EquipItem,
		ProductItem,
		OccupationCitizenList,
		OccupationList,
	};

	/// <summary>
	/// Bundle mode: Sell prices rows in gold, Fuel prices them in fuel, and Normal hides the
	/// per-row counters.
	/// </summary>
	public enum Type {
		Sell,
		Fuel,
		Normal
	};

	private LobbyScene_Controller	m_pLobbyScene;

	private UIToggle				m_pCurrentToggle;

	public UITable					m_pItemListTable;
	public GameObject 				m_pItemListContent;

	public GameObject				m_pBundleBtn;
	public GameObject				m_pBundleBack;

	/// <summary>
	/// Sum of price times chosen count over all rows, recomputed from scratch by UpdateBundleTotal.
	/// </summary>
	private int						m_iBundleTotalValue;

	private Type					m_eType;

	public PanelState				m_ePanelState;

	/// <summary>
	/// Item id mapped to the total count chosen for that id; replaced with a fresh dictionary on
	/// each switch into Sell or Fuel and in BundleOkBtn.
	/// </summary>
	[HideInInspector]
	public Dictionary<int, int>		m_dBundleList;

	/// <summary>
	/// The controller is looked up on every open, so the other handlers need OpenPanel to have run
	/// at least once.
	/// </summary>
	public void OpenPanel(bool isFirst, Type type, PanelState state) {
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		gameObject.SetActive(true);
		m_eType = type;
		m_ePanelState = state;
		if(isFirst) {
			// On a first open the list follows the "All" toggle; if it is already on, no change
			// event will fire, so the list is built here directly.
			if(transform.Find("ShowGrid").Find("TotalBtn").GetComponent<UIToggle>().value) {
				m_pCurrentToggle = transform.Find("ShowGrid").Find("TotalBtn").GetComponent<UIToggle>();
				UpdatePanel(true);
			}
			else {
				// Turning the toggle on leaves the rebuild to the toggle's change event, the path
				// SelectToggle handles.
				transform.Find("ShowGrid").Find("TotalBtn").GetComponent<UIToggle>().value = true;
			}
		}
		else {
			// A repeat open keeps the filter and scroll position, and it requires m_pCurrentToggle
			// to be set by an earlier open.
			UpdatePanel(false);
		}
	}

	public void UpdatePanel(bool isTopUp) {
		m_pBundleBtn.SetActive(true);
		m_pBundleBack.SetActive(false);
		// The upgrade offer shows only below the top level; otherwise the "Max" marker replaces
		// it.
		if(InventoryManager.GetInst().m_iNowInventoryLevel < InventoryManager.GetInst().GetMaxLevel()) {
			transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(true);
			transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(false);
			transform.Find("UpgradeBtn").Find("Upgrade").Find("NowCount").GetComponent<UILabel>().text = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount.ToString();
			transform.Find("UpgradeBtn").Find("Upgrade").Find("NextCount").GetComponent<UILabel>().text = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel + 1).m_iCount.ToString();
			// The ruby cost is read from the current level's entry, the same value
			// UpgradeInventory checks against the player's rubies.
			transform.Find("UpgradeBtn").Find("Upgrade").Find("Ruby").GetComponent<UILabel>().text = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iUpgrade.ToString();
		}
		else {
			transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(false);
			transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(true);
		}

		transform.Find("Count").GetComponent<UILabel>().text = InventoryManager.GetInst().GetNowItemCount() + "/" + InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount;
		// The count turns red only when items exceed capacity, for example "12/10"; "10/10" stays
		// light.
		if(InventoryManager.GetInst().GetNowItemCount() > InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount) {
			transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
		}
		else {
			transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
		}

		// Each pass removes child 0 because DestroyImmediate detaches it at once, so the next
		// child moves to index 0 and the captured count still matches.
		for(int i = 0, childCount = m_pItemListTable.transform.childCount; i < childCount; i++) {
			Transform 										btn = m_pItemListTable.transform.GetChild(0);
			GameObject.DestroyImmediate(btn.gameObject);
		}

		List<ItemManager.Item> 								tempItemList = new List<ItemManager.Item>();

		// "All" copies every inventory entry, and each other filter keeps only entries whose item
		// data has the matching item type. A show type with no branch leaves the list empty.
		if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.All) {
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++) {
				tempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Material) {
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++) {
				ItemManager.ItemData 						itemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(itemData.m_iType == (int)ItemManager.ItemType.MATERIAL) {
					tempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Suit) {
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++) {
				ItemManager.ItemData 						itemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(itemData.m_iType == (int)ItemManager.ItemType.CLOTHING) {
					tempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Mask) {
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++) {
				ItemManager.ItemData 						itemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(itemData.m_iType == (int)ItemManager.ItemType.MASK) {
					tempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Bot) {
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++) {
				ItemManager.ItemData 						itemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(itemData.m_iType == (int)ItemManager.ItemType.PET) {
					tempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}

		for(int i = 0; i < tempItemList.Count; i++) {
			// Rows are created in inventory order, and Reposition then lays them out in the table.
			GameObject 										item = NGUITools.AddChild(m_pItemListTable.gameObject, m_pItemListContent);
			item.GetComponent<LobbyScene_ItemListContent>().Init(tempItemList[i], LobbyScene_ItemListContent.State.Inventory, 0);
		}
		m_pItemListTable.GetComponent<UITable>().Reposition();

		// isTopUp scrolls back to the top, which is used for a new filter or a first open.
		if(isTopUp) {
			m_pItemListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
		}

		// This must run after the rows are rebuilt, because it opens or closes the counters on the
		// table's current children.
		PanelStateUpdate();
	}

	/// <summary>
	/// Toggle change handler. Only the toggle being turned on is acted on, so the event from the
	/// toggle being turned off is ignored.
	/// </summary>
	public void SelectToggle() {
		UIToggle 											current = UIToggle.current;

		if(current.value) {
			m_pCurrentToggle = current;
			UpdatePanel(true);
		}
	}

	/// <summary>
	/// This only asks for confirmation through an OK/Cancel panel in the InventoryUp state; the
	/// upgrade itself is not applied here.
	/// </summary>
	public void UpgradeInventory() {
		if(InventoryManager.GetInst().m_iNowInventoryLevel < InventoryManager.GetInst().GetMaxLevel()) {
			int												ruby = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iUpgrade;
			if(PlayerManager.GetInst().GetRuby() >= ruby) {
				m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("INVENTORY_UP", ruby.ToString()), UI_OkCancel.State.InventoryUp, true, null);
			}
			else {
				m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
			}
		}
	}

	/// <summary>
	/// Walks every row and adds grade price times chosen count. For example, a row priced at 30
	/// gold with count 4 and another at 50 with count 1 give 170. Any mode other than Sell, Normal
	/// included, uses the fuel price.
	/// </summary>
	public void		UpdateBundleTotal() {
		m_iBundleTotalValue = 0;
		for(int i = 0; i < m_pItemListTable.transform.childCount; i++) {
			LobbyScene_ItemListContent						itemListContent = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
			if(itemListContent.GetSellCount() != 0) {
				ItemManager.ItemData						itemData = ItemManager.GetInst().GetItemData(itemListContent.m_pItemOwn.m_iId);
				int 										value = 0;
				if(m_eType == Type.Sell) {
					value = ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellGold;
				}
				else {
					value = ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellFuel;
				}
				m_iBundleTotalValue += (value * itemListContent.GetSellCount());
			}
		}
		m_pBundleBack.transform.Find("Label").GetComponent<UILabel>().text = m_iBundleTotalValue.ToString();
	}

	/// <summary>
	/// Normal closes all counters and shows the bundle button. Sell and Fuel reset the bundle list,
	/// relabel the footer's OK button and icon, open the matching counters, and recompute the
	/// total.
	/// </summary>
	private void		PanelStateUpdate() {
		if(m_eType == Type.Normal) {
			m_pBundleBtn.SetActive(true);
			m_pBundleBack.SetActive(false);

			for(int i = 0; i < m_pItemListTable.transform.childCount; i++) {
				m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().SellCountClose();
			}
		}
		else if(m_eType == Type.Sell) {
			m_dBundleList = new Dictionary<int, int>();
			m_pBundleBtn.SetActive(false);
			m_pBundleBack.SetActive(true);
			m_pBundleBack.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SELL");
			m_pBundleBack.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";

			for(int i = 0; i < m_pItemListTable.transform.childCount; i++) {
				m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().SellCountOpen();
			}

			UpdateBundleTotal();
		}
		else if(m_eType == Type.Fuel) {
			m_eType = Type.Fuel;
			m_dBundleList = new Dictionary<int, int>();
			m_pBundleBtn.SetActive(false);
			m_pBundleBack.SetActive(true);
			m_pBundleBack.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARGE");
			m_pBundleBack.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_fuel";

			for(int i = 0; i < m_pItemListTable.transform.childCount; i++) {
				m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().FuelInventoryCountOpen();
			}

			UpdateBundleTotal();
		}
	}

	public void BundleSellBtn() {
		m_eType = Type.Sell;
		PanelStateUpdate();
	}

	public void BundleFuelBtn() {
		// The unlock map id comes from a constant parsed with int.Parse, so a non-numeric value
		// throws here. Fuel mode is entered only once that map is unlocked; otherwise a warning
		// naming the map is shown.
		int		unlockInvasionMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));
		if(!MapManager.GetInst().GetMapData(unlockInvasionMapId).m_isLock) {
			m_eType = Type.Fuel;
			PanelStateUpdate();
		}
		else {
			m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("FUEL_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + unlockInvasionMapId)), UI_Ok.State.Normal);
		}
	}

	/// <summary>
	/// Rows with the same item id are summed. For example, two rows for id 7 with counts 2 and 3
	/// give {7: 5}. Rows with a count of zero are skipped.
	/// </summary>
	public void BundleOkBtn() {
		m_dBundleList = new Dictionary<int, int>();
		for(int i = 0; i < m_pItemListTable.transform.childCount; i++) {
			LobbyScene_ItemListContent						itemListContent = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
			if(itemListContent.GetSellCount() != 0) {
				int											prevCount;
				m_dBundleList.TryGetValue(itemListContent.m_pItemOwn.m_iId, out prevCount);
				m_dBundleList[itemListContent.m_pItemOwn.m_iId] = prevCount + itemListContent.GetSellCount();
			}
		}

		// Nothing is sent when no row has a count. The request goes to the web layer, and the
		// panel does not change mode here.
		if(m_dBundleList.Count != 0) {
			if(m_eType == Type.Sell) {
				m_pLobbyScene.m_pLobbyWebRequest.SellItems(m_dBundleList, 0);
			}
			else if(m_eType == Type.Fuel) {
				m_pLobbyScene.m_pLobbyWebRequest.FuelItmes(m_dBundleList);
			}
		}
	}

	/// <summary>
	/// Cancel returns to Normal, which closes the counters and keeps the rebuilt list.
	/// </summary>
	public void BundleCancelBtn() {
		m_eType = Type.Normal;
		PanelStateUpdate();
	}

	/// <summary>
	/// Hides the panel and the dark backdrop without reopening the calling panel.
	/// </summary>
	public void CloseOnlyPanel() {
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Reopens the calling panel, passing that panel's own current state back to the controller.
	/// </summary>
	public void ClosePanel() {
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);

		if(m_ePanelState == PanelState.OccupationCitizenList) {
			m_pLobbyScene.OpenOccuatpionCitizenListPanel(m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().GetPanelState());
		}
		else if(m_ePanelState == PanelState.OccupationList) {
			m_pLobbyScene.OpenOccupationPanel();
		}
		else if(m_ePanelState == PanelState.ExploreRetrun) {
			m_pLobbyScene.OpenExploreFindListPanel(true, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState());
		}
		else if(m_ePanelState == PanelState.EquipItem) {
			m_pLobbyScene.OpenEquipItemListPanel(m_pLobbyScene.m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().GetPanelState());
		}
		else if(m_ePanelState == PanelState.ProductItem) {
			m_pLobbyScene.OpenRoomPanel(m_pLobbyScene.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().GetPanelState());
		}
	}
}
