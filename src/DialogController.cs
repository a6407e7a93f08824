/*
 * Base MonoBehaviour for one named dialog panel that DialogManager instantiates, tracks and
 * reuses. Initialize stores the name and parents the object under the manager's UI or alert
 * transform according to Type. Enter and Exit only set state flags, while Entered and Exited do
 * the bookkeeping and run the callbacks, so whatever drives a transition must call them when it
 * ends. Exited removes the dialog from the manager's active map, then either destroys it or parks
 * it in the inactive map for reuse. The slide and fade helpers run iTween animations scaled by
 * UIScale and report back by method name on this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class DialogController : MonoBehaviour {

    [HideInInspector]
    public string Name;

    public DialogType Type;

    public int SortingOrder;

    public bool Modal;

    protected bool IsEntering;
    protected bool IsExiting;
    protected bool IsEntered;
    protected bool TerminateOnExit;

    public System.Action ExitCompleteAction;
    public System.Action EnterCompleteAction;

    [HideInInspector]
    public List<DialogController> Modules;

    protected Vector3 Position
    {
        get 
        {
            return gameObject.GetComponent<RectTransform>().anchoredPosition;
        }
    }

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

	public virtual bool Initialize(string name)
	{
		Name = name;
		Modules = new List<DialogController>();

		// Parenting uses worldPositionStays false so the prefab's local layout is kept; Module and
		// other types keep their current parent, which for a module is the panel already set by
		// DialogManager.AddModule.
		if(Type == DialogType.Alert)
		{
			gameObject.transform.SetParent(DialogManager.Instance.mAlertParent, false);
		}
		else if(Type == DialogType.UI)
		{
			gameObject.transform.SetParent(DialogManager.Instance.mUIParent, false);
		}

		return true;
	}

	public virtual void Terminate()
	{
		// Destroy takes effect at the end of the frame, so the re-sort below still runs while this
		// object exists; callers arriving through Exited have already removed it from the active
		// map.
		Destroy(gameObject);
		DialogManager.Instance.SortActiveUIs();
	}

	public virtual void Enter()
	{
		gameObject.SetActive(true);
		IsEntering = true;
	}

	public virtual void Entered()
	{
		if(EnterCompleteAction != null)
		{
			EnterCompleteAction();
		}

		IsEntering = false;
		IsEntered = true;

		if(DialogManager.Instance.DialogEnteredDelegate != null)
		{
			DialogManager.Instance.DialogEnteredDelegate(Name);
		}
		Debug.Log("Enter Complete");
	}

	public virtual void Exit(bool terminate)
	{
		IsEntered = false;
		IsExiting = true;
		TerminateOnExit = terminate;
	}

	/// <summary>
	/// Order matters: the dialog leaves the active map first so Terminate's re-sort no longer
	/// includes it, and callbacks fire last so they see the final dictionary state.
	/// </summary>
	public virtual void Exited()
	{
		IsExiting = false;
		gameObject.SetActive(false);

		if(DialogManager.Instance.mActiveDialogs.ContainsKey(Name))
		{
			DialogManager.Instance.mActiveDialogs.Remove(Name);		
		}

		if(TerminateOnExit)
		{
			Terminate();
		}
		else
		{
			// A module that exits without terminating is only deactivated; it stays in its owner's
			// Modules list and is never parked in the manager's inactive map.
			if(Type != DialogType.Module)
			{	
				DialogManager.Instance.mInactiveDialogs.Add(Name, this);
			}
		}

		if(ExitCompleteAction != null)
		{
			ExitCompleteAction();
		}

		if(DialogManager.Instance.DialogExitedDelegate != null)
		{
			DialogManager.Instance.DialogExitedDelegate(Name);
		}

		Debug.Log("Exit Complete");
	}

	public void AddModule(DialogController dc)
	{
		Modules.Add(dc);
	}

	public void RemoveModule(DialogController dc)
	{
		Modules.Remove(dc);
	}

    public virtual void EndAnimation()
    {

    }

    /// <summary>
    /// Inactive or parked dialogs only store the value; it takes effect the next time the active
    /// set is sorted.
    /// </summary>
    public void SetSortOrder(int i)
    {
        SortingOrder = i;

        if (DialogManager.Instance.IsActiveUI(this))
        {
            DialogManager.Instance.SortActiveUIs();
        }
    }

    public void SetPosition(Vector2 pos)
    {
        RectTransform rt = GetComponent<RectTransform>();

        if (rt != null)
        {
            rt.anchoredPosition = pos;
        }
    }

    #region positions
    /// <summary>
    /// Translate works in the panel's own local axes; e.g. amount (0, 10, 0) with UIScale 2 moves
    /// it 20 units.
    /// </summary>
    public void MoveBy(GameObject panel, Vector3 amount)
    {
        panel.transform.Translate(amount * DialogManager.Instance.UIScale);
    }

    /// <summary>
    /// iTween moves go by the offset times UIScale, e.g. amount 100 at UIScale 1.5 moves it 150 up,
    /// and on completion invokes the method named endAction on this dialog's object, EndAnimation
    /// by default.
    /// </summary>
    public void SlideUp(GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0)
    {
        iTween.MoveBy(go,
            iTween.Hash("name", "DialogSlideUp",
            "amount", new Vector3(0, amount, 0) * DialogManager.Instance.UIScale,
            "time", time,
            "delay", delay,
            "easeType", "easeOutQuart",
            "onComplete", endAction,
            "onCompleteTarget", gameObject)
            );
    }

    public void SlideDown(GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0)
    {
        iTween.MoveBy(go,
            iTween.Hash("name", "DialogSlideDown",
            "amount", new Vector3(0, -amount, 0) * DialogManager.Instance.UIScale,
            "time", time,
            "delay", delay,
            "easeType", "easeOutQuart",
            "onComplete", endAction,
            "onCompleteTarget", gameObject)
            );
    }

    public void SlideLeft(GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0)
    {
        iTween.MoveBy(go,
            iTween.Hash("name", "DialogSlideLeft",
            "amount", new Vector3(-amount, 0, 0) * DialogManager.Instance.UIScale,
            "time", time,
            "delay", delay,
            "easeType", "easeOutQuart",
            "onComplete", endAction,
            "onCompleteTarget", gameObject)
            );
    }

    public void SlideRight(GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0)
    {
        iTween.MoveBy(go,
            iTween.Hash("name", "DialogSlideRight",
            "amount", new Vector3(amount, 0, 0) * DialogManager.Instance.UIScale,
            "time", time,
            "delay", delay,
            "easeType", "easeOutQuart",
            "onComplete", endAction,
            "onCompleteTarget", gameObject)
            );
    }
    #endregion

    #region alpha
    /// <summary>
    /// Tweens a float on this dialog's object and writes each value into the alpha of go's Image,
    /// leaving its RGB untouched, so go must carry an Image for the update to work.
    /// </summary>
    public void Fade(GameObject go, float from, float to, float time, string endAction = "EndAnimation", float delay = 0)
    {
        Image img = go.GetComponent<Image>();

        iTween.ValueTo(gameObject,
            iTween.Hash("from", from,
            "to", to,
            "time", time,
            "delay", delay,
            "onupdatetarget", gameObject,
            "onupdate", new System.Action<object>((object newVal) =>
            {
                Color c = img.color;
                c.a = (float)newVal;
                img.color = c;
            }),
            "onupdateparams", img,
            "easetype", iTween.EaseType.easeOutQuad,
            "onComplete", endAction,
            "onCompleteTarget", gameObject)
            );
    }
    #endregion

}
