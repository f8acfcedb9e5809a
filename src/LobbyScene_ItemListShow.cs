/*
 * Attaches a category selector to a scene object, holding one of four item kinds or All.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyScene_ItemListShow : MonoBehaviour {

	#region Variables

	public ShowType m_eShowType;

	#endregion

	public enum ShowType{
		Material,
		Mask,
		Suit,
		Bot,
        All
	}
}
