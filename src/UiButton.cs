/*
 * Plays the button sound whenever the object receives OnClick.
 */
using UnityEngine;

public class UiButton : MonoBehaviour
{
	public UiButton()
	{

	}

	void OnClick()
	{
        SoundManager.Instance.PlayShot("uw_button");
	}
}
