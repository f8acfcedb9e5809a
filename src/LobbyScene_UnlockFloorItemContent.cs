/*
 * Shows one item requirement for unlocking a floor: the owned count against the required count,
 * tinted green when met and red otherwise, together with the item's icon and grade frame.
 */
using UnityEngine;

public class LobbyScene_UnlockFloorItemContent : MonoBehaviour {

	public UIAtlas m_pItemAtlas;
	public UIAtlas m_pInvenAtlas;

	/// <summary>
	/// The owned count comes from the first inventory entry whose id matches, or 0 when none does;
	/// 3 owned of 5 required shows "3/5" in red.
	/// </summary>
	public void Init( RoomManager.FloorUnlockCondition unlockCondition ){
		int ownItemCount = 0;
		for(int i =0;i<InventoryManager.GetInst().m_lItemInventory.Count;i++){
			if( InventoryManager.GetInst().m_lItemInventory[i].m_iId==unlockCondition.m_iRefId ){
				ownItemCount = InventoryManager.GetInst().m_lItemInventory[i].m_iCount;
				break;
			}
		}
		string countString = ownItemCount.ToString()+"/"+unlockCondition.m_iRef;
		
		if( ownItemCount>=unlockCondition.m_iRef ){
			transform.Find("Count").GetComponent<UILabel>().color = new Color(0f,1f,0f);
		}else{
			transform.Find("Count").GetComponent<UILabel>().color = new Color(1f,0f,0f);
		}
		transform.Find("Count").GetComponent<UILabel>().text = countString;

		// The frame starts as the plain box and switches for grade 2 or 3. Item type 1 uses the
		// item atlas with the item_ prefix; other types use the inventory atlas, with inven_,
		// inven_mask_ or inven_pet_ for types 2 to 4.
		ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(unlockCondition.m_iRefId);
		GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		if( itemData.m_iGrade==2 ) {
			GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
		}else if(itemData.m_iGrade==3){
			GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
		}

		if( itemData.m_iType==1 ) transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pItemAtlas;
			else transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pInvenAtlas;
		
		if( itemData.m_iType==1 ) transform.Find("Sprite").GetComponent<UISprite>().spriteName = "item_"+itemData.m_strResName;
		else if(itemData.m_iType==2) transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_"+itemData.m_strResName;
			else if(itemData.m_iType==3) transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_mask_"+itemData.m_strResName;
			else if(itemData.m_iType==4) transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_pet_"+itemData.m_strResName;
	}
}
