/*
 * Rebuilds the storage list from StorageManager each time the panel opens, and on close either
 * sends the queued deletions or hides the panel. OpenPanel must run before ClosePanel, because
 * OpenPanel fetches and caches the lobby controller reference.
 */
using UnityEngine;
using Resources2DDL;

public class LobbyScene_StoragePanel : MonoBehaviour {

    private LobbyScene_Controller m_pLobbyScene;
    public UITable m_pStorageListTable;
    public GameObject m_pStorageContent;

    /*
       창고 열기

       param 

           None

       return 

           None
    */
    public void OpenPanel() {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.StorageNewUpdate(false);

        this.gameObject.SetActive(true);

        // Setting the old count to the current count marks every stored entry as seen.
        StorageManager.GetInst().m_iOldStorageCount = StorageManager.GetInst().m_iNowStorageCount;

        // The child count is read once and index 0 is removed on each pass. DestroyImmediate
        // detaches the child at once, so the next child moves to index 0.
        for (int i = 0, count = m_pStorageListTable.transform.childCount; i < count; ++i) {
            Transform child = m_pStorageListTable.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }

        for (int i = 0; i < StorageManager.GetInst().m_lStorageDataList.Count; ++i) {
            GameObject storageContent = NGUITools.AddChild(m_pStorageListTable.gameObject, m_pStorageContent);
            storageContent.GetComponent<LobbyScene_StorageContent>().Init(StorageManager.GetInst().m_lStorageDataList[i]);
        }

        m_pStorageListTable.GetComponent<UITable>().Reposition();
        m_pStorageListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }
    
    /*
       창고 닫기

       param 

           None

       return 

           None
    */
    public void ClosePanel() {
        // When deletions are queued, the request is sent and the panel stays open here. The panel
        // is hidden only when the deletion list is empty.
        if (StorageManager.GetInst().m_lDeleteStorageIdList.Count != 0) {
            m_pLobbyScene.m_pLobbyWebRequest.StorageDelete(StorageManager.GetInst().m_lDeleteStorageIdList);
        }
        else {
            m_pLobbyScene.m_pBlackBG.SetActive(false);
            this.gameObject.SetActive(false);
        }
    }
}
