/*
 * Drives one row of a lobby item list. Init stores the owned item, the list mode and a slot type,
 * finds the scene controller and hides the optional children. BaseSet then fills in the frame,
 * icon, name, count and stat text. Equip rows get an "Up" marker when the item beats what the
 * selected character wears, and other rows start with their sell counter closed. SellCountOpen and
 * SellCountClose show or hide the price and the counter, while BundleItemCountUp and
 * BundleItemCountDown cycle m_iSellCount and ask the parent panel to recompute its totals. OnClick
 * and DecomposeItem only open confirmation panels through the scene controller, which acts on
 * m_pSelectItem or the attached JSON afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChemiJson;

public class LobbyScene_ItemListContent : MonoBehaviour
{
	/// <summary>
	/// Set by Init. Every lookup in this class goes through its m_iId, and its m_iCount is the
	/// upper bound of the sell counter.
	/// </summary>
	[HideInInspector]
	public ItemManager.Item m_pItemOwn;
	/// <summary>
	/// BaseSet picks the icon atlas by item type: m_pItemAtlas for types 1 and 5, m_pLobbyAtlas for
	/// type 6, and m_pInvenAtlas for all other types.
	/// </summary>
	public UIAtlas m_pInvenAtlas;
	public UIAtlas m_pItemAtlas;
    public UIAtlas m_pLobbyAtlas;

    /// <summary>
    /// Looked up by Init from the object named "SceneController", so every other method assumes
    /// Init has already run.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene;

    /// <summary>
    /// List mode of the row. Only Equip reacts to clicks, and only Return and Inventory have their
    /// own branch when the sell counter opens or closes.
    /// </summary>
    public enum State
    {
        Equip, Return, Inventory, Fuel, Decompose
    }
    /// <summary>
    /// Equipment slot passed to Init (default 0). Only OnClick uses it, to ask the selected
    /// character what is worn in that slot.
    /// </summary>
    private int m_iItemType;
	/// <summary>
	/// Number of this item picked for a bundle sale. The up/down methods keep it between 0 and
	/// m_pItemOwn.m_iCount, and the open methods reset it to 0.
	/// </summary>
	private int m_iSellCount = 0;

    private State m_eListState = State.Equip;

    private bool m_isSellCountOpen = false;

    /// <summary>
    /// The fields are assigned before BaseSet and EquipSet run because both read m_pItemOwn, and
    /// EquipSet also reads m_pLobbyScene.
    /// </summary>
    public void Init(ItemManager.Item itemOwn, State listState, int itemType = 0)
	{
		this.m_pItemOwn = itemOwn;
        this.m_iItemType = itemType;

        this.m_eListState = listState;

        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        // Optional children start hidden so each mode only turns on what it needs; SellCountClose
        // may turn DecomposeBtn back on for inventory equipment.
        transform.Find("DecomposeBtn").gameObject.SetActive(false);
        transform.Find("SellCount").gameObject.SetActive(false);
        transform.Find("Up").gameObject.SetActive(false);

        BaseSet();
        if(m_eListState == State.Equip)
        {
            EquipSet();
            // Equip rows never show a price, so these stay hidden no matter what BaseSet left.
            transform.Find("Gold").gameObject.SetActive(false);     // 몇 골드
            transform.Find("Sprite").gameObject.SetActive(false);
        }
        else
        {
            // Non-Equip rows start with the counter closed; for Inventory rows this also decides
            // whether the decompose button shows.
            SellCountClose();
        }
        
    }

    /// <summary>
    /// Only types 2, 3 and 4 are compared; any other type leaves isBest false and no marker. An
    /// empty slot always counts as an upgrade.
    /// </summary>
    private void EquipSet()
    {
        bool isBest = false;

        // < 구매한 아이템 장착 후 비교하는 로직 >
        // 슈트, 마스크, 펫 만 적용됨.
        // 슈트, 마스크 : 강화수치기준으로 비교
        // 펫 : 공격력과 초당 공격 횟수를 곱한 수치를 장착중인 펫과 비교.

        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
        switch (itemData.m_iType)
        {
            case 2:   // 슈트
                if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2) != null)
                {
                    ItemManager.ItemData nowEquipItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2);

                    // The comparison is strictly greater, so a suit with the same RP bonus as the
                    // worn one (5 vs 5) gets no marker.
                    if (ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId).m_iPlusRp > ItemManager.GetInst().GetSuitItemDataByItemId(nowEquipItemData.m_iId).m_iPlusRp)
                    {
                        isBest = true;
                    }
                    
                }
                else
                {
                    isBest = true;
                }

                break;
            case 3:   // 마스크
                if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3) != null)
                {
                    ItemManager.ItemData nowEquipItemData =
                            m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3);

                    if (ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId).m_iPlusRp >
                        ItemManager.GetInst().GetMaskItemDataByItemId(nowEquipItemData.m_iId).m_iPlusRp)
                    {
                        isBest = true;
                    }
                }
                else
                {
                    isBest = true;
                }
                break;
            case 4:   // 펫
                if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4) != null)
                {
                    ItemManager.ItemData nowEquipItemData =
                            m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4);
                    // Damage per second is computed as (1 / delay) * damage. For example, 10
                    // damage with a 0.5 delay gives 20, which beats 12 damage with a 1.0 delay
                    // (12), so the Up marker shows.
                    float shopDPS = 1f / ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId).m_fAttackDelay
                                    * ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId).m_iAttackDamage;
                    float haveDPS = 1f / ItemManager.GetInst().GetBotItemDataByItemId(nowEquipItemData.m_iId).m_fAttackDelay
                                    * ItemManager.GetInst().GetBotItemDataByItemId(nowEquipItemData.m_iId).m_iAttackDamage;

                    if (shopDPS > haveDPS)
                    {
                        isBest = true;
                    }
                    
                }
                else
                {
                    isBest = true;
                }
                break;
        }

        if (isBest)
        {
            transform.Find("Up").gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// The frame and profile box first get the plain sprites; grades 2 and 3 then swap in their
    /// variants, and every other grade keeps the plain look.
    /// </summary>
    private void BaseSet()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);

        transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small";
        transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
       
        if (itemData.m_iGrade == 2)     // 레어
        {
            transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
            transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if (itemData.m_iGrade == 3) // 유니크
        {
            transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
            transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // The display name comes from the language table under the key "ITEM_" plus the item id,
        // wrapped in brackets.
        transform.Find("Name").GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId) + " ]";
        transform.Find("Count").GetComponent<UILabel>().text = "X " + m_pItemOwn.m_iCount;

        transform.Find("Gold").gameObject.SetActive(false);
        transform.Find("Sprite").gameObject.SetActive(false);
        // The Pillage child is visible only for items whose m_isPillage flag is false.
        if (itemData.m_isPillage)
        {
            transform.Find("Pillage").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Pillage").gameObject.SetActive(true);
        }

        transform.Find("ItemImg").gameObject.SetActive(true);
        // The atlas is assigned before the sprite name below, so that name is looked up in the
        // matching atlas.
        if (itemData.m_iType == 1 || itemData.m_iType == 5)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
        }
        else if(itemData.m_iType == 6)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
        }
        else
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
        }
        

        // Each type gets its own sprite name prefix; a type outside 1 to 6 keeps the profile box's
        // previous sprite name.
        if (itemData.m_iType == 1)  // 소비
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 2)  // 슈트
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 3)  // 마스크
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 4)  // 펫
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 5)  // 재료
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
        }
        else if (itemData.m_iType == 6)
        {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
        }
        AbilitySet();
    }

    // 아이템 능력치
    private void AbilitySet()
    {
        // Collects label and value pairs, adding only stats that are non-zero. Suit and mask rows
        // use fixed keys such as "Rp", while pet rows use localized labels, which must differ from
        // one another because Dictionary.Add throws on a duplicate key.
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
        Dictionary<string, string> mValue = new Dictionary<string, string>();

        switch (itemData.m_iType)
        {
            case 2:
                ItemManager.ItemSuitData suitData = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);

                if (suitData.m_iPlusRp != 0)
                    mValue.Add("Rp", suitData.m_iPlusRp.ToString());
                if (suitData.m_iCon != 0)
                    mValue.Add("Con", suitData.m_iCon.ToString());
                if (suitData.m_iDex != 0)
                    mValue.Add("Dex", suitData.m_iDex.ToString());
                if (suitData.m_iStr != 0)
                    mValue.Add("Str", suitData.m_iStr.ToString());
                if (suitData.m_iLuck != 0)
                    mValue.Add("Luck", suitData.m_iLuck.ToString());
                if (suitData.m_iPlusSpeed != 0)
                    mValue.Add("Speed", suitData.m_iPlusSpeed.ToString());
                break;
            case 3:
                ItemManager.ItemMaskData maskData = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);

                if (maskData.m_iPlusRp != 0)
                    mValue.Add("Rp", maskData.m_iPlusRp.ToString());
                if (maskData.m_iCon != 0)
                    mValue.Add("Con", maskData.m_iCon.ToString());
                if (maskData.m_iDex != 0)
                    mValue.Add("Dex", maskData.m_iDex.ToString());
                if (maskData.m_iStr != 0)
                    mValue.Add("Str", maskData.m_iStr.ToString());
                if (maskData.m_iLuck != 0)
                    mValue.Add("Luck", maskData.m_iLuck.ToString());
                if (maskData.m_iPlusSpeed != 0)
                    mValue.Add("Speed", maskData.m_iPlusSpeed.ToString());
                break;
            case 4:
                ItemManager.ItemBotData botData = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);
                
                if(botData.m_iAttackDamage != 0)
                    mValue.Add(LanguageManager.GetInst().GetText("ATTACK_DAMAGE"), botData.m_iAttackDamage.ToString());

                if(botData.m_fAttackDelay != 0)
                    mValue.Add(LanguageManager.GetInst().GetText("ATTACK_DELAY"), botData.m_fAttackDelay.ToString());

                if(botData.m_fDetectRagne != 0)
                    mValue.Add(LanguageManager.GetInst().GetText("DETECT_RANGE"), botData.m_fDetectRagne.ToString());

                // Pet attack traits come from the pet's missile: move type 2 or 3 gives one of two
                // mutually exclusive traits, and explosion or knockback is added when its value is
                // above 0.
                MissileManager.MissileData missileData = MissileManager.GetInst().GetMissileData(botData.m_iMissileId);
                
                List<string> lstAttackType = new List<string>();
                if (missileData.m_iMoveType == 2)
                {
                    lstAttackType.Add(LanguageManager.GetInst().GetText("MISSILE_PASS"));
                }
                else if (missileData.m_iMoveType == 3)
                {
                    lstAttackType.Add(LanguageManager.GetInst().GetText("MISSILE_GUIDED"));
                }
                if (missileData.m_fExplosionRange > 0)
                {
                    lstAttackType.Add(LanguageManager.GetInst().GetText("MISSILE_EXPLOSION"));
                }
                if (missileData.m_fKnockbackPower > 0)
                {
                    lstAttackType.Add(LanguageManager.GetInst().GetText("MISSILE_KNOCKBACK"));
                }
                if (lstAttackType.Count != 0)
                {
                    string strAttackType = string.Empty;
                    // A "/" goes only between entries, so a guided missile with an explosion reads
                    // as the two texts joined by a single slash, with no trailing slash.
                    for (int i = 0; i < lstAttackType.Count; i++)
                    {
                        strAttackType += lstAttackType[i];
                        if (i < lstAttackType.Count - 1)
                        {
                            strAttackType += "/";
                        }
                    }
                    mValue.Add(LanguageManager.GetInst().GetText("MISSILE_FEATURE_FEATURE"), strAttackType);
                }
                break;
        }

        // 아이템 칸 최대 3개, 최대 6개의 특성 표기를 위해 3개의 특성을 2줄로 표현하여 3칸에 6개의 특성도 표현 할 수 있도록 함.
        int i1 = 1;
        // Splits the entries into two label columns: the first three go to column 1 and the rest
        // to column 2, one per line, and each value is prefixed with ": ". With five entries,
        // column 1 is "A\nB\nC" and column 2 is "D\nE"; the column 2 order follows the
        // dictionary's enumeration.
        string dictionaryName = String.Empty;
        string dictionaryValue = String.Empty;
        string dictionaryName2 = String.Empty;
        string dictionaryValue2 = String.Empty;
        foreach (string key in mValue.Keys)
        {
            if (i1 <= 3)
            {
                dictionaryName += key;
                dictionaryValue = dictionaryValue + ": " + mValue[key];
                // The i1 != 3 check stops a trailing newline after the third entry even when more
                // entries follow, because those entries start column 2.
                if (mValue.Count > i1 && i1 != 3)
                {
                    dictionaryName += "\n";
                    dictionaryValue += "\n";
                }
            }
            else
            {
                dictionaryName2 += key;
                dictionaryValue2 = dictionaryValue2 + ": " + mValue[key];
                // A newline is added only while entries remain, so the last entry of column 2 ends
                // without one.
                if (mValue.Count > i1)
                {
                    dictionaryName2 += "\n";
                    dictionaryValue2 += "\n";
                }
            }
            i1++;
        }
        // All four labels are written every time, so an item with no non-zero stats clears any
        // text the row showed before.
        transform.Find("AbilityName1").GetComponent<UILabel>().text = dictionaryName;
        transform.Find("AbilityValue1").GetComponent<UILabel>().text = dictionaryValue;

        transform.Find("AbilityName2").GetComponent<UILabel>().text = dictionaryName2;
        transform.Find("AbilityValue2").GetComponent<UILabel>().text = dictionaryValue2;
    }
    
	private void OnClick()	// 클릭시에 장착 확인창 보여주기
	{
        // Only Equip rows react. The selected item is stored on the scene controller before a
        // panel opens, so the EquipItem confirmation can read it later.
        if (m_eListState == State.Equip)
        {
            SoundManager.Instance.PlayShot("uw_button");
            m_pLobbyScene.m_pSelectItem = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
            string itemName = LanguageManager.GetInst().GetText("ITEM_" + m_pItemOwn.m_iId);
            // 해당 부위에 이미 장착된 아이템이 있을 경우
            if (m_pLobbyScene.m_pSelectCharacter.isEquipItem(m_iItemType))
            {
                string equipItemName = LanguageManager.GetInst().GetText("ITEM_" + m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iId);
                // Clicking the item already worn in this slot shows an OK-only notice; a different
                // item asks to swap, naming both the old and the new item.
                if (m_pLobbyScene.m_pSelectItem.m_iId == m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iId)
                {
                    m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("ALLREADY_SAME_EQUIP_ITEM"), UI_Ok.State.Normal);
                }
                else
                {
                    m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CHANGE_ITEM", equipItemName, itemName), UI_OkCancel.State.EquipItem, true, null);
                }
            }
            else
            {
                // With the slot empty, the prompt names the selected character and the item
                // instead of a swap.
                string name = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;
                m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("EQUIP_ITEM", name, itemName), UI_OkCancel.State.EquipItem, true, null);
            }
        }
	}

    public void DecomposeItem()
    {
        // Only a current item count above the capacity of the current inventory level triggers the
        // shortage notice. With 30 items and 30 slots, decomposing still proceeds.
        int guid = InventoryManager.GetInst().GetNowItemCount();
        int slot = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount;
        if (guid > slot)
        {
            m_pLobbyScene.m_pFeedBackPanel.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_INVENTORY"),
                UI_Ok.State.Normal);
        }
        else
        {
            // The item id travels as JSON with the DecomposeItem confirmation, so the panel knows
            // which item to decompose once confirmed.
            JsonObjectCollection jsondata = new JsonObjectCollection(); 
            jsondata.Add(new JsonNumericValue("id", m_pItemOwn.m_iId));
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("DECOMPOSE_ITEM",
                LanguageManager.GetInst().GetText("ITEM_" + m_pItemOwn.m_iId)), UI_OkCancel.State.DecomposeItem, true, jsondata);
        }
    }

    // 판매 숫자를 리턴해줘서 어떤 아이템을 팔지 말지 정하기 위해 사용되어짐.
    public int GetSellCount()
    {
        return m_iSellCount;
    }

    /// <summary>
    /// The gold price shows only for items with m_isSell. While the counter is open the Pillage
    /// child is hidden; SellCountClose shows it again for non-pillage items.
    /// </summary>
    public void SellCountOpen()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
        
        if (itemData.m_isSell)
        {
            transform.Find("Sprite").gameObject.SetActive(true);
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";

            transform.Find("Gold").gameObject.SetActive(true);
            // The price is read from the grade table keyed by type, grade and grade level. It is a
            // per-item value and is not multiplied by the owned count.
            int sellGold = ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellGold;
            transform.Find("Gold").GetComponent<UILabel>().text = sellGold.ToString();
        }

        if(!itemData.m_isPillage)
        {
            transform.Find("Pillage").gameObject.SetActive(false);
        }

        // Only Return and Inventory rows open a counter here; the other modes just get the price
        // display.
        if (m_eListState == State.Return)
        {
            SellReturnCountOpen();
        }
        else if (m_eListState == State.Inventory)
        {
            SellInventoryCountOpen();
        }
    }

    /// <summary>
    /// Mirrors SellCountOpen: it hides the price, shows the Pillage child again for non-pillage
    /// items, then closes the mode-specific counter.
    /// </summary>
    public void SellCountClose()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
        
        transform.Find("Gold").gameObject.SetActive(false);
        transform.Find("Sprite").gameObject.SetActive(false);
        if (!itemData.m_isPillage)
        {
            transform.Find("Pillage").gameObject.SetActive(true);
        }

        if (m_eListState == State.Return)
        {
            SellReturnCountClose();
        }
        else if (m_eListState == State.Inventory)
        {
            SellInventoryCountClose();
        }
    }

    /// <summary>
    /// A non-zero count turns the number yellow with a dark outline, and zero keeps it near-white,
    /// so chosen rows stand out.
    /// </summary>
    private void SellCountColorUpdate()
    {
        if (m_iSellCount != 0)
        {
            transform.Find("SellCount").Find("Count").GetComponent<UILabel>().color = new Color(1f, 0.92f, 0f);
            transform.Find("SellCount").Find("Count").GetComponent<UILabel>().effectColor = new Color(0.15f, 0.15f, 0f);
        }
        else
        {
            transform.Find("SellCount").Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
            transform.Find("SellCount").Find("Count").GetComponent<UILabel>().effectColor = new Color(0.06f, 0.06f, 0.06f);
        }
    }

    /// <summary>
    /// Counts wrap around. With 3 owned, stepping up from 3 gives 4, which exceeds the count and
    /// resets to 0. After the label refreshes, the parent panel is asked to recompute its bundle
    /// total.
    /// </summary>
    public void BundleItemCountUp()
    {
        m_iSellCount++;
        // With m_iCount at 0, every step up lands back on 0.
        if (m_pItemOwn.m_iCount < m_iSellCount)
        {
            m_iSellCount = 0;
        }

        SellCountColorUpdate();
        transform.Find("SellCount").Find("Count").GetComponent<UILabel>().text = m_iSellCount.ToString();

        if (m_eListState == State.Return)
        {
            m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().UpdateBundleSellGold();
        }
        else if (m_eListState == State.Inventory)
        {
            m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdateBundleTotal();
        }
        
    }

    /// <summary>
    /// Counts wrap the other way. Stepping down from 0 gives -1, which jumps to the owned count (3
    /// when 3 are owned), so a single press selects everything.
    /// </summary>
    public void BundleItemCountDown()
    {
        m_iSellCount--;
        if (0 > m_iSellCount)
        {
            m_iSellCount = m_pItemOwn.m_iCount;
        }

        SellCountColorUpdate();
        transform.Find("SellCount").Find("Count").GetComponent<UILabel>().text = m_iSellCount.ToString();

        if (m_eListState == State.Return)
        {
            m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().UpdateBundleSellGold();
        }
        else if (m_eListState == State.Inventory)
        {
            m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdateBundleTotal();
        }
    }

    /// <summary>
    /// Return rows get a counter only for sellable items. For any other item SellCount stays hidden
    /// and m_iSellCount keeps its value.
    /// </summary>
    public void SellReturnCountOpen()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
        
        if (itemData.m_isSell)
        {
            m_iSellCount = 0;
            transform.Find("SellCount").gameObject.SetActive(true);
            SellCountColorUpdate();
            transform.Find("SellCount").Find("Count").GetComponent<UILabel>().text = m_iSellCount.ToString();
        } 
    }

    public void SellReturnCountClose()
    {
        transform.Find("SellCount").gameObject.SetActive(false);
    }

    /// <summary>
    /// Inventory rows always open the counter, even for items without m_isSell. The decompose
    /// button is hidden while the counter is open.
    /// </summary>
    public void SellInventoryCountOpen()
    {
        m_iSellCount = 0;
        transform.Find("DecomposeBtn").gameObject.SetActive(false);
        transform.Find("SellCount").gameObject.SetActive(true);
        SellCountColorUpdate();
        transform.Find("SellCount").Find("Count").GetComponent<UILabel>().text = m_iSellCount.ToString();
    }

    /// <summary>
    /// After closing, the decompose button comes back only for suits, masks and pets (types 2, 3
    /// and 4).
    /// </summary>
    public void SellInventoryCountClose()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);
        if(itemData.m_iType == 2 || itemData.m_iType == 3 || itemData.m_iType == 4)
        {
            transform.Find("DecomposeBtn").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("DecomposeBtn").gameObject.SetActive(false);
        }
        
        transform.Find("SellCount").gameObject.SetActive(false);
    }

    /// <summary>
    /// Fuel variant of opening the counter: it reuses the Gold label and Sprite icon to show the
    /// item's fuel value instead of gold, and opens the counter without checking m_isSell.
    /// SellCountOpen does not dispatch here, so a caller must invoke it directly.
    /// </summary>
    public void FuelInventoryCountOpen()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemOwn.m_iId);

        transform.Find("Sprite").gameObject.SetActive(true);
        transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_fuel";

        transform.Find("Gold").gameObject.SetActive(true);
        int sellFuel =
            ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellFuel;
        transform.Find("Gold").GetComponent<UILabel>().text = sellFuel.ToString();

        // As in SellCountOpen, the Pillage child is hidden while the counter is open for
        // non-pillage items.
        if(!itemData.m_isPillage)
        {
            transform.Find("Pillage").gameObject.SetActive(false);
        }
        
        m_iSellCount = 0;
        transform.Find("DecomposeBtn").gameObject.SetActive(false);
        transform.Find("SellCount").gameObject.SetActive(true);
        SellCountColorUpdate();
        transform.Find("SellCount").Find("Count").GetComponent<UILabel>().text = m_iSellCount.ToString();
    }
}
