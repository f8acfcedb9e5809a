using UnityEngine;

/// <summary>
/// A row of the result panel's list showing one rescued citizen.
/// </summary>
public class PlayScene_CharacterContent : MonoBehaviour
{
    public void Init(CharacterManager.TempCharacterOwn tempCharacterOwn)
    {
        throw new System.NotImplementedException();
    }
}
