// Stand-in for NGUI's tweeners and UIReuseGrid.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays once from `from` to `to` over duration seconds of game time once enabled.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float m_fFactor;
    bool m_isPlaying = true;

    protected abstract void Apply(float factor);

    void Update()
    {
        if (!m_isPlaying) return;
        // Steps by scaled game time, while NGUI's tweener ignores the time scale by default.
        m_fFactor = duration <= 0 ? 1f : Mathf.Clamp01(m_fFactor + Time.deltaTime / duration);
        Apply(m_fFactor);
        // At the end it only stops playing; NGUI's one-shot tweener also disables itself and calls
        // its onFinished handlers.
        if (m_fFactor >= 1f) m_isPlaying = false;
    }

    public void ResetToBeginning() { m_fFactor = 0f; Apply(0f); }
    public void PlayForward() { m_isPlaying = true; enabled = true; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    protected override void Apply(float factor) { transform.localScale = Vector3.LerpUnclamped(from, to, factor); }
}

public class TweenPosition : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;
    protected override void Apply(float factor) { transform.localPosition = Vector3.LerpUnclamped(from, to, factor); }
}

/// <summary>A cell's data in a UIReuseGrid.</summary>
public interface IReuseCellData
{
    int Index { get; set; }
}

/// <summary>A row of a UIReuseGrid, drawn from its cell data.</summary>
public abstract class UIReuseScrollViewCell : MonoBehaviour
{
    public abstract void UpdateData(IReuseCellData CellData);
}

/// <summary>One child per added cell data; the child's component is the class that declares the data's class.</summary>
public class UIReuseGrid : MonoBehaviour
{
    readonly List<IReuseCellData> m_lDataList = new List<IReuseCellData>();
    readonly List<UIReuseScrollViewCell> m_lCells = new List<UIReuseScrollViewCell>();

    public List<IReuseCellData> DataList { get { return m_lDataList; } }

    public void AddItem(IReuseCellData data, bool reposition)
    {
        System.Type cellType = data.GetType().DeclaringType;
        GameObject row = StandIn.Player.CreateBlank(cellType.Name, transform);
        UIReuseScrollViewCell cell = (UIReuseScrollViewCell)row.AddComponent(cellType);
        m_lDataList.Add(data);
        m_lCells.Add(cell);
        cell.UpdateData(data);
    }

    public IReuseCellData GetCellData(int index) { return m_lDataList.Find(d => d.Index == index); }

    public void RemoveItem(IReuseCellData data, bool reposition)
    {
        int i = m_lDataList.IndexOf(data);
        if (i < 0) return;
        m_lDataList.RemoveAt(i);
        if (m_lCells[i]) Object.DestroyImmediate(m_lCells[i].gameObject);
        m_lCells.RemoveAt(i);
    }

    public void ClearItem(bool resetPosition)
    {
        foreach (UIReuseScrollViewCell c in m_lCells) if (c) Object.DestroyImmediate(c.gameObject);
        m_lCells.Clear();
        m_lDataList.Clear();
    }

    public void UpdateAllCellData()
    {
        for (int i = 0; i < m_lCells.Count; i++) if (m_lCells[i]) m_lCells[i].UpdateData(m_lDataList[i]);
    }
}
