/*
 * Presents a levelled-up part model inside a container. Open places the part and builds a scale
 * tween and a 720° spin tween, both waiting fuse seconds. Update advances them each frame, and the
 * spin's completion ends the updates. Close hides the part and detaches the completion handler;
 * LevelUpData is a plain name-and-level record.
 */
using UnityEngine;

public class LevelUpData
{
	public string partName;
	public int level;
}

public class LevelUpPartController : MonoBehaviour
{	
	//----------------------------------------
	// Set in Inspector
	//----------------------------------------
	[SerializeField] private GameObject container;

	//----------------------------------------
	// Members
	//----------------------------------------
	private LevelUpPartObject levelUpPart;
	private BasicTween scaleTween;
	private BasicTween rotateTween;

	private bool _open;
	private bool _openComplete;
	
	//----------------------------------------
	// Init
	//----------------------------------------
	public void Open(LevelUpPartObject levelUpPart, float fuse)
	{
		this.levelUpPart = levelUpPart;
		this.levelUpPart.gameObject.SetActive(true);
		this.levelUpPart.gameObject.transform.SetParent(container.transform);
		// Pushed to z −100, scaled by 500 and tilted around x. It is also put on this object's
		// layer so that layer-based camera culling treats it like the container.
		this.levelUpPart.gameObject.transform.localPosition = new Vector3(0, this.levelUpPart.offsetY, -100);
		this.levelUpPart.gameObject.transform.localScale = new Vector3(500, 500, 500);
		this.levelUpPart.gameObject.transform.eulerAngles = new Vector3(this.levelUpPart.tilt, 0, 0);
		this.levelUpPart.gameObject.layer = gameObject.layer;

		scaleTween = new BasicTween(0.1f, 1, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), fuse);

		container.transform.localScale = new Vector3(scaleTween.value, scaleTween.value, 1);
		
		rotateTween = new BasicTween(0, 720, 1.25f, new EaseFuntion(Ease.ExpoEaseOut), fuse);		
		rotateTween.AddEventListener("complete",onOpenComplete);

		// Kept hidden until Update sees the scale tween start after the fuse.
		levelUpPart.gameObject.SetActive(false);
		
		_open = true;
		_openComplete =  false;	
	}

	//----------------------------------------
	// Close
	//----------------------------------------
	public void Close()
	{
		if (levelUpPart != null)
		{
			levelUpPart.gameObject.SetActive(false);
		}

		_open = false;
		_openComplete = false;
	
		if (rotateTween != null) rotateTween.RemoveEventListener("complete", onOpenComplete);
	}

	//----------------------------------------
	// Update
	//----------------------------------------
	public void Update()
	{
		// Only the spin's completion sets _openComplete, so the 0.35 s scale finishes well before
		// updates stop at 1.25 s.
		if (_open && !_openComplete)
		{
			float s = scaleTween.Update();
			container.transform.localScale = new Vector3(s, s, 1);
			if (scaleTween.HasStarted)
			{
				levelUpPart.gameObject.SetActive(true);
			}

			float r = rotateTween.Update();

			// Only the y angle comes from the tween, which keeps the tilt set in Open.
			levelUpPart.gameObject.transform.eulerAngles = new Vector3(levelUpPart.gameObject.transform.eulerAngles.x, r, levelUpPart.gameObject.transform.eulerAngles.z);
		}
	}

	private void onOpenComplete()
	{
		rotateTween.RemoveEventListener("complete", onOpenComplete);
		_openComplete = true;
	}	
}
