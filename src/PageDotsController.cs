/*
 * Builds a horizontal row of pagination dots, one per arena description, and turns clicks on the
 * row into NEXT or PREV events on its dispatcher. Init destroys any earlier dots, lays the new
 * ones out left to right with 20 units of spacing, resizes the row to fit and shifts it left by
 * half that width. ActivateDot highlights one dot and records it as current. OnClick compares the
 * click's x with the active dot's centre to choose a direction, and dispatches nothing past either
 * end of the range.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class PageDotsController : MonoBehaviour {

	[SerializeField]
	private GameObject pageDotPrefab;
	
	private EventTrigger eventTrigger;
	private ArenaDesc[] arenaDescriptions;
	private List<PaginationDot> dots;
	private EventDispatcher _dispatch;

	private int currDot = 0;

	public void Init(ArenaDesc[] arenaDescriptions) {
		this.arenaDescriptions = arenaDescriptions;
		if(dots != null) {
			foreach(PaginationDot dot in dots) {
				Destroy(dot.gameObject);
			}
		}
		dots = new List<PaginationDot>();

		float spacing = 20f;
		// stepMovement starts at one spacing and grows by each dot's width plus spacing, so it
		// ends as the total row width. Three dots of width 10 give 20 + 3 × 30 = 110.
		float stepMovement = spacing;
		for(int i=0; i<arenaDescriptions.Length; i++) {
			GameObject dotObj = Instantiate(pageDotPrefab);
			PaginationDot dot = dotObj.GetComponent<PaginationDot>();
			dot.Init(i);
			float width = dot.Width;
			dotObj.transform.SetParent(transform);
			dotObj.transform.localScale = transform.localScale;
			dotObj.transform.localPosition = new Vector3(stepMovement, 0, 0);
			stepMovement += width;
			stepMovement += spacing;

			dots.Add(dot);
		}

		// Listener, added by the first Init only, so a click is handled once however often the
		// dots are rebuilt.
		if(eventTrigger == null) {
			eventTrigger = GetComponent<EventTrigger>();
			EventTrigger.Entry onClick = new EventTrigger.Entry();
			onClick.eventID = EventTriggerType.PointerClick;
			onClick.callback.AddListener( ( data ) => { OnClick((PointerEventData)data); } );
			eventTrigger.triggers.Add(onClick);
		}

		// Resize
		RectTransform rect = GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(stepMovement, rect.sizeDelta.y);

		UnityEngine.Transform ownTransform = gameObject.transform;
		// Moves the row left by half its width, e.g. -55 for the 110 example.
		ownTransform.localPosition = new Vector3(-stepMovement / 2, ownTransform.localPosition.y, 0);
	}

	/// <summary>
	/// Created lazily on first access, so listeners can subscribe before Init runs.
	/// </summary>
	public EventDispatcher Dispatch {
		get {
			if(_dispatch == null) {
				_dispatch = new EventDispatcher();
			}
			return _dispatch;
		}
	}

	public void ActivateDot(int index) {
		for(int i=0; i<dots.Count; i++) {
			// Matches on each dot's stored Index rather than its list position, and deactivates
			// every other dot.
			if(dots[i].Index == index) {
				dots[i].Activate();
			} else {
				dots[i].Deactivate();
			}
		}
		currDot = index;
	}

	public void OnClick(PointerEventData eventData) {
		Vector2 localMousePosition;
		// Converts the screen click into this rect's local space through the UI camera so it can
		// be compared with the dots' local positions.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, UIManager.Instance.UICamera, out localMousePosition);
		float activeDotX = GetActiveDotX();
		float distance = localMousePosition.x - activeDotX;
		float sensitivity = 10f;
		// Clicks within 10 units of the active dot's centre are ignored. Further right asks for
		// the next page and further left for the previous one, unless currDot is already at that
		// end.
		if(Mathf.Abs(distance) > sensitivity) {
			if(distance > 1f) {
				if(currDot < arenaDescriptions.Length - 1) {
					Dispatch.DispatchEvent(EventDispatcher.NEXT);
				}
			} else {	// < 0
				if(currDot != 0) {
					Dispatch.DispatchEvent(EventDispatcher.PREV);
				}
			}
		}
	}

	private float GetActiveDotX() {
		for(int i=0; i<dots.Count; i++) {
			if(dots[i].IsActive) {
				float x = dots[i].transform.localPosition.x;
				x += dots[i].GetComponent<PaginationDot>().Width / 2;
				return x;
			}
		}
		// With no active dot, the centre is taken as 0.
		return 0;
	}
}
