/*
 * Drives the animated results display around a blade. Init reparents the given blade under the
 * blade container and must run before Open, because Open and Update position that blade. Open
 * fades the UI in and starts three eased tweens that move the blade, the glow and the stadium
 * along z. Once open, Update advances all three tweens every frame. Whether open or not, Update
 * also keeps the fog pinned to a point below the screen. Close hides the object and then destroys
 * it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AvatarTrackResults : MonoBehaviour
{

	[SerializeField] GameObject bladeContainer;
	[SerializeField] GameObject glow;
	[SerializeField] GameObject stadium;
	[SerializeField] GameObject fog;
	
	public float fadeEaseTime =0.75f;
	public float bladeEaseTime = 0.75f;
	public float stadiumEaseTime = 2.5f;
	public float beginGlowZ = 8f;
	public float endGlowZ = 3.5f;
	public float beginBladeZ = 6f;
	public float endBladeZ = 1.5f;
	public float beginStadiumZ = 1f;
	public float bladeY = -0.15f;
	public float glowY;

	public float bladeFuse = 0f;
	public float glowFuse = 0f;
	public float glowEaseTime = 0.75f;

	private float bladeX;
	private float glowX;
	private BasicTween bladeTween;
	private BasicTween glowTween;
	private BasicTween stadiumTween;
	private bool _open = false;
	
	private BeyBlade blade;

	public void Init(BeyBlade blade)
	{
		// Stored so that Open and Update can call SetPosition on it.
		this.blade = blade;
		blade.transform.parent = bladeContainer.transform;
		// Clearing the flag here keeps Update from touching tweens until Open has created them.
		_open = false;
	}
	
	public void Open()
	{
		UIManager.Instance.FadeIn( true, true, fadeEaseTime, null );
		
		//BLADE OPEN
		bladeTween = new BasicTween( beginBladeZ, endBladeZ, bladeEaseTime, new EaseFuntion( Ease.ExpoEaseOut ), bladeFuse );
		// Each object is placed at its tween's first value right away, so it starts there before
		// the first Update runs.
		blade.SetPosition( new Vector3( bladeX,  bladeY, bladeTween.value ) );
		
		//GLOW OPEN
		glowTween = new BasicTween( beginGlowZ, endGlowZ, glowEaseTime, new EaseFuntion( Ease.ExpoEaseOut ), glowFuse);
		glow.transform.localPosition = new Vector3( glowX, glowY, glowTween.value );
		
		//STADIUM OPEN
		stadiumTween = new BasicTween( beginStadiumZ, 10, stadiumEaseTime, new EaseFuntion( Ease.QuartEaseOut ), 0 );
		stadium.transform.localPosition = new Vector3( 0, 0, stadiumTween.value );
		
		// Set only after all three tweens exist, because Update reads all of them once this is
		// true.
		_open = true;
	}

	public void Close()
	{
		// Deactivating hides the object at once, since Destroy only takes effect later in the
		// frame.
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
	
	public void Update()
	{
		// Until Open has run the tweens are null, so this guard is what keeps Update from reading
		// them.
		if( _open )
		{
			//BLADE OPEN
			float bladeZ = bladeTween.Update();
			blade.SetPosition( new Vector3( bladeX, bladeY, bladeZ ) );
			
			//GLOW OPEN
			float glowZ = glowTween.Update();
			glow.transform.localPosition = new Vector3( glowX, glowY, glowZ );
			
			//STADIUM OPEN
			float stadiumZ = stadiumTween.Update();
			stadium.transform.localPosition = new Vector3( 0, 0, stadiumZ );
		}
		
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		// The point is horizontally centred, two screen heights below the bottom edge, and 5 units
		// from the camera, so a 1920x1080 screen gives (960, -2160, 5).
		Vector3 fogPos = Camera.main.ScreenToWorldPoint(new Vector3(screenWidth/2.0f,-screenHeight*2,5));
		fog.gameObject.transform.localPosition = new Vector3( fogPos.x, fogPos.y, fogPos.z);
	}

	public bool IsOpen
	{
		get
		{
			return _open;
		}
	}

}
