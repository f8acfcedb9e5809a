// Stand-in for Unity's TextMesh, AudioClip and AudioSource: they hold what the code sets; nothing is drawn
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

    /// <summary>A sound; the stand-in's clips are blank placeholders.</summary>
    public class AudioClip : Object { }

    /// <summary>Keeps the clip it is given and whether it plays; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip oneShot) { }
    }
}
