/*
 * Lazily created singleton that owns every dialog: mDialogs holds prefab templates loaded by name
 * from the Resources folder Dialogs, mActiveDialogs the shown instances and mInactiveDialogs
 * hidden instances kept for reuse. Show dispatches by the template's DialogType, and ShowUI either
 * revives a parked instance or instantiates a new one. Hide and Remove only start an exit; the
 * controller's Exited later moves the instance out of the active map. Initialize must run before
 * Show can find any template, and SetDialogParents before dialogs are shown, because
 * DialogController.Initialize parents new instances under mUIParent or mAlertParent. mModalCount
 * counts modal dialogs, and SortActiveUIs restacks active ones by SortingOrder.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class DialogManager
{
    private static DialogManager s_instance;

    public static DialogManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new DialogManager();
            }
            return s_instance;
        }
    }

    private int mModalCount;

    private DialogMangerGetUIScaleDelegate mGetScaleDelegate;

    private DialogEventDelegate mDialogExitedDelegate;

    public DialogEventDelegate DialogExitedDelegate
    {
        get { return mDialogExitedDelegate; }
        set { mDialogExitedDelegate = value; }
    }

    private DialogEventDelegate mDialogEnteredDelegate;

    public DialogEventDelegate DialogEnteredDelegate
    {
        get { return mDialogEnteredDelegate; }
        set { mDialogEnteredDelegate = value; }
    }

    /// <summary>
    /// Falls back to 1 when no delegate was set, so slide and move offsets stay unscaled.
    /// </summary>
    public float UIScale
    {
        get
        {
            if (mGetScaleDelegate != null)
            {
                return mGetScaleDelegate();
            }
            return 1.0f;
        }
    }

    /// <summary>
    /// mModalCount goes up per modal shown by ShowUI and down per modal hidden or removed through
    /// Hide, Remove, HideAll and RemoveAll.
    /// </summary>
    public bool ModalActive
    {
        get
        {
            return mModalCount > 0;
        }
    }

    public Transform mUIParent;
    public Transform mAlertParent;
    public Transform mModuleParent;

    public Dictionary<string, GameObject> mDialogs = new Dictionary<string, GameObject>();
    public Dictionary<string, DialogController> mActiveDialogs = new Dictionary<string, DialogController>();
    public Dictionary<string, DialogController> mInactiveDialogs = new Dictionary<string, DialogController>();

    public DialogManager()
    {

    }

    #region setup

	/// <summary>
	/// Initialize DialogManager and load Dialogs.
	/// </summary>
    public bool Initialize()
    {
        LoadDialogs();
        return true;
    }

	/// <summary>
	/// Set the delegate used to get the UI scale.
	/// </summary>
    public void SetGetUIScaleDelegate(DialogMangerGetUIScaleDelegate getScaleDelegate)
    {
        mGetScaleDelegate = getScaleDelegate;    
    }

	/// <summary>
	/// Set parents of dialog types.
	/// </summary>
    public void SetDialogParents(Transform UIParent, Transform alertParent, Transform moduleParent)
    {
        this.mUIParent = UIParent;
        this.mAlertParent = alertParent;
        this.mModuleParent = moduleParent;
    }

    /// <summary>
    /// Builds a camera-space canvas that scales from a 1024x768 reference by width only (match 0):
    /// on a 2048-pixel-wide screen the scale factor is 2, whatever the height. The GraphicRaycaster
    /// lets its UI receive pointer events.
    /// </summary>
    public GameObject CreateUIRoot(Camera uiCamera)
    {
        GameObject UIRoot = new GameObject("UI");
        Canvas canvas = UIRoot.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.overridePixelPerfect = true;
        canvas.planeDistance = 10F;
        canvas.worldCamera = uiCamera;

        CanvasScaler scaler = UIRoot.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1024f, 768f);
        scaler.matchWidthOrHeight = 0f;
        scaler.referencePixelsPerUnit = 64f;

        UIRoot.AddComponent<GraphicRaycaster>();

        return UIRoot;
    }

    /// <summary>
    /// Only the first asset with a given name is kept; every asset under Dialogs is cast to
    /// GameObject, so any other asset type there throws.
    /// </summary>
    private void LoadDialogs()
    {
        Debug.Log("Loading Dialogs");
        
        var DialogObjects = Resources.LoadAll("Dialogs");

        for (int i = 0; i < DialogObjects.Length; i++)
        {
            if (!mDialogs.ContainsKey(DialogObjects[i].name))
            {
                mDialogs.Add(DialogObjects[i].name, (GameObject)DialogObjects[i]);
            }
        }

        PrintDialogs();
    }

    #endregion

    #region public methods

	/// <summary>
	/// Show the Dialog of the specified name.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="onComplete">Complete callback.</param>
    public DialogController Show(string name, System.Action onComplete = null)
    {
        if (!mDialogs.ContainsKey(name))
        {
            //Doesn't exist, warning, return;
            Debug.LogWarning("The Dialog " + name + " does not exist");
            return null;
        }
        // An already active dialog is returned as it is, without entering again or taking the new
        // callback; ShowUI's own active branch is therefore not reached from here.
        if (mActiveDialogs.ContainsKey(name))
        {
            //Already active
            Debug.LogWarning("The Dialog " + name + " is already active");
            return mActiveDialogs[name];
        }
        
		DialogController dc = mDialogs[name].GetComponent<DialogController>();
        if (dc == null)
        {
			Debug.LogWarning("The Dialog " + name + " does not have a DialogController Component.");
            return null;
        }
		
		// Module templates fall through to null here; they are created with AddModule instead.
		DialogType type = dc.Type;
		if(type == DialogType.UI)
		{
			return ShowUI(name, onComplete);
		}
		else if(type == DialogType.Alert)
		{
			return ShowAlert(name, onComplete);
		}

        return null;
    }

	/// <summary>
	/// Add a Dialog Module to the UI.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="dc">Dialog controller.</param>
	/// <param name="panel">Panel.</param>
    public DialogController AddModule(string name, DialogController dc, GameObject panel)
    {
		if (!mDialogs.ContainsKey(name))
		{
			//Doesn't exist, warning, return;
			Debug.LogWarning("The Dialog " + name + " does not exist");
			return null;
		}

		DialogController sourceDialog = mDialogs[name].GetComponent<DialogController>();
		if (sourceDialog == null)
		{
			Debug.LogWarning("The Module " + name + " does not have a DialogController Component.");
			return null;
		}
		if(sourceDialog.Type != DialogType.Module)
		{
			return null;
		}

		// Each call creates a fresh instance; modules are never stored in mActiveDialogs or
		// mInactiveDialogs, only in the owner's Modules list.
		GameObject module = GameObject.Instantiate(mDialogs[name]) as GameObject;
		module.name = name;

		DialogController moduleDialog = module.GetComponent<DialogController>();
		if (moduleDialog == null)
		{
			Debug.LogWarning("The Dialog " + name + " does not have a controller.");
			return null;
		}

		// Parenting happens before Initialize, which leaves a Module's parent alone, so the module
		// stays under panel rather than under any manager parent.
		module.transform.SetParent(panel.transform, false);

		dc.AddModule(moduleDialog);
		moduleDialog.Initialize(name);
		
		return moduleDialog;
    }

	/// <summary>
	/// Removes the module dialog from the controller.
	/// </summary>
	/// <param name="module">Module.</param>
	public void RemoveModule(DialogController module, DialogController controller)
	{
		// Exit(true) makes the module's Exited destroy it; the active-map lookup there finds
		// nothing, since modules are never added.
		controller.RemoveModule(module);
		module.Exit(true);
	}

    #endregion

    #region ui
    /// <summary>
    /// Reuse order: active, then parked inactive, then a new instance. A parked modal panel shown
    /// again adds to the modal count, as a new instance does.
    /// </summary>
    DialogController ShowUI(string name, System.Action completeCallback)
    {
        // Re-entering an active dialog replaces its callback and calls Enter again without
        // touching the modal count or the stacking.
        if (mActiveDialogs.ContainsKey(name))
        {		
            mActiveDialogs[name].EnterCompleteAction = completeCallback;
			mActiveDialogs[name].Enter();
			return mActiveDialogs[name];
        }

        if (mInactiveDialogs.ContainsKey(name))
        {
            DialogController dc = mInactiveDialogs[name];
			mInactiveDialogs.Remove(name);
            mActiveDialogs.Add(name, dc);
			// Counted again because Hide, Remove and HideAll subtract when a modal starts to exit.
			mModalCount += dc.Modal ? 1 : 0;
			
			dc.EnterCompleteAction = completeCallback;
			dc.Enter();
            SortActiveUIs();
            return dc;
        }

		GameObject Dialog = GameObject.Instantiate(mDialogs[name]) as GameObject;
		Dialog.name = name;
		Dialog.SetActive(true);

		DialogController controller = Dialog.GetComponent<DialogController>();
        controller.Name = name;
		
        if (controller == null)
        {
			Debug.LogWarning("The Dialog " + name + " does not have a controller.");
            return null;
        }
		
		mModalCount += controller.Modal ? 1 : 0;
		
        // Registered as active before Initialize and Enter, so the sort below already includes the
        // new instance.
        mActiveDialogs.Add(name, controller);	
		controller.Initialize(name);
		
		controller.EnterCompleteAction = completeCallback;
		controller.Enter();

        SortActiveUIs();

		Debug.LogWarning("Post Show " + name + " - Active Modals: " + mModalCount);

        return controller;
    }


    /// <summary>
    /// Stable insertion sort by ascending SortingOrder: a dialog goes after every earlier one whose
    /// order is lower or equal, so ties keep dictionary enumeration order. E.g. A=2, B=1, C=2 in
    /// that order: [A], then B stops at A giving [B, A], then C passes both giving [B, A, C].
    /// Calling SetAsLastSibling in that order leaves the highest order last, which Unity UI draws
    /// on top. Siblings are reordered only within each dialog's own parent.
    /// </summary>
    public void SortActiveUIs()
    {
        Debug.Log("Sorting ActiveUIs");

        	List<DialogController> orderedDialogs = new List<DialogController>();
        	
        	foreach(DialogController dialog in mActiveDialogs.Values)
        	{
        		Debug.Log(dialog.Name);
        		
        		int orderIndex = 0;
        		for(int i = 0; i < orderedDialogs.Count; i++)
        		{
        			if(dialog.SortingOrder >= orderedDialogs[i].SortingOrder)
        			{
        				Debug.Log(dialog.Name + ": " + dialog.SortingOrder + " goes after " + orderedDialogs[i].Name + ": " + orderedDialogs[i].SortingOrder);
        				orderIndex = i + 1;
        			}
        			else
        			{
        				break;
        			}
        		}
        		
        		if(orderIndex == 0)
        		{
        			Debug.Log(dialog.Name + ": " + dialog.SortingOrder + " Is the lowest Sorting order so far.");
        		}
        		
        		if(orderIndex >= orderedDialogs.Count)
        		{
        			orderedDialogs.Add(dialog);
        		}
        		else
        		{
        			orderedDialogs.Insert(orderIndex, dialog);
        		}
        	}
        	
        	Debug.Log("ORDER:");
        	for(int i = 0; i < orderedDialogs.Count; i++)
        	{
        		Debug.Log(i + " - " + orderedDialogs[i].Name);
        		orderedDialogs[i].gameObject.transform.SetAsLastSibling();
        	}
    }

    /// <summary>
    /// Both overloads check by name only, so any controller carrying an active dialog's Name counts
    /// as active.
    /// </summary>
    public bool IsActiveUI(DialogController dialog)
    {
        return mActiveDialogs.ContainsKey(dialog.Name);
    }

    public bool IsActiveUI(string name)
    {
        return mActiveDialogs.ContainsKey(name);
    }
    #endregion

    #region alert
    DialogController ShowAlert(string name, System.Action completeCallback)
    {
        return null;
    }
    #endregion

    #region hide

    public void Hide(string name, System.Action onComplete = null)
    {
        if (!mDialogs.ContainsKey(name))
        {
            Debug.LogWarning("The Dialog " + name + " does not exist.");
            return;
        }
        if (!mActiveDialogs.ContainsKey(name))
        {
            Debug.LogWarning("The Dialog " + name + " is not currently active.");
            return;
        }

		mActiveDialogs[name].ExitCompleteAction = onComplete;

        // The modal count drops when the exit starts, but the dialog stays in mActiveDialogs until
        // its Exited runs.
        mModalCount -= mActiveDialogs[name].Modal ? 1 : 0;

		mActiveDialogs[name].Exit(false);
    }

	/// <summary>
	/// An active dialog exits and is destroyed by its Exited; a parked one has no exit to run, so
	/// it is destroyed at once and removed from the inactive map here.
	/// </summary>
	public void Remove(string name, System.Action onComplete = null)
	{
		if (!mDialogs.ContainsKey(name))
		{
			Debug.LogWarning("The Dialog " + name + " does not exist.");
			return;
		}

		if (mActiveDialogs.ContainsKey(name))
		{
			Debug.Log("Removing Active Dialog");

			mActiveDialogs[name].ExitCompleteAction = onComplete;

			mModalCount -= mActiveDialogs[name].Modal ? 1 : 0;

			mActiveDialogs[name].Exit(true);
		}
		else
		{
			if(mInactiveDialogs.ContainsKey(name))
			{
				Debug.Log("Removing Inactive Dialog");
				mInactiveDialogs[name].Terminate();
				mInactiveDialogs.Remove(name);
			}
			else
			{
				Debug.LogWarning("The Dialog " + name + " does not exist and cannot be removed");
			}
		}

		SortActiveUIs();
	}

    /// <summary>
    /// Enumerating mActiveDialogs here requires that Exit leave that dictionary unchanged, as the
    /// base Exit does; entries leave it later in each Exited. Exit callbacks set earlier stay in
    /// place.
    /// </summary>
    public void HideAll()
    {
        foreach(DialogController dc in mActiveDialogs.Values)
        {
			mModalCount -= dc.Modal ? 1 : 0;
			dc.Exit(false);
        }
    }

	/// <summary>
	/// Same as HideAll, but every active dialog is destroyed after its exit instead of being
	/// parked.
	/// </summary>
	public void RemoveAll()
	{
		foreach(DialogController dc in mActiveDialogs.Values)
		{
			mModalCount -= dc.Modal ? 1 : 0;
			dc.Exit(true);
		}
	}

    #endregion

    #region get

    /// <summary>
    /// Only active dialogs are found, so parked ones return null. Each call logs the full dialog
    /// listing.
    /// </summary>
    public DialogController GetDialog(string name)
    {
        PrintDialogs();
        if(mActiveDialogs.ContainsKey(name))
        {
            return mActiveDialogs[name];
        }
        Debug.LogWarning("Error - could not get UI: " + name + " It may not be active.");
        return null;
    }

    /// <summary>
    /// The as cast yields null, with no warning, when the active dialog is not a T.
    /// </summary>
    public T GetDialog<T>(string name) where T:class
    {
        PrintDialogs();
        if (mActiveDialogs.ContainsKey(name))
        {
            return mActiveDialogs[name] as T;
        }
        Debug.LogWarning("Error - could not get UI: " + name);
        return null;
    }

	/// <summary>
	/// Changes sibling order only; the next SortActiveUIs call moves every active dialog to the end
	/// again in SortingOrder order, overriding this for active dialogs.
	/// </summary>
	public void MoveToFront(string name)
	{
		if(mActiveDialogs.ContainsKey(name))
		{
			mActiveDialogs[name].gameObject.transform.SetAsLastSibling();
		}
		else if(mInactiveDialogs.ContainsKey(name))
		{
			mInactiveDialogs[name].gameObject.transform.SetAsLastSibling();
		}
		else
		{
			Debug.LogWarning("Dialog " + name + " not found.");
		}
	}

	public void MoveToBack(string name)
	{
		if(mActiveDialogs.ContainsKey(name))
		{
			mActiveDialogs[name].gameObject.transform.SetAsFirstSibling();
		}
		else if(mInactiveDialogs.ContainsKey(name))
		{
			mInactiveDialogs[name].gameObject.transform.SetAsFirstSibling();
		}
		else
		{
			Debug.LogWarning("Dialog " + name + " not found.");
		}
	}
    #endregion

    /// <summary>
    /// Lists GameObject names, which ShowUI and AddModule set equal to the dictionary keys; modules
    /// appear indented under their owning active dialog.
    /// </summary>
    public void PrintDialogs()
    {
        string m = " --------------- Loaded Dialogs ------------------- \n";

        foreach(GameObject go in mDialogs.Values)
        {
            m += "     " + go.name + "\n";
        }

        m += " --------------- Active Dialogs------------------- \n";

        foreach (DialogController dc in mActiveDialogs.Values)
        {
            m += "     " + dc.name + "\n";

            for (int i = 0; i < dc.Modules.Count; i++ )
            {
                m += "          - " + dc.Modules[i].name + "\n";
            }
        }

        m += " --------------- InActive Dialogs------------------- \n";

        foreach (DialogController dc in mInactiveDialogs.Values)
        {
            m += "     " + dc.name + "\n";
        }

        Debug.Log(m);
    }
}
