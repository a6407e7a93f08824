/*
 * Pops a panel open or closed by tweening its uniform x/y scale between closeScale and openScale
 * with a BasicTween advanced in Update. While opening, the CanvasGroup alpha stays 0 until the
 * tween reports it has started, so a fused open does not flash at full size. Completion listeners
 * end the animation and announce OPEN or CLOSE through Dispatch, while Exit stops everything
 * without dispatching an event.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class PopOutPanel : MonoBehaviour {

	public float openScale = 1.0f;
	public float closeScale = 0.7f;

	private BasicTween transition;
	private bool openning;
	private bool animating;

	public EaseFuntion openEase = new EaseFuntion(Ease.BackEaseOut);
	public EaseFuntion closeEase = new EaseFuntion(Ease.QuintEaseIn);

	public float openEaseDuration = 0.35f;
	public float closeEaseDuration = 0.35f;

	public void Init(float openScale, float closeScale)
	{
		this.openScale = openScale;
		this.closeScale = closeScale;
	}

	public void Open(float fuse = 0, float durationOffset = 0)
	{
		gameObject.SetActive(true);
		gameObject.GetComponent<CanvasGroup>().alpha = 0;

		transition = new BasicTween(closeScale, openScale, openEaseDuration + durationOffset, openEase, fuse);
		transition.AddEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
		transform.localScale = new Vector3(transition.value, transition.value, 1);
		openning = true;

		animating = true;
	}

	public void Close(float fuse = 0, float durationOffset = 0, bool animate = true)
	{
		if(!animate)
		{
			SnapClose();
			return;
		}

		// Starts from the current scale, so closing mid-open shrinks from wherever the panel is.
		transition = new BasicTween(transform.localScale.x, closeScale, closeEaseDuration + durationOffset, closeEase, fuse);
		transition.AddEventListener(EventDispatcher.COMPLETE, OnCloseComplete);
		transform.localScale = new Vector3(transition.value, transition.value, 1);
		openning = false;

		animating = true;
	}

	/// <summary>
	/// Skips the tween: deactivates at once and still dispatches CLOSE.
	/// </summary>
	public void SnapClose()
	{
		OnCloseComplete();
	}

	/// <summary>
	/// Unity calls Update only while the object is active, so a deactivated panel's tween pauses.
	/// </summary>
	public void Update()
	{
		if(animating)
		{
			float scale = transition.Update();

			transform.localScale = new Vector3(scale, scale, 1);

			if(openning && transition.HasStarted)
			{
				gameObject.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
	}

	public void Exit()
	{
		gameObject.SetActive(false);

		if(transition != null)
		{
			transition.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
		}

		openning = false;
		animating = false;
	}

	/// <summary>
	/// Created on first use so listeners can subscribe before the first open or close.
	/// </summary>
	EventDispatcher _dispatch;
	public EventDispatcher Dispatch
	{
		get
		{
			if(_dispatch == null)
			{
				_dispatch = new EventDispatcher();
			}
			return _dispatch;
		}
	}

	void OnOpenComplete()
	{
		if(transition!= null)
		{
			transition.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
		}
		openning = false;
		animating = false;

		Dispatch.DispatchEvent(EventDispatcher.OPEN);
	}

	void OnCloseComplete()
	{
		gameObject.SetActive(false);
		// Resetting alpha keeps the next Open hidden until its tween starts.
		gameObject.GetComponent<CanvasGroup>().alpha = 0;

		if(transition!= null)
		{
			transition.RemoveEventListener(EventDispatcher.COMPLETE, OnCloseComplete);
		}
		openning = false;
		animating = false;

		Dispatch.DispatchEvent(EventDispatcher.CLOSE);
	}
}
