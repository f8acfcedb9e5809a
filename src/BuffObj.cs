using UnityEngine;

/// <summary>
/// A buff pickup on a stage, placed or dropped with a BuffManager buff pack id.
/// </summary>
public class BuffObj : MonoBehaviour
{
    public void Init(int id)
    {
        throw new System.NotImplementedException();
    }
}
