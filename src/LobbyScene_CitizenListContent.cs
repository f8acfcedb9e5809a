/*
 * Fills and drives one reusable row of a resident list: the scroll view hands each row a
 * CitizenListItemCellData, and UpdateData redraws the row according to its list type.
 * Resident-style lists go through BaseSet and NormalSet, plus the lock mark or squad highlight.
 * The arrival list goes through BaseSet and WaitSet. Room-slot lists go through SlotSet, which
 * first rebinds the row's character to the slot's current occupant; ItemSet then draws the
 * equipment boxes last. Update keeps health, experience and any healing or production countdown
 * live every frame. Tap handlers store the row's character on the scene's LobbyScene_Controller as
 * the selected character, then open panels or send requests through that controller, so it must
 * exist whenever rows are drawn or tapped.
 */
using UnityEngine;

/// <summary>
/// Every child is reached by a path under this row, such as "ShowState" or "Hp/Slider". Renaming a
/// child in the prefab makes the matching Find return null, and the following .gameObject or
/// GetComponent call then throws.
/// </summary>
public class LobbyScene_CitizenListContent : UIReuseScrollViewCell {
	/// <summary>
	/// Picks the layout of a row. Normal, SlotPlace, Explore, ExploreWait and PvP show the full
	/// resident card with ShowState. InComeWait shows the card with WaitState. SlotCreate,
	/// SlotProduct, SlotLive and SlotGate show a room work slot that is locked, empty or occupied.
	/// Only Normal rows get the lock mark and the remove button, and only PvP rows get the squad
	/// highlight.
	/// </summary>
	public enum State{
		Normal = 0,
		InComeWait,
		SlotCreate,
		SlotProduct,
		SlotLive,
		SlotPlace,
		Explore,
		ExploreWait,
		SlotGate,
		PvP,
	};
	/// <summary>
	/// Per-row data handed in by the scroll view. For slot list types, m_pSlotData names the slot,
	/// and SlotSet overwrites m_pCharacterOwn with that slot's occupant, or null, every time the
	/// row is drawn. For those types the stored character is therefore not a fixed input.
	/// </summary>
	public class CitizenListItemCellData : IReuseCellData {
		public int m_iIndex;
		public CharacterManager.CharacterOwn m_pCharacterOwn;
		public State m_eListType;
		public RoomManager.RoomSlotData m_pSlotData;
		
		
		public int Index {
			get { return m_iIndex; }
			set { m_iIndex = value; }
		}
	}
	
	
	/// <summary>
	/// Replaced on every UpdateData call, even with null. Update and all tap handlers read it, and
	/// Update does nothing while it is null.
	/// </summary>
	private CitizenListItemCellData m_pCellData;
	/// <summary>
	/// These three state groups are cached by UpdateData. NormalSet, WaitSet, SlotSet and the timer
	/// updates reach their buttons through them, so they are null until the first non-null data
	/// arrives.
	/// </summary>
	private GameObject m_pShowState;
	private GameObject m_pWaitState;
	private GameObject m_pSlotState;
	/// <summary>
	/// Written by SlotSet from the room's level data and read by OnClick, so taps on locked slots
	/// do nothing.
	/// </summary>
	private bool m_isSlotOpen;
	private int m_iPlusHappiness;
	
	/// <summary>
	/// Atlases set on the component. SlotSet pairs m_pItemAtlas with the "item_" sprites of
	/// material products, and m_pInvenAtlas with the "inven_" sprites of clothing, mask and pet
	/// products.
	/// </summary>
	public UIAtlas m_pInvenAtlas;
	public UIAtlas m_pItemAtlas;
	
	/// <summary>
	/// For slot rows this is the same object whose character SlotSet may have replaced.
	/// </summary>
	public CitizenListItemCellData GetCellData(){
		return m_pCellData;
	}
	
	/// <summary>
	/// Returns the character bound right now, which for slot rows is the occupant chosen by SlotSet
	/// and may be null.
	/// </summary>
	public CharacterManager.CharacterOwn GetCharacterOwn(){
		return m_pCellData.m_pCharacterOwn;
	}
	
	/// <summary>
	/// Redraws the row for new data. Rows are reused for different residents and list types, so
	/// every state group, equipment box, lock mark and highlight is hidden first, and each Set
	/// method switches on only what its type needs. Without this reset a row could keep another
	/// list's buttons.
	/// </summary>
	public override void UpdateData(IReuseCellData CellData){
		
		CitizenListItemCellData _Data = CellData as CitizenListItemCellData;
		m_pCellData = _Data;
		
		// Data that is null or of another type clears m_pCellData before this return. The old
		// visuals stay on screen, but Update stops refreshing them.
		if(_Data == null){
			return;	
		}
		
		m_pShowState = base.transform.Find("ShowState").gameObject;
		m_pWaitState = base.transform.Find("WaitState").gameObject;
		m_pSlotState = base.transform.Find("SlotState").gameObject;
		m_pShowState.SetActive(false);
		m_pWaitState.SetActive(false);
		m_pSlotState.SetActive(false);
		base.transform.Find("Mask").gameObject.SetActive(false);
		base.transform.Find("Suit").gameObject.SetActive(false);
		base.transform.Find("Bot").gameObject.SetActive(false);
		base.transform.Find("selected").gameObject.SetActive(false);
		
		base.transform.Find("LockState").gameObject.SetActive(false);

		// Order matters here: BaseSet fills the card before NormalSet adds the status parts, and
		// ItemSet runs after every branch so it sees any character that SlotSet has just rebound.
		if(m_pCellData.m_eListType == State.Normal || m_pCellData.m_eListType == State.SlotPlace || m_pCellData.m_eListType == State.Explore || m_pCellData.m_eListType == State.ExploreWait || m_pCellData.m_eListType == State.PvP){
			BaseSet();
			NormalSet();
			if(m_pCellData.m_eListType == State.Normal){
				LockSatetCheck();	
			}
			if(m_pCellData.m_eListType == State.PvP){
				PvPSet();	
			}
			
		}else if(m_pCellData.m_eListType == State.InComeWait){
			BaseSet();
			WaitSet();
		}else if(m_pCellData.m_eListType == State.SlotCreate || m_pCellData.m_eListType == State.SlotProduct || m_pCellData.m_eListType == State.SlotLive || m_pCellData.m_eListType == State.SlotGate){
			SlotSet();	
		}
		
		ItemSet();
	}
	
	/// <summary>
	/// Shows the lock mark for a locked character id. UpdateData has already hidden it, so unlocked
	/// rows stay unmarked.
	/// </summary>
	private void LockSatetCheck(){
		if(CharacterManager.GetInst().isLockCitizen(m_pCellData.m_pCharacterOwn.m_iId)){
			base.transform.Find("LockState").gameObject.SetActive(true);	
		}
	}
	
	/// <summary>
	/// Runs every frame. Health is recomputed from GetNowHp, which replaces the stored m_iHp that
	/// BaseSet showed, so the bar follows healing over time. The experience bar is rebuilt the same
	/// way as in BaseSet.
	/// </summary>
	private void Update(){
		if(m_pCellData != null){
			if(m_pCellData.m_pCharacterOwn != null){
				float iResNowHp = CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn);
				float iResMaxHp = CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn);
				base.transform.Find("Hp/Slider").GetComponent<UISlider>().value = (float)iResNowHp/(float)iResMaxHp;
				base.transform.Find("Hp/Label").GetComponent<UILabel>().text = ((int)iResNowHp).ToString() + " / " + ((int)iResMaxHp).ToString();
				
				// The experience bar shows progress inside the current level. The previous level's
				// m_iNextExp is the threshold at which this level began, or 0 when there is no
				// data for the previous level. Example: a previous threshold of 100, this level's
				// threshold of 250 and current experience of 175 give (175-100)/(250-100) = 0.5.
				int _iLvl = CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp());
				int _iBeforeExp;
				if(CharacterManager.GetInst().GetCitizenLevelData(_iLvl-1) != null){
					_iBeforeExp = CharacterManager.GetInst().GetCitizenLevelData(_iLvl-1).m_iNextExp;
				}else{
					_iBeforeExp = 0;
				}
				float _dRes = (float)(CharacterManager.GetInst().GetNowExp(m_pCellData.m_pCharacterOwn)-_iBeforeExp) / (float)(CharacterManager.GetInst().GetCitizenLevelData(_iLvl).m_iNextExp-_iBeforeExp);
				base.transform.Find("Exp/Slider").GetComponent<UISlider>().value = _dRes;
				
				// Production timers tick only after production has started. Before that,
				// Product/Item is hidden and there is no recipe to time.
				if(m_pCellData.m_eListType == State.SlotProduct){
					if(m_pCellData.m_pCharacterOwn.m_isSlotStart == true){
						ProductRoomSlotUpdate();
					}
				}else if(m_pCellData.m_eListType == State.SlotLive){
					LiveRoomSlotUpdate();
				}
				
			}
		}
	}
	
	/// <summary>
	/// Hides the paid heal button at full health; otherwise shows the ruby price and the time left.
	/// </summary>
	private void LiveRoomSlotUpdate(){
		if(CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn) == CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)){
			m_pSlotState.transform.Find("Live/RubyCureBtn").gameObject.SetActive(false);
		}else{
			m_pSlotState.transform.Find("Live/RubyCureBtn").gameObject.SetActive(true);
			
			// Full heal time is the missing stored health multiplied by HP_ONE_CURE_BY_SECOND, and
			// time already spent since m_iSlotStartTime is subtracted. The price is the number of
			// whole HP_CURE_ACCEL_SECOND blocks remaining, plus one, multiplied by
			// HP_CURE_ACCEL_RUBY. Example with constants 30, 600 and 5: 40 missing health gives
			// 1200 seconds; after 300 seconds, 900 remain; 900/600 = 1, plus 1 gives 2 blocks,
			// which is 10 rubies. The plus one means a partial block is charged, so 100 seconds
			// left still costs one block.
			int _iResTime = (CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)-m_pCellData.m_pCharacterOwn.m_iHp)*int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
			int _iRemainTime = _iResTime-(SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
			int _iRubyRes = (_iRemainTime/int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND"))+1)*int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY"));
			m_pSlotState.transform.Find("Live/RubyCureBtn/Label").GetComponent<UILabel>().text = _iRubyRes.ToString();
			
			m_pSlotState.transform.Find("Live/RubyCureBtn/RemainTime").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(_iRemainTime);
		}
	}	
	
	/// <summary>
	/// Does nothing when stored Rp is already at its maximum. Otherwise the gold cost is missing Rp
	/// times RP_CURE_BY_GOLD; for example, a maximum of 10, a current value of 6 and a constant of
	/// 50 cost 200 gold. With enough gold a confirm panel opens in state RpCureList; otherwise a
	/// market prompt opens with State=RpCureList in its parameters. The character is stored on the
	/// controller first, since neither panel is handed it directly.
	/// </summary>
	public void RpCureBtn(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		int _iResMax = CharacterManager.GetInst().GetMaxRp(_pController.m_pSelectCharacter);
		int _iResNow = _pController.m_pSelectCharacter.m_iRp;
		
		
		if(_iResMax > _iResNow){
			int _iResRespGold = (_iResMax - _iResNow)* int.Parse(GlobalManager.GetInst().GetConstValue("RP_CURE_BY_GOLD"));
		
			if(PlayerManager.GetInst().GetGold() >= _iResRespGold){
				_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RP_COIN_CURE",_iResRespGold.ToString()), UI_OkCancel.State.RpCureList, true, null);
			}else{
				ChemiJson.JsonObjectCollection _pParam = new ChemiJson.JsonObjectCollection();
				_pParam.Add(new ChemiJson.JsonStringValue("State","RpCureList"));
				_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, _pParam);
			}
		}
	}
	
	/// <summary>
	/// Highlights characters already in the controller's squad list, so a reused row reflects
	/// selections made while it was scrolled away.
	/// </summary>
	private void PvPSet(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		if(_pController.m_pSelectCharacterList.Contains(m_pCellData.m_pCharacterOwn)){
			base.transform.Find("selected").gameObject.SetActive(true);	
		}else{
			base.transform.Find("selected").gameObject.SetActive(false);	
		}
		
	}
	
	/// <summary>
	/// Draws the three equipment boxes. Each box is first reset to the plain frame and its default
	/// icon. Each equipped item of type 2, 3 or 4 then replaces the suit, mask or bot box: grade 2
	/// gives the rare frame, grade 3 the unique frame, and other grades keep the plain frame. When
	/// two items share a type, the later one in m_lEquipItem wins. With no character, as in an
	/// empty slot, the boxes stay hidden.
	/// </summary>
	private void ItemSet(){
		if(m_pCellData.m_pCharacterOwn != null){
			base.transform.Find("Mask").gameObject.SetActive(true);
			base.transform.Find("Suit").gameObject.SetActive(true);
			base.transform.Find("Bot").gameObject.SetActive(true);
			
			base.transform.Find("Suit").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
			base.transform.Find("Mask").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
			base.transform.Find("Bot").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
			base.transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_default_mask";
			base.transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_default_clothing";
			base.transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_default_bot";
			
			for(int i = 0; i < m_pCellData.m_pCharacterOwn.m_lEquipItem.Count; i++){
				ItemManager.ItemData _pData = ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId);
				
				if(_pData.m_iType == 2){
					if(_pData.m_iGrade == 2){
						base.transform.Find("Suit").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
					}else if(_pData.m_iGrade == 3){
						base.transform.Find("Suit").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
					}
					base.transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_" + _pData.m_strResName;
				}else if(_pData.m_iType == 3){
					if(_pData.m_iGrade == 2){
						base.transform.Find("Mask").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
					}else if(_pData.m_iGrade == 3){
						base.transform.Find("Mask").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
					}
					base.transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + _pData.m_strResName;
				}else if(_pData.m_iType == 4){
					if(_pData.m_iGrade == 2){
						base.transform.Find("Bot").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
					}else if(_pData.m_iGrade == 3){
						base.transform.Find("Bot").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
					}
					base.transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + _pData.m_strResName;
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the resident card: rarity frame, layered portrait, name, Rp, health, experience,
	/// level, job, happiness, face and the four ability bars. Each sprite and colour is either
	/// written outright or reset first, so a reused row does not keep the previous resident's look.
	/// </summary>
	private void BaseSet(){
		
		base.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_box_big";
		base.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		
		// Rare types 2 and 3 swap both the background and the portrait frame; any other value
		// keeps the plain sprites set just above.
		if(m_pCellData.m_pCharacterOwn.m_pData.m_iRareType == 2){
			base.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_box_big_rare";
			base.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
		}else if(m_pCellData.m_pCharacterOwn.m_pData.m_iRareType == 3){
			base.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_box_big_uniq";
			base.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
		}
		
		// Sex type 2 adds the "_w" suffix to body sprites and to suits that are not shared between
		// sexes; every other value uses the names without a suffix. Only skin colour ids 1 to 3
		// write a body sprite.
		string _strSexRes = "";
		if(m_pCellData.m_pCharacterOwn.m_pData.m_iSexType == 2){
			_strSexRes = "_w";	
		}
		
		if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 1){
			base.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian"+_strSexRes;
		}else if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 2){
			base.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian"+_strSexRes;
		}else if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 3){
			base.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african"+_strSexRes;
		}
		base.transform.Find("CitizenImg/Hair").gameObject.SetActive(false);
		// Hair id 0 means there is no hair layer. The layer is hidden first so a reused row does
		// not show a previous hairstyle.
		if(m_pCellData.m_pCharacterOwn.m_pData.m_iHairId != 0){
			base.transform.Find("CitizenImg/Hair").gameObject.SetActive(true);	
			base.transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_"+CharacterManager.GetInst().GetHairData(m_pCellData.m_pCharacterOwn.m_pData.m_iHairId).m_strCitizenResName;
		}
		
		// The suit and mask portrait layers start hidden and are shown only for equipped items of
		// type 2 and 3. A suit marked m_isSexSharing uses one sprite for both sexes, so its name
		// gets no suffix.
		base.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
		base.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
		for(int i = 0; i < m_pCellData.m_pCharacterOwn.m_lEquipItem.Count; i++){

			if(ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 2){
				base.transform.Find("CitizenImg/Suit").gameObject.SetActive(true);
				if(!ItemManager.GetInst().GetSuitItemDataByItemId(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing){
				base.transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName+_strSexRes;
				}else{
				base.transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
				}
			}else if(ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 3){
				base.transform.Find("CitizenImg/Mask").gameObject.SetActive(true);
				base.transform.Find("CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
			}
		}
		
		
		
		
		
		base.transform.Find("Name").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.m_pData.m_strName;
		
		// Rp comes from GetNowRp, but health comes from the stored m_iHp. Update overwrites the
		// health bar with GetNowHp on the next frame.
		base.transform.Find("Rp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowRp(m_pCellData.m_pCharacterOwn)/(float)CharacterManager.GetInst().GetMaxRp(m_pCellData.m_pCharacterOwn);
		base.transform.Find("Rp/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowRp(m_pCellData.m_pCharacterOwn) + " / " + CharacterManager.GetInst().GetMaxRp(m_pCellData.m_pCharacterOwn);
		base.transform.Find("Hp/Slider").GetComponent<UISlider>().value = (float)m_pCellData.m_pCharacterOwn.m_iHp/(float)CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn);
		base.transform.Find("Hp/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.m_iHp + " / " + CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn);
		
		// This is the same in-level experience fraction that Update computes.
		int _iLvl = CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp());
		int _iBeforeExp;
		if(CharacterManager.GetInst().GetCitizenLevelData(_iLvl-1) != null){
			_iBeforeExp = CharacterManager.GetInst().GetCitizenLevelData(_iLvl-1).m_iNextExp;
		}else{
			_iBeforeExp = 0;
		}
		float _dRes = (float)(CharacterManager.GetInst().GetNowExp(m_pCellData.m_pCharacterOwn)-_iBeforeExp) / (float)(CharacterManager.GetInst().GetCitizenLevelData(_iLvl).m_iNextExp-_iBeforeExp);
		base.transform.Find("Exp/Slider").GetComponent<UISlider>().value = _dRes;
		// A character at the maximum level shows "MAX" instead of a level number.
		if(CharacterManager.GetInst().IsMaxLevel(m_pCellData.m_pCharacterOwn.GetExp())){
			base.transform.Find("Level").GetComponent<UILabel>().text = "MAX";
		}else{
			base.transform.Find("Level").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp());
		}
		base.transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId);
		
		// The job and ability labels are reset to light grey before any highlighting, because the
		// code below only ever turns labels yellow.
		base.transform.Find("Job").GetComponent<UILabel>().color = new Color(0.94f,0.94f,0.94f);
		base.transform.Find("AbilityGrid/Con/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f,0.94f,0.94f);
		base.transform.Find("AbilityGrid/Dex/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f,0.94f,0.94f);
		base.transform.Find("AbilityGrid/Str/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f,0.94f,0.94f);
		base.transform.Find("AbilityGrid/Luck/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f,0.94f,0.94f);
		
		// When a resident is being chosen for a facility slot, the matching job and the label tied
		// to the room's related ability turn yellow. This reads the controller's m_pSelectRoom, so
		// that room must be set before such a list is drawn.
		if(m_pCellData.m_eListType == State.SlotPlace  || m_pCellData.m_eListType == State.SlotCreate){
			LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
			RoomManager.RoomsData _pRoomData = RoomManager.GetInst().GetRoomData(_pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId);
			if(_pRoomData.m_iType == RoomManager.ROOM_TYPE.FACILITIES){
				if(_pRoomData.m_iRelationJobId == m_pCellData.m_pCharacterOwn.m_pData.m_iJobId){
					base.transform.Find("Job").GetComponent<UILabel>().color = new Color(1f,0.92f,0f);
				}
				if(_pRoomData.m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.STR){
					base.transform.Find("AbilityGrid/Con/AbilityLabel").GetComponent<UILabel>().color = new Color(1f,0.92f,0f);
				}else if(_pRoomData.m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.DEX){
					base.transform.Find("AbilityGrid/Dex/AbilityLabel").GetComponent<UILabel>().color = new Color(1f,0.92f,0f);
				}else if(_pRoomData.m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.CON){
					base.transform.Find("AbilityGrid/Str/AbilityLabel").GetComponent<UILabel>().color = new Color(1f,0.92f,0f);
				}else if(_pRoomData.m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.LUCK){
					base.transform.Find("AbilityGrid/Luck/AbilityLabel").GetComponent<UILabel>().color = new Color(1f,0.92f,0f);
				}
			}
		}
		
		
		
		// The job icon reuses the facility icon set and is indexed by job id.
		base.transform.Find("CitizenImg/Job").gameObject.SetActive(true);
		base.transform.Find("CitizenImg/Job").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId;

		
		base.transform.Find("Happiness").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn) + "%";
		
		// Face mood: a pending desire (m_iDesireId not 0) always shows the angry face. Otherwise,
		// happiness at or below SAD_HAPPINESS shows the sad face and anything higher shows the
		// happy face. Example with SAD_HAPPINESS at 30: 30% is sad and 31% is happy.
		if(m_pCellData.m_pCharacterOwn.m_iDesireId != 0){
			base.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName+"_angry";
		}else{
			if(CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))){
				base.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName+"_sad";
			}else{
				base.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName+"_happy";
			}
		}
		
		// The happiness icon uses the same threshold but ignores desires, so an angry face can sit
		// beside a smiling icon.
		if(CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))){
			base.transform.Find("Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
		}else{
			base.transform.Find("Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
		}
		
		// Each ability bar is the value divided by its configured maximum; for example, 12 against
		// a maximum of 20 fills 0.6. The labels print the maximum's constant text as it is stored.
		base.transform.Find("AbilityGrid/Con/Slider").GetComponent<UISlider>().value = (float)m_pCellData.m_pCharacterOwn.GetCon()/float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX"));
		base.transform.Find("AbilityGrid/Dex/Slider").GetComponent<UISlider>().value = (float)m_pCellData.m_pCharacterOwn.GetDex()/float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX"));
		base.transform.Find("AbilityGrid/Str/Slider").GetComponent<UISlider>().value = (float)m_pCellData.m_pCharacterOwn.GetStr()/float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX"));
		base.transform.Find("AbilityGrid/Luck/Slider").GetComponent<UISlider>().value = (float)m_pCellData.m_pCharacterOwn.GetLuck()/float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX"));
		
		base.transform.Find("AbilityGrid/Con/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetCon() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
		base.transform.Find("AbilityGrid/Dex/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetDex() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
		base.transform.Find("AbilityGrid/Str/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetStr() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
		base.transform.Find("AbilityGrid/Luck/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetLuck() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");
		
	}
	
	/// <summary>
	/// Only Normal lists offer removal. The Rp heal button appears only in PvP lists, and only when
	/// stored Rp is below the maximum.
	/// </summary>
	private void NormalSet(){
		m_pShowState.SetActive(true);
		
		if(m_pCellData.m_eListType != State.Normal){
			m_pShowState.transform.Find("RemoveBtn").gameObject.SetActive(false);
		}else{
			m_pShowState.transform.Find("RemoveBtn").gameObject.SetActive(true);
		}
		
		m_pShowState.transform.Find("RpCureBtn").gameObject.SetActive(false);
		if(m_pCellData.m_eListType == State.PvP){
			int _iResMax = CharacterManager.GetInst().GetMaxRp(m_pCellData.m_pCharacterOwn);
			int _iResNow = m_pCellData.m_pCharacterOwn.m_iRp;
			
			
			if(_iResMax > _iResNow){
				m_pShowState.transform.Find("RpCureBtn").gameObject.SetActive(true);
			}
		}
		
		// Without a room assignment, the resident shows the walking icon, or the residence icon if
		// it is in the explore wait list. With a room, the icon follows the room type, and
		// facilities use their m_iTypeKind number in the sprite name.
		m_pShowState.transform.Find("StateLabel").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowCharacterState(m_pCellData.m_pCharacterOwn);
		if(RoomManager.GetInst().GetIsCharacterFloorData(m_pCellData.m_pCharacterOwn.m_iId) == null){
			bool _isRes = true;
			for(int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++){
				if(PlayerManager.GetInst().m_lExploreWaitList[i].m_iId == m_pCellData.m_pCharacterOwn.m_iId){
					_isRes = false;	
				}
			}
			
			if(_isRes){
				m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_walk";
			}else{
				m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_residence";
			}
		}else{
			// Looks up the character's floor again to get its room id, then loads the room data to
			// read its type.
			RoomManager.RoomsData _pData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pCellData.m_pCharacterOwn.m_iId).m_iShelterRoomId);
			if(_pData.m_iType == RoomManager.ROOM_TYPE.BASIC){
				m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_room";
			}else if(_pData.m_iType == RoomManager.ROOM_TYPE.FACILITIES){
				m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + _pData.m_iTypeKind;
			}else if(_pData.m_iType == RoomManager.ROOM_TYPE.BUNKER){
				m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_bunkergate";
			}else if(_pData.m_iType == RoomManager.ROOM_TYPE.WORKSHOP){
				m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_workshop";
			}
			
		}
	}
	
	private void WaitSet(){
		m_pWaitState.SetActive(true);	
	}
	
	/// <summary>
	/// Draws a room work slot. It first decides whether this slot is open at the room's current
	/// level. It then binds the occupant and shows one of three faces: locked, empty with a prompt,
	/// or occupied with the create, product or live controls. An occupied gate slot shows only the
	/// card and the cancel button.
	/// </summary>
	private void SlotSet(){
		m_pSlotState.SetActive(true);
		m_isSlotOpen = false;
		
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		RoomManager.RoomFloorData _pSelectFloorData = _pController.m_pSelectRoom.m_pFloorData;
		// Finds the level entry that matches the room's level and looks for this slot number in
		// its m_aSlot. Example: if level 2 lists slots 1 and 2, slot 3 stays locked. The inner
		// break stops at the first match, and the outer break stops after the matching level
		// whether or not the slot was found. If no level matches, the slot stays locked.
		for(int i = 0; i < RoomManager.GetInst().GetRoomLevelData(_pSelectFloorData.m_iShelterRoomId).Count; i++){
			if(RoomManager.GetInst().GetRoomLevelData(_pSelectFloorData.m_iShelterRoomId)[i].m_iLevel == _pSelectFloorData.m_iLevel){
				for(int j = 0; j < RoomManager.GetInst().GetRoomLevelData(_pSelectFloorData.m_iShelterRoomId)[i].m_aSlot.Length; j++){
					if(m_pCellData.m_pSlotData.m_iSlot == RoomManager.GetInst().GetRoomLevelData(_pSelectFloorData.m_iShelterRoomId)[i].m_aSlot[j]){
						m_isSlotOpen = true;	
						break;	
					}
				}
				break;
			}
		}
		
		// All sub-groups are hidden so that only the one chosen below is visible on a reused row.
		m_pSlotState.transform.Find("Create").gameObject.SetActive(false);
		m_pSlotState.transform.Find("Product").gameObject.SetActive(false);
		m_pSlotState.transform.Find("Live").gameObject.SetActive(false);
		m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(false);
		m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(false);
		m_pSlotState.transform.Find("CancelBtn").gameObject.SetActive(false);
		
		if(m_isSlotOpen){
			
			// The occupant is read from the floor's m_dWorkSlotList and written into the shared
			// cell data. Update, ItemSet and the tap handlers then work with that character, or
			// with null for an empty slot.
			if(_pSelectFloorData.m_dWorkSlotList.ContainsKey(m_pCellData.m_pSlotData.m_iSlot)){
				m_pCellData.m_pCharacterOwn = _pSelectFloorData.m_dWorkSlotList[m_pCellData.m_pSlotData.m_iSlot];
			}else{
				m_pCellData.m_pCharacterOwn = null;
			}

			
			
			if(m_pCellData.m_pCharacterOwn != null){
				m_pSlotState.transform.Find("CancelBtn").gameObject.SetActive(true);
				BaseSet();
				if(m_pCellData.m_eListType == State.SlotCreate){
					m_pSlotState.transform.Find("Create").gameObject.SetActive(true);
					// The predicted gold bonus is the sum of three parts: an ability amount chosen
					// by the room's related ability, a happiness amount, and the level's
					// m_iPlusCreateGold. Example: 5 + 3 + 2 shows "+10". A room whose ability type
					// matches none of the branches contributes 0 for the ability part.
					int _iAbilityGold = 0;
					if(RoomManager.GetInst().GetRoomData(_pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.STR){
						_iAbilityGold = CharacterManager.GetInst().GetConData(m_pCellData.m_pCharacterOwn.GetCon()).m_iPlusCreateGold;
					}else if(RoomManager.GetInst().GetRoomData(_pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.DEX){
					 	_iAbilityGold = CharacterManager.GetInst().GetDexData(m_pCellData.m_pCharacterOwn.GetDex()).m_iPlusCreateGold;
					}else if(RoomManager.GetInst().GetRoomData(_pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.CON){
						_iAbilityGold = CharacterManager.GetInst().GetStrData(m_pCellData.m_pCharacterOwn.GetStr()).m_iPlusCreateGold;
					}else if(RoomManager.GetInst().GetRoomData(_pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == PlayerManager.ABILITY_TYPE.LUCK){
						_iAbilityGold = CharacterManager.GetInst().GetLuckData(m_pCellData.m_pCharacterOwn.GetLuck()).m_iPlusCreateGold;
					}
					
					int _iHappinessGold = CharacterManager.GetInst().GetCreateGoldByHappinessRate(CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn));
					int _iLevelGold = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp())).m_iPlusCreateGold;
					m_pSlotState.transform.Find("Create/GoldBtn/Label").GetComponent<UILabel>().text = "+" + (_iAbilityGold + _iHappinessGold + _iLevelGold);
				}else if(m_pCellData.m_eListType == State.SlotProduct){
					m_pSlotState.transform.Find("Product").gameObject.SetActive(true);
					
					m_pSlotState.transform.Find("Product/Item").gameObject.SetActive(false);
					m_pSlotState.transform.Find("Product/SelectBtn").gameObject.SetActive(false);
					// A started production shows the product icon and the live timer. Otherwise
					// the recipe select button appears, with the "New" badge when the NewRecipe
					// player preference is 1.
					if(m_pCellData.m_pCharacterOwn.m_isSlotStart == true){
						m_pSlotState.transform.Find("Product/Item").gameObject.SetActive(true);
					
						ItemManager.ItemRecipeData _pRecipeData = ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId);
						ItemManager.ItemData _pProductData = ItemManager.GetInst().GetItemData(_pRecipeData.m_iProductItemId);
						
						m_pSlotState.transform.Find("Product/Item/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARACTER_STATE_PRODUCT_ITEM");
						
						string _strSpriteName = "";
						// Material products use the item atlas with the "item_" prefix; clothing,
						// mask and pet products use the inventory atlas with their own prefixes.
						// Any other type leaves the sprite name empty.
						if(_pProductData.m_iType == (int)ItemManager.ItemType.MATERIAL){
							m_pSlotState.transform.Find("Product/Item/Item/Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
							_strSpriteName = "item_" + _pProductData.m_strResName;
						}else{
							m_pSlotState.transform.Find("Product/Item/Item/Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
							if(_pProductData.m_iType == (int)ItemManager.ItemType.CLOTHING){
								_strSpriteName = "inven_" + _pProductData.m_strResName;
							}else if(_pProductData.m_iType == (int)ItemManager.ItemType.MASK){
								_strSpriteName = "inven_mask_" + _pProductData.m_strResName;
							}else if(_pProductData.m_iType == (int)ItemManager.ItemType.PET){
								_strSpriteName = "inven_pet_" + _pProductData.m_strResName;
							}
						}
						
						m_pSlotState.transform.Find("Product/Item/Item/Img").GetComponent<UISprite>().spriteName = _strSpriteName;
						// Called once here so the timer is correct on the first frame, before
						// Update takes over.
						ProductRoomSlotUpdate();
					}else{
						m_pSlotState.transform.Find("Product/SelectBtn").gameObject.SetActive(true);
						if(PlayerPrefs.GetInt("NewRecipe", 0) == 1){
							m_pSlotState.transform.Find("Product/SelectBtn/New").gameObject.SetActive(true);
						}else{
							m_pSlotState.transform.Find("Product/SelectBtn/New").gameObject.SetActive(false);
						}
					}
					
				}else if(m_pCellData.m_eListType == State.SlotLive){
					m_pSlotState.transform.Find("Live").gameObject.SetActive(true);
					LiveRoomSlotUpdate();
				}
			}else{
				// An open slot with no occupant shows a prompt text chosen by list type.
				m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(true);
				if(m_pCellData.m_eListType == State.SlotLive){
					m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LIVE_EMPTY_SLOT");
				}else if(m_pCellData.m_eListType == State.SlotGate){
					m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GATE_EMPTY_SLOT");
				}else if(m_pCellData.m_eListType == State.SlotCreate){
					m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CREATE_EMPTY_SLOT");
				}else if(m_pCellData.m_eListType == State.SlotProduct){
					m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PRODUCT_EMPTY_SLOT");
				}
			}
			
		}else{
			m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Chooses between the complete button and the paid speed-up button by comparing the time since
	/// m_iSlotStartTime with the recipe's m_iNeedTime. When production is done, the slider is 0 and
	/// the label shows the COMPLETE text.
	/// </summary>
	public void ProductRoomSlotUpdate(){
		ItemManager.ItemRecipeData _pRecipeData = ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId);
		m_pSlotState.transform.Find("Product/Item/RubyProductBtn").gameObject.SetActive(false);
		m_pSlotState.transform.Find("Product/Item/CompleteProductBtn").gameObject.SetActive(false);
		if(SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime >= _pRecipeData.m_iNeedTime){
			
			m_pSlotState.transform.Find("Product/Item/CompleteProductBtn").gameObject.SetActive(true);	
			m_pSlotState.transform.Find("Product/Item/RemainTime/Slider").GetComponent<UISlider>().value = 0;
			m_pSlotState.transform.Find("Product/Item/RemainTime/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("COMPLETE");
		}else{
			
			m_pSlotState.transform.Find("Product/Item/RubyProductBtn").gameObject.SetActive(true);
			
			// The slider shows the fraction of time remaining and empties as production runs. The
			// ruby price is the number of whole PRODUCT_ITEM_ACCEL_SECOND blocks remaining, plus
			// one, multiplied by PRODUCT_ITEM_ACCEL_RUBY. Example with constants 600 and 3: a need
			// of 3600 with 1000 elapsed leaves 2600, which gives a slider of about 0.72 and
			// (4+1)*3 = 15 rubies.
			int _iResTime = _pRecipeData.m_iNeedTime - (SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
			int _iRubyRes = ((_iResTime/int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_SECOND")))+1)*int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_RUBY"));
			m_pSlotState.transform.Find("Product/Item/RubyProductBtn/RubyCount").GetComponent<UILabel>().text = _iRubyRes.ToString();
			
			m_pSlotState.transform.Find("Product/Item/RemainTime/Slider").GetComponent<UISlider>().value = (float)_iResTime/(float)_pRecipeData.m_iNeedTime;
			m_pSlotState.transform.Find("Product/Item/RemainTime/Label").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(_iResTime);
		}
	}
	
	/// <summary>
	/// Inventory space is checked first: the current item count must be below the capacity of the
	/// current inventory level, or a lack-of-inventory panel opens instead. The price is recomputed
	/// with the same formula as the displayed one, so it matches the moment of the tap. The confirm
	/// panel receives the price and the product item's localised name.
	/// </summary>
	public void RubyProduct(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		if(InventoryManager.GetInst().GetNowItemCount() < InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount){
			int _iResTime = ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId).m_iNeedTime-(SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
			int _iRubyRes = ((_iResTime/int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_SECOND")))+1)*int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_RUBY"));
			
			if(PlayerManager.GetInst().GetRuby() >= _iRubyRes){
				_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("PRODUCT_ITEM_ACCEL",_iRubyRes.ToString(), LanguageManager.GetInst().GetText("ITEM_" + ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId).m_iProductItemId))  ,UI_OkCancel.State.AccelProductItem, true, null);
			}else{
				_pController.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);	
			}
		}else{
			_pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("LACK_INVENTORY"), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3", UI_ImgOkCanel.State.LackInventory);
		}
	}
	
	/// <summary>
	/// Sends the product request only when the inventory has a free place. A full inventory gets
	/// the same warning as the paid speed-up.
	/// </summary>
	public void ProductComplete(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		if(InventoryManager.GetInst().GetNowItemCount() < InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount){
			_pController.m_pLobbyWebRequest.ProductItem(false, m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId);
		}else{
			_pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("LACK_INVENTORY"), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3", UI_ImgOkCanel.State.LackInventory);
		}
	}
	
	/// <summary>
	/// Non-production slots are left at once through RoomSlotExit. Production slots go through
	/// SlotProductCancel, which asks for confirmation only when production has started.
	/// </summary>
	public void SlotCancel(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		if(m_pCellData.m_eListType != State.SlotProduct){
			_pController.m_pLobbyWebRequest.RoomSlotExit(false, false);
		}else{
			SlotProductCancel();	
		}
	}
	
	private void SlotProductCancel(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		
		if(m_pCellData.m_pCharacterOwn.m_isSlotStart){
			_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("PRODUCT_ITEM_CANCEL"), UI_OkCancel.State.ProductCancel, true, null);
		}else{
			_pController.m_pLobbyWebRequest.RoomSlotExit(false, false);
		}
	}
	
	/// <summary>
	/// Stores this row's character as the selection, closes the room panel and opens the recipe
	/// list.
	/// </summary>
	public void SelectItemRecipe(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
	
		_pController.CloseRoomPanel();
		_pController.OpenItemRecipeList(true);
	}	
	
	/// <summary>
	/// Refuses removal unless more than one resident in the player's list has grade 2, and also
	/// refuses locked residents. Only then is the character selected and the kick confirmation
	/// opened with isListKick=true. Example: with exactly one grade 2 resident, the minimum message
	/// shows even if the tapped resident has a different grade.
	/// </summary>
	public void RemoveCharacter(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		
		int _Count = 0;
		for(int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++){
			if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2){
				_Count++;	
			}
		}
		
		if(_Count > 1){
			if(CharacterManager.GetInst().isLockCitizen(m_pCellData.m_pCharacterOwn.m_iId) == false){
				_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
				
				
				ChemiJson.JsonObjectCollection _pParam = new ChemiJson.JsonObjectCollection();
				_pParam.Add(new ChemiJson.JsonBooleanValue("isListKick",true));
				
				_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), UI_OkCancel.State.CitizenKick, true, _pParam);
			}else{
				_pController.OpenOkPanel(LanguageManager.GetInst().GetText("LOCK_CHARACTER"), UI_Ok.State.Normal);
			}
		}else{
			_pController.OpenOkPanel(LanguageManager.GetInst().GetText("CITIZEN_MINIMUM"), UI_Ok.State.Normal);
		}	
	} 
	
	/// <summary>
	/// Unlike RemoveCharacter, a waiting arrival is offered for removal without any count or lock
	/// check, under the WaitCitizenKick panel state.
	/// </summary>
	public void RemoveWaitCharacter(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		ChemiJson.JsonObjectCollection _pParam = new ChemiJson.JsonObjectCollection();
		_pParam.Add(new ChemiJson.JsonBooleanValue("isListKick",true));
		
		_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), UI_OkCancel.State.WaitCitizenKick, true, _pParam);	
	}
	
	/// <summary>
	/// Recomputes the same heal price as LiveRoomSlotUpdate at the time of the tap and opens the
	/// confirmation only if the player holds that many rubies.
	/// </summary>
	public void RubyHpCure(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		
		
		int _iResTime = (CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)-m_pCellData.m_pCharacterOwn.m_iHp)*int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
		int _iRemainTime = _iResTime-(SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
		int _iRubyRes = (_iRemainTime/int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND"))+1)*int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY"));
		
		if(PlayerManager.GetInst().GetRuby() >= _iRubyRes){
			_pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_HP_ACCEL_CURE",_iRubyRes.ToString(), m_pCellData.m_pCharacterOwn.m_pData.m_strName), UI_OkCancel.State.CitizenHpAccelCure, true, null);
		}else{
			_pController.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);		
		}
	}
	
	/// <summary>
	/// During the tutorial, the tap only advances the tutorial step and sends no request. Otherwise
	/// the resident is moved inside only when the shelter maximum is strictly greater than the
	/// number already inside; for example, a maximum of 10 with 10 inside shows the capacity
	/// warning.
	/// </summary>
	public void InComeRoom(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		if(TutorialManager.Instance.isEnable == true){
            TutorialManager.Instance.NextStep();
        }else{
			if(RoomManager.GetInst().GetCitizenMaxCount() > CharacterManager.GetInst().GetNowCharacterCount((int)CharacterManager.STATE.IN)){
				_pController.m_pLobbyWebRequest.CitizenConvertInside(m_pCellData.m_pCharacterOwn.m_iId);
			}else{
				_pController.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_2_MAIN"), LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_2_WARNING"), "lobby_1_caution_2", UI_ImgOk.State.Normal);
			}
		}
	}	
	
	/// <summary>
	/// Every tap first stores this row's character as the controller's selection and then acts
	/// according to the list type.
	/// </summary>
	private void OnClick(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		_pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
		
		// Slot rows react only when the slot is open. If it has no occupant, the slot is stored,
		// the room panel is closed and the resident list opens in the matching mode so someone can
		// be picked. Taps on occupied open slots only play the sound.
		if(m_pCellData.m_eListType == State.SlotCreate || m_pCellData.m_eListType == State.SlotLive || m_pCellData.m_eListType == State.SlotProduct || m_pCellData.m_eListType == State.SlotGate){
			if(m_isSlotOpen){
				SoundManager.Instance.PlayShot("uw_button");
				if(_pController.m_pSelectRoom.m_pFloorData.m_dWorkSlotList.ContainsKey(m_pCellData.m_pSlotData.m_iSlot) == false){
					_pController.m_pSelectSlot = m_pCellData.m_pSlotData;
					_pController.CloseRoomPanel();
					
					if(m_pCellData.m_eListType == State.SlotCreate){
						_pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Create, true);
					}else if(m_pCellData.m_eListType == State.SlotLive){
						_pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Live, true);
					}else if(m_pCellData.m_eListType == State.SlotProduct){
						_pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Product, true);
					}else if(m_pCellData.m_eListType == State.SlotGate){
						_pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Gate, true);
					}
				}
			}
		}else if(m_pCellData.m_eListType == State.Normal){
			// Residents in the explore wait list open the explore result list instead of the info
			// panel.
			if(PlayerManager.GetInst().m_lExploreWaitList.Contains(m_pCellData.m_pCharacterOwn)){
				_pController.m_pCitizenListPanel.SetActive(false);
				_pController.OpenExploreFindListPanel(true,LobbyScene_ExploreReturnPanel.PanelState.ListSelect);
			}else{
				_pController.m_pCitizenListPanel.SetActive(false);
				_pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ListSelect);	
			}
		}else if(m_pCellData.m_eListType == State.InComeWait){
		}else if(m_pCellData.m_eListType == State.SlotPlace){
			// Placement sends the slot entry request straight away, using the character just
			// selected.
			_pController.m_pLobbyWebRequest.RoomSlotEntry(true);
		}else if(m_pCellData.m_eListType == State.Explore){
			SoundManager.Instance.PlayShot("uw_button");
			// Exploring needs at least half of maximum health, and the halving is integer
			// division: a maximum of 75 needs 37 health. The tutorial advances after either
			// outcome.
			if(CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn) >= CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)/2){
				_pController.m_pCitizenListPanel.SetActive(false);
				_pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ExploreSelect);
			}else{
				_pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_1_MAIN"), LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_1_WARNING"), "lobby_1_caution_1", UI_ImgOkCanel.State.ExploreLackHp);
			}
			
			if(TutorialManager.Instance.isEnable == true){
            	TutorialManager.Instance.NextStep();	
			}
		}else if(m_pCellData.m_eListType == State.ExploreWait){
			_pController.m_pCitizenListPanel.SetActive(false);
			_pController.OpenExploreFindListPanel(true,LobbyScene_ExploreReturnPanel.PanelState.ListSelect);
			if(TutorialManager.Instance.isEnable == true){
            	TutorialManager.Instance.NextStep();	
			}
		}else if(m_pCellData.m_eListType == State.PvP){
			SoundManager.Instance.PlayShot("uw_button");
			
			
			// Toggles squad membership. A selected character is removed; an unselected one is
			// added only while fewer than 5 are selected. The highlight is then set from the list,
			// so a tap on a sixth character leaves it unhighlighted.
			if(_pController.m_pSelectCharacterList.Contains(m_pCellData.m_pCharacterOwn)){
				_pController.m_pSelectCharacterList.Remove(m_pCellData.m_pCharacterOwn);	
			}else{
				if(_pController.m_pSelectCharacterList.Count < 5){
					_pController.m_pSelectCharacterList.Add(m_pCellData.m_pCharacterOwn);	
				}
			}
			base.transform.Find("selected").gameObject.SetActive(_pController.m_pSelectCharacterList.Contains(m_pCellData.m_pCharacterOwn));
		}			
	}
	
	/// <summary>
	/// Opens the gold breakdown on the room panel for this row's character.
	/// </summary>
	public void OpenGoldProductInfo(){
		LobbyScene_Controller _pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		
		_pController.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().OpenProductGoldInfo(m_pCellData.m_pCharacterOwn);
	}
	
	/// <summary>
	/// Returns the current data's list type; UpdateData must already have run with non-null data.
	/// </summary>
	public State GetCotentType(){
		return m_pCellData.m_eListType;	
	}
}
