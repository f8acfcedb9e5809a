/*
 * Shows one job requirement for unlocking a floor: how many owned grade-2 characters have the
 * required job id, against the required count.
 */
using UnityEngine;

public class LobbyScene_UnlockFloorJobContent : MonoBehaviour {

	/// <summary>
	/// Every matching character is counted, not just the first; with 2 of 3 the label reads
	/// "(2/3)". The job id also builds both icon sprite names and the JOB_ text key. The count
	/// label and both icons turn green when the requirement is met and red otherwise.
	/// </summary>
	public void Init( RoomManager.FloorUnlockCondition unlockCondition ){
		
		int ownJobCount = 0;
		for(int i =0;i<PlayerManager.GetInst().m_lCharacterList.Count;i++){
			if( PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2 && unlockCondition.m_iRefId==PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iJobId ){
				ownJobCount ++;
			}
		}
		string countString = ownJobCount+"/"+unlockCondition.m_iRef;
		
		transform.Find("Count").GetComponent<UILabel>().text = "("+countString+")";
		transform.Find("JobIcon1").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_"+unlockCondition.m_iRefId;
		transform.Find("JobIcon2").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_"+unlockCondition.m_iRefId;

		transform.Find("JobName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_"+unlockCondition.m_iRefId);
		if( ownJobCount>=unlockCondition.m_iRef ){
			transform.Find("Count").GetComponent<UILabel>().color = new Color(0f,1f,0f);
			transform.Find("JobIcon1").GetComponent<UISprite>().color = new Color(0f,1f,0f);
			transform.Find("JobIcon2").GetComponent<UISprite>().color = new Color(0f,1f,0f);
		}else{
			transform.Find("Count").GetComponent<UILabel>().color = new Color(1f,0f,0f);
			transform.Find("JobIcon1").GetComponent<UISprite>().color = new Color(1f,0f,0f);
			transform.Find("JobIcon2").GetComponent<UISprite>().color = new Color(1f,0f,0f);
		}
	}
}
