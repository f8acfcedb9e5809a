using UnityEngine;

/// <summary>
/// One row of the exploration's info log; PlayScene_Controller.UpdateExploreInfo shifts the
/// messages up the rows by copying these fields.
/// </summary>
public class PlayScene_ExploreInfoContent : MonoBehaviour
{
    public enum Type
    {
        Normal
    }

    [HideInInspector]
    public string                                               m_strMessage;
    [HideInInspector]
    public Type                                                 m_eType;
    /// <summary>
    /// Item the message is about, 0 for none.
    /// </summary>
    [HideInInspector]
    public int                                                  m_iItemId;

    public void Init(string strMessage, Type type, int itemId = 0)
    {
        throw new System.NotImplementedException();
    }
}
