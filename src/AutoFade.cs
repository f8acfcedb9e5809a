/*
 * Scene change with a fade: the screen fades out, the scene loads, and it fades back in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class AutoFade : MonoBehaviour
{
    const float FADE_OUT_TIME = 0.5f;
    const float FADE_IN_TIME = 0.5f;

    private static AutoFade m_pInst;

    string m_strLevelName;
    bool m_isFading;
    float m_fAlpha;     // 0: the scene shows, 1: the screen is black

    static AutoFade Instance
    {
        get
        {
            if (m_pInst == null)
            {
                m_pInst = new GameObject("AutoFade").AddComponent<AutoFade>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        // The fade outlives the scene it leaves, to fade the new one in.
        DontDestroyOnLoad(this);
        m_pInst = this;
    }

    /// <summary>A second call while a fade runs is ignored.</summary>
    public static void LoadLevel(string levelName)
    {
        if (Instance.m_isFading)
        {
            return;
        }

        Instance.m_strLevelName = levelName;
        Instance.m_isFading = true;
        Instance.StartCoroutine(Instance.Fade());
    }

    IEnumerator Fade()
    {
        while (m_fAlpha < 1f)
        {
            yield return new WaitForEndOfFrame();
            m_fAlpha = Mathf.Clamp01(m_fAlpha + Time.deltaTime / FADE_OUT_TIME);
        }

        SceneManager.LoadScene(m_strLevelName);

        while (m_fAlpha > 0f)
        {
            yield return new WaitForEndOfFrame();
            m_fAlpha = Mathf.Clamp01(m_fAlpha - Time.deltaTime / FADE_IN_TIME);
        }

        m_isFading = false;
    }
}
