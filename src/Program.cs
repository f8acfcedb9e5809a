/*
 * The start: what the Unity host does for the game. It registers the game's scenes with the
 * engine stand-in's player, each by its root object and the components on it, and runs the
 * player's console shell from the login scene (see README.md for the commands).
 */
using System;
using StandIn;
using UnityEngine;

public static class Program
{
    /// <summary>The scenes of the build: LoginScene, LobbyScene and PlayScene have a "SceneController"
    /// root holding the scene's controller (in the lobby with its WebRequest beside it, which the storage's replay
    /// looks for there, and the PvP control a root "PvPController" of its own);
    /// the controller's fields bring in the rest.</summary>
    public static void RegisterScenes()
    {
        Player.RegisterScene("LoginScene", new SceneRoot("SceneController", typeof(LoginScene_Controller)) { Content = LoginContent });
        Player.RegisterScene("LobbyScene", new SceneRoot("SceneController", typeof(LobbyScene_Controller), typeof(LobbyScene_WebRequest)) { Content = LobbyContent },
            new SceneRoot("PvPController", typeof(LobbyScene_PvPControl)));
        Player.RegisterScene("PlayScene", new SceneRoot("SceneController", typeof(PlayScene_Controller)) { Content = PlayContent });
        Player.RegisterScene("InvasionScene", new SceneRoot("SceneController", typeof(InvasionScene_Controller))
            { Content = root => FeedbackContent(root.GetComponent<InvasionScene_Controller>().m_pFeedBackPanel) });
        Player.RegisterScene("EndingScene");
    }

    /// <summary>What the login scene's author set: the logo, the warning, the login type choice, the register
    /// panel, the permission check and the feedback panel's dialogs kept closed until the game opens them.</summary>
    static void LoginContent(GameObject root)
    {
        LoginScene_Controller pLoginScene = root.GetComponent<LoginScene_Controller>();
        Closed(pLoginScene.m_pLogo, pLoginScene.m_pWarning, pLoginScene.m_pSelectLoginTypePanel, pLoginScene.m_pRegistPanel, pLoginScene.m_pAndroidPermissionCheckPanel);
        FeedbackContent(pLoginScene.m_pFeedBackPanel);
    }

    /// <summary>The feedback panel, one prefab in every scene: its four dialogs carry the names the lobby's back key
    /// finds them by, and they, the loading panel and the black back are closed until the game opens them.</summary>
    static void FeedbackContent(UI_FeedbackPanel pFeedBackPanel)
    {
        pFeedBackPanel.m_pOkPanel.name = "OkBack";
        pFeedBackPanel.m_pOkCancelPanel.name = "OkCancelBack";
        pFeedBackPanel.m_pImgOkPanel.name = "ImgOkBack";
        pFeedBackPanel.m_pImgOkCancelPanel.name = "ImgOkCancelBack";
        Closed(pFeedBackPanel.m_pOkPanel.gameObject, pFeedBackPanel.m_pOkCancelPanel.gameObject, pFeedBackPanel.m_pImgOkPanel.gameObject,
            pFeedBackPanel.m_pImgOkCancelPanel.gameObject, pFeedBackPanel.m_pLoadingPanel, pFeedBackPanel.m_pBlackBack);
    }

    static void Closed(params GameObject[] aObjects)
    {
        foreach (GameObject pObj in aObjects)
        {
            pObj.SetActive(false);
        }
    }

    /// <summary>What the lobby scene's author set: a mission row for each mission the player holds at
    /// once; the occupation reward preview's slots; the citizen prefab's speeds; a page in each of the
    /// tutorial's page prefabs; the touch boxes and tags of the rooms, the citizen and the ad box; the
    /// recipe and decomposition lists in their scroll views; the category toggles of the inventory and
    /// the collection (one group each, on the "all" and the named-citizen tab); and in the map select a
    /// theme row (with its "Maps") for each map theme, holding a toggle row of the maps' group for each
    /// active map whose first stage is of that theme; and the panels, their black backs and the dialogs kept closed until
    /// the game opens them, the PvP control's too; the market and reward panels, which the game makes when it opens them, are none before.</summary>
    static void LobbyContent(GameObject root)
    {
        LobbyScene_Controller pLobbyScene = root.GetComponent<LobbyScene_Controller>();
        Transform pMissionGrid = pLobbyScene.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().m_pMissionGrid.transform;
        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)
        {
            Player.CreateBlank("MissionContent", pMissionGrid).AddComponent<LobbyScene_MissionContent>();
        }

        // The occupation map's reward preview has five reward slots.
        Transform pRewards = pLobbyScene.m_pOccupationRewardBack.transform.Find("Rewards");
        for (int i = 0; i < 5; i++)
        {
            Player.CreateBlank("Reward", pRewards);
        }

        // The citizen prefab walks and climbs one unit a second.
        LobbyScene_CharacterUnit pUnitRes = pLobbyScene.m_pCharacterUnitRes.AddComponent<LobbyScene_CharacterUnit>();
        pUnitRes.m_fMoveXBaseSpeed = 1f;
        pUnitRes.m_fMoveYBaseSpeed = 1f;

        // Each of the tutorial's page prefabs holds a page.
        foreach (string id in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "dead" })
        {
            GameObject pPage = Resources.Load("UI/TutorialBack_" + id) as GameObject;
            Tutorial_PagePanel pPagePanel = pPage.GetComponent<Tutorial_PagePanel>();
            if (pPagePanel.m_lTutorialPageList.Count == 0) pPagePanel.m_lTutorialPageList.Add(Player.CreateBlank("Page", pPage.transform));
        }

        // What is touched in the shelter: a room prefab is its floor's height (the gate room 3.8, others 2.28)
        // down from its top (its own, not the room above's), the citizen prefab a body standing on its feet, the ad box a box.
        foreach (RoomManager.RoomsData room in RoomManager.GetInst().m_lRoomsData)
        {
            GameObject pRoomRes = ResourcesManager.GetInst().GetShelterRoomResources("Shelter_Room_" + room.m_iType + "_" + room.m_iTypeKind) as GameObject;
            float fHeight = room.m_iType == RoomManager.ROOM_TYPE.BUNKER ? 3.8f : 2.28f;
            Touched(pRoomRes, "Room", new Vector2(9f, fHeight), new Vector2(0f, 0.01f - fHeight / 2f));
        }
        Touched(pLobbyScene.m_pCharacterUnitRes, "Character", new Vector2(0.8f, 1.2f), new Vector2(0f, 0.6f));
        Touched(pLobbyScene.m_pLobbyRandomAdBox, "AdBox", new Vector2(1f, 1f), Vector2.zero);
        // The recipe list's table lies in its panel's scroll view.
        pLobbyScene.m_pItemRecipeListTable.transform.SetParent(Player.CreateBlank("Scroll View", pLobbyScene.m_pItemRecipeListPanel.transform).transform);

        // The decomposition's result list scrolls inside its panel.
        pLobbyScene.m_pDecomposeItemListTable.transform.SetParent(Player.CreateBlank("ScrollView", pLobbyScene.m_pDecomposeItemListPanel.transform).transform, false);

        Transform pItemShowGrid = pLobbyScene.m_pItemListPanel.transform.Find("ShowGrid");
        foreach (LobbyScene_ItemListShow.ShowType eType in new[] { LobbyScene_ItemListShow.ShowType.All, LobbyScene_ItemListShow.ShowType.Material,
            LobbyScene_ItemListShow.ShowType.Suit, LobbyScene_ItemListShow.ShowType.Mask, LobbyScene_ItemListShow.ShowType.Bot })
        {
            GameObject pToggle = Player.CreateBlank(eType == LobbyScene_ItemListShow.ShowType.All ? "TotalBtn" : eType + "Btn", pItemShowGrid);
            pToggle.AddComponent<LobbyScene_ItemListShow>().m_eShowType = eType;
            pToggle.AddComponent<UIToggle>().group = 1;
            pToggle.GetComponent<UIToggle>().value = eType == LobbyScene_ItemListShow.ShowType.All;
        }
        Transform pCollectionShowGrid = pLobbyScene.m_pCollectionPanel.transform.Find("ShowGrid");
        foreach (LobbyScene_CollectionShow.ShowType eType in System.Enum.GetValues(typeof(LobbyScene_CollectionShow.ShowType)))
        {
            GameObject pToggle = Player.CreateBlank(eType + "Btn", pCollectionShowGrid);
            pToggle.AddComponent<LobbyScene_CollectionShow>().m_eShowType = eType;
            pToggle.AddComponent<UIToggle>().group = 2;
            pToggle.GetComponent<UIToggle>().value = eType == LobbyScene_CollectionShow.ShowType.NamedCitizen;
        }

        Transform pMapListTable = pLobbyScene.m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().m_pMapListTable.transform;
        foreach (MapManager.ThemaData thema in MapManager.GetInst().m_lThemaDataList)
        {
            GameObject pThema = Player.CreateBlank("MapThemaContent", pMapListTable);
            pThema.AddComponent<LobbyScene_MapThemaContent>().m_iMapThemaId = thema.m_iId;
            Transform pMaps = Player.CreateBlank("Maps", pThema.transform).transform;
            foreach (MapManager.MapData map in MapManager.GetInst().m_lMapDataList)
            {
                if (map.m_isActive && StageManager.GetInst().GetStageById(map.m_aStageData[0]).m_iThemaId == thema.m_iId)
                {
                    GameObject pMap = Player.CreateBlank("MapSelectContent", pMaps);
                    pMap.AddComponent<LobbyScene_MapSelectContent>().m_iMapId = map.m_iId;
                    pMap.AddComponent<UIToggle>().group = 1;
                }
            }
        }

        Closed(pLobbyScene.m_pRoomPanel, pLobbyScene.m_pMissionPanel, pLobbyScene.m_pDailyRewardPanel, pLobbyScene.m_pMapSelectPanel,
            pLobbyScene.m_pCitizenListPanel, pLobbyScene.m_pMutationListPanel, pLobbyScene.m_pCitizenInfoPanel, pLobbyScene.m_pUnLockRoomPanel,
            pLobbyScene.m_pItemListPanel, pLobbyScene.m_pExploreReturnPanel, pLobbyScene.m_pDecomposeItemListPanel, pLobbyScene.m_pEquipItemListPanel,
            pLobbyScene.m_pItemRecipeListPanel, pLobbyScene.m_pStorageListPanel, pLobbyScene.m_pBoxRewardInfoPanel, pLobbyScene.m_pCollectionPanel,
            pLobbyScene.m_pSettingPanel, pLobbyScene.m_pProductItemResultPanel, pLobbyScene.m_pItemRecipeGetPanel, pLobbyScene.m_pPromoCodeInputPanel,
            pLobbyScene.m_pCreditsPanel, pLobbyScene.m_pGuideListPanel, pLobbyScene.m_pGuidePanel, pLobbyScene.m_pLanguagePanel,
            pLobbyScene.m_pOccupationSelectPanel, pLobbyScene.m_pOccupationInfoPanel, pLobbyScene.m_pOccupationCitizenListPanel,
            pLobbyScene.m_pOccupationRewardBack, pLobbyScene.m_pTotalRankPanel, pLobbyScene.m_pMappingRegistPanel, pLobbyScene.m_pMappingLoginPanel,
            pLobbyScene.m_pBuyInfoPanel, pLobbyScene.m_pTutorialPanel, pLobbyScene.m_pBlackBG, pLobbyScene.m_pMarketBackPanel.transform.Find("BlackBack").gameObject,
            pLobbyScene.m_pRewardBackPanel.transform.Find("BlackBack").gameObject, pLobbyScene.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().m_pProductGoldInfoBack,
            pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().m_pChangeNameBack,
            pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().m_pLevelUpBack,
            pLobbyScene.m_pLobbyPvP.m_pPvPPanel, pLobbyScene.m_pLobbyPvP.m_pPvPRewardPanel, pLobbyScene.m_pLobbyPvP.m_pPvPResultPanel);
        FeedbackContent(pLobbyScene.m_pFeedBackPanel);
        UnityEngine.Object.DestroyImmediate(pLobbyScene.m_pMarketPanel);
        UnityEngine.Object.DestroyImmediate(pLobbyScene.m_pRewardResultPanel);
    }

    static void Touched(GameObject pObj, string strTag, Vector2 vSize, Vector2 vOffset)
    {
        pObj.tag = strTag;
        BoxCollider2D pCollider = pObj.AddComponent<BoxCollider2D>();
        pCollider.size = vSize;
        pCollider.offset = vOffset;
    }

    /// <summary>What the play scene's author set: four rows of the info log, three rows for the mission
    /// toasts, the HP glow's pulse, and the result panel, the dialogs and the stage clear label kept closed until the game
    /// opens them; the market and reward panels, which the game makes when it opens them, are none before.</summary>
    static void PlayContent(GameObject root)
    {
        PlayScene_Controller pPlayScene = root.GetComponent<PlayScene_Controller>();
        for (int i = 0; i < 4; i++)
        {
            Player.CreateBlank("ExploreInfoContent", pPlayScene.m_pMessageGrid.transform).AddComponent<PlayScene_ExploreInfoContent>();
        }
        for (int i = 0; i < 3; i++)
        {
            Player.CreateBlank("MissionState", pPlayScene.m_pMissionStateTable.transform).AddComponent<UILabel>();
        }

        pPlayScene.m_pHPEffect.gameObject.AddComponent<TweenScale>();

        Closed(pPlayScene.m_pResultPanel, pPlayScene.m_pStageClearLabel, pPlayScene.m_pStageClearEffect, pPlayScene.m_pTutorialPanel, pPlayScene.m_pUIBlackBack);
        FeedbackContent(pPlayScene.m_pFeedBackPanel);
        UnityEngine.Object.DestroyImmediate(pPlayScene.m_pMarketPanel);
        UnityEngine.Object.DestroyImmediate(pPlayScene.m_pRewardResultPanel);
    }

    public static void Main(string[] args)
    {
        RegisterScenes();
        Shell.Run(Console.In, Console.Out, "LoginScene");
    }
}
