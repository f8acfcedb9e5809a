/*
 * Shows the first queued newly learned recipe: the product item's name, a grade-coloured frame, a
 * type-specific icon and its non-zero stats. The entry is then dequeued. ClosePanel calls
 * OpenPanel again until the queue is empty, so each learned recipe is shown once in order.
 * OpenPanel requires at least one queued entry.
 */
using UnityEngine;

public class LobbyScene_ItemRecipeGetPanel : MonoBehaviour {

	private LobbyScene_Controller		m_pLobbyScene;

	public void OpenPanel() {
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		gameObject.SetActive(true);

		ItemManager.ItemData		itemData = ItemManager.GetInst().GetItemData(ItemManager.GetInst().m_lNewItemRecipeDataList[0].m_iProductItemId);

		transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("ITEM_RECIPE_GET", LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId));
		// The frame is reset to the plain box first, so a previous rare or unique frame does not
		// carry over. Only Rare and Unique override it.
		transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		if(itemData.m_iGrade == (int)ItemManager.Grade.Rare) {
			transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
		}
		else if(itemData.m_iGrade == (int)ItemManager.Grade.Unique) {
			transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
		}

		// Materials use the item atlas with an "item_" prefix. Clothing, masks and pets use the
		// inventory atlas with their own prefixes.
		if(itemData.m_iType == (int)ItemManager.ItemType.MATERIAL) {
			transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pLobbyScene.m_pItemAtlas;
			transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
		}
		else {
			transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pLobbyScene.m_pInvenAtlas;
			if(itemData.m_iType == (int)ItemManager.ItemType.CLOTHING) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
			}
			else if(itemData.m_iType == (int)ItemManager.ItemType.MASK) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
			}
			else if(itemData.m_iType == (int)ItemManager.ItemType.PET) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
			}
		}


		// Two parallel labels are built line by line, stat names on the left and ": value" on the
		// right, so each row lines up. Only non-zero stats are added. For example, Con 3, Luck 0
		// and Str 2 give "Con\nStr\n" and ": 3\n: 2\n".
		string					leftAbilityText = string.Empty;
		string					rightAbilityText = string.Empty;


		if(itemData.m_iType == (int)ItemManager.ItemType.CLOTHING) {
			ItemManager.ItemSuitData	itemSuitData = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);
			if(itemSuitData.m_iCon != 0) {
				leftAbilityText += "Con\n";
				rightAbilityText += ": " + itemSuitData.m_iCon + "\n";
			}

			if(itemSuitData.m_iDex != 0) {
				leftAbilityText += "Dex\n";
				rightAbilityText += ": " + itemSuitData.m_iDex + "\n";
			}

			if(itemSuitData.m_iStr != 0) {
				leftAbilityText += "Str\n";
				rightAbilityText += ": " + itemSuitData.m_iStr + "\n";
			}

			if(itemSuitData.m_iLuck != 0) {
				leftAbilityText += "Luck\n";
				rightAbilityText += ": " + itemSuitData.m_iLuck + "\n";
			}

			if(itemSuitData.m_iPlusSpeed != 0) {
				leftAbilityText += "Speed\n";
				rightAbilityText += ": " + itemSuitData.m_iPlusSpeed + "\n";
			}

			if(itemSuitData.m_iPlusRp != 0) {
				leftAbilityText += "Rp\n";
				rightAbilityText += ": " + itemSuitData.m_iPlusRp + "\n";
			}
		}
		else if(itemData.m_iType == (int)ItemManager.ItemType.MASK) {
			ItemManager.ItemMaskData	itemMaskData = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);
			if(itemMaskData.m_iCon != 0) {
				leftAbilityText += "Con\n";
				rightAbilityText += ": " + itemMaskData.m_iCon + "\n";
			}
			
			if(itemMaskData.m_iDex != 0) {
				leftAbilityText += "Dex\n";
				rightAbilityText += ": " + itemMaskData.m_iDex + "\n";
			}
			
			if(itemMaskData.m_iStr != 0) {
				leftAbilityText += "Str\n";
				rightAbilityText += ": " + itemMaskData.m_iStr + "\n";
			}
			
			if(itemMaskData.m_iLuck != 0) {
				leftAbilityText += "Luck\n";
				rightAbilityText += ": " + itemMaskData.m_iLuck + "\n";
			}
			
			if(itemMaskData.m_iPlusSpeed != 0) {
				leftAbilityText += "Speed\n";
				rightAbilityText += ": " + itemMaskData.m_iPlusSpeed + "\n";
			}
			
			if(itemMaskData.m_iPlusRp != 0) {
				leftAbilityText += "Rp\n";
				rightAbilityText += ": " + itemMaskData.m_iPlusRp + "\n";
			}
		}
		else if(itemData.m_iType == (int)ItemManager.ItemType.PET) {
			// Pet stats use localized names. The delay and range are floats, so they print in
			// their float form.
			ItemManager.ItemBotData		itemBotData = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);
			if(itemBotData.m_iAttackDamage != 0) {
				leftAbilityText += LanguageManager.GetInst().GetText("ATTACK_DAMAGE") + "\n";
				rightAbilityText += ": " + itemBotData.m_iAttackDamage + "\n";
			}
			
			if(itemBotData.m_fAttackDelay != 0) {
				leftAbilityText += LanguageManager.GetInst().GetText("ATTACK_DELAY") + "\n";
				rightAbilityText += ": " + itemBotData.m_fAttackDelay + "\n";
			}
			
			if(itemBotData.m_fDetectRagne != 0) {
				leftAbilityText += LanguageManager.GetInst().GetText("DETECT_RANGE") + "\n";
				rightAbilityText += ": " + itemBotData.m_fDetectRagne + "\n";
			}
		}

		transform.Find("AbilityName").GetComponent<UILabel>().text = leftAbilityText;
		transform.Find("AbilityValue").GetComponent<UILabel>().text = rightAbilityText;

		// The entry is removed only after it has been displayed, which advances the queue for the
		// next ClosePanel.
		ItemManager.GetInst().m_lNewItemRecipeDataList.RemoveAt(0);
	}

	/// <summary>
	/// Each close shows the next queued recipe. The backdrop and panel hide only when none remain.
	/// This relies on m_pLobbyScene having been set by OpenPanel.
	/// </summary>
	public void ClosePanel() {
		if(ItemManager.GetInst().m_lNewItemRecipeDataList.Count == 0) {
			m_pLobbyScene.m_pBlackBG.SetActive(false);
			gameObject.SetActive(false);
		}
		else {
			OpenPanel();
		}
	}
}
