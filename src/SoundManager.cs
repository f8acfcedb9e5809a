/*
 * Plays the clips under Resources/Sound by name. Channel 0 is the background music and follows the
 * "bgmSound" setting; the other channels and the one-shot sounds are effects and follow
 * "effectSound" (LobbyScene_SettingPanel keeps both in PlayerPrefs, 1 on and 0 off).
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    const int CHANNEL_COUNT = 4;

    private static SoundManager m_pInst;

    AudioSource[] m_aChannel;
    string[] m_aChannelClipName;
    AudioSource m_pShotSource;
    Dictionary<string, AudioClip> m_dClipMap;

    public static SoundManager Instance
    {
        get
        {
            if (m_pInst == null)
            {
                m_pInst = new GameObject("SoundManager").AddComponent<SoundManager>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        m_pInst = this;

        m_aChannel = new AudioSource[CHANNEL_COUNT];
        m_aChannelClipName = new string[CHANNEL_COUNT];
        for (int i = 0; i < CHANNEL_COUNT; ++i)
        {
            m_aChannel[i] = gameObject.AddComponent<AudioSource>();
            m_aChannelClipName[i] = string.Empty;
        }
        m_pShotSource = gameObject.AddComponent<AudioSource>();
        m_dClipMap = new Dictionary<string, AudioClip>();
    }

    bool IsBgmOn()
    {
        return PlayerPrefs.GetInt("bgmSound", 1) == 1;
    }

    bool IsEffectOn()
    {
        return PlayerPrefs.GetInt("effectSound", 1) == 1;
    }

    AudioClip GetClip(string name)
    {
        AudioClip clip;
        if (!m_dClipMap.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>("Sound/" + name);
            m_dClipMap.Add(name, clip);
        }
        return clip;
    }

    /// <summary>Plays the clip on the channel; a clip already playing there under that name keeps on without restarting.</summary>
    public void Play(string name, int channel, bool loop)
    {
        if (channel == 0 ? !IsBgmOn() : !IsEffectOn())
        {
            return;
        }

        AudioSource source = m_aChannel[channel];
        if (m_aChannelClipName[channel] == name && source.isPlaying)
        {
            return;
        }

        AudioClip clip = GetClip(name);
        if (clip == null)
        {
            return;
        }

        m_aChannelClipName[channel] = name;
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }

    /// <summary>Stops every channel that plays the clip of that name.</summary>
    public void Stop(string name)
    {
        for (int i = 0; i < CHANNEL_COUNT; ++i)
        {
            if (m_aChannelClipName[i] == name)
            {
                m_aChannel[i].Stop();
                m_aChannelClipName[i] = string.Empty;
            }
        }
    }

    /// <summary>An effect played once, over whatever else is playing.</summary>
    public void PlayShot(string name)
    {
        if (!IsEffectOn())
        {
            return;
        }

        AudioClip clip = GetClip(name);
        if (clip != null)
        {
            m_pShotSource.PlayOneShot(clip);
        }
    }

    /// <summary>An effect played on the caller's own AudioSource: once over it when isOneShot, otherwise as its clip.</summary>
    public void PlayAudioSource(AudioSource source, string name, bool isOneShot)
    {
        if (!IsEffectOn() || source == null)
        {
            return;
        }

        AudioClip clip = GetClip(name);
        if (clip == null)
        {
            return;
        }

        if (isOneShot)
        {
            source.PlayOneShot(clip);
        }
        else
        {
            source.clip = clip;
            source.Play();
        }
    }
}
