/*
 * Slides a panel between closePosition and openPosition by running separate BasicTweens for local
 * x and y in each Update. Both share duration, ease and fuse, so ySlide's completion stands for
 * the whole move. Alpha stays 0 until the x tween has started, and completion dispatches OPEN or
 * CLOSE through dispatch. Only Init creates dispatch, so Init or an assignment of dispatch must
 * come before any completion or SnapClose.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class SlidePanel : MonoBehaviour {

	public Vector2 openPosition;
	public Vector2 closePosition;

	public EventDispatcher dispatch;

	private BasicTween xSlide;
	private BasicTween ySlide;

	private bool _sliding;
	private bool _openning;

	public float openDuration  = 0.35f;
	public float closeDuration = 0.35f;

	public EaseFuntion openEase 	= new EaseFuntion(Ease.ExpoEaseOut);
	public EaseFuntion closeEase 	= new EaseFuntion(Ease.QuartEaseIn);

	public void Init(float openX = 0.0f, float closeX = 0.0f, float openY = 0.0f, float closeY = 0.0f)
	{
		dispatch = new EventDispatcher();

		openPosition.x = openX;
		openPosition.y = openY;

		closePosition.x = closeX;
		closePosition.y = closeY;
	}

	public void Open(float fuse, float durationOffset = 0.0f)
	{
		gameObject.SetActive(true);
		gameObject.GetComponent<CanvasGroup>().alpha = 0;

		// Always starts from closePosition, unlike PopOutPanel's close, so reopening mid-slide
		// jumps back to the closed spot.
		xSlide = new BasicTween(closePosition.x, openPosition.x, openDuration + durationOffset, openEase, fuse);
		ySlide = new BasicTween(closePosition.y, openPosition.y, openDuration + durationOffset, openEase, fuse);
		transform.localPosition = new Vector3(xSlide.value, ySlide.value, 0);
		ySlide.RemoveEventListener(EventDispatcher.COMPLETE, OnCloseComplete);
		ySlide.AddEventListener(EventDispatcher.COMPLETE, OnOpenComplete);

		_sliding = true;
		_openning = true;
	}

	public void Close(float fuse, float durationOffset = 0.0f, bool animate = true)
	{
		if(!animate)
		{
			SnapClose();
			return;
		}

		// Likewise always starts from openPosition, not from the current position.
		xSlide = new BasicTween(openPosition.x, closePosition.x, closeDuration + durationOffset, closeEase, fuse);
		ySlide = new BasicTween(openPosition.y, closePosition.y, closeDuration + durationOffset, closeEase, fuse);
		transform.localPosition = new Vector3(xSlide.value, ySlide.value, 0);
		ySlide.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
		ySlide.AddEventListener(EventDispatcher.COMPLETE, OnCloseComplete);
		
		_sliding = true;
		_openning = false;
	}

	public void SnapClose()
	{
		gameObject.SetActive(false);
		OnCloseComplete();
		_sliding = false;
	}

	public void Update()
	{
		if(_sliding)
		{
			float x = xSlide.Update();
			float y = ySlide.Update();

			// z is forced to 0 each frame.
			transform.localPosition = new Vector3(x, y, 0);

			if(_openning && xSlide.HasStarted)
			{
				gameObject.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
	}

	/// <summary>
	/// Stops without dispatching and leaves alpha as it is; a later Open hides the panel again
	/// itself.
	/// </summary>
	public void Exit()
	{
		gameObject.SetActive(false);

		if(ySlide != null)
		{
			ySlide.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
			ySlide.RemoveEventListener(EventDispatcher.COMPLETE, OnCloseComplete);
		}

		_sliding = false;
	}

	void OnOpenComplete()
	{
		ySlide.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
		_openning = false;
		_sliding = false;
		dispatch.DispatchEvent(EventDispatcher.OPEN);
	}

	void OnCloseComplete()
	{
		gameObject.GetComponent<CanvasGroup>().alpha = 0;
		// The null check lets SnapClose run before any Open has created a tween.
		if(ySlide != null)
		{
			ySlide.RemoveEventListener(EventDispatcher.COMPLETE, OnCloseComplete);
		}
		_sliding = false;
		dispatch.DispatchEvent(EventDispatcher.CLOSE);
	}
}
