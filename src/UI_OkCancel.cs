using UnityEngine;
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

	State m_eState;
	JsonObjectCollection m_jData;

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
		ClosePanel();

		// A state not listed here only closes the panel.
		switch(m_eState)
		{
			case State.Exit:
			Application.Quit();
			break;

			case State.GuestLoginWarning:
			LoginScene_Controller loginScene = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();
			loginScene.m_pSelectLoginTypePanel.SetActive(false);
			loginScene.GuestLogin();
			break;

			case State.StartTutorial:
			TutorialManager.Instance.StartTutorial();
			break;
		}
	}	
	
	public void CancelBtn()
	{
		ClosePanel();

		// Declining the tutorial clears it as skipped.
		if(m_eState == State.StartTutorial)
		{
			GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.ClearTutorial(true, false);
		}
	}	
	
	public void ClosePanel()
	{
		this.gameObject.SetActive(false);	
		transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}
}
