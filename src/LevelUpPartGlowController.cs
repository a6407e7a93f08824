/*
 * Fades and grows a glow for the level-up display. Open builds an alpha tween from 0 to 1 and a
 * scale tween from 0.6 to 1. Update applies both to the CanvasGroup and the glow until the fade
 * completes.
 */
using UnityEngine;

public class LevelUpPartGlowController : MonoBehaviour
{	
	//----------------------------------------
	// Set in Inspector
	//----------------------------------------
	[SerializeField] private GameObject glow;

	private BasicTween alphaTween;
	private BasicTween scaleTween;
	
	private bool _open;
	private bool _openComplete;
	
	//----------------------------------------
	// Open
	//----------------------------------------
	public void Open(float fuse)
	{
		// The fade starts 0.25 s after the scale; both are measured from fuse.
		alphaTween = new BasicTween(0, 1, 2, new EaseFuntion(Ease.QuartEaseOut), fuse + 0.25f);
		// Needs a CanvasGroup on this object, which is looked up again on every use.
		GetComponent<CanvasGroup>().alpha = alphaTween.value;

		scaleTween = new BasicTween(0.6f, 1, 0.75f, new EaseFuntion(Ease.QuartEaseOut), fuse);
		glow.transform.localScale = new Vector3(scaleTween.value, scaleTween.value, 1);
		alphaTween.AddEventListener("complete",onOpenComplete);
		
		_open = true;
		_openComplete = false;
	}

	//----------------------------------------
	// Close
	//----------------------------------------
	public void Close()
	{
		_open = false;
		_openComplete = false;
	
		// Only detaches the handler; the glow keeps its last alpha and scale.
		if(alphaTween != null) alphaTween.RemoveEventListener("complete",onOpenComplete);
	}

	//----------------------------------------
	// Update
	//----------------------------------------
	public void Update()
	{
		// Updates stop once the 2s fade, which ends after the 0.75s scale, finishes.
		if (_open && !_openComplete)
		{
			float a = alphaTween.Update();
			GetComponent<CanvasGroup>().alpha = a;

			float s = scaleTween.Update();
			glow.transform.localScale = new Vector3(s, s, 1);
		}
	}

	private void onOpenComplete()
	{
		alphaTween.RemoveEventListener("complete",onOpenComplete);
		_openComplete = true;
	}	
}
