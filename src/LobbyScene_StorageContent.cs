/*
 * Fills one storage-list entry from a StorageManager.StorageData and handles its buttons. Init
 * first resets the entry to a plain small box with the icon, count, delete button and sender
 * hidden. It then picks title, message and button label by m_iStorageType: 1 and 2 show the stored
 * memo, 3 a PvP win or loss against the sender, and 4 a daily reward for the day in m_jRef. Reward
 * entries are finished by RewardSetting and PvP entries by SetPvPStorage. OkBtn claims the reward
 * through the scene's web request or replays the PvP match, while DeleteBtn drops the entry
 * locally, queues its id and rebuilds the list panel.
 */
using UnityEngine;
using ChemiJson;

public class LobbyScene_StorageContent : MonoBehaviour {

	/// <summary>
	/// Kept for the button handlers, which read its type, id and m_jRef after Init.
	/// </summary>
	public StorageManager.StorageData m_pStorageData;

	/// <summary>
	/// The lobby atlas serves currencies, buffs, boxes and the PvP icons; item rewards use the item
	/// atlas for item type 1 and the inventory atlas otherwise.
	/// </summary>
	public UIAtlas m_pLobbyAtlas;
	public UIAtlas m_pInvenAtlas;
	public UIAtlas m_pItemAtlas;

	/// <summary>
	/// Must run before any button is used. Types other than 1 to 4 leave the title and message
	/// empty and the button label as the prefab had it.
	/// </summary>
	public void Init(StorageManager.StorageData storageData){
		m_pStorageData = storageData;

		string title = string.Empty;
		string message = string.Empty;
		if( m_pStorageData.m_iStorageType==1 ){
			title = LanguageManager.GetInst().GetText("MESSAGE");
			message = m_pStorageData.m_strMemo;
		}else if( m_pStorageData.m_iStorageType==2 ){
			title = LanguageManager.GetInst().GetText("BOSS_CLEAR_GACHA_BOX");
			message = m_pStorageData.m_strMemo;
		}else if( m_pStorageData.m_iStorageType==3 ){
			title = LanguageManager.GetInst().GetText("PVP_RESULT");
			// isWin is read as text and parsed, so it must be "True" or "False" (in any letter
			// case); any other text throws.
			if( bool.Parse(m_pStorageData.m_jRef["isWin"].GetValue().ToString())==true )
				message = LanguageManager.GetInst().GetText("PVP_RESULT_SUCCESS",m_pStorageData.m_strSendUserName );
			else
				message = LanguageManager.GetInst().GetText("PVP_RESULT_FAIL",m_pStorageData.m_strSendUserName);
		}else if( m_pStorageData.m_iStorageType==4 ){
			// The day value feeds both the title argument and the explanation key; day 3, for
			// example, looks up DAILY_REWARD_EXPLAIN_3.
			title = LanguageManager.GetInst().GetText("DAILY_REWARD_TITLE",m_pStorageData.m_jRef["day"].GetValue().ToString());
			message = LanguageManager.GetInst().GetText("DAILY_REWARD_EXPLAIN_"+m_pStorageData.m_jRef["day"].GetValue().ToString());
		}

		transform.Find("Title").GetComponent<UILabel>().text = "[ "+title+" ]";
		transform.Find("Message").GetComponent<UILabel>().text = message;

		// The default look is restored first, because RewardSetting may switch to the rare or
		// unique frames and the later steps only turn elements back on.
		GetComponent<UISprite>().spriteName = "lobby_content_box_small";
		transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		transform.Find("ItemImg").Find("Img").gameObject.SetActive(false);
		transform.Find("Count").gameObject.SetActive(false);
		transform.Find("DeleteBtn").gameObject.SetActive(false);
		transform.Find("SendUser").gameObject.SetActive(false);

		// The icon slot is shown whenever a reward is attached, but its sprite is set only on the
		// paths that call RewardSetting or SetPvPStorage.
		if( m_pStorageData.m_jReward!=null){
			transform.Find("ItemImg").Find("Img").gameObject.SetActive(true);
		}

		if( m_pStorageData.m_iStorageType==1 || m_pStorageData.m_iStorageType==2){
			transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");
			// A sender line appears only for a non-empty name; m_strSendUserName is dereferenced
			// here, so it has to be non-null.
			if( m_pStorageData.m_strSendUserName.Equals(string.Empty)==false ){
				transform.Find("SendUser").gameObject.SetActive(true);
				transform.Find("SendUser").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SEND_USER")+" : "+m_pStorageData.m_strSendUserName;
			}
			// With a reward attached, the button reads GET instead of OK. Type 4 below goes to
			// RewardSetting unconditionally.
			if(m_pStorageData.m_jReward!=null){
				transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GET");
				RewardSetting();
			}
		}else if( m_pStorageData.m_iStorageType==3 ){
			transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_RESULT_OK");
			SetPvPStorage();
		}else if( m_pStorageData.m_iStorageType==4 ){
			transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GET");
			RewardSetting();
		}
	}

	/// <summary>
	/// Reads type, refId and ref from m_jReward, each through int.Parse, so any non-integer text
	/// throws. ref is shown as the count, refId picks the buff or item, and type picks the icon.
	/// Reward types missing from the switch keep whatever sprite the icon already had.
	/// </summary>
	private void RewardSetting(){
		
		JsonObjectCollection jData = m_pStorageData.m_jReward;
		int type = int.Parse(jData["type"].GetValue().ToString());
		int refId = int.Parse(jData["refId"].GetValue().ToString());
		int rCount = int.Parse( jData["ref"].GetValue().ToString());

		transform.Find("Count").gameObject.SetActive(true);
		transform.Find("Count").GetComponent<UILabel>().text = rCount.ToString();

		transform.Find("ItemImg").Find("Img").gameObject.SetActive(true);

		switch( (RewardManager.Type)type){
		case RewardManager.Type.Gold:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
			break;
		case RewardManager.Type.Ruby:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
			break;
		case RewardManager.Type.PayRuby:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
			break;
		case RewardManager.Type.PrepareBuff:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			// Buff ids 1 to 4 each map to their own icon; any other id keeps the previous sprite
			// name.
			if( refId == 1 ) {
				transform.Find ("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_radioactivity";
			
			}
			else if( refId == 2 ) {
				transform.Find ("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_concentration";
			
			}
			else if( refId == 3 ) {
				transform.Find ("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_psychokinesis";
			
			}
			else if( refId == 4 ) {
				transform.Find ("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_masterkey";
			}
			break;
		case RewardManager.Type.Package:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_packagebox";
			break;

		case RewardManager.Type.Gacha:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
			break;
		case RewardManager.Type.CitizenGacha:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
			break;
		case RewardManager.Type.Item:
			// Item rewards take atlas, frame and icon from the item table. Item type 1 uses the
			// item atlas with the item_ prefix; types 2 to 4 use the inventory atlas with inven_,
			// inven_mask_ or inven_pet_. Grades 2 and 3 switch both box and frame to the rare or
			// unique sprites.
			ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(refId);
			if( itemData.m_iType==1 ) transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
				else transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
			if( itemData.m_iGrade==2 ) {
				GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
				transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
			}else if(itemData.m_iGrade==3){
				GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
				transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
			}
			if( itemData.m_iType==1 ) transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_"+itemData.m_strResName;
			else if(itemData.m_iType==2) transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_"+itemData.m_strResName;
			else if(itemData.m_iType==3) transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_"+itemData.m_strResName;
			else if(itemData.m_iType==4) transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_"+itemData.m_strResName;
			break;
		case RewardManager.Type.MutationGacha:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
			break;
		case RewardManager.Type.NamedCitizenGacha:
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
			break;

		}
		// Resizes the icon to its sprite's native size once atlas and sprite are final.
		transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
	}

	/// <summary>
	/// PvP entries also get the delete button and a win or lose icon, chosen from the same isWin
	/// value used for the message.
	/// </summary>
	private void SetPvPStorage(){

		transform.Find("DeleteBtn").gameObject.SetActive(true);

		transform.Find("ItemImg").Find("Img").gameObject.SetActive(true);
		transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
		JsonObjectCollection jData = m_pStorageData.m_jRef;
		if( bool.Parse(jData["isWin"].GetValue().ToString())==true )
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_win";
		else
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_lose";

		transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
	}

	/// <summary>
	/// Types 1, 2 and 4 send the storage id to StorageReward, while type 3 replays the match
	/// instead. The controller is looked up by the SceneController object name on every press.
	/// </summary>
	public void OkBtn(){
		LobbyScene_Controller least = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		if( m_pStorageData.m_iStorageType==1 ){
			least.m_pLobbyWebRequest.StorageReward(m_pStorageData.m_iId);
		}else if( m_pStorageData.m_iStorageType==2 ){
			least.m_pLobbyWebRequest.StorageReward(m_pStorageData.m_iId);
		}else if( m_pStorageData.m_iStorageType==3 ){
			ReplayPvPResult();
		}else if( m_pStorageData.m_iStorageType==4 ){
			least.m_pLobbyWebRequest.StorageReward(m_pStorageData.m_iId);
		}
	}

	/// <summary>
	/// The replay runs only if the SceneController object carries a LobbyScene_WebRequest; the PvP
	/// controller then receives the entry's m_jRef.
	/// </summary>
	public void ReplayPvPResult(){

		if( GameObject.Find("SceneController").GetComponent<LobbyScene_WebRequest>()!=null){
			GameObject.Find("PvPController").GetComponent<LobbyScene_PvPControl>().PvPReplayByPostMsg(m_pStorageData.m_jRef);
		}
	}


	/// <summary>
	/// Matches the entry by id, queues that id in m_lDeleteStorageIdList, removes it from
	/// m_lStorageDataList, then reopens the storage list so the panel is rebuilt. If no id matches,
	/// nothing is queued but the panel is still reopened.
	/// </summary>
	public void DeleteBtn(){
		LobbyScene_Controller least = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		for( int i = 0; i < StorageManager.GetInst().m_lStorageDataList.Count; i ++ ){
			if(StorageManager.GetInst().m_lStorageDataList[i].m_iId==m_pStorageData.m_iId){
				StorageManager.GetInst().m_lDeleteStorageIdList.Add(m_pStorageData.m_iId);
				StorageManager.GetInst().m_lStorageDataList.RemoveAt(i);
				break;
			}
		}
		least.OpenStorageListPanel();
	}
}
