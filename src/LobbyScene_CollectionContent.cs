/*
 * Fills one collection card for an item, a named citizen or a monster, chosen by the type passed
 * to Init. Init stores the reference id, resets the card frame and hides all three child sets,
 * then calls one filler. That filler shows its own set and reads the id from ItemManager,
 * CharacterManager or MonsterManager. Each filler first picks frame and profile-box sprites from
 * the grade or rare type. It then shows stats and art for a collected or killed entry, or a
 * category placeholder plus the Lock child for one that is not. The fillers rely on the set fields
 * that Init assigns, so Init must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_CollectionContent : MonoBehaviour
{
    //Collection List Data
    private int m_iRefId;

    //Set
    GameObject m_pItemSet;
    /// <summary>
    /// Child roots found by name in Init. Only the one that matches the card type is left active.
    /// </summary>
    GameObject m_pNamedCitizenSet;
    GameObject m_pMonsterSet;

    /// <summary>
    /// Atlases assigned in the inspector. The fillers switch image sprites between the lobby atlas
    /// for locked placeholders and the item, inventory or thumbnail atlases for unlocked art.
    /// </summary>
    public UIAtlas m_pLobbyAtlas;
    public UIAtlas m_pCharacterThumbnailAtlas;
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;
    public UIAtlas m_pMonsterThumbnilaAtlas;


    /// <summary>
    /// Type 1 builds an item card, 2 a named citizen and 3 a monster. Any other value leaves all
    /// three sets hidden and the Lock child as it was. The id is looked up in the matching manager
    /// with no check.
    /// </summary>
    public void Init(int type, int id)
    {
        m_iRefId = id;

        // Resetting to the plain frame first stops a reused card from keeping a rare or unique
        // frame from an earlier entry. The fillers override it only for grades 2 and 3.
        GetComponent<UISprite>().spriteName = "lobby_content_box_small";

        m_pItemSet = transform.Find("Item").gameObject;
        m_pNamedCitizenSet = transform.Find("NamedCitizen").gameObject;
        m_pMonsterSet = transform.Find("Monster").gameObject;

        // Hiding every set here means only the set whose filler runs becomes visible.
        m_pItemSet.SetActive(false);
        m_pNamedCitizenSet.SetActive(false);
        m_pMonsterSet.SetActive(false);

        if(type == 1)
        {
            ItemSet();
        }
        else if(type == 2)
        {
            NamedCitizenSet();
        }
        else if(type == 3)
        {
            MonsterSet();
        }
    }

    /// <summary>
    /// Item card. Grade picks the frame and m_isCollect picks between stats with item art and a
    /// locked category icon. m_iType selects both the stat source and the sprite prefix.
    /// </summary>
    private void ItemSet()
    {
        m_pItemSet.SetActive(true);

        ItemManager.ItemData data = ItemManager.GetInst().GetItemData(m_iRefId);

        // The Pillage marker starts hidden and is shown only for collected items whose m_isPillage
        // is false.
        m_pItemSet.transform.Find("Pillage").gameObject.SetActive(false);

        // Default profile box. Grades 2 and 3 replace both it and the card frame, and every other
        // grade keeps the plain pair.
        m_pItemSet.transform.Find("ImgBack").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if(data.m_iGrade == 2)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";

            m_pItemSet.transform.Find("ImgBack").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(data.m_iGrade == 3)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";

            m_pItemSet.transform.Find("ImgBack").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }


        // Collected items show their localized name in brackets, a two-column stat list and their
        // own artwork, and the card-level Lock is hidden.
        if (data.m_isCollect)
        {
            if(!data.m_isPillage)
            {
                m_pItemSet.transform.Find("Pillage").gameObject.SetActive(true);
            }

            m_pItemSet.transform.Find("Name").gameObject.SetActive(true);

            m_pItemSet.transform.Find("Name").GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText("ITEM_" + data.m_iId) + " ]";

            // Maps stat labels to display strings. Only nonzero stats are added, so an item with
            // no bonuses leaves both columns empty. Dictionary.Add throws on a repeated key, so
            // all labels added for one item must differ.
            Dictionary<string, string> items = new Dictionary<string, string>();

            // Types 2 and 3 read the same six stats from the suit or mask table. Type 4 reads bot
            // combat values and missile features. Type 1 adds no stats.
            if(data.m_iType == 2)
            {
                ItemManager.ItemSuitData suitData = ItemManager.GetInst().GetSuitItemDataByItemId(data.m_iId);

                if(suitData.m_iPlusRp != 0)
                {
                    items.Add("Rp", suitData.m_iPlusRp.ToString());
                }
                if(suitData.m_iCon != 0)
                {
                    items.Add("Con", suitData.m_iCon.ToString());
                }
                if(suitData.m_iDex != 0)
                {
                    items.Add("Dex", suitData.m_iDex.ToString());
                }
                if(suitData.m_iStr != 0)
                {
                    items.Add("Str", suitData.m_iStr.ToString());
                }
                if(suitData.m_iLuck != 0)
                {
                    items.Add("Luck", suitData.m_iLuck.ToString());
                }
                if(suitData.m_iPlusSpeed != 0)
                {
                    items.Add("Speed", suitData.m_iPlusSpeed.ToString());
                }
            }
            else if(data.m_iType == 3)
            {
                ItemManager.ItemMaskData maskData = ItemManager.GetInst().GetMaskItemDataByItemId(data.m_iId);

                if(maskData.m_iPlusRp != 0)
                {
                    items.Add("Rp", maskData.m_iPlusRp.ToString());
                }
                if(maskData.m_iCon != 0)
                {
                    items.Add("Con", maskData.m_iCon.ToString());
                }
                if(maskData.m_iDex != 0)
                {
                    items.Add("Dex", maskData.m_iDex.ToString());
                }
                if(maskData.m_iStr != 0)
                {
                    items.Add("Str", maskData.m_iStr.ToString());
                }
                if(maskData.m_iLuck != 0)
                {
                    items.Add("Luck", maskData.m_iLuck.ToString());
                }
                if(maskData.m_iPlusSpeed != 0)
                {
                    items.Add("Speed", maskData.m_iPlusSpeed.ToString());
                }
            }
            else if(data.m_iType == 4)
            {
                ItemManager.ItemBotData botdaData = ItemManager.GetInst().GetBotItemDataByItemId(data.m_iId);

                // Bot stats use localized texts as keys, so the shown label is whatever the
                // language table returns for these ids.
                if(botdaData.m_iAttackDamage != 0)
                {
                    items.Add(LanguageManager.GetInst().GetText("ATTACK_DAMAGE"), botdaData.m_iAttackDamage.ToString());
                }
                if(botdaData.m_fAttackDelay != 0f)
                {
                    items.Add(LanguageManager.GetInst().GetText("ATTACK_DELAY"), botdaData.m_fAttackDelay.ToString());
                }
                if(botdaData.m_fDetectRagne != 0f)
                {
                    items.Add(LanguageManager.GetInst().GetText("DETECT_RANGE"), botdaData.m_fDetectRagne.ToString());
                }

                // The bot's missile decides the feature list. Move type 2 or 3 adds one movement
                // text, and a positive explosion range or knockback power each add one more.
                MissileManager.MissileData missileData = MissileManager.GetInst().GetMissileData(botdaData.m_iMissileId);

                List<string> feature = new List<string>();

                if(missileData.m_iMoveType == 2)
                {
                    feature.Add(LanguageManager.GetInst().GetText("MISSILE_PASS"));
                }
                else if(missileData.m_iMoveType == 3)
                {
                    feature.Add(LanguageManager.GetInst().GetText("MISSILE_GUIDED"));
                }

                if(missileData.m_fExplosionRange > 0f)
                {
                    feature.Add(LanguageManager.GetInst().GetText("MISSILE_EXPLOSION"));
                }

                if(missileData.m_fKnockbackPower > 0f)
                {
                    feature.Add(LanguageManager.GetInst().GetText("MISSILE_KNOCKBACK"));
                }

                // Features are joined with a slash between entries only: features A and B give
                // "A/B", and a single feature gives just its text.
                if(feature.Count != 0)
                {
                    string featureStr = string.Empty;

                    for(int i = 0; i < feature.Count; i++)
                    {
                        featureStr += feature[i];

                        if(i < feature.Count - 1)
                        {
                            featureStr += "/";
                        }
                    }

                    items.Add(LanguageManager.GetInst().GetText("MISSILE_FEATURE_FEATURE"), featureStr);
                }
            }

            // 1-based position of the entry being placed. It decides the column and whether a line
            // break follows.
            int count = 1;

            string nameLeftStr = string.Empty;
            string valueLeftStr = string.Empty;

            string nameRightStr = string.Empty;
            string valueRightStr = string.Empty;

            foreach (KeyValuePair<string, string> pair in items)
            {
                if(count <= 3)
                {
                    nameLeftStr += pair.Key;
                    valueLeftStr += ": " + pair.Value;

                    // count != 3 keeps a trailing newline off the third entry, which is the last
                    // one the left column takes.
                    if(items.Count > count && count != 3)
                    {
                        nameLeftStr += "\n";
                        valueLeftStr += "\n";
                    }
                }
                else
                {
                    nameRightStr += pair.Key;
                    valueRightStr += ": " + pair.Value;

                    if(items.Count > count)
                    {
                        nameRightStr += "\n";
                        valueRightStr += "\n";
                    }
                }

                ++count;
            }

            // Both columns are re-enabled even when empty, because the locked branch hides them on
            // a card that may be reused.
            m_pItemSet.transform.Find("AbilityName1").gameObject.SetActive(true);
            m_pItemSet.transform.Find("AbilityValue1").gameObject.SetActive(true);

            m_pItemSet.transform.Find("AbilityName2").gameObject.SetActive(true);
            m_pItemSet.transform.Find("AbilityValue2").gameObject.SetActive(true);

            m_pItemSet.transform.Find("AbilityName1").GetComponent<UILabel>().text = nameLeftStr;
            m_pItemSet.transform.Find("AbilityValue1").GetComponent<UILabel>().text = valueLeftStr;

            m_pItemSet.transform.Find("AbilityName2").GetComponent<UILabel>().text = nameRightStr;
            m_pItemSet.transform.Find("AbilityValue2").GetComponent<UILabel>().text = valueRightStr;

            // Lock sits on the card root and is shared by all three sets, so every filler sets it
            // explicitly.
            transform.Find("Lock").gameObject.SetActive(false);

            // Type 1 art comes from the item atlas with an "item_" prefix. Types 2 to 4 use the
            // inventory atlas with "inven_", "inven_mask_" or "inven_pet_" in front of
            // m_strResName.
            m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
            if(data.m_iType == 1)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;

                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "item_" + data.m_strResName;
            }
            else
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
                if(data.m_iType == 2)
                {
                    m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + data.m_strResName;
                }
                else if(data.m_iType == 3)
                {
                    m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + data.m_strResName;
                }
                else if(data.m_iType == 4)
                {
                    m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + data.m_strResName;
                }
            }
        }
        else
        {
            // Locked items hide the name and both stat columns and show Lock with a per-category
            // placeholder instead of the real art.
            m_pItemSet.transform.Find("Name").gameObject.SetActive(false);
            
            m_pItemSet.transform.Find("AbilityName1").gameObject.SetActive(false);
            m_pItemSet.transform.Find("AbilityValue1").gameObject.SetActive(false);

            m_pItemSet.transform.Find("AbilityName2").gameObject.SetActive(false);
            m_pItemSet.transform.Find("AbilityValue2").gameObject.SetActive(false);
            

            transform.Find("Lock").gameObject.SetActive(true);

            // Placeholders live in the lobby atlas. A type outside 1 to 4 keeps the atlas change
            // but leaves the previous sprite name.
            m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            if(data.m_iType == 1)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_material";
            }
            else if(data.m_iType == 2)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_clothing";
            }
            else if(data.m_iType == 3)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_mask";
            }
            else if(data.m_iType == 4)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_bot";
            }
        }

        // Resizes the image widget to its new sprite's native size, since item art and
        // placeholders differ in size.
        m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Named citizen card. A collected citizen is drawn from layered Body, Face, Hair, Suit and
    /// Mask sprites with name, job and four stat sliders. An uncollected one shows one placeholder
    /// through the Hair sprite.
    /// </summary>
    private void NamedCitizenSet()
    {
        m_pNamedCitizenSet.SetActive(true);

        CharacterManager.CitizenNamedData data = CharacterManager.GetInst().GetCitizenNamedData(m_iRefId);

        // Default profile box. Rare types 2 and 3 swap both it and the card frame.
        m_pNamedCitizenSet.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

        if(data.m_iRareType == 2)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";

            m_pNamedCitizenSet.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(data.m_iRareType == 3)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";

            m_pNamedCitizenSet.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        if (data.m_isCollect)
        {
            transform.Find("Lock").gameObject.SetActive(false);

            // Hair is pointed back to the thumbnail atlas because the locked branch switches it to
            // the lobby atlas for the placeholder. Without this, a reused card would look up hair
            // names in the wrong atlas.
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().atlas = m_pCharacterThumbnailAtlas;
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Face").gameObject.SetActive(true);

            // The face sprite name is "thumbnail_" plus the face's citizen resource name plus
            // "_happy".
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(data.m_iFaceId).m_strCitizenResName + "_happy";

            // Sex type 2 appends "_w" to body and non-shared suit sprite names. Any other value
            // uses the base names.
            string sex = string.Empty;

            if(data.m_iSexType == 2)
            {
                sex = "_w";
            }

            // Skin color ids 1 to 3 choose the body sprite. Any other id leaves Body with whatever
            // sprite it already had.
            if(data.m_iSkinColorId == 1)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + sex;
            }
            else if(data.m_iSkinColorId == 2)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + sex;
            }
            else if(data.m_iSkinColorId == 3)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + sex;
            }

            // Hair is hidden first and shown only for a nonzero hair id, so a citizen with id 0
            // has no hair layer.
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
            if(data.m_iHairId != 0)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);

                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(data.m_iHairId).m_strCitizenResName;
            }

            // Suit and Mask are hidden first, then shown only when the id is nonzero and the
            // item's type matches: 2 for suit, 3 for mask. An id that points to another item type
            // shows nothing.
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
            if (data.m_iSuitItemId != 0 && ItemManager.GetInst().GetItemData(data.m_iSuitItemId).m_iType == 2)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);

                // Suits not shared between sexes add the sex suffix. Shared suits use one sprite
                // for both.
                if(!ItemManager.GetInst().GetSuitItemDataByItemId(data.m_iSuitItemId).m_isSexSharing)
                {
                    m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(data.m_iSuitItemId).m_strResName + sex;
                }
                else
                {
                    m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(data.m_iSuitItemId).m_strResName;
                }
            } 
            if (data.m_iMaskItemId != 0 && ItemManager.GetInst().GetItemData(data.m_iMaskItemId).m_iType == 3)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);

                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(data.m_iMaskItemId).m_strResName;
            }

            m_pNamedCitizenSet.transform.Find("Name").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") + " : " + data.m_strName;
            m_pNamedCitizenSet.transform.Find("Job").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB") + " : " + LanguageManager.GetInst().GetText("JOB_" + data.m_iJobId);

            m_pNamedCitizenSet.transform.Find("AbilityGrid").gameObject.SetActive(true);

            // Each slider is the stat divided by its max, parsed from a string constant. With Con
            // 30 and a max of "100", the slider sits at 0.3 and the label reads "30/100".
            // float.Parse throws if the constant is not numeric.
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Con").Find("Slider").GetComponent<UISlider>().value = (float)data.m_iCon / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX"));
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Dex").Find("Slider").GetComponent<UISlider>().value = (float)data.m_iDex / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX"));
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Str").Find("Slider").GetComponent<UISlider>().value = (float)data.m_iStr / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX"));
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Luck").Find("Slider").GetComponent<UISlider>().value = (float)data.m_iLuck / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX"));

            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Con").Find("Label").GetComponent<UILabel>().text = data.m_iCon + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Dex").Find("Label").GetComponent<UILabel>().text = data.m_iDex + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Str").Find("Label").GetComponent<UILabel>().text = data.m_iStr + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Luck").Find("Label").GetComponent<UILabel>().text = data.m_iLuck + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");
        }
        else
        {
            // Locked citizens reuse the Hair sprite to show the lobby placeholder, and the other
            // layers, labels and grid are hidden.
            transform.Find("Lock").gameObject.SetActive(true);

            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "lobby_collection_citizen";
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Face").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("Name").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("Job").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("AbilityGrid").gameObject.SetActive(false);
        }

        // Resizes each layer to its sprite's native size, hidden layers included. Face is not
        // resized here.
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().MakePixelPerfect();
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().MakePixelPerfect();
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().MakePixelPerfect();
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Monster card. Grade picks the frame, and m_isKill decides between the localized name with
    /// thumbnail and a locked placeholder.
    /// </summary>
    private void MonsterSet()
    {
        m_pMonsterSet.SetActive(true);

        MonsterManager.MonsterData data = MonsterManager.GetInst().GetMonsterData(m_iRefId);

        m_pMonsterSet.transform.Find("MonsterImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if (data.m_iGrade == 2)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";

            m_pMonsterSet.transform.Find("MonsterImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if (data.m_iGrade == 3)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";

            m_pMonsterSet.transform.Find("MonsterImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }


        // Killed monsters show the localized name and the thumbnail from the monster thumbnail
        // atlas, and Lock is hidden.
        if (data.m_isKill)
        {
            m_pMonsterSet.transform.Find("Name").gameObject.SetActive(true);
            m_pMonsterSet.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MONSTER_" + data.m_iId);
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().atlas = m_pMonsterThumbnilaAtlas;
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().spriteName = "thumbnail_monster_" + MonsterManager.GetInst().GetMonsterData(m_iRefId).m_strThumbnailName;
            transform.Find("Lock").gameObject.SetActive(false);
        }
        else
        {
            // Unkilled monsters hide the name and show the lobby placeholder with Lock. Unlike the
            // other cards, no pixel-perfect resize follows.
            m_pMonsterSet.transform.Find("Name").gameObject.SetActive(false);
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_monster";

            transform.Find("Lock").gameObject.SetActive(true);
        }
    }
}
