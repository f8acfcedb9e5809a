// Stand-in for the NGUI widgets the game uses: they hold what the code sets and reads (a
// label's text, a sprite's name, an input's value, a toggle's state) and show it through the
// shell's `show`; nothing is drawn. A toggle flips when tapped, as NGUI's does.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public int depth;
    int m_iWidth = 100;
    public virtual int width { get { return m_iWidth; } set { m_iWidth = value; } }
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public float alpha { get { return color.a; } set { color.a = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget, StandIn.IShown
{
    string m_strText = string.Empty;
    public Color effectColor = Color.black;
    /// <summary>The printed text's width, as a label that resizes freely has it: 10 a character.</summary>
    public override int width { get { return m_strText.Length * 10; } set { } }
    public string text { get { return m_strText; } set { m_strText = value ?? string.Empty; } }
    string StandIn.IShown.Shown { get { return "label \"" + m_strText.Replace("\n", "\\n") + "\""; } }
}

public class UIAtlas : MonoBehaviour { }

public class UISprite : UIWidget, StandIn.IShown
{
    string m_strSpriteName = string.Empty;
    UIAtlas m_pAtlas;
    public string spriteName { get { return m_strSpriteName; } set { m_strSpriteName = value ?? string.Empty; } }
    public UIAtlas atlas { get { return m_pAtlas; } set { m_pAtlas = value; } }
    string StandIn.IShown.Shown { get { return "sprite " + (m_strSpriteName.Length > 0 ? m_strSpriteName : "-"); } }
}

public class UIButton : MonoBehaviour
{
    string m_strNormalSprite = string.Empty;
    public Color defaultColor = Color.white;
    /// <summary>The button's idle sprite: NGUI shows it on the button's own sprite.</summary>
    public string normalSprite
    {
        get { return m_strNormalSprite; }
        set
        {
            m_strNormalSprite = value;
            UISprite s = GetComponents<UISprite>().Length > 0 ? GetComponents<UISprite>()[0] : null;
            if (s != null) s.spriteName = value;
        }
    }
}

public class UIButtonScale : MonoBehaviour { }

public class UIInput : MonoBehaviour, StandIn.IShown
{
    string m_strValue = string.Empty;
    public UILabel label;
    /// <summary>What is typed; the label shows it, and keeps its own text (the hint) while it is empty.</summary>
    public string value
    {
        get { return m_strValue; }
        set { m_strValue = value ?? string.Empty; if (label != null && m_strValue.Length > 0) label.text = m_strValue; }
    }
    string StandIn.IShown.Shown { get { return "input \"" + m_strValue + "\""; } }
}

public class UIToggle : MonoBehaviour, StandIn.IShown
{
    /// <summary>The toggle that changed last, whose change the game's handlers read.</summary>
    public static UIToggle current;
    bool m_isValue;
    public int group;

    public bool value
    {
        get { return m_isValue; }
        set
        {
            if (m_isValue == value) return;
            m_isValue = value;
            if (value && group != 0)
                foreach (Component c in StandIn.Player.LiveComponents())
                    if (c is UIToggle && c != this && ((UIToggle)c).group == group) ((UIToggle)c).m_isValue = false;
            current = this;
        }
    }

    void OnClick()
    {
        if (group == 0 || !m_isValue) value = !m_isValue;
    }
    string StandIn.IShown.Shown { get { return "toggle " + (m_isValue ? "on" : "off"); } }
}

public class UISlider : MonoBehaviour
{
    float m_fValue;
    public float value { get { return m_fValue; } set { m_fValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : UISlider { }

public class UIScrollView : MonoBehaviour
{
    public Vector2 dragAmount;
    public void SetDragAmount(float x, float y, bool updateScrollbars) { dragAmount = new Vector2(x, y); }
}

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }
    public void CenterOn(Transform target) { centeredObject = target != null ? target.gameObject : null; }
}

public class UICamera : MonoBehaviour
{
    /// <summary>Whether the pointer is over a widget; the stand-in draws no UI, so never.</summary>
    public static bool isOverUI { get { return false; } }
    public static Camera mainCamera { get { return Camera.main; } }
}

/// <summary>Lays its active children out in a column of cells.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 200f;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).gameObject.activeSelf) list.Add(transform.GetChild(i));
        return list;
    }
    public Transform GetChild(int index) { List<Transform> l = GetChildList(); return index < l.Count ? l[index] : null; }
    public void Reposition()
    {
        List<Transform> l = GetChildList();
        for (int i = 0; i < l.Count; i++) l[i].localPosition = new Vector3(0, -i * cellHeight, l[i].localPosition.z);
    }
}

/// <summary>Stacks its active children from the top, padding apart.</summary>
public class UITable : MonoBehaviour
{
    public Vector2 padding = Vector2.zero;
    public float rowHeight = 100f;
    public void Reposition()
    {
        float y = -padding.y;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            t.localPosition = new Vector3(padding.x, y, t.localPosition.z);
            y -= rowHeight + padding.y * 2;
        }
    }
}

public static class NGUITools
{
    /// <summary>A clone of prefab under parent, at the parent's origin and on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        go.transform.SetParent(parent.transform, false);
        go.layer = parent.layer;
        return go;
    }
    public static void UpdateWidgetCollider(GameObject go) { }
}
