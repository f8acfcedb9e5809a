/*
 * Hosts a scene's shared popup dialogs: each Open method turns on the dark backdrop and this
 * object, then hands its text and state to one child dialog's Show. The dialogs close themselves
 * and turn the backdrop off through this component on their parent, so they must be its direct
 * children.
 */
using UnityEngine;
using ChemiJson;

public class UI_FeedbackPanel : MonoBehaviour 
{
	public UI_Ok m_pOkPanel;
	public UI_OkCancel m_pOkCancelPanel;
	public UI_ImgOk m_pImgOkPanel;
	public UI_ImgOkCanel m_pImgOkCancelPanel;
	public GameObject m_pLoadingPanel;
	public GameObject m_pBlackBack;
	
	public void OpenOkPanel(string str, UI_Ok.State state)
	{
		m_pBlackBack.SetActive(true);
		// This object is activated as well, since a dialog under an inactive parent stays hidden.
		this.gameObject.SetActive(true);
		m_pOkPanel.Show(str, state);
	}	
	public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg,JsonObjectCollection jsonData = null)
	{
		m_pBlackBack.SetActive(true);
		this.gameObject.SetActive(true);
		m_pOkCancelPanel.Show(str, state,isImg,jsonData);
	}	
	public void OpenImgOkPanel(string str,string warning,string imgName ,UI_ImgOk.State state)
	{
		m_pBlackBack.SetActive(true);
		this.gameObject.SetActive(true);
		m_pImgOkPanel.Show(str,warning, imgName,state);
	}	
	public void OpenImgOkCancelPanel(string str,string warning, string imgName,UI_ImgOkCanel.State state)
	{
		m_pBlackBack.SetActive(true);
		this.gameObject.SetActive(true);
		m_pImgOkCancelPanel.Show(str,warning, imgName,state);
	}	

	/// <summary>
	/// The loading panel works apart from the backdrop: its message goes to a UILabel on its first
	/// child, and the backdrop is left as it is.
	/// </summary>
	public void OpenLoadingPanel(string str)
	{
		m_pLoadingPanel.gameObject.SetActive(true);
		m_pLoadingPanel.transform.GetChild(0).GetComponent<UILabel>().text = str;
	}	
	public void CloseLoadingPanel()
	{
		m_pLoadingPanel.gameObject.SetActive(false);
	}
}
