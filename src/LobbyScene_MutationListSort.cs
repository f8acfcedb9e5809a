/*
 * Attaches a sort key to a scene object: name, pollution or job.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyScene_MutationListSort : MonoBehaviour {

	#region Variables

	public SortType m_eSortType;

	#endregion

	public enum SortType{
		Name,
		Pollution,
		Job
	}
}
