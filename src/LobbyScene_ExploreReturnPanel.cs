/*
 * Shows the items and rescued mutants that the lobby's selected character brings back from
 * exploring, offers a bundle sale of those items, and checks capacity before sending the return
 * request. OpenPanel looks up the lobby controller, rebuilds the table rows from the character's
 * m_lHaveItem and m_lRescueCharacter lists, and sets the guide focus. The other handlers use that
 * controller reference, so OpenPanel must run before them. BundleSellBtn starts the sale mode,
 * UpdateBundleSellGold keeps the gold total current, and BundleSellOkBtn sends the chosen counts
 * or BundleSellCancelBtn leaves the mode, while ClosePanel returns to the citizen list according
 * to the stored panel state.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_ExploreReturnPanel : MonoBehaviour {

    //============= 로비 컨트롤러 =============

    private LobbyScene_Controller m_pLobbyScene;

    //============= 탐험 반환 리스트 테이블 컨테이너 =============

    public UITable              m_pExploreReturnListTable;

    //============= 탐험 반환 리스트 컨텐츠(연출) =============

    public GameObject           m_pItemListContent;
    public GameObject           m_pMutationListContent;

    //============= 일괄 판매 버튼 =============

    public GameObject           m_pBundleSellBtn;
    public GameObject           m_pBundleSellBack;
    /// <summary>
    /// Total gold for the counts chosen in bundle-sell mode, rebuilt from zero on every
    /// UpdateBundleSellGold call.
    /// </summary>
    private int                 m_iBundleSellGold;

    //============= 일괄 판매 리스트 =============

    [HideInInspector] public Dictionary<int, int> m_dBundleSellList;

    //============= 패널 상태 =============

    private PanelState          m_ePanelState;

    public enum PanelState
    {
        /// <summary>
        /// The two states differ only in ClosePanel, where they choose the bool passed to
        /// OpenCitizenListPanel.
        /// </summary>
        ListSelect,DirectSelect
    }

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    /// <summary>
    /// isTopUp resets the scroll position after the rebuild. state is kept for ClosePanel.
    /// </summary>
    public void OpenPanel(bool isTopUp, PanelState state)
    {
        // 로비 컨트롤러
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        gameObject.SetActive(true);

        m_ePanelState           = state;

        // Every open starts outside bundle-sell mode, with the sell button shown and the gold
        // summary hidden.
        m_pBundleSellBtn.SetActive(true);
        m_pBundleSellBack.SetActive(false);

        // 리스트 재생성 전 초기화
        int iChildCount = m_pExploreReturnListTable.transform.childCount;
        // The count is taken before the loop because the child count shrinks as rows are
        // destroyed.
        for(int i = 0; i < iChildCount; i++)
        {
            // Index 0 is used every time because DestroyImmediate removes the child at once and
            // the next one moves into index 0. With 3 rows, the loop removes index 0 three times.
            Transform trChild = m_pExploreReturnListTable.transform.GetChild(0);
            DestroyImmediate(trChild.gameObject);
        }

        // The Empty placeholder appears only when both the item list and the rescued list are
        // empty.
        if (m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count + m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count == 0)
        {
            transform.Find("Empty").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Empty").gameObject.SetActive(false);

            // 보유 아이템 리스트 생성
            for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count; i++)
            {
                GameObject objParent    = m_pExploreReturnListTable.gameObject;
                GameObject objchild     = NGUITools.AddChild(objParent, m_pItemListContent);

                // Item rows are built in Return state, and only these rows take part in bundle
                // selling.
                objchild.GetComponent<LobbyScene_ItemListContent>().Init(m_pLobbyScene.m_pSelectCharacter.m_lHaveItem[i], LobbyScene_ItemListContent.State.Return, 0);
            }

            // 돌연변이 리스트 생성
            for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count; i++)
            {
                GameObject objParent    = m_pExploreReturnListTable.gameObject;
                GameObject objchild     = NGUITools.AddChild(objParent, m_pMutationListContent);

                objchild.GetComponent<LobbyScene_MutationWaitListContent>().Init(m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter[i]);
            }

            // 리스트 정렬
            m_pExploreReturnListTable.GetComponent<UITable>().Reposition();

            // 리스트 맨 위로 올림.
            if (isTopUp)
            {
                // A drag amount of (0, 0) moves the scroll view to its start.
                m_pExploreReturnListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0.0f,0.0f,false);
            }
        }

        // 가이드 스탭 1 : 수거하기 를 선택했다면
        m_pLobbyScene.GuideFocusOff(transform.Find("ReturnBtn"));

        // The focus is cleared unconditionally on the line above and set again only during the
        // ExploreReturn guide step. That requires the tutorial to be off and the ExploreReturn
        // preference to still be 0.
        if(TutorialManager.Instance.isEnable == false && PlayerPrefs.GetInt("ExploreReturn", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == (int)GuideManager.LobbySceneStep.ExploreReturn)
        {
            // 수거하기 버튼 포커스
            m_pLobbyScene.GuideFocusOn(transform.Find("ReturnBtn"), true);
        }
    }

    /// <summary>
    /// Rows without LobbyScene_ItemListContent, such as mutant rows, are skipped. Each item row
    /// adds its grade's per-unit sell gold times its sell count. For example, 3 units at 10 gold
    /// plus a row at count 0 gives 30.
    /// </summary>
    public void UpdateBundleSellGold()
    {
        m_iBundleSellGold = 0;

        for(int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            if(m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
            {
                LobbyScene_ItemListContent pItemListContent = m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();

                if (pItemListContent.GetSellCount() != 0)
                {
                    ItemManager.ItemData pItemData  = ItemManager.GetInst().GetItemData(pItemListContent.m_pItemOwn.m_iId);
                    m_iBundleSellGold               += ItemManager.GetInst().GetItemGrade(pItemData.m_iType,  pItemData.m_iGrade, pItemData.m_iGradeLevel).m_iSellGold * pItemListContent.GetSellCount();
                }
            }
        }

        m_pBundleSellBack.transform.Find("GoldLabel").GetComponent<UILabel>().text = m_iBundleSellGold.ToString();
    }

    /// <summary>
    /// A new dictionary replaces the old one, so earlier selections are discarded. Counters open on
    /// item rows only, and the total is computed right away so the label starts correct.
    /// </summary>
    public void BundleSellBtn()
    {
        m_dBundleSellList = new Dictionary<int, int>();

        m_pBundleSellBtn.SetActive(false);
        m_pBundleSellBack.SetActive(true);

        // 일괄 판매 상태 연다.
        for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
            {
                m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().SellCountOpen();
            }
        }

        UpdateBundleSellGold();
    }

    /// <summary>
    /// Each item row's id can appear in the dictionary only once, because Dictionary.Add throws on
    /// a repeated key. The web request is sent only when at least one count is non-zero, and this
    /// method does not change the buttons.
    /// </summary>
    public void BundleSellOkBtn()
    {
        // 일괄 판매 리스트에 등록.
        for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
            {
                LobbyScene_ItemListContent pItemListContent = m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();

                if (pItemListContent.GetSellCount() != 0)
                {
                    m_dBundleSellList.Add(pItemListContent.m_pItemOwn.m_iId, pItemListContent.GetSellCount());
                }
            }
        }

        if (m_dBundleSellList.Count != 0)
        {
            m_pLobbyScene.m_pLobbyWebRequest.SellItems(m_dBundleSellList, m_pLobbyScene.m_pSelectCharacter.m_iId);
        }
    }

    /// <summary>
    /// Closes the counters and shows the sell button again. The dictionary is left as it is, since
    /// BundleSellBtn recreates it.
    /// </summary>
    public void BundleSellCancelBtn()
    {
        m_pBundleSellBtn.SetActive(true);
        m_pBundleSellBack.SetActive(false);

        // 일괄 판매 상태 닫는다.
        for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
            {
                m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().SellCountClose();
            }
        }
    }
    /// <summary>
    /// The citizen list reopens in ExploreWait mode only when the player's explore wait list is not
    /// empty. ListSelect passes false and DirectSelect passes true.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);

        gameObject.SetActive(false);

        if (PlayerManager.GetInst().m_lExploreWaitList.Count != 0)
        {
            if (m_ePanelState == PanelState.ListSelect)
            {
                m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreWait, false);
            }
            else if(m_ePanelState == PanelState.DirectSelect)
            {
                m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreWait, true);
            }
        }
    }

    /// <summary>
    /// Either capacity check can show a warning and return before any request is made or any
    /// tutorial step is taken.
    /// </summary>
    public void ExploreReturnBtn()
    {
        // 귀환하는 치시 인벤 체크
        if (m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count != 0)
        {
            // Counts units, not rows, and quest-type items are excluded.
            int iCount = 0;

            for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count; i++)
            {
                if(ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lHaveItem[i].m_iId).m_iType != (int)ItemManager.ItemType.Quest)
                    iCount = iCount + m_pLobbyScene.m_pSelectCharacter.m_lHaveItem[i].m_iCount;
            }

            int iMaxCount = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount;
            int iCurCount = InventoryManager.GetInst().GetNowItemCount();

            // For example, with capacity 100, 95 items held and 8 incoming, 103 > 100, so the
            // warning reports an excess of 3.
            if (iCurCount + iCount > iMaxCount)
            {
                m_pLobbyScene.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WARNING_OK_1_MAIN", (iCurCount + iCount - iMaxCount).ToString()), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3", UI_ImgOkCanel.State.LackInventory);
                return;
            }
                
        }

        // 귀환 시 돌연변이 보관 인원 체크
        if (m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count != 0)
        {
            int iMaxOutsideCnt          = int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));
            int iMaxMutationCitizenCnt  = 0;

            // Counts waiting characters of grade 1, which are then compared against the
            // outside-character limit.
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                {
                    iMaxMutationCitizenCnt++;
                }
            }

            // For example, with a limit of 5, 4 grade-1 waiting characters plus 2 rescued gives 6
            // > 5, so the list-full message is shown.
            if (iMaxMutationCitizenCnt + m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count > iMaxOutsideCnt)
            {
                m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("WAIT_MUTATION_LIST_FULL"), UI_Ok.State.Normal);
                return;
            }
        }
            
        // While the tutorial runs, the step advances instead of the return request being sent.
        if(TutorialManager.Instance.isEnable == true)
        {
            TutorialManager.Instance.NextStep();
        }
        else
        {
            m_pLobbyScene.m_pLobbyWebRequest.ExploreReturn();
        }
    }
}
