/*
 * Scene change with a fade: the screen fades out, the scene loads, and it fades back in.
 */
using UnityEngine;

public class AutoFade : MonoBehaviour
{
    public static void LoadLevel(string levelName)
    {
        throw new System.NotImplementedException();
    }
}
