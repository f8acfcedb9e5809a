// Stand-in for Unity's TextMesh and AudioSource: they hold what the code sets; nothing is drawn
// or played.
namespace UnityEngine
{
    public class TextMesh : Component, StandIn.IShown
    {
        string m_strText = string.Empty;
        public Color color = Color.white;
        public string text { get { return m_strText; } set { m_strText = value ?? string.Empty; } }
        string StandIn.IShown.Shown { get { return "text \"" + m_strText.Replace("\n", "\\n") + "\""; } }
    }

    public class AudioSource : Behaviour { }
}
