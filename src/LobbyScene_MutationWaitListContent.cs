/*
 * Fills a waiting-citizen row from one character: thumbnail layers, name, job and pollution level,
 * built the same way as the list cell's base view. Init stores the character so that Remove can
 * later send its id in a removal request.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_MutationWaitListContent : MonoBehaviour
{
    public GameObject m_pPollutionLevel;
    public UIGrid m_pPollutionLevelGrid;

    /// <summary>
    /// Set only by Init; Remove reads it, so Init must run first.
    /// </summary>
    private CharacterManager.CharacterOwn m_pCharacterOwn;

    /// <summary>
    /// Every layer that may be enabled is first reset, so the row can be filled again for another
    /// citizen.
    /// </summary>
    public void Init(CharacterManager.CharacterOwn character)
    {
        m_pCharacterOwn = character;

        //피부색 변환
        string _strSpriteName = string.Empty;

        if(m_pCharacterOwn.m_pData.m_iSexType == 2)//여자
        {
            _strSpriteName = "_w";
        }

        // Only skin ids 1 to 3 set a body sprite; other ids keep the current body sprite.
        if(m_pCharacterOwn.m_pData.m_iSkinColorId == 1)
        {
            transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + _strSpriteName;
        }
        else if(m_pCharacterOwn.m_pData.m_iSkinColorId == 2)
        {
            transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + _strSpriteName;
        }
        else if(m_pCharacterOwn.m_pData.m_iSkinColorId == 3)
        {
            transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + _strSpriteName;
        }
        //헤어 변환
        transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
        if(m_pCharacterOwn.m_pData.m_iHairId != 0)
        {
            transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(m_pCharacterOwn.m_pData.m_iHairId).m_strMutationResName;
        }
        //얼굴 변환
        transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_mu_" + CharacterManager.GetInst().GetFaceData(m_pCharacterOwn.m_pData.m_iFaceId).m_strMutationResName + "_happy";
        //옷 변환
        transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
        // With several suits equipped, the last one in the list sets the sprite; suits not shared
        // between sexes take the "_w" suffix.
        for(int i=0; i<m_pCharacterOwn.m_lEquipItem.Count; i++)
        {
            if(ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == (int)ItemManager.ItemType.CLOTHING)
            {
                transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);

                if(!ItemManager.GetInst().GetSuitItemDataByItemId(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing)
                {
                    transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName + _strSpriteName;
                }
                else
                {
                    transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if(ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == (int)ItemManager.ItemType.MASK)
            {
                transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
                transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mu_mask_" + ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        //시민 정보
        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") + " : " + m_pCharacterOwn.m_pData.m_strName;
        // Unlike the list cell, the job label here is prefixed with the localized "JOB" caption.
        transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB") + " : " + LanguageManager.GetInst().GetText("JOB_" + m_pCharacterOwn.m_pData.m_iJobId);
        transform.Find("JobIcon").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + m_pCharacterOwn.m_pData.m_iJobId;
        // Remaining over starting pollution, e.g. start 4 with 1 cure done shows "3 / 4".
        transform.Find("PollutionLabel").GetComponent<UILabel>().text = (m_pCharacterOwn.m_pData.m_iStartPollutionLevel - m_pCharacterOwn.m_iCureCount) + " / " + m_pCharacterOwn.m_pData.m_iStartPollutionLevel;
        //오염도 표시 체크
        for(int i = m_pPollutionLevelGrid.transform.childCount, j = 0; j < i; j++)
        {
            Transform _pTrans = m_pPollutionLevelGrid.transform.GetChild(0);
            DestroyImmediate(_pTrans.gameObject);
        }
        for(int i=0; i<m_pCharacterOwn.m_pData.m_iStartPollutionLevel; i++)
        {
            NGUITools.AddChild(m_pPollutionLevelGrid.gameObject, m_pPollutionLevel);
        }
        m_pPollutionLevelGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Sends the request at once, with no confirmation, for a one-element id list; the second
    /// argument is passed as 4.
    /// </summary>
    public void Remove()
    {
        LobbyScene_Controller _pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        List<int> _lCharacterOwnId = new List<int>();

        _lCharacterOwnId.Add(m_pCharacterOwn.m_iId);

        _pLobbyScene.m_pLobbyWebRequest.RemoveCharacter(_lCharacterOwnId, 4);
    }
}
