using UnityEngine;

/// <summary>
/// A tile under a map's Object node whose count is 1 while the player stands on it, else 0;
/// PlayScene_Controller resets it when the player leaves the stage.
/// </summary>
public class PassTileObj : MonoBehaviour
{
    int                                                         m_iIncomeCount;

    public int GetIncomeCount()
    {
        return m_iIncomeCount;
    }

    public void SetIncomeCount(int count)
    {
        m_iIncomeCount = count;
    }
}
