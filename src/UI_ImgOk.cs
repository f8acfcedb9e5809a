/*
 * Shows a dialog with a message, a warning line and a sprite image set through named children, and
 * on OK hides itself and the backdrop of the UI_FeedbackPanel on its parent.
 */
using UnityEngine;

public class UI_ImgOk : MonoBehaviour 
{
	public enum State
	{
		Normal
	}
	
	State m_pState;	

	public void Show(string str, string warning, string imgName, State state)
	{
		this.gameObject.SetActive(true);
		m_pState = state;
		transform.Find("Label").GetComponent<UILabel>().text = str;
		transform.Find("Warning").GetComponent<UILabel>().text = warning;
		transform.Find("Img").GetComponent<UISprite>().spriteName = imgName;
	}	
	
	public void OkBtn()
	{
		ClosePanel();
	}
	
	public void ClosePanel()
	{
		this.gameObject.SetActive(false);	
		transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}
	
}
