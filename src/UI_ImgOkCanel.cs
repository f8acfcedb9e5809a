/*
 * Shows an image dialog with OK and Cancel buttons whose captions depend on its state, and on OK
 * sends the player to a lobby panel picked by that state. OK looks up the LobbyScene_Controller on
 * the object named SceneController, so it expects to run in the lobby scene.
 */
using UnityEngine;

public class UI_ImgOkCanel : MonoBehaviour 
{
	public enum State
	{
		ExploreLackHp,
		LackInventory
	}
	
	State m_eState;
	
	
	public void Show(string str, string warning, string imgName, State state)
	{
		this.gameObject.SetActive(true);
		m_eState = state;
		transform.Find("Label").GetComponent<UILabel>().text = str;
		transform.Find("Warning").GetComponent<UILabel>().text = warning;
		transform.Find("Img").GetComponent<UISprite>().spriteName = imgName;
		
		// LackInventory labels OK as a trip to the inventory and Cancel as going back; every other
		// state uses plain OK and Cancel texts, and the button sprites are set the same way in
		// both cases.
		if(m_eState == State.LackInventory)
		{
			this.transform.Find("OkBtn").GetComponent<UISprite>().spriteName = "lobby_btn_green";
			this.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVENTORY");
			this.transform.Find("CancelBtn").GetComponent<UISprite>().spriteName = "lobby_btn_red";
			this.transform.Find("CancelBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOBACK");
		}
		else
		{
			this.transform.Find("OkBtn").GetComponent<UISprite>().spriteName = "lobby_btn_green";
			this.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");
			this.transform.Find("CancelBtn").GetComponent<UISprite>().spriteName = "lobby_btn_red";
			this.transform.Find("CancelBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CANCEL");
		}		
	}	
	public void OkBtn()
	{
		// The dialog and backdrop close before the switch, whatever the state; Cancel does only
		// this.
		ClosePanel();
		switch(m_eState)
		{
		case State.ExploreLackHp:
			// Hides the citizen list and opens citizen info in explore-select mode.
			LobbyScene_Controller lobbyController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
			lobbyController.m_pCitizenListPanel.SetActive(false);
			lobbyController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ExploreSelect);
			break;
			case State.LackInventory:
			lobbyController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
			// Each open source panel (explore return, room, equipment list) is swapped for the
			// inventory in a matching mode; the checks are independent, so if more than one is
			// active, OpenItemListPanel runs for each in this order.
			if(lobbyController.m_pExploreReturnPanel.activeSelf)
			{
				lobbyController.m_pExploreReturnPanel.gameObject.SetActive(false);
				lobbyController.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.ExploreRetrun);
			}
			if(lobbyController.m_pRoomPanel.activeSelf)
			{
				lobbyController.m_pRoomPanel.gameObject.SetActive(false);
				lobbyController.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.ProductItem);
			}
			if(lobbyController.m_pEquipItemListPanel.activeSelf)
			{
				
				lobbyController.m_pEquipItemListPanel.gameObject.SetActive(false);
				lobbyController.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.EquipItem);
			}
			break;
		}
	}	
	public void CancelBtn()
	{
		ClosePanel();
	}	
	public void ClosePanel()
	{
		this.gameObject.SetActive(false);	
		transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}
}
