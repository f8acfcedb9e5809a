/*
 * Sets a sibling UILabel's text at start from the language key, only when the key is non-empty and
 * present in m_dKorean.
 */
using UnityEngine;

public class UI_Langauge : MonoBehaviour {
	
	public string m_strLanguageKey;
	
	void Start () 
	{	  
		if(!m_strLanguageKey.Equals(string.Empty) && LanguageManager.GetInst().m_dKorean.ContainsKey(m_strLanguageKey))
		{
			if(this.GetComponent<UILabel>() != null)
			{
				GetComponent<UILabel>().text = LanguageManager.GetInst().GetText(m_strLanguageKey);
			}
		}		
	}
}
