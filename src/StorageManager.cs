using System.Collections.Generic;
using ChemiJson;

/// <summary>The player's storage (mail box): the messages and rewards waiting to be taken.</summary>
public class StorageManager{
    public class StorageData{
        public int m_iId;
        public int m_iStorageType; //1,2:메시지, 3:PvP 결과, 4:일일 보상
        public string m_strMemo;
        public string m_strSendUserName;
        public JsonObjectCollection m_jRef;
        public JsonObjectCollection m_jReward; // 보상, 없으면 null
    }

    private static StorageManager m_pInst;

    public List<StorageData> m_lStorageDataList;
    public List<int> m_lDeleteStorageIdList; // 지울 보관함 id
    public int m_iNowStorageCount;
    public int m_iOldStorageCount;

    public StorageManager()
    {
        this.m_lStorageDataList = new List<StorageData>();
        this.m_lDeleteStorageIdList = new List<int>();
    }

    public static StorageManager GetInst()
    {
        if(m_pInst == null) m_pInst = new StorageManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>post/gets: the mails ({"srl", "type", "memo", "sendUserName", "ref", "reward"}).</summary>
    public void ParseStorageData(JsonObjectCollection data)
    {
        m_lStorageDataList.Clear();
        JsonArrayCollection posts = (JsonArrayCollection)data["posts"];
        for (int i = 0; i < posts.Count; i++)
        {
            JsonObjectCollection post = (JsonObjectCollection)posts[i];
            StorageData storageData = new StorageData();
            storageData.m_iId = int.Parse(post["srl"].GetValue().ToString());
            storageData.m_iStorageType = int.Parse(post["type"].GetValue().ToString());
            storageData.m_strMemo = post["memo"].GetValue().ToString();
            storageData.m_strSendUserName = post["sendUserName"].GetValue().ToString();
            storageData.m_jRef = post["ref"] as JsonObjectCollection;
            storageData.m_jReward = post["reward"] as JsonObjectCollection;
            m_lStorageDataList.Add(storageData);
        }
    }

    /// <summary>post/reward: the mail leaves the list; its rewards go to RewardManager's queue.</summary>
    public void ParseStorageReward(JsonObjectCollection data, Dictionary<string, object> request)
    {
        m_lStorageDataList.RemoveAll(storageData => storageData.m_iId == (int)request["srl"]);
        RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
    }

    /// <summary>post/removes: the mails marked for deletion are gone.</summary>
    public void ParseStorageDelete()
    {
        m_lDeleteStorageIdList.Clear();
    }
}
