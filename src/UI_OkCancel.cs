/*
 * A confirm dialog with OK and Cancel. Show stores which action the OK button runs and the
 * caller's data. OkBtn closes the panel and then runs that action, mostly by sending a request
 * through the current scene's WebRequest. CancelBtn closes the panel and has one extra step, for
 * the tutorial. The stored state and data stay until the next Show, so both buttons act on the
 * last call. Many lobby actions read the lobby's selected character or item when OK is pressed,
 * not when Show is called, so that selection must still be current then.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class UI_OkCancel : MonoBehaviour 
{
	/// <summary>What the OK button does; the caller's jsonData carries what that action needs.</summary>
	public enum State
	{
		Exit,
		GuestLoginWarning,
		StartTutorial,
		Enjoy,
		GoMarket,
		MarketProductConfirm,
		InventoryUp,
		EquipItem,
		ClearItem,
		DecomposeItem,
		AccelProductItem,
		ProductCancel,
		RpCureInfo,
		RpCureList,
		DesireClear,
		LevelUpClose,
		CitizenKick,
		WaitCitizenKick,
		CitizenAllRemove,
		CitizenHpAccelCure,
		CureMutationKick,
		WaitMutationKick,
		MutationAllRemove,
		MutationPollutionLevelAccelCure,
		GateRepair,
		MissionChange,
		DropOut,
		Mapping,
		MappingLogin,
		MappingIdAllready,
		Revival,
		Dead,
	}

	/// <summary>
	/// Written only by Show and read by both buttons. Only one action is pending at a time, and a
	/// second Show replaces the first before it runs.
	/// </summary>
	State m_eState;
	/// <summary>
	/// Null when Show got no data. GoMarket and IsListKick check for null, but
	/// MarketProductConfirm, DecomposeItem and MappingLogin read keys from it directly, so their
	/// callers must pass it with those keys.
	/// </summary>
	JsonObjectCollection m_jData;

	/// <summary>
	/// Expects child objects named Label and Img under this panel. isImg only switches the image on
	/// or off, and the label text is replaced on every call.
	/// </summary>
	public void Show(string str, State state, bool isImg, JsonObjectCollection jsonData = null)
	{
		this.gameObject.SetActive(true);
		m_eState = state;
		m_jData = jsonData;
		transform.Find("Label").GetComponent<UILabel>().text = str;
		transform.Find("Img").gameObject.SetActive(isImg);
	}	
	
	public void OkBtn()
	{
		// The panel is closed before the switch. The shared black back of UI_FeedbackPanel is
		// turned off before the handler runs, not after it, so any panel the handler opens comes
		// up after this dialog is already gone.
		ClosePanel();

		// A state not listed here only closes the panel.
		switch(m_eState)
		{
			case State.Exit:
			Application.Quit();
			break;

			case State.GuestLoginWarning:
			// Valid only in the login scene. It hides the login type selection and then goes on
			// with the guest login.
			LoginScene_Controller loginScene = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();
			loginScene.m_pSelectLoginTypePanel.SetActive(false);
			loginScene.GuestLogin();
			break;

			case State.StartTutorial:
			TutorialManager.Instance.StartTutorial();
			break;

			// LobbyScene: shelter floors, citizens, events
			case State.AccelProductItem:
			// The recipe id comes from the lobby's selected character at the moment OK is pressed.
			LobbyScene().m_pLobbyWebRequest.ProductItem(true, LobbyScene().m_pSelectCharacter.m_iProductItemRecipeId);
			break;

			case State.ProductCancel:
			case State.CureMutationKick:
			// ProductCancel and CureMutationKick send the same call with both flags false.
			// CitizenHpAccelCure below differs only by passing true as the second flag.
			LobbyScene().m_pLobbyWebRequest.RoomSlotExit(false, false);
			break;

			case State.CitizenHpAccelCure:
			LobbyScene().m_pLobbyWebRequest.RoomSlotExit(false, true);
			break;

			case State.MutationPollutionLevelAccelCure:
			LobbyScene().m_pLobbyWebRequest.CureMutation(true, false);
			break;

			// character/remove's type: 1 the citizen list, 2 a citizen's info, 3 the waiting citizens,
			// 5 a waiting citizen's info, 6 the waiting mutants.
			case State.CitizenKick:
			// IsListKick picks the remove type. For example, a kick from the info panel with no
			// data gives false, so type 2 is sent; a kick with isListKick true sends type 1.
			LobbyScene().m_pLobbyWebRequest.RemoveCharacter(new List<int> { LobbyScene().m_pSelectCharacter.m_iId }, IsListKick() ? 1 : 2);
			break;

			case State.WaitCitizenKick:
			LobbyScene().m_pLobbyWebRequest.RemoveCharacter(new List<int> { LobbyScene().m_pSelectCharacter.m_iId }, IsListKick() ? 3 : 5);
			break;

			case State.WaitMutationKick:
			LobbyScene().m_pLobbyWebRequest.RemoveCharacter(new List<int> { LobbyScene().m_pSelectCharacter.m_iId }, 6);
			break;

			// Every waiting citizen (grade 2) but the locked ones; every waiting mutant (grade 1).
			case State.CitizenAllRemove:
			case State.MutationAllRemove:
			List<int> srls = new List<int>();
			// iGrade is used twice: as the filter on each waiting character, and again when
			// sending, where it picks type 3 for citizens or 6 for mutants. The request is sent
			// even when every candidate is locked and srls stays empty.
			int iGrade = m_eState == State.CitizenAllRemove ? 2 : 1;
			foreach(CharacterManager.CharacterOwn pCharacter in PlayerManager.GetInst().m_lWaitCharacterList)
			{
				if(pCharacter.m_pData.m_iGrade == iGrade && !CharacterManager.GetInst().isLockCitizen(pCharacter.m_iId))
				{
					srls.Add(pCharacter.m_iId);
				}
			}
			LobbyScene().m_pLobbyWebRequest.RemoveCharacter(srls, iGrade == 2 ? 3 : 6);
			break;

			case State.RpCureInfo:
			// RpCureInfo sends 1 and RpCureList sends 2 for the same selected character, so only
			// the state tells the two apart.
			LobbyScene().m_pLobbyWebRequest.RpCure(LobbyScene().m_pSelectCharacter.m_iId, 1);
			break;

			case State.RpCureList:
			LobbyScene().m_pLobbyWebRequest.RpCure(LobbyScene().m_pSelectCharacter.m_iId, 2);
			break;

			case State.DesireClear:
			LobbyScene().m_pLobbyWebRequest.DesireClear(LobbyScene().m_pSelectCharacter.m_iId);
			break;

			// Closing the level up gives up the failed tries' bonus.
			case State.LevelUpClose:
			PlayerManager.GetInst().m_iLevelUpFailCount = 0;
			LobbyScene().m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().CloseLevelUp();
			break;

			case State.GateRepair:
			LobbyScene().m_pLobbyWebRequest.RepairGateReq();
			break;

			// PlayScene: buy the revival, or end dead without it.
			case State.Revival:
			// Revival and Dead both assume the play scene's controller sits on SceneController.
			GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pPlayWebRequest.ExploreResurrection();
			break;

			case State.Dead:
			GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GoToLobbyScene();
			break;

			case State.Enjoy:
			Application.OpenURL(SubUtill.GetGameMarketLink());
			break;

			case State.GoMarket:
			// Works in both scenes. The lobby is recognised by its controller component on
			// SceneController; otherwise the play scene is assumed.
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
			{
				// From the map select, the market takes its place.
				if(m_jData != null && m_jData["State"].GetValue().ToString() == "MapSelect")
					LobbyScene().CloseMapSelectPanel();
				LobbyScene().OpenMarketPanel();
			}
			else
				GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenMarketPanel();
			break;

			case State.MarketProductConfirm:
			// The sale is looked up from the "id" text parsed to an int. This happens before the
			// scene check, because both branches buy the same sale data.
			MarketManager.MarketSaleData saleData = MarketManager.GetInst().GetMarketSaleData(int.Parse(m_jData["id"].GetValue().ToString()));
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(saleData);
			else
				GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(saleData);
			break;

			case State.InventoryUp:
			LobbyScene().m_pLobbyWebRequest.InventoryLevelUp();
			break;

			case State.EquipItem:
			// The last argument false equips the lobby's selected item. ClearItem below passes
			// true and takes the item from the character's equipped slot instead.
			LobbyScene().m_pLobbyWebRequest.EquipItem(LobbyScene().m_pSelectCharacter.m_iId, LobbyScene().m_pSelectItem.m_iType, LobbyScene().m_pSelectItem.m_iId, false);
			break;

			case State.ClearItem:
			// The item type comes from the open equip list panel. GetEquipItemData must return an
			// item for that type, because its m_iId is read at once.
			int iItemType = LobbyScene().m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().m_iItemType;
			LobbyScene().m_pLobbyWebRequest.EquipItem(LobbyScene().m_pSelectCharacter.m_iId, iItemType, LobbyScene().m_pSelectCharacter.GetEquipItemData(iItemType).m_iId, true);
			break;

			case State.DecomposeItem:
			LobbyScene().m_pLobbyWebRequest.DecomposeItem(int.Parse(m_jData["id"].GetValue().ToString()));
			break;

			case State.MissionChange:
			MissionManager.MissionData missionData = MissionManager.GetInst().m_pSelectMissionData;
			// The selected mission, the one PickNextMission gives for it, and whether the change
			// is free are all worked out when OK is pressed.
			LobbyScene().m_pLobbyWebRequest.MissionChange(missionData.m_iId, MissionManager.GetInst().PickNextMission(missionData.m_iId).m_iId, MissionManager.GetInst().IsFreeChangeMission());
			break;

			case State.DropOut:
			LobbyScene().m_pLobbyWebRequest.DropOut();
			break;

			// The Google account's channel (already another user's, or free) becomes this user's.
			case State.Mapping:
			// Sends the id of Unity's Social local user as it stands when OK is pressed.
			LobbyScene().m_pLobbyWebRequest.UpdateChannel(1, Social.localUser.id);
			break;

			// An id is set already: a new one replaces it.
			case State.MappingIdAllready:
			LobbyScene().m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().ClosePanel();
			LobbyScene().OpenMappingRegistPanel();
			break;

			case State.MappingLogin:
			// Both the "id" and the "pw" come from the data the caller passed to Show.
			LobbyScene().m_pLobbyWebRequest.MappingLogin(m_jData["id"].GetValue().ToString(), m_jData["pw"].GetValue().ToString());
			break;
		}
	}	
	
	/// <summary>
	/// Looked up again on each call. It returns null outside the lobby, and the lobby-only cases
	/// call members on the result directly.
	/// </summary>
	LobbyScene_Controller LobbyScene()
	{
		return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
	}

	// The kick was asked from a list (the caller's isListKick), not from the info panel.
	bool IsListKick()
	{
		// Short-circuits in order: no data, or no isListKick key, gives false. Otherwise the value
		// is cast to bool, so the caller must store a bool there.
		return m_jData != null && m_jData["isListKick"] != null && (bool)m_jData["isListKick"].GetValue();
	}

	public void CancelBtn()
	{
		ClosePanel();

		// Declining the tutorial clears it as skipped.
		if(m_eState == State.StartTutorial)
		{
			// Only StartTutorial does anything extra on cancel, and it expects the lobby's
			// controller.
			GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.ClearTutorial(true, false);
		}
	}	
	
	public void ClosePanel()
	{
		this.gameObject.SetActive(false);	
		// Expects the parent to carry a UI_FeedbackPanel. Its black background goes off together
		// with this dialog, for OK and Cancel alike.
		transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}
}
