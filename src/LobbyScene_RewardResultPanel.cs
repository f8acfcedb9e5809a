/*
 * Reveals queued rewards one tap at a time by reading and consuming the head of RewardManager's
 * m_lParseRewardDataList. OpenPanel skins the Spine box and shows how many rewards are queued.
 * Each tap goes through UpdateRewardResult, which plays an opening clip, takes and removes the
 * head entry, and schedules BoxOpen. BoxOpen then calls UpdatePanel to fill the content widgets
 * and credit currencies to PlayerManager. A touch flag, cleared on each tap and restored by
 * TouchDelay, keeps reveals from overlapping. A tap on an empty queue runs ClosePanel, which
 * detaches the panel from the scene controller, destroys it and resumes the screen chosen by the
 * stored PanelState.
 */
using UnityEngine;
using System.Collections;
using ChemiJson;

public class LobbyScene_RewardResultPanel : MonoBehaviour
{
	/// <summary>
	/// Records where the panel was opened from; ClosePanel reads it to decide which screen or step
	/// to resume after the panel is destroyed.
	/// </summary>
	public enum PanelState
	{
		Storage,
		ExploreReturnBox,
		LobbyRandomAdBox,
		LobbyMarket,
		PlayMarket,
		BossReward,
		InvasionReward,
        PvPRankReward
	};
	/// <summary>
	/// Set only by OpenPanel and read only by ClosePanel.
	/// </summary>
	private PanelState m_ePanelState;

	/// <summary>
	/// Only selects the Spine skin of the box in OpenPanel; it has no effect on which rewards are
	/// revealed.
	/// </summary>
	public enum BoxType
	{
		Starter1,
		Starter2,
		Normal,
		Rare,
		Uniq,
		Gold,
		Ruby,
		Default,
		AdBox
	};
	/// <summary>
	/// Set in OpenPanel and used there only to choose the skin.
	/// </summary>
	private BoxType m_eBoxType;

	/// <summary>
	/// Atlases swapped onto Item/Img per reward kind. The shop atlas serves coins, gems, fuel and
	/// passes, the lobby atlas serves boosts, the item atlas serves materials, and the inventory
	/// atlas serves other gear.
	/// </summary>
	public UIAtlas m_pShopAtlas;
	public UIAtlas m_pLobbyAtlas;
	public UIAtlas m_pInvenAtlas;
	public UIAtlas m_pItemAtlas;
	/// <summary>
	/// Root of the reveal widgets. UpdatePanel looks up its children by path (RewardBack,
	/// RewardTypeName, Name, Item/..., Character/...), so renaming a child in the prefab makes
	/// Transform.Find return null and the following GetComponent call throw.
	/// </summary>
	public GameObject m_pRewardContent;
    /// <summary>
    /// Must have a RemainCount child label; it shows how many queued rewards are still unopened.
    /// </summary>
    public GameObject m_pRemainReward;
    public UILabel m_pMessageLabel;
	public Spine.Unity.SkeletonAnimation m_pBoxAnim;

	/// <summary>
	/// True until the first tap, so the first reveal plays "open" and every later one plays
	/// "open_re".
	/// </summary>
	private bool m_isFirstOpen;
	/// <summary>
	/// The pending BoxOpen routine, kept so a new tap can stop it before scheduling another; at
	/// most one delayed reveal is pending.
	/// </summary>
	private IEnumerator m_cOpenCorutine;
	/// <summary>
	/// The entry taken from the queue head on the latest tap. UpdatePanel reads it after the delay,
	/// by which time the entry is already removed from the list, so this field is its only holder
	/// here.
	/// </summary>
	private RewardManager.RewardData m_pRewardData;
    /// <summary>
    /// Tap gate, true when a tap may be handled. UpdateRewardResult clears it and TouchDelay sets
    /// it back after the clip plus a margin.
    /// </summary>
    private bool m_isTouch;

	/// <summary>
	/// Must run before any tap. It activates the object, since coroutines cannot start on an
	/// inactive one, opens the tap gate, skins the box, hides the content until the first reveal
	/// and resets m_isFirstOpen. The queue should already be filled, because the count shown here
	/// is read once.
	/// </summary>
	public void OpenPanel( PanelState panelType ,BoxType boxType)
	{
		m_ePanelState = panelType;
		m_eBoxType = boxType;

		this.gameObject.SetActive( true );
        m_isTouch = true;

		// Each skin name must exist in the box's Spine skeleton data for SetSkin to find it.
		switch( m_eBoxType )
		{
		case BoxType.Starter1:
			{
                m_pBoxAnim.Skeleton.SetSkin( "starter1" );
			}
			break;
		case BoxType.Starter2:
			{
                m_pBoxAnim.Skeleton.SetSkin( "starter2" );
			}
			break;
		case BoxType.Normal:
			{
                m_pBoxAnim.Skeleton.SetSkin( "nomal" );
			}
			break;
		case BoxType.Rare:
			{
                m_pBoxAnim.Skeleton.SetSkin( "rare" );
			}
			break;
		case BoxType.Uniq:
			{
                m_pBoxAnim.Skeleton.SetSkin( "uniq" );
			}
			break;
		case BoxType.Gold:
			{
                m_pBoxAnim.Skeleton.SetSkin( "coin" );
			}
			break;
		case BoxType.Ruby:
			{
                m_pBoxAnim.Skeleton.SetSkin( "cube" );
			}
			break;
		case BoxType.Default:
			{
                m_pBoxAnim.Skeleton.SetSkin( "basic" );
			}
			break;
		case BoxType.AdBox:
			{
                m_pBoxAnim.Skeleton.SetSkin( "ad" );
			}
			break;
		}

		// Content stays hidden until BoxOpen has run UpdatePanel for the first reward.
		this.m_pRewardContent.SetActive( false );

        this.m_pMessageLabel.gameObject.SetActive( false );
        // Shows the full queue size, say 3, because nothing has been removed yet.
        // UpdateRewardResult later shows the size minus one before it removes the head.
        this.m_pRemainReward.transform.Find("RemainCount").GetComponent<UILabel>().text = RewardManager.GetInst().m_lParseRewardDataList.Count.ToString();
        this.m_pMessageLabel.gameObject.SetActive( true );
		this.m_pMessageLabel.text = LanguageManager.GetInst().GetText("REWARD_BOX_TOUCH");

		m_isFirstOpen = true;
	}

	/// <summary>
	/// Handles a tap and is ignored while the gate is closed. With an empty queue it closes the
	/// panel, so the tap after the last reveal is the one that leaves. Otherwise it takes the head
	/// entry, shows the count that will remain and plays the opening clip. It then schedules
	/// BoxOpen for when the clip ends, removes the head and reopens the gate a little later.
	/// </summary>
	public void UpdateRewardResult()
	{
        if( m_isTouch == false )
            return;

        m_isTouch = false;

		if( RewardManager.GetInst().m_lParseRewardDataList.Count == 0 ) // 모두 확인 했음
		{
            ClosePanel();
            return;
		}

		// Set to the length of whichever clip is played. Both BoxOpen's wait and TouchDelay's wait
		// derive from it.
		float fEnableTouchTime = 0.0f;
        SoundManager.Instance.PlayShot("boxopen");
        this.m_pRewardData = RewardManager.GetInst().m_lParseRewardDataList[0];
        // Count minus one is shown because RemoveAt runs further down. With 3 entries queued, the
        // label reads 2 after the first tap, 1 after the second and 0 after the third.
        m_pRemainReward.transform.Find("RemainCount").GetComponent<UILabel>().text = (RewardManager.GetInst().m_lParseRewardDataList.Count-1).ToString();
		if( m_isFirstOpen )
		{
		    m_isFirstOpen = false;
			m_pBoxAnim.AnimationState.SetAnimation(0, "open", false);

			// Stops a still-pending reveal so only one BoxOpen fires; two running routines would
			// each call UpdatePanel.
			if(m_cOpenCorutine != null)
			{
				StopCoroutine(m_cOpenCorutine);
				m_cOpenCorutine = null;
			}

			// Waiting for the clip length makes the reward pop up as the lid animation finishes.
			// FindAnimation must find a clip named "open" in the skeleton data before Duration can
			// be read.
			fEnableTouchTime = m_pBoxAnim.Skeleton.Data.FindAnimation("open").Duration;
			m_cOpenCorutine = BoxOpen(fEnableTouchTime);
			StartCoroutine(m_cOpenCorutine);
		}
		else
		{
			// Every reveal after the first plays "open_re". It uses the same stop-and-reschedule
			// steps, timed to that clip's length.
			m_pBoxAnim.AnimationState.SetAnimation(0, "open_re", false);

			if(m_cOpenCorutine != null)
			{
				StopCoroutine(m_cOpenCorutine);
				m_cOpenCorutine = null;
			}

			fEnableTouchTime = m_pBoxAnim.Skeleton.Data.FindAnimation("open_re").Duration;
			m_cOpenCorutine = BoxOpen(fEnableTouchTime);
			StartCoroutine(m_cOpenCorutine);
		}

        // Removal happens before BoxOpen resumes, since even a zero wait yields at least one
        // frame. UpdatePanel therefore sees the count after removal, and the last reward shows the
        // all-opened message.
        RewardManager.GetInst().m_lParseRewardDataList.RemoveAt(0);

        // BoxOpen and this routine start in the same frame, so the gate reopens 0.7 seconds after
        // the reward is revealed. For a 1.3 second clip, the reward appears at 1.3 seconds and
        // taps work again at 2.0 seconds.
        StartCoroutine(TouchDelay(fEnableTouchTime + 0.2f + 0.5f));
	}

	/// <summary>
	/// Waits out the opening clip and switches the box to the looping idle clip. It then collapses
	/// the content to zero scale, so the TweenScale started in UpdatePanel grows it from nothing,
	/// and fills the content. Destroying the panel stops this routine along with it.
	/// </summary>
	public IEnumerator BoxOpen(float delay)
	{
		yield return new WaitForSeconds(delay);

		// Looping is true here, so the idle clip keeps playing until the next tap replaces it on
		// track 0.
		this.m_pBoxAnim.AnimationState.SetAnimation(0, "open_idle", true);
		m_pRewardContent.transform.localScale = new Vector3( 0.0f , 0.0f , 0.0f );
        UpdatePanel();
	}

	/// <summary>
	/// Fills the reveal widgets from m_pRewardData. It first hides every optional child, then each
	/// reward type turns on only what it needs, so widgets from the previous reveal never linger.
	/// Currency types also credit the player here, once per reveal. Finally it sizes the icon and
	/// plays the scale tween.
	/// </summary>
	public void UpdatePanel()
	{
		// The head was already removed, so zero here means the shown reward was the last one. The
		// message then reports that everything is opened, and the next tap closes the panel.
		if( RewardManager.GetInst().m_lParseRewardDataList.Count == 0 )
		{
			m_pMessageLabel.text = LanguageManager.GetInst().GetText("REWARD_BOX_ALL_TOUCH");
		}
		else
		{
			m_pMessageLabel.text = LanguageManager.GetInst().GetText("REWARD_BOX_TOUCH");
		}

        // Reset of the optional children; anything not re-enabled below stays hidden for this
        // reward.
        m_pRewardContent.transform.Find("Item").gameObject.SetActive( false );
        m_pRewardContent.transform.Find("Item/ItemAbilityName").gameObject.SetActive( false );
        m_pRewardContent.transform.Find("Item/ItemAbilityValue").gameObject.SetActive( false );
        m_pRewardContent.transform.Find("Item/Count").gameObject.SetActive( false );
        m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive( false );
        m_pRewardContent.transform.Find("Character").gameObject.SetActive( false );

		switch( m_pRewardData.m_eType )
		{
		// m_strRef holds the amount as a decimal string, shown as "+amount". int.Parse throws on a
		// non-numeric or overflowing value, which ends the reveal before the content is shown.
		case RewardManager.Type.Gold:
			{
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_coin";

				m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOODS");
				m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NORMAL_GOODS");
				m_pRewardContent.transform.Find("Item").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").GetComponent<UILabel>().text = "+"+ m_pRewardData.m_strRef;
				m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pShopAtlas;
				int gold = int.Parse( m_pRewardData.m_strRef);
				// The icon comes from the largest threshold reached. 30000 coins reaches 25000 but
				// not 50000, giving shop_gold_2; anything under 25000 gets shop_gold_1.
				if( gold >= (int)500000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_gold_5";
				}
				else if( gold >= (int)250000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_gold_4";
				}
				else if( gold >= (int)50000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_gold_3";
				}
				else if( gold >= (int)25000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_gold_2";
				}
				else
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_gold_1";
				}
				
				// Adds the coins to the player's current total.
				PlayerManager.GetInst().SetGold( PlayerManager.GetInst().GetGold() + gold );
                
				// SceneController is expected to carry one of the two scene controllers. The lobby
				// refreshes its currency display, while the play scene gets GameOver(0.0f).
				if( GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null )
				{
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
				}
				else if( GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0.0f);
				}
			}
			break;
		// Shows the amount and picks an icon by thresholds, then refreshes the scene like the coin
		// case. 7000 reaches 5000 but not 10000, giving shop_fuel_2.
		case RewardManager.Type.Fuel:
			{
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_fuel";

				m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOODS");
				m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("FUEL");
				m_pRewardContent.transform.Find("Item").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
				m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pShopAtlas;

				int fuel = int.Parse( m_pRewardData.m_strRef);
				if( fuel >= (int)100000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_fuel_5";
				}
				else if( fuel >= (int)50000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_fuel_4";
				}
				else if( fuel >= (int)10000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_fuel_3";
				}
				else if( fuel >= (int)5000 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_fuel_2";
				}
				else
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_fuel_1";
				}

				if( GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null )
				{
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
				}
				else if( GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0.0f);
				}
			}
			break;
		case RewardManager.Type.Ruby:
			{
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_cube";

				m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOODS");
				m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SPECIAL_GOODS");
				m_pRewardContent.transform.Find("Item").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
				m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pShopAtlas;

				// Six tiers of gem icons. 500 reaches 405 but not 700, giving shop_ruby_4;
				// anything below 60 gets shop_ruby_1.
				int ruby = int.Parse( m_pRewardData.m_strRef);
				if( ruby >= (int)1500 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_6";
				}
				else if( ruby >= (int)700 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_5";
				}
				else if( ruby >= (int)405 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_4";
				}
				else if( ruby >= (int)130 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_3";
				}
				else if( ruby >= (int)60 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_2";
				}
				else
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_1";
				}

				// The new value is the result of GetFreeRuby plus the reward, written back through
				// SetRuby.
				PlayerManager.GetInst().SetRuby( PlayerManager.GetInst().GetFreeRuby() + ruby );
				if( GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null )
				{
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
				}
				else if( GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null )
				{
					GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0.0f);
				}
			}
			break;

        // Display and icon tiers match the Ruby case; here the amount is added through GetPayRuby
        // and SetPayRuby.
        case RewardManager.Type.PayRuby:
            {
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_cube";

                m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOODS");
                m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SPECIAL_GOODS");
                m_pRewardContent.transform.Find("Item").gameObject.SetActive(true);
                m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive(true);
                m_pRewardContent.transform.Find("Item/Message").GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
                m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pShopAtlas;

                int ruby = int.Parse(m_pRewardData.m_strRef);
                if (ruby >= (int)1500)
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_6";
                }
                else if (ruby >= (int)700)
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_5";
                }
                else if (ruby >= (int)405)
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_4";
                }
                else if (ruby >= (int)130)
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_3";
                }
                else if (ruby >= (int)60)
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_2";
                }
                else
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ruby_1";
                }

                PlayerManager.GetInst().SetPayRuby(PlayerManager.GetInst().GetPayRuby() + ruby);
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
                }
                else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0.0f);
                }
            }
            break;

		// m_iRefId selects the boost. It builds the localized name key, for example
		// PREPARE_BUFF_NAME_2, and maps ids 1 to 4 to lobby-atlas icons. m_strRef is shown as the
		// count.
		case RewardManager.Type.PrepareBuff:
			{
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_buff";

				m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF");
				m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_"+m_pRewardData.m_iRefId);
				m_pRewardContent.transform.Find("Item").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
				m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;

				if( m_pRewardData.m_iRefId == 1 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "lobby_start_item_radioactivity";
				}
				else if( m_pRewardData.m_iRefId == 2)
				{  
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "lobby_start_item_concentration";
				}
				else if( m_pRewardData.m_iRefId == 3 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "lobby_start_item_psychokinesis";
				}
				else if( m_pRewardData.m_iRefId == 4 )
				{
					m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "lobby_start_item_masterkey";
				}
			}
			break;
		// m_strRef holds the character as JSON. It is parsed into a JsonObjectCollection and
		// turned into a CharacterOwn by CharacterManager, and that object's data drives the name,
		// background, view and costume.
		case RewardManager.Type.Character:
			{
				m_pRewardContent.transform.Find("Character").gameObject.SetActive( true );

                JsonTextParser jsonTextParser = new JsonTextParser();
                JsonObjectCollection characterStrJson = (JsonObjectCollection)jsonTextParser.Parse(m_pRewardData.m_strRef);

                CharacterManager.CharacterOwn characterOwn = CharacterManager.GetInst().CreateCharacterOwn(characterStrJson);

				m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = characterOwn.m_pData.m_strName;
				// The background starts as nomal and is raised to rare for m_iRareType 2 or uniq
				// for 3; any other value keeps nomal.
				m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal";
				if( characterOwn.m_pData.m_iRareType == 2 )
				{
					m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_rare";
				}
				else if( characterOwn.m_pData.m_iRareType == 3 )
				{
					m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_uniq";
				}

                // The skill panel is hidden by default and turned back on only for a named citizen
                // below.
                m_pRewardContent.transform.Find("Character/SkillBack").gameObject.SetActive( false );
				
				Spine.Unity.SkeletonAnimation skeletonAnimation;

				// Grade 1 uses the mutation view. Its background comes from the starting pollution
				// level (level 2 gives shop_gacha_bg_star2), its pollution label shows that level
				// over itself, and the ability grid is hidden. Every other grade uses the citizen
				// view with ability sliders.
				if( characterOwn.m_pData.m_iGrade == 1 )
				{
					m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_star"+characterOwn.m_pData.m_iStartPollutionLevel;
					
					m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MUTATION");
					m_pRewardContent.transform.Find("Character/MutationSpine").gameObject.SetActive( true );
					m_pRewardContent.transform.Find("Character/CitizenSpine").gameObject.SetActive( false );
					// skeletonAnimation is assigned in both branches, so the costume calls after
					// the if/else dress whichever view was enabled.
					skeletonAnimation = m_pRewardContent.transform.Find("Character/MutationSpine").GetComponent<Spine.Unity.SkeletonAnimation>();

					m_pRewardContent.transform.Find("Character/AbilityGrid").gameObject.SetActive( false );
					m_pRewardContent.transform.Find("Character/PollutionImg").gameObject.SetActive( true );
					m_pRewardContent.transform.Find("Character/PollutionLabel").gameObject.SetActive( true );
					m_pRewardContent.transform.Find("Character/PollutionLabel").GetComponent<UILabel>().text = characterOwn.m_pData.m_iStartPollutionLevel + " / " + characterOwn.m_pData.m_iStartPollutionLevel ;
				}
				else
				{
					m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN");
					m_pRewardContent.transform.Find("Character/MutationSpine").gameObject.SetActive( false );
					m_pRewardContent.transform.Find("Character/CitizenSpine").gameObject.SetActive( true );
					skeletonAnimation = m_pRewardContent.transform.Find("Character/CitizenSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
					
					m_pRewardContent.transform.Find("Character/PollutionImg").gameObject.SetActive( false );
					m_pRewardContent.transform.Find("Character/PollutionLabel").gameObject.SetActive( false );
					
					m_pRewardContent.transform.Find("Character/AbilityGrid").gameObject.SetActive( true );
					// Each slider is the stat divided by its configured maximum, which is parsed
					// from a string constant. With Con 30 and ABILITY_CON_MAX "60", the slider is
					// 0.5 and the label reads "30/60".
					m_pRewardContent.transform.Find("Character/AbilityGrid/Con/Slider").GetComponent<UISlider>().value = (float)characterOwn.GetCon() / float.Parse( GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX") );
					m_pRewardContent.transform.Find("Character/AbilityGrid/Dex/Slider").GetComponent<UISlider>().value = (float)characterOwn.GetDex() / float.Parse( GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX") );
					m_pRewardContent.transform.Find("Character/AbilityGrid/Str/Slider").GetComponent<UISlider>().value = (float)characterOwn.GetStr() / float.Parse( GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX") );
					m_pRewardContent.transform.Find("Character/AbilityGrid/Luck/Slider").GetComponent<UISlider>().value = (float)characterOwn.GetLuck() / float.Parse( GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX") );
					m_pRewardContent.transform.Find("Character/AbilityGrid/Con/Label").GetComponent<UILabel>().text = characterOwn.GetCon() + "/" +GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
					m_pRewardContent.transform.Find("Character/AbilityGrid/Dex/Label").GetComponent<UILabel>().text = characterOwn.GetDex() + "/" +GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
					m_pRewardContent.transform.Find("Character/AbilityGrid/Str/Label").GetComponent<UILabel>().text = characterOwn.GetStr() + "/" +GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
					m_pRewardContent.transform.Find("Character/AbilityGrid/Luck/Label").GetComponent<UILabel>().text = characterOwn.GetLuck() + "/" +GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");

					// A non-zero m_iNamedId marks a named citizen, whose buff data fills the skill
					// panel's name, explanation and icon.
					if( characterOwn.m_iNamedId != 0 )
					{
						CharacterManager.CitizenNamedData namedData = CharacterManager.GetInst().GetCitizenNamedData( characterOwn.m_iNamedId );

						m_pRewardContent.transform.Find("Character/SkillBack").gameObject.SetActive( true );
						// Each pass writes the same three widgets, so after the loop they hold the
						// texts and icon for the last id in m_aBuffIds.
						for( int i = 0; i < namedData.m_aBuffIds.Length; ++i )
						{
							BuffManager.buffData buffData = BuffManager.GetInst().GetBuffData( namedData.m_aBuffIds[i] );
							m_pRewardContent.transform.Find("Character/SkillBack/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_NAME_"+namedData.m_aBuffIds[i]);
							m_pRewardContent.transform.Find("Character/SkillBack/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_EXPLAIN_"+namedData.m_aBuffIds[i]);
							m_pRewardContent.transform.Find("Character/SkillBack/SkillImg/Sprite").GetComponent<UISprite>().spriteName = "ingame_buff_item_" +buffData.m_strResName;
						}
					}

				}

				// Costumes are applied after the view branch, dressing the chosen skeleton with
				// its base look, equipped items and the happy face.
				CharacterManager.GetInst().SetBaseCostume( skeletonAnimation, characterOwn.m_pData );
				CharacterManager.GetInst().SetFaceCostume( skeletonAnimation, characterOwn.m_pData, "happy" );
				CharacterManager.GetInst().SetEquipItemCostume( skeletonAnimation, characterOwn.m_pData, characterOwn.m_lEquipItem );
			}
			break;
		// m_iRefId is the item id looked up in ItemManager, and m_strRef is the quantity, shown as
		// "X quantity". The background follows m_iGrade the same way the character case uses
		// m_iRareType.
		case RewardManager.Type.Item:
			{
				m_pRewardContent.transform.Find("Item").gameObject.SetActive( true );
				m_pRewardContent.transform.Find("Item/Count").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Count").GetComponent<UILabel>().text = "X " + m_pRewardData.m_strRef;

                m_pRewardContent.transform.Find("Item/ItemAbilityName").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/ItemAbilityValue").gameObject.SetActive( true );
                // Two parallel strings get one line per non-zero stat, so the name and value
                // labels line up row by row. A suit with Con 5 and Luck 2 yields "Con\nLuck\n" and
                // ": 5\n: 2\n".
                string itemName = string.Empty;
                string itemValue = string.Empty;

                ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pRewardData.m_iRefId );
                
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal";
                if( itemData.m_iGrade == 2 )
                {
                	m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_rare";
                }
                else if( itemData.m_iGrade == 3 )
                {
                	m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_uniq";
                }
                
                m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("ITEM_"+itemData.m_iId);
                
                // Materials use the item atlas with the item_ prefix. Suits, masks and bots use
                // the inventory atlas with the inven_, inven_mask_ or inven_pet_ prefix
                // respectively.
                if( itemData.m_iType == (int)ItemManager.ItemType.MATERIAL )
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
                }
                else
                {
                    m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
                }
                
                if( itemData.m_iType == (int)ItemManager.ItemType.MATERIAL )
                {
                	m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
                	m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MATERIAL");
                }
                else if( itemData.m_iType == (int)ItemManager.ItemType.CLOTHING )
                {
                	m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SUIT");

                    // Suit bonuses come from a separate table keyed by item id; stats equal to
                    // zero are left out of the list.
                    ItemManager.ItemSuitData itemSuitData = ItemManager.GetInst().GetSuitItemDataByItemId( itemData.m_iId );
                    if( itemSuitData.m_iCon != 0 )
                    {
                        itemName += "Con" + "\n";
                        itemValue += ": " + itemSuitData.m_iCon + "\n";
                    }
                    if( itemSuitData.m_iDex != 0 )
                    {
                        itemName += "Dex" + "\n";
                        itemValue += ": " + itemSuitData.m_iDex + "\n";
                    }
                    if( itemSuitData.m_iStr != 0 )
                    {
                        itemName += "Str" + "\n";
                        itemValue += ": " + itemSuitData.m_iStr + "\n";
                    }
                    if( itemSuitData.m_iLuck != 0 )
                    {
                        itemName += "Luck" + "\n";
                        itemValue += ": " + itemSuitData.m_iLuck + "\n";
                    }
                    
                    if( itemSuitData.m_iPlusSpeed != 0 )
                    {
                        itemName += "Speed" + "\n";
                        itemValue += ": " + itemSuitData.m_iPlusSpeed + "\n";
                    }
                    if( itemSuitData.m_iPlusRp != 0 )
                    {
                        itemName += "Rp" + "\n";
                        itemValue += ": " + itemSuitData.m_iPlusRp + "\n";
                    }
                }
                else if( itemData.m_iType == (int)ItemManager.ItemType.MASK )
                {
                	m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MASK");

                    // Masks list the same six stats as suits, read from the mask table.
                    ItemManager.ItemMaskData itemMaskData = ItemManager.GetInst().GetMaskItemDataByItemId( itemData.m_iId);
                    if( itemMaskData.m_iCon != 0 )
                    {
                        itemName += "Con" + "\n";
                        itemValue += ": " + itemMaskData.m_iCon + "\n";
                    }
                    if( itemMaskData.m_iDex != 0 )
                    {
                        itemName += "Dex" + "\n";
                        itemValue += ": " + itemMaskData.m_iDex + "\n";
                    }
                    if( itemMaskData.m_iStr != 0 )
                    {
                        itemName += "Str" + "\n";
                        itemValue += ": " + itemMaskData.m_iStr + "\n";
                    }
                    if( itemMaskData.m_iLuck != 0 )
                    {
                        itemName += "Luck" + "\n";
                        itemValue += ": " + itemMaskData.m_iLuck + "\n";
                    }
                    
                    if( itemMaskData.m_iPlusSpeed != 0 )
                    {
                        itemName += "Speed" + "\n";
                        itemValue += ": " + itemMaskData.m_iPlusSpeed + "\n";
                    }
                    if( itemMaskData.m_iPlusRp != 0 )
                    {
                        itemName += "Rp" + "\n";
                        itemValue += ": " + itemMaskData.m_iPlusRp + "\n";
                    }
                }
                else if( itemData.m_iType == (int)ItemManager.ItemType.PET )
                {
                	m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BOT");

                    // Bots list combat values under localized names rather than fixed stat words;
                    // zero values are skipped.
                    ItemManager.ItemBotData itemBotData = ItemManager.GetInst().GetBotItemDataByItemId( itemData.m_iId );
                    if( itemBotData.m_iAttackDamage != 0 )
                    {
                        itemName += LanguageManager.GetInst().GetText("ATTACK_DAMAGE") + "\n";
                        itemValue += ": " + itemBotData.m_iAttackDamage + "\n";
                    }
                    if( itemBotData.m_fAttackDelay != 0.0f )
                    {
                        itemName += LanguageManager.GetInst().GetText("ATTACK_DELAY") + "\n";
                        itemValue += ": " + itemBotData.m_fAttackDelay + "\n";
                    }
                    if( itemBotData.m_fDetectRagne != 0.0f )
                    {
                        itemName += LanguageManager.GetInst().GetText("DETECT_RANGE") + "\n";
                        itemValue += ": " + itemBotData.m_fDetectRagne + "\n";
                    }
                }

                // Materials match no branch above, so both strings stay empty and the ability
                // labels show nothing.
                m_pRewardContent.transform.Find("Item/ItemAbilityName").GetComponent<UILabel>().text = itemName;
                m_pRewardContent.transform.Find("Item/ItemAbilityValue").GetComponent<UILabel>().text = itemValue;
			}
			break;

		// m_iRefId chooses between the two ad-removal passes and a shield. For a shield, m_strRef
		// is a duration in seconds, shown as text through SubUtill.GetStringTimeBySecond.
		case RewardManager.Type.Entity:
			{
				m_pRewardContent.transform.Find("Item").gameObject.SetActive( true );
                m_pRewardContent.transform.Find("Item/Message").gameObject.SetActive( false );
				m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().atlas = m_pShopAtlas;
				if( m_pRewardData.m_iRefId == (int)((BaseEntity.Type)BaseEntity.Type.NORMAL_AD_BLOCK)
				   || m_pRewardData.m_iRefId == (int)((BaseEntity.Type)BaseEntity.Type.VIDEO_AD_BLOCK ) )
				{
					m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal_ad";

					m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AD_DELETE");
					if( m_pRewardData.m_iRefId == (int)((BaseEntity.Type)BaseEntity.Type.NORMAL_AD_BLOCK ) )
					{
						m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("FRONT_AD_DELETE");
						m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ad_1";
					}
					else
					{
						m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("VIDEO_AD_DELETE");
						m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_ad_2";
					}
				}
				else
				{
					m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal_shield";

					m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_SHIELD");

					int second = int.Parse( m_pRewardData.m_strRef );
					m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(second);
					// The shield icon follows duration tiers. 600000 seconds reaches 432000 but
					// not 864000, giving shop_shield_2; anything below 432000 gets shop_shield_1.
					if( second >= 2592000 )
					{
						m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_shield_4";
					}
					else if( second >= 864000 )
					{
						m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_shield_3";
					}
					else if( second >= 432000 )
					{
						m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_shield_2";
					}
					else
					{
						m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().spriteName = "shop_shield_1";
					}

				}
			}
			break;

		}

		// Resizes the icon widget to its sprite's native size. It runs for every type, even when
		// Item is hidden, because Transform.Find also finds inactive children.
		m_pRewardContent.transform.Find("Item/Img").GetComponent<UISprite>().MakePixelPerfect();

		this.m_pRewardContent.SetActive( true );
		// Rewinding first makes the scale tween replay on every reveal, not only the first.
		this.m_pRewardContent.GetComponent<TweenScale>().ResetToBeginning();
		this.m_pRewardContent.GetComponent<TweenScale>().PlayForward();

	}

    /// <summary>
    /// Reopens the tap gate after the delay. The routine is not kept, so later taps do not stop it,
    /// and those taps are ignored while the gate is closed.
    /// </summary>
    IEnumerator TouchDelay( float delay )
	{
        yield return new WaitForSeconds(delay);
        
        m_isTouch = true;
	}

    /// <summary>
    /// Reached from a tap on an empty queue. It hides BlackBack on whichever controller holds the
    /// panel and clears that controller's m_pRewardResultPanel reference. It then destroys this
    /// object and resumes the screen selected by m_ePanelState.
    /// </summary>
    public void ClosePanel()
    {
        if( GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null )
        {
            LobbyScene_Controller lobbyScene_Controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            lobbyScene_Controller.m_pRewardBackPanel.transform.Find( "BlackBack" ).gameObject.SetActive( false );
            lobbyScene_Controller.m_pRewardResultPanel = null;
        }
        else if( GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null )
        {
            PlayScene_Controller playScene_Controller = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
            
            playScene_Controller.m_pRewardBackPanel.transform.Find( "BlackBack" ).gameObject.SetActive( false );
            playScene_Controller.m_pRewardResultPanel = null;
        }

        // Immediate destruction also stops this object's coroutines. The code below still runs in
        // this call and can read m_ePanelState.
        DestroyImmediate(this.gameObject);

        // Storage, LobbyMarket and the lobby-step states need a LobbyScene_Controller on
        // SceneController; only PlayMarket uses the play scene controller.
        if( m_ePanelState == PanelState.Storage )
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenStorageListPanel();
        }
        else if( m_ePanelState == PanelState.LobbyMarket )
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenMarketPanel();
        }
        else if( m_ePanelState == PanelState.PlayMarket )
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenMarketPanel();
        }
        else if( m_ePanelState == PanelState.ExploreReturnBox )
        {
            // Explore, ad box, boss and invasion rewards all hand control back to the lobby's step
            // check.
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if( m_ePanelState == PanelState.LobbyRandomAdBox )
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if( m_ePanelState == PanelState.BossReward)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if (m_ePanelState == PanelState.InvasionReward)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if (m_ePanelState == PanelState.PvPRankReward)
        {
            // PvP rank rewards return the player to the PvP panel.
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyPvP.OpenPvPPanel();
        }
    }
}
