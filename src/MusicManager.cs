using UnityEngine;

public class MusicManager : MonoBehaviour
{
    const string DIRECTORY = "Audio/Music/";
	private static MusicManager _instance;

	// one at a time for now
    private MusicTrack currTrack;
   
	private bool _mute;
	private float _volume;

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
        // Set before Init and Play so the starting target volume follows the mute state.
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
			// Only the current track gets the value, and Mute later overwrites the track's volume
			// with 0 or 1.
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
