/*
 * Plays sound effects on one AudioSource, looking up clip sets by SFXType in a dictionary built
 * from the inspector list at Start. A duplicate Type in that list makes Dictionary.Add throw. Each
 * type plays at most once per frame, because LateUpdate clears the played list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFXManager : MonoBehaviour
{
    private AudioSource m_Audio;

    [SerializeField] private SFXData[] _sfxDatas;
    private Dictionary<SFXType, SFXData> _sfxDict = new Dictionary<SFXType, SFXData>();

    private List<SFXType> _preventRetriggers = new List<SFXType>();

    void Start()
    {
        m_Audio = GetComponent<AudioSource>();
        foreach (SFXData data in _sfxDatas)
        {
            _sfxDict.Add(data.Type, data);
        }
    }

    public void PlayEffect(SFXType type, float volume = 0f, bool randomised = false)
    {
        if (type == SFXType.None)
        {
            return;
        }

        if (_preventRetriggers.Contains(type))
        {
            return;
        }

        if (!_sfxDict.ContainsKey(type))
        {
            return;
        }

        _preventRetriggers.Add(type);
        
        // A volume of 0 or less falls back to the type's DefaultVolume.
        float vol = volume > 0 ? volume : _sfxDict[type].DefaultVolume;
        PlayEffect(_sfxDict[type].Clips, vol, randomised);
    }
    
    public void PlayEffect(AudioClip[] clips, float volume = 1, bool randomised = false)
    {
        // Pitch persists on the shared source, so non-randomised calls reset it to 1; randomised
        // calls use a pitch between 0.9 and 1.1.
        m_Audio.pitch = randomised ? Random.Range(0.9f, 1.1f) : 1;
        m_Audio.PlayOneShot(clips[Random.Range(0, clips.Length)], volume);
    }
    
    public void PlayEffect(AudioClip clip, float volume = 1, bool randomised = false)
    {
        m_Audio.pitch = randomised ? Random.Range(0.9f, 1.1f) : 1;
        m_Audio.PlayOneShot(clip, volume);
    }

    private void LateUpdate()
    {
        _preventRetriggers.Clear();
    }
}
