/*
 * Sets a map icon to locked or open, and for the locked map that follows the last opened one,
 * loops a pulse when the player has the gold and meets its unlock conditions.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyScene_MapSelectContent : MonoBehaviour
{
    public int m_iMapId;
    private MapManager.MapData m_pMapData;

    private Sequence m_pSeq;

    public void InitContent(MapManager.MapData data)
    {
        m_pMapData = data;

        // Any earlier pulse is killed and the scale reset to 1, because killing the tween leaves
        // the icon at whatever scale it had reached.
        if(m_pSeq != null && m_pSeq.IsPlaying())
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
            m_pSeq.Kill();
        }

        if (data.m_isLock == true)
        {
            GetComponent<UISprite>().spriteName = "lobby_map_lockstage_icon";

            if (MapManager.GetInst().GetLastOpenMapData().m_iNextId == m_pMapData.m_iId &&
                PlayerManager.GetInst().GetGold() >= m_pMapData.m_iUnlockGold &&
                MapManager.GetInst().IsUnlockConditionCheck(m_pMapData) == true)
            {
                m_pSeq = DOTween.Sequence();

                m_pSeq.Append(transform.DOScale(1.15f, 0.5f)).SetLoops(-1, LoopType.Yoyo);
                
            }
        }
        else
        {
            GetComponent<UISprite>().spriteName = "lobby_map_stage_icon";
        }
    }
}
