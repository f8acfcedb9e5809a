using UnityEngine;

/// <summary>
/// A tile under a map's Object node that counts the units on it; PlayScene_Controller resets the
/// count when the player leaves the stage. The player steps onto it when the count goes from 0.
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
