using UnityEngine;

public class MusicManager : MonoBehaviour
{
    const string DIRECTORY = "Audio/Music/";
	private static MusicManager _instance;

	// one at a time for now
    private MusicTrack currTrack;
   
	private bool _mute;
	private float _volume = 1.0f;

	// Singleton
	public static MusicManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("MusicManager");
				_instance = go.AddComponent<MusicManager>();
			}
		return _instance;
		}
	}

    public void Play(string trackID, bool crossFade = true)
    {
        if(currTrack != null)
        {
            // Asking for the current track again does nothing and does not restart it.
            if(currTrack.ID == trackID)
            {
                //already playing!
                return;
            }
            currTrack.Stop(crossFade);
        }

        GameObject go = new GameObject("MusicTrack(" + trackID + ")");
        // Tracks load from Resources under Audio/Music/; a missing one gives a null clip.
        AudioClip clip = Resources.Load(DIRECTORY + trackID) as AudioClip;

        go.transform.SetParent(transform);
        currTrack = go.AddComponent<MusicTrack>();
        // Set before Init and Play so the starting target volume follows the volume and mute state.
        currTrack.Volume = _volume;
        currTrack.Mute = _mute;

        Debug.Log("playing music track: " + trackID + " mute: " + _mute);

        currTrack.Init(trackID, clip);
        currTrack.Play(crossFade);
    }

    public void Stop(bool crossFade = true)
    {
        if(currTrack != null)
        {
            currTrack.Stop(crossFade);
            // The stopped track fades out on its own; the next Play starts the music again.
            currTrack = null;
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
			// Only the current track gets the value; a new track gets it when it starts.
			_volume = value;
			if(currTrack != null)
            {
                currTrack.Volume = _volume;
            }
		}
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
            if(currTrack != null)
            {
                currTrack.Mute = _mute;
            }
        }
	}
}  
