/*
 * Builds an outline look by copying a parent TextMesh's text onto child TextMeshes and colouring
 * them separately.
 */
using UnityEngine;

public class TextMeshOutLine : MonoBehaviour
{
	private Color m_pTextColor;
	private Color m_pOutTextColor;

	public void Init()
	{
		// Every child must carry a TextMesh; call this after changing the parent text so the
		// copies match.
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).GetComponent<TextMesh>().text = gameObject.GetComponent<TextMesh>().text;
		}
	}

	public void SetTextColor(Color color)
	{
		m_pTextColor = color;
		transform.GetComponent<TextMesh>().color = m_pTextColor;
	}

	public void SetOutLineColor(Color color)
	{
		m_pOutTextColor = color;

		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).GetComponent<TextMesh>().color = m_pOutTextColor;
		}
	}

	/// <summary>
	/// Returns the last colour set here, not one read from the mesh.
	/// </summary>
	public Color GetTextColor()
	{
		return m_pTextColor;
	}

	public Color GetOutTextColor()
	{
		return m_pOutTextColor;
	}
}
