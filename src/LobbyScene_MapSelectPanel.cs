/*
 * Runs the lobby's map selection screen. OpenPanel restores the last chosen map id from
 * PlayerPrefs, or map 1 during the tutorial, makes it MapManager's current map and switches on its
 * toggle. Toggle changes reach SelectToggle, which stores the new map and calls UpdatePanel.
 * UpdatePanel relabels every theme and map entry, rebuilds the job icon grid, and fills either the
 * unlock section or the start section with its material grid. After each update a coroutine
 * centers the list on the selected map's theme. The remaining handlers send an unlock request, or
 * close the panel and open the citizen list or guide list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChemiJson;

public class LobbyScene_MapSelectPanel : MonoBehaviour {

	/// <summary>
	/// Looked up by object name in OpenPanel, so ClosePanel, ShowCitizenList, GuideBtn and the
	/// guide focus in UpdatePanel need OpenPanel to have run first.
	/// </summary>
	private LobbyScene_Controller m_pLobbyScene;
	/// <summary>
	/// Set in OpenPanel when the saved map's toggle is already on, and in SelectToggle on every
	/// toggle that turns on.
	/// </summary>
	private UIToggle m_pCurrentToggle;
	/// <summary>
	/// Each child is a theme row with a LobbyScene_MapThemaContent, a "NameBack/Name" label and a
	/// "Maps" child; every child of "Maps" carries a LobbyScene_MapSelectContent and a UIToggle.
	/// </summary>
	public UITable m_pMapListTable;

	public UIGrid m_pUnlockConditionGrid;
	public UIGrid m_pJobGrid;
	public UIGrid m_pMaterialGrid;

	/// <summary>
	/// Prefabs cloned into the matching grids each time UpdatePanel runs.
	/// </summary>
	public GameObject m_pUnlockConditionContent;
	public GameObject m_pJobContent;
	public GameObject m_pMaterialContent;

	public void OpenPanel()
	{
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		this.gameObject.SetActive(true);
		int lastSelectMapId = PlayerPrefs.GetInt("LastSelectMapId", 1);
		if(TutorialManager.Instance.isEnable == true) lastSelectMapId = 1;
		MapManager.GetInst().SetNowSelectMap(lastSelectMapId);
		for (int a = 0; a < m_pMapListTable.transform.childCount; a++) 
		{
			for (int b = 0; b < m_pMapListTable.transform.GetChild(a).Find("Maps").childCount; b++) 
			{
				int mapId = m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<LobbyScene_MapSelectContent>().m_iMapId;
				if(mapId == lastSelectMapId)
				{
					// A toggle that is already on raises no change event when set to true again,
					// so the panel is updated here directly. Otherwise, setting the value fires
					// the toggle's change event, which does the update when it is wired to
					// SelectToggle.
					if(m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<UIToggle>().value == true)
					{
						m_pCurrentToggle = m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<UIToggle>();
						UpdatePanel();
					}
					else
					{
						m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<UIToggle>().value = true;
					}
					// Leaves only the inner loop, so the remaining theme rows are still scanned.
					break;
				}
			}
		}
	}

	public void UpdatePanel()
	{
		for (int a = 0; a < m_pMapListTable.transform.childCount; a++) 
		{
			// The key is built from the theme id, so theme 3 reads the text "MAP_THEMA_NAME_3".
			string mapThamaName = LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + m_pMapListTable.transform.GetChild(a).GetComponent<LobbyScene_MapThemaContent>().m_iMapThemaId);
			m_pMapListTable.transform.GetChild(a).Find("NameBack/Name").GetComponent<UILabel>().text = mapThamaName;
			for (int b = 0; b < m_pMapListTable.transform.GetChild(a).Find("Maps").childCount; b++) 
			{
				int mapId = m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<LobbyScene_MapSelectContent>().m_iMapId;
				// Every entry is re-initialised from MapManager, so lock and clear states stay
				// current after an unlock or a selection change.
				m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<LobbyScene_MapSelectContent>().InitContent(MapManager.GetInst().GetMapData(mapId));
			}
		}

		MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();
		// For map 5 at level 12 this shows the text for "MAP_5" followed by " (Lv.12)".
		transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_"+mapData.m_iId) + " (Lv." + mapData.m_iLevel + ")";

		// Collects distinct non-zero job ids in order of first appearance. Column 0 of each
		// stage's mutation and citizen default tables is the character index whose job list is
		// read.
		List<int> jobIdList = new List<int>();
		for (int a = 0; a < mapData.m_aStageData.Length; a++) 
		{
			for (int b = 0; b < StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aMutationDefault.GetLength(0); b++) 
			{
				int charIdx = StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aMutationDefault[b,0];
				for (int c = 0; c < CharacterManager.GetInst().GetDefaultGenData(charIdx).m_aJobId.Length; c++) 
				{
					int jobId = CharacterManager.GetInst().GetDefaultGenData(charIdx).m_aJobId[c];
					if(jobIdList.Contains(jobId) == false && jobId != 0)
					{
						jobIdList.Add(CharacterManager.GetInst().GetDefaultGenData(charIdx).m_aJobId[c]);
					}
				}
			}
			for (int b = 0; b < StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aCitizenDefault.GetLength(0); b++) 
			{
				int charIdx = StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aCitizenDefault[b,0];
				for (int c = 0; c < CharacterManager.GetInst().GetDefaultGenData(charIdx).m_aJobId.Length; c++) 
				{
					int jobId = CharacterManager.GetInst().GetDefaultGenData(charIdx).m_aJobId[c];
					if(jobIdList.Contains(jobId) == false && jobId != 0)
					{
						jobIdList.Add(CharacterManager.GetInst().GetDefaultGenData(charIdx).m_aJobId[c]);
					}
				}
			}
		}
		m_pJobGrid.gameObject.SetActive(true);
		int itemIconCount = m_pJobGrid.transform.childCount;
		// Always removes child 0, once per original child. DestroyImmediate takes the icons out of
		// the hierarchy at once, so Reposition below lays out only the new icons.
		for(int a = 0; a < itemIconCount; a++)
		{
			Transform goods = m_pJobGrid.transform.GetChild(0);
			DestroyImmediate(goods.gameObject);
		}
		
		for(int a = 0; a < jobIdList.Count; a++)
		{
			GameObject slotObj = NGUITools.AddChild(m_pJobGrid.gameObject, m_pJobContent);
			slotObj.transform.localScale = new Vector3(0.5f,0.5f,1);
			// Job 4 uses the sprite "lobby_icon_facilities_4".
			slotObj.GetComponent<UISprite>().spriteName = "lobby_icon_facilities_"+jobIdList[a];
		}
		m_pJobGrid.GetComponent<UIGrid>().Reposition();

		// A locked map hides Start, shows Unlock with all of its parts off, and then turns on
		// either the unlock controls or the Lock marker.
		if(mapData.m_isLock == true)
		{
			transform.Find("Start").gameObject.SetActive(false);
			transform.Find("Unlock").gameObject.SetActive(true);
			transform.Find("Unlock/Lock").gameObject.SetActive(false);
			transform.Find("Unlock/UnlockBtn").gameObject.SetActive(false);
			transform.Find("Unlock/Label").gameObject.SetActive(false);
			transform.Find("Unlock/Grid").gameObject.SetActive(false);
			m_pMaterialGrid.gameObject.SetActive(false);
			// Only the map that follows the last opened map offers unlocking; any other locked map
			// shows just the Lock marker.
			if(MapManager.GetInst().GetLastOpenMapData().m_iNextId == mapData.m_iId)
			{
				transform.Find("Unlock/UnlockBtn").gameObject.SetActive(true);
				transform.Find("Unlock/Label").gameObject.SetActive(true);
				transform.Find("Unlock/Grid").gameObject.SetActive(true);
				int tableChildCnt = m_pUnlockConditionGrid.transform.childCount;
				for(int a = 0; a < tableChildCnt; a++)
				{
					Transform goods = m_pUnlockConditionGrid.transform.GetChild(0);
					DestroyImmediate(goods.gameObject);
				}
				for(int a = 0; a < mapData.m_aUnlockCondition.Length; a++)
				{
					GameObject coditionObj = NGUITools.AddChild(m_pUnlockConditionGrid.gameObject, m_pUnlockConditionContent);
					coditionObj.GetComponent<LobbyScene_MapUnlockConditionContent>().Init(mapData.m_aUnlockCondition[a]);
				}
				m_pUnlockConditionGrid.GetComponent<UIGrid>().Reposition();
				// The button is reused across selections, so its colour goes back to white before
				// it may be dimmed below.
				transform.Find("Unlock/UnlockBtn").GetComponent<UIButton>().defaultColor = new Color(1,1,1);
				transform.Find("Unlock/UnlockBtn/Gold").GetComponent<UILabel>().text = mapData.m_iUnlockGold.ToString();
				// Unmet conditions dim the button, image and price to 0.3 grey. The price is shown
				// either way, and gold is not checked here but in UnlockMap.
				if(MapManager.GetInst().IsUnlockConditionCheck(mapData) == true)
				{
					transform.Find("Unlock/UnlockBtn/Img").GetComponent<UISprite>().color = new Color(1,1,1);
					transform.Find("Unlock/UnlockBtn/Gold").GetComponent<UILabel>().color = new Color(1,1,1);
				}
				else
				{
					transform.Find("Unlock/UnlockBtn").GetComponent<UIButton>().defaultColor = new Color(0.3f,0.3f,0.3f);
					transform.Find("Unlock/UnlockBtn/Img").GetComponent<UISprite>().color = new Color(0.3f,0.3f,0.3f);
					transform.Find("Unlock/UnlockBtn/Gold").GetComponent<UILabel>().color = new Color(0.3f,0.3f,0.3f);
				}
			}
			else
			{
				transform.Find("Unlock/Lock").gameObject.SetActive(true);
			}
		}
		else
		{
			transform.Find("Start").gameObject.SetActive(true);
			transform.Find("Unlock").gameObject.SetActive(false);

			// These markers are hidden first so they do not carry over from the previously shown
			// map; they come back below only for maps with a non-zero boss rate.
			transform.Find("Start").Find("BossImg").gameObject.SetActive(false);
			transform.Find("Start").Find("RandomBoxImg").gameObject.SetActive(false);
			transform.Find("Start").Find("IsClear").gameObject.SetActive(false);

			// Collects distinct items of type 1 from each stage's box and monster drop tables,
			// plus the map's first and second clear tables when it has a boss rate; Contains keeps
			// each id once even though those map tables are read again for every stage.
			List<int> matItemIdList = new List<int>();
			for (int a = 0; a < mapData.m_aStageData.Length; a++) 
			{
				for (int b = 0; b < StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aBoxItemSetRate.GetLength(0); b++) 
				{
					int itemId = StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aBoxItemSetRate[b,0];
					if(ItemManager.GetInst().GetItemData(itemId).m_iType == 1 && matItemIdList.Contains(itemId) == false)
					{
						matItemIdList.Add(itemId);
					}
				}
				for (int b = 0; b < StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aMonsterItemSetRate.GetLength(0); b++) 
				{
					int itemId = StageManager.GetInst().GetStageById(mapData.m_aStageData[a]).m_aMonsterItemSetRate[b,0];
					if(ItemManager.GetInst().GetItemData(itemId).m_iType == 1 && matItemIdList.Contains(itemId) == false)
					{
						matItemIdList.Add(itemId);
					}
				}
				
				if(mapData.m_iBossRate != 0)
				{
					for (int b = 0; b < mapData.m_aFirstClearItemSetRate.GetLength(0); b++) 
					{
						int itemId = mapData.m_aFirstClearItemSetRate[b,0];
						if(ItemManager.GetInst().GetItemData(itemId).m_iType == 1 && matItemIdList.Contains(itemId) == false)
						{
							matItemIdList.Add(itemId);
						}
					}
					for (int b = 0; b < mapData.m_aSecondClearItemSetRate.GetLength(0); b++) 
					{
						int itemId = mapData.m_aSecondClearItemSetRate[b,0];
						if(ItemManager.GetInst().GetItemData(itemId).m_iType == 1 && matItemIdList.Contains(itemId) == false)
						{
							matItemIdList.Add(itemId);
						}
					}
				}
			}
			
			m_pMaterialGrid.gameObject.SetActive(true);
			int tableChildCnt = m_pMaterialGrid.transform.childCount;
			for(int a = 0; a < tableChildCnt; a++)
			{
				Transform goods = m_pMaterialGrid.transform.GetChild(0);
				DestroyImmediate(goods.gameObject);
			}

			
			// Sorts by ascending grade. List.Sort is not stable, so items of equal grade may not
			// keep their collection order.
			matItemIdList.Sort(delegate(int a, int b) 
			                   {
				if(ItemManager.GetInst().GetItemData(a).m_iGrade > ItemManager.GetInst().GetItemData(b).m_iGrade) return 1;
				else if(ItemManager.GetInst().GetItemData(a).m_iGrade < ItemManager.GetInst().GetItemData(b).m_iGrade) return -1;
				else return 0;
			});
			
			for(int a = 0; a < matItemIdList.Count; a++)
			{
				GameObject itemObj = NGUITools.AddChild(m_pMaterialGrid.gameObject, m_pMaterialContent);
				itemObj.transform.localScale = new Vector3(0.4f,0.4f,1);
				ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(matItemIdList[a]);
				// Grades 1, 2 and 3 choose the frame sprite; any other grade keeps the prefab's
				// sprite.
				if(itemData.m_iGrade == 1)
					itemObj.GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
				else if(itemData.m_iGrade == 2)
					itemObj.GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
				else if(itemData.m_iGrade == 3)
					itemObj.GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
				itemObj.transform.Find("Img").GetComponent<UISprite>().spriteName = "item_" + ItemManager.GetInst().GetItemData(matItemIdList[a]).m_strResName;
			}
			m_pMaterialGrid.GetComponent<UIGrid>().Reposition();

			if(mapData.m_iBossRate != 0)
			{
				transform.Find("Start").Find("BossImg").gameObject.SetActive(true);
				transform.Find("Start").Find("RandomBoxImg").gameObject.SetActive(true);

				transform.Find("Start").Find("BossImg").GetComponent<UISprite>().spriteName = 
					"thumbnail_monster_" + MonsterManager.GetInst().GetMonsterData(mapData.m_iBossId).m_strThumbnailName;
				// Resizes the widget to the thumbnail's native size.
				transform.Find("Start").Find("BossImg").GetComponent<UISprite>().MakePixelPerfect();

				if(mapData.m_isClear)
				{
					transform.Find("Start").Find("IsClear").gameObject.SetActive(true);
				}

			}

			// The start button guide appears only outside the tutorial, while "ExploreStart" is
			// still 0 and "GuideStep" is 1; each defaults to that value when unset.
			if(TutorialManager.Instance.isEnable == false)
			{
				if(PlayerPrefs.GetInt("ExploreStart", 0) == 0)
				{
					if(PlayerPrefs.GetInt("GuideStep", 1) == 1)
					{
						m_pLobbyScene.GuideFocusOn(transform.Find("Start/StartBtn"), true);
					}
				}
			}
		}

		// Runs after every update, including those fired by toggles.
		StartCoroutine(DelayCenterPos());
	}

	IEnumerator DelayCenterPos()
	{
		// Waiting for the end of the frame lets the rebuilt grids and table finish layout before
		// centering.
		yield return new WaitForEndOfFrame();
		
		// Lets the outer loop stop once the inner loop has found the map.
		bool findMap = false;
		for (int a = 0; a < m_pMapListTable.transform.childCount; a++) 
		{
			for (int b = 0; b < m_pMapListTable.transform.GetChild(a).Find("Maps").childCount; b++) 
			{
				int mapId = m_pMapListTable.transform.GetChild(a).Find("Maps").GetChild(b).GetComponent<LobbyScene_MapSelectContent>().m_iMapId;
				if(mapId == MapManager.GetInst().GetNowSelectMap().m_iId)
				{
					findMap = true;
					// Centers on the whole theme row that contains the map, not on the map entry.
					m_pMapListTable.GetComponent<UICenterOnChild>().CenterOn(m_pMapListTable.transform.GetChild(a));
					break;
				}
			}
			if(findMap == true) break;
		}
	}

	public void SelectToggle()
	{
		// UIToggle.current is set only while a toggle's event is being raised, so this handler
		// works only as a toggle callback.
		UIToggle toggle = UIToggle.current;

		// A toggle turning off also raises the event; only the one turning on updates the
		// selection.
		if(toggle.value == true)
		{
			m_pCurrentToggle = toggle;
			int mapId = m_pCurrentToggle.GetComponent<LobbyScene_MapSelectContent>().m_iMapId;
			if(TutorialManager.Instance.isEnable == false)
			{
				// Tutorial choices are not saved, so the player's own last map is restored after
				// the tutorial.
				PlayerPrefs.SetInt("LastSelectMapId", mapId);
			}
			MapManager.GetInst().SetNowSelectMap(mapId);
			UpdatePanel();
		}
	}

	public void ShowCitizenList()
	{
		int haveCount = 0;
		for (int a = 0; a < PlayerManager.GetInst().m_lCharacterList.Count; a++) 
		{
			CharacterManager.CharacterOwn data = PlayerManager.GetInst().m_lCharacterList[a];
			if(data.m_pData.m_iGrade == 2 && data.m_iExploreWaitType == 0)
			{
				if(RoomManager.GetInst().GetIsCharacterFloorData(data.m_iId) != null)
				{
					RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetIsCharacterFloorData(data.m_iId);
					if(RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType == 5) continue;
				}
				haveCount++;
			}
		}
		// The panel closes before the citizen list opens in its explore start state; during the
		// tutorial the step advances afterwards.
		ClosePanel();
		
		m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreStart, true);
		if(TutorialManager.Instance.isEnable == true)
		{
			TutorialManager.Instance.NextStep();
		}
	}

	public void UnlockMap()
	{
		// The button's conditions are checked again here: the map must follow the last opened one
		// and meet its unlock conditions, or nothing happens.
		if(MapManager.GetInst().GetNowSelectMap().m_iId == MapManager.GetInst().GetLastOpenMapData().m_iNextId &&
		   MapManager.GetInst().IsUnlockConditionCheck(MapManager.GetInst().GetNowSelectMap()) == true)
		{
			if(MapManager.GetInst().GetNowSelectMap().m_iUnlockGold <= PlayerManager.GetInst().GetGold())
			{
				// With enough gold the unlock is left to the lobby's web request.
				m_pLobbyScene.m_pLobbyWebRequest.UnlockMap(MapManager.GetInst().GetNowSelectMap().m_iId);
			}
			else
			{
				// Without enough gold, a confirm prompt offers the market and carries "State" =
				// "MapSelect" in its payload.
				JsonObjectCollection jsonObj = new JsonObjectCollection();
				jsonObj.Add(new JsonStringValue("State", "MapSelect"));
				m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, jsonObj); 
			}
		}
	}

	public void ClosePanel()
	{
		// Also hides the lobby's shared black background, so opening another panel right after
		// must show it again itself.
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		this.gameObject.SetActive(false);
	}


	public void GuideBtn()
	{
		// Closes this panel and opens the guide list in its map select state.
		ClosePanel();
		m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.MapSelect);
	}

}
