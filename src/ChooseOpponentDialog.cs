/*
 * Lets the player step through the top, middle and bottom parts held by the current
 * ChooseOpponentState's blade chooser, using buttons or left and right swipes, and shows the
 * resulting stats, a type icon and a spirit thumbnail. Enter registers the swipe handlers and the
 * three level selectors' change listeners, and Exit removes them, so the two calls must stay
 * paired or handlers pile up. The first Update after Initialize or Exit fills the whole display
 * from the state. After that, each part change refreshes its own selector, the stats and the icon.
 * Every call casts GameStateManager's current state to ChooseOpponentState, which throws if
 * another state is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseOpponentDialog : DialogController
{
	public OpponentLevelSelect topLevelSelect;
	public OpponentLevelSelect middleLevelSelect;
	public OpponentLevelSelect bottomLevelSelect;

	[SerializeField]
	private RectTransform swipeZone;

	[SerializeField]
	private BladeRoomStatController attackStats;
	[SerializeField]
	private BladeRoomStatController burstStats;
	[SerializeField]
	private BladeRoomStatController defenseStats;
	[SerializeField]
	private BladeRoomStatController weightStats;
	[SerializeField]
	private BladeRoomStatController agilityStats;
	[SerializeField]
	private BladeRoomStatController staminaStats;
	
	[SerializeField]
	private BladeRoomTypeIconGroup icons;

	public SpiritThumbsController spiritThumb;
	/// <summary>
	/// A single instance is created in Initialize and refilled in place by UpdateStats.
	/// UpdateTypeIcons reads the values left here, so it has to run after UpdateStats.
	/// </summary>
	BladeManager.BladeStats mBladeStats;
	/// <summary>
	/// Cleared by both Initialize and Exit, so the display is rebuilt once on the first frame after
	/// each entry.
	/// </summary>
	bool mInitialized = false;
	
	public ChooseOpponentDialog()
	{
	}

	public override bool Initialize(string name)
	{
		mBladeStats = new BladeManager.BladeStats();
		mInitialized = false;
		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}
	
	public override void Enter()
	{
		base.Enter();
		
		AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Ambience", 0, false);
		
		// HandleLeftSwipe leads to the Prev methods and HandleRightSwipe to the Next methods, both
		// through HandleSwipe.
		InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDLEFT, new InputManager.InputEventHandlerDelegate(HandleLeftSwipe));
		InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDRIGHT, new InputManager.InputEventHandlerDelegate(HandleRightSwipe));
		
		
		topLevelSelect.Init();
		// A level change only recomputes the stats; the type icon keeps what the last part change
		// set.
		topLevelSelect.dispatch.AddEventListener("change", onPartLevelChange);
		middleLevelSelect.Init();
		middleLevelSelect.dispatch.AddEventListener("change", onPartLevelChange);
		bottomLevelSelect.Init();
		bottomLevelSelect.dispatch.AddEventListener("change", onPartLevelChange);
		
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		AudioManager.Instance.StopCue("Audio/Cues/BladeRoom_Ambience");
		DisableInput();

		topLevelSelect.dispatch.RemoveEventListener("change", onPartLevelChange);
		middleLevelSelect.dispatch.RemoveEventListener("change", onPartLevelChange);
		bottomLevelSelect.dispatch.RemoveEventListener("change", onPartLevelChange);
		mInitialized = false;

		Exited();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!mInitialized)
		{
			string spiritId = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().SpiritThumb;
			// The thumbnail is closed before Init and Open, so it starts again from closed for the
			// spirit of the current top.
			spiritThumb.Close();
			spiritThumb.Init(spiritId);
			spiritThumb.Open(true);

			topLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName);
			middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
			bottomLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().PartName);
			UpdateStats();
			UpdateTypeIcons();

			mInitialized = true;
		}
	}
	
	#region User commands
	
	public void Back()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GoBack();
	}
	
	public void Play()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).Play();
	}
	
	public void NextTop()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextTop();
		string spiritId = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().SpiritThumb;
		// The thumbnail is reopened only when the new top has a different spirit, so stepping to a
		// top with the same spirit doesn't replay the open.
		if(spiritThumb.CurrentSpiritID != spiritId)
		{
			spiritThumb.Close();
			spiritThumb.Init(spiritId);
			spiritThumb.Open(true);
		}
		
		topLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName);
		UpdateStats();
		UpdateTypeIcons();
	}
	
	public void PrevTop()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevTop();
		string spiritId = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().SpiritThumb;
		if(spiritThumb.CurrentSpiritID != spiritId)
		{
			spiritThumb.Close();
			spiritThumb.Init(spiritId);
			spiritThumb.Open(true);
		}
		
		topLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName);
		UpdateStats();
		UpdateTypeIcons();
	}
	
	public void NextMiddle()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextMiddle();
		middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
		UpdateStats();
		UpdateTypeIcons();
	}
	
	public void PrevMiddle()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevMiddle();
		middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
		UpdateStats();
		UpdateTypeIcons();
	}
		
	public void NextBottom()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextBottom();
		bottomLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().PartName);
		UpdateStats();
		UpdateTypeIcons();
	}
	
	public void PrevBottom()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevBottom();
		bottomLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().PartName);
		UpdateStats();
		UpdateTypeIcons();
	}
		
	#endregion
	
	private void onPartLevelChange()
	{
		UpdateStats();
	}
	
	/// <summary>
	/// Asks the chooser to write the current parts' stats into mBladeStats, then derives each shown
	/// value from those stats and the levels of all three selectors.
	/// </summary>
	private void UpdateStats()
	{
		((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mBladeStats);
		
		attackStats.SetStat(mBladeStats.GetAttack(topLevelSelect.Level, middleLevelSelect.Level, bottomLevelSelect.Level));
		defenseStats.SetStat(mBladeStats.GetDefense(topLevelSelect.Level, middleLevelSelect.Level, bottomLevelSelect.Level));
		staminaStats.SetStat(mBladeStats.GetStamina(topLevelSelect.Level, middleLevelSelect.Level, bottomLevelSelect.Level));
		weightStats.SetStat(mBladeStats.GetWeight(topLevelSelect.Level, middleLevelSelect.Level, bottomLevelSelect.Level));
		agilityStats.SetStat(mBladeStats.GetAgility(topLevelSelect.Level, middleLevelSelect.Level, bottomLevelSelect.Level));
		burstStats.SetStat(mBladeStats.GetBurst(topLevelSelect.Level, middleLevelSelect.Level, bottomLevelSelect.Level));
	}

	#region Input Handling
	/// <summary>
	/// Removes both swipe handlers. Exit calls this, and it is also public so callers can stop
	/// swipes while the dialog stays open.
	/// </summary>
	public void DisableInput() {
		InputManager.Instance.RemoveEventHandler(HandleLeftSwipe);
		InputManager.Instance.RemoveEventHandler(HandleRightSwipe);
	}

	private void UpdateTypeIcons()
	{
		// Works out to 2A - D - S. For example, A 0.8, D 0.5 and S 0.4 give 0.3 + 0.4 = 0.7, which
		// is over 0.2, so the blade shows as attack. Attack is checked first, so it wins whenever
		// its score passes.
		float attackStrength = mBladeStats.Attack - mBladeStats.Defense + (mBladeStats.Attack - mBladeStats.Stamina);
		if( attackStrength > 0.2f )
		{
			icons.SetAsAttack();
			return;
		}
		
		// For example, A 0.5, D 0.6 and S 0.45 give an attack score of -0.05, which fails, and a
		// defense score of 0.1 + 0.15 = 0.25, which passes.
		float defenseStrength = mBladeStats.Defense - mBladeStats.Attack + (mBladeStats.Defense - mBladeStats.Stamina);
		if( defenseStrength > 0.2f )
		{
			icons.SetAsDefense();
			return;
		}
		
		float staminaStrength = mBladeStats.Stamina - mBladeStats.Attack + (mBladeStats.Stamina - mBladeStats.Defense);
		if( staminaStrength > 0.2f )
		{
			icons.SetAsStamina();
			return;
		}
		// Reached when no score is above 0.2. Equal stats, for instance, give 0 for all three.
		icons.SetAsBalanced();
	}

	void HandleLeftSwipe(Vector2 pos)
	{
		HandleSwipe(pos.x, pos.y, true);
	}
	
	void HandleRightSwipe(Vector2 pos)
	{
		HandleSwipe(pos.x, pos.y, false);
	}
	
	void HandleSwipe(float x, float y, bool prev)
	{
		//make sure the touch happens in the window
		Vector2 localPoint = new Vector2();
		// Converts the screen point into swipeZone's local space through the UI camera, so the
		// band tests below are measured from the zone's pivot.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(swipeZone, new Vector2(x, y), UIManager.Instance.UICamera, out localPoint);

		// The splits sit a sixth of the zone height each way from the pivot, so a pivot-centred zone
		// is cut into three equal bands: top, middle and bottom.
		float swipeTopSplit = swipeZone.sizeDelta.y/6.0f;
		float swipeBottomSplit = -swipeZone.sizeDelta.y/6.0f;
		
		// Only the horizontal extent is checked, against half the width from the pivot. A point
		// above or below the zone still falls into the top or bottom band.
		if(Mathf.Abs(localPoint.x) > swipeZone.sizeDelta.x/2.0f)
		{
			return;
		}
		
		// With a zone height of 600 the splits are +100 and -100. A y of 100 or more selects the
		// top, 0 selects the middle, and -100 or less selects the bottom, because the middle band
		// is open at both ends.
		if(localPoint.y >= swipeTopSplit)
		{
			if (prev)
			{
				PrevTop();
			}
			else
			{
				NextTop();	
			}
		}
		else if(localPoint.y > swipeBottomSplit &&
				localPoint.y < swipeTopSplit)
		{
			if (prev)
			{
				PrevMiddle();
			}
			else
			{
				NextMiddle();
			}
		}
		else
		{
			if (prev)
			{
				PrevBottom();
			}
			else
			{
				NextBottom();
			}
		}		
	}
	#endregion
}
