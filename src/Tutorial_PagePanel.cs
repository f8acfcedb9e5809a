/*
 * Steps through a list of tutorial pages one at a time, showing only the current page, an "n /
 * total" counter and a back button hidden on the first page; moving past the last page advances
 * the tutorial and removes the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_PagePanel : MonoBehaviour {
	public UILabel m_pContentNum;	
	public List<GameObject> m_lTutorialPageList = new List<GameObject>();

	/// <summary>
	/// -1 means no page is shown yet, so the NextContent call at the end of OpenPanel lands on page
	/// 0.
	/// </summary>
	int m_iNowContent = -1;
	public void OpenPanel()
	{
		for(int i = 0; i < m_lTutorialPageList.Count; i ++)
		{
			m_lTutorialPageList[i].gameObject.SetActive(false);
		}
		m_iNowContent = -1;
		NextContent();
	}
	public void NextContent()
	{
		if(m_iNowContent >= 0)
			m_lTutorialPageList[m_iNowContent].gameObject.SetActive(false);
		m_iNowContent ++;
		if(m_iNowContent < m_lTutorialPageList.Count)
		{
			UpdateContent();
		}
		else
		{
			// Reached when the index passes the last page, e.g. index 3 with 3 pages; an empty
			// list reaches here straight from OpenPanel.
			TutorialManager.Instance.NextStep();
			DestroyImmediate(this.gameObject);			
		}
	}	
	
	public void PrevContent()
	{
		// On page 0 nothing is hidden and the index, after dropping to -1, is reset to 0, so the
		// first page stays shown.
		if(m_iNowContent > 0)
			m_lTutorialPageList[m_iNowContent].gameObject.SetActive(false);
		m_iNowContent --;
		if(m_iNowContent >= 0)
		{
			UpdateContent();
		}
		else
		{
			m_iNowContent = 0;
		}
	}
	
	void UpdateContent()
	{
		if(m_iNowContent == 0)
		{
			transform.Find("PrevStepBtn").gameObject.SetActive(false);				
		}
		else
		{
			transform.Find("PrevStepBtn").gameObject.SetActive(true);				
		}

		// 번호 변경
		m_pContentNum.text = (m_iNowContent + 1) + " / " + m_lTutorialPageList.Count;
		m_lTutorialPageList[m_iNowContent].gameObject.SetActive(true);
	}	
	
}
