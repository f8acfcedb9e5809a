/*
 * Clicking this entry asks the scene's web request for the total ranking of its rank type.
 */
using UnityEngine;

public class LobbyScene_TotalRankTypeContent : MonoBehaviour {

	public enum Type{
		BattlePoint = 1
	}

	public Type m_eTotalRankType;

	private void OnClick(){
		GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.GetTotalRank((int)m_eTotalRankType,true);
	}
}
