/*
 * Shows one room stat line: a checkbox sprite and a localized caption followed by " : " and the
 * value. The caption key is chosen by Type, so Slot with 3 reads as the SLOT text then " : 3".
 */
using UnityEngine;

public class LobbyScene_RoomInfoContent : MonoBehaviour
{
    public enum Type
    {
        Population,
        Slot,
        Happiness,
        Output,
        Hp
    }

    /// <summary>
    /// Every case sets the same sprite and differs only in caption key: PLUS_POPULATION, SLOT,
    /// PLUS_HAPPINESS, OUTPUT or GATE_HP.
    /// </summary>
    public void Init( Type type, int value )
    {
        switch ( type )
        {
            case Type.Population:
                GetComponent<UISprite>().spriteName = "lobby_checkbox";
                transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "PLUS_POPULATION" ) + " : " + value;
                break;
            case Type.Slot:
                GetComponent<UISprite>().spriteName = "lobby_checkbox";
                transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "SLOT" ) + " : " + value;
                break;
            case Type.Happiness:
                GetComponent<UISprite>().spriteName = "lobby_checkbox";
                transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "PLUS_HAPPINESS" ) + " : " + value;
                break;
            case Type.Output:
                GetComponent<UISprite>().spriteName = "lobby_checkbox";
                transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "OUTPUT" ) + " : " + value;
                break;
            case Type.Hp:
                GetComponent<UISprite>().spriteName = "lobby_checkbox";
                transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "GATE_HP" ) + " : " + value;
                break;
        }
    }
}
