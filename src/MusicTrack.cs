/*
 * Plays one looping music clip and eases its AudioSource volume toward a target each frame, which
 * produces fade-ins, fade-outs and crossfades when two tracks overlap. Init must come before Play,
 * since it adds the source. Muting sets the target to 0 but keeps the last unmuted volume; after
 * Stop, the object destroys itself once the volume drops below 0.01.
 */
using UnityEngine;

public class MusicTrack : MonoBehaviour 
{
    private AudioSource source;

	private string _id;
    private bool _mute;
    private bool _stopped;
    private float _volume = 1.0f;
    // The volume last set while not muted, which unmuting brings back.
    private float _unmutedVolume = 1.0f;
    private bool _crossFade = true;

    public void Init(string id, AudioClip clip)
    {
        _id = id;
        gameObject.AddComponent<AudioSource>();

        source = gameObject.GetComponent<AudioSource>();
        source.clip = clip;
        source.loop = true;
    }

    public void Play(bool crossFade)
    {
        _stopped = false;
        if(crossFade)
        {
            // Starts silent so Update fades it in.
            source.volume = 0;
        }
        else
        {
            source.volume = Volume;
        }
        source.Play();
    }

    public void Stop(bool crossFade)
    {
        _stopped = true;
        if(crossFade)
        {
            Volume = 0;
        }
        else
        {
            // Silenced at once, so the next Update destroys it.
            source.volume = 0;
            Volume = 0;
        }
    }

    /// <summary>
    /// The volume moves 10% of the remaining gap per frame, so fade speed depends on frame rate:
    /// from 0 toward 1 it reads 0.1, 0.19, 0.271.
    /// </summary>
    public void Update()
    {
        if(_stopped && source.volume < 0.01f)
        {
            Destroy(gameObject);
        }

        // music crossfade
        source.volume += (Volume - source.volume) * 0.1f;
    }

    public bool Mute 
    {
        get
        {
            return _mute;
        }
        set
        {
            _mute = value;
            if (_mute)
            {
                Volume = 0;
            }
            else
            {
                Volume = _unmutedVolume;
            }
        }
    }

	public float Volume 
    {
        get
        {
            return _volume;
        }
        set
        {
            _volume = value;
            if (!_mute)
            {
                _unmutedVolume = value;
            }
        }
    }

	public string ID 
    {
        get
        {
            return _id;
        }
    }
}	
