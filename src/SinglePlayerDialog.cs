/*
 * Lets the player pick one of their unlocked arenas, then an opponent kind, for a single-player
 * match. SetupArenas filters the arena list down to unlocked ones. mCurrentArena, an arena Id, is
 * the one shared selection, and ArenaIndex turns it into a position in that list for the arena
 * view, page dots, background and fog. Next and previous come from swipes or the page dots and
 * wrap around. Exit saves the selection back to the player data, and the opponent buttons hand
 * over to the current SinglePlayerSetupState.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SinglePlayerDialog : DialogController
{
	[SerializeField]
	private GameObject customOpponentContainer;

	[SerializeField]
	private GameObject randomOpponentContainer;
	
	[SerializeField]
	private GameObject recentOpponentContainer;
	
	[SerializeField]
	private SinglePlayerArenaSelect arenaSelect;
	
	[SerializeField]
	private PageDotsController pageDots;
	
	[SerializeField]
	private SinglePlayerFog fog;
	
	public RawImage Environment;
	
	private ArenaDesc[] mArenaDescs;
	private int mCurrentArena;
	
	/// <summary>
	/// False after Initialize, so the first Update afterwards reapplies the saved arena and the
	/// images once.
	/// </summary>
	private bool mInitialized = false;
	public override bool Initialize (string name)
	{
		mInitialized = false;
		arenaSelect.gameObject.SetActive(false);
		Environment.texture = Environment.texture;
		customOpponentContainer.gameObject.SetActive (false);
		randomOpponentContainer.gameObject.SetActive (false);
		recentOpponentContainer.gameObject.SetActive (false);
		base.Initialize (name);
		return true;
	}

	public override void Terminate ()
	{
		base.Terminate ();
	}

	public override void Enter ()
	{
		base.Enter ();
		// Enter needs at least one unlocked arena, since mArenaDescs[ArenaIndex] is read right
		// after SetupArenas.
		mCurrentArena = PlayerSaveDataManager.Instance.CurrentArena;
		customOpponentContainer.gameObject.SetActive (false);
		randomOpponentContainer.gameObject.SetActive (false);
		recentOpponentContainer.gameObject.SetActive (false);
		SetupArenas ();
		LoadArenaImages ();
		
		arenaSelect.Init (mArenaDescs[ArenaIndex]);
		customOpponentContainer.gameObject.SetActive(true);
		randomOpponentContainer.gameObject.SetActive(true);
		recentOpponentContainer.gameObject.SetActive(true);
		
		// Exit removes these swipe handlers through DisableInput, and also removes the page dot
		// listeners that SetupArenas adds.
		InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDLEFT,HandleLeftSwipe);
        InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDRIGHT,HandleRightSwipe);

        Entered();
	}

	public override void Exit (bool terminate)
	{
		base.Exit (terminate);
		
		// Storing the Id back means the next visit starts on the last chosen arena.
		PlayerSaveDataManager.Instance.CurrentArena = mCurrentArena;
		PlayerSaveDataManager.Instance.SavePlayerData();

		DisableInput();
        pageDots.Dispatch.RemoveEventListener("next", NextArena);
        pageDots.Dispatch.RemoveEventListener("prev", PrevArena);

		Exited ();
	}
	
	private void Update ()
	{
		if (!mInitialized) {
			// A negative saved arena leaves the Id from Enter in place. If that Id is not in the
			// list, ArenaIndex falls back to the first entry.
			if (PlayerSaveDataManager.Instance.CurrentArena >= 0) {
				mCurrentArena = PlayerSaveDataManager.Instance.CurrentArena;
			}
			arenaSelect.Init (mArenaDescs [ArenaIndex]);
			LoadArenaImages ();
			mInitialized = true;

		}
			

	}
	/// <summary>
	/// The current state must be a SinglePlayerSetupState, or the cast throws. The same holds for
	/// the opponent buttons.
	/// </summary>
	public void Back ()
	{
        ((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).GoBack();
	}

	public void CustomOpponent ()
	{
		// The local blade's environment map is refreshed and the chosen arena applied before the
		// state picks the opponent.
		BladeManager.Instance.GetLocalBlade().ModelComponent.UpdateEnvMap();
		
		ArenaManager.Instance.SetCurrentArena (mCurrentArena);
		
		((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).CustomOpponent ();
	}
	
	public void RandomOpponent () 
	{
		BladeManager.Instance.GetLocalBlade().ModelComponent.UpdateEnvMap();
		
		ArenaManager.Instance.SetCurrentArena (mCurrentArena);
		
		((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).RandomOpponent ();
	}

	public void RecentOpponent () 
	{
		BladeManager.Instance.GetLocalBlade().ModelComponent.UpdateEnvMap();
	
		((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).RecentOpponent ();
	}

    /// <summary>
    /// Linear search for mCurrentArena in the unlocked list. An Id that is not found, such as a
    /// locked or negative one, gives 0, and a repeated Id gives its last position.
    /// </summary>
    private int ArenaIndex 
    {
        get 
        {
            int index = 0;
            for (int i = 0; i < mArenaDescs.Length;i++) 
            {
                if (mCurrentArena == mArenaDescs[i].Id) 
                {
                    index = i;
                }
            }
            return index;
        }
    }
	
	public void NextArena ()
	{
		// Ignored while the arena view is tweening, and when only one arena is unlocked, since
		// that leaves the select disabled.
		if (arenaSelect.tweening) return;
		if (arenaSelect.Enabled) {
			AudioManager.Instance.PlayCue("Audio/Cues/SinglePlayer_ChangeArena",0,true);
		} else {
			return;
		}
		
        // Wraps to the start: with three arenas, index 2 moves to index 0.
        if (ArenaIndex + 1 >= mArenaDescs.Length) 
        {
            mCurrentArena = mArenaDescs[0].Id;
        } else {
            mCurrentArena = mArenaDescs[ArenaIndex + 1].Id;
        }

		UpdateArena ();
		arenaSelect.NextArena ();
	}

	public void PrevArena ()
	{
		if (arenaSelect.tweening) return;
		if (arenaSelect.Enabled) {
			AudioManager.Instance.PlayCue("Audio/Cues/SinglePlayer_ChangeArena",0,true);
		} else {
			return;
		}

        // Wraps to the end: with three arenas, index 0 moves to index 2.
        if (ArenaIndex - 1 < 0) 
		{
			mCurrentArena = mArenaDescs[mArenaDescs.Length - 1].Id;
        } else {
            mCurrentArena = mArenaDescs[ArenaIndex - 1].Id;
        }
		UpdateArena ();
		arenaSelect.PrevArena ();
	}
	
	private void UpdateArena ()
	{
		arenaSelect.UpdateArena (mArenaDescs[ArenaIndex]);
		LoadArenaImages ();
	}
	
	private void LoadArenaImages ()
	{
		// The background is hidden and set to zero alpha before its texture changes, then
		// reactivated still at zero alpha.
		Environment.gameObject.SetActive(false);
		Environment.gameObject.GetComponent<CanvasGroup>().alpha = 0;
		Environment.texture = Resources.Load<Texture>("UI/ArenaIcons/Backgrounds/" + mArenaDescs[ArenaIndex].Background);
		Environment.gameObject.SetActive(true);
		pageDots.ActivateDot(ArenaIndex);
		fog.Init(mArenaDescs[ArenaIndex].LightColor);
	}
	
	private void SetupArenas (){
		// Two passes over the arena list. The first counts the unlocked arenas to size the array,
		// and the second fills it in the original order.
		ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();
		int unlockedArenas = 0;
		
		for (int i = 0; i < arenaDescs.Length; i++) {
			if (PlayerSaveDataManager.Instance.IsArenaUnlocked(arenaDescs[i].Id)) {
				unlockedArenas++;
			}
		}
		mArenaDescs = new ArenaDesc[unlockedArenas];

		unlockedArenas = 0;
		for (int i = 0; i < arenaDescs.Length; i++) {
			if (PlayerSaveDataManager.Instance.IsArenaUnlocked(arenaDescs[i].Id)) {
				mArenaDescs[unlockedArenas] = arenaDescs[i];
				unlockedArenas++;
			}
		}
		
		pageDots.Init (mArenaDescs);
		pageDots.Dispatch.AddEventListener ("next", NextArena);
		pageDots.Dispatch.AddEventListener ("prev", PrevArena);
		
		// Arena switching and the page dots are enabled only with more than one unlocked arena.
		if (unlockedArenas > 1) {
			arenaSelect.Enabled = true;
			pageDots.gameObject.SetActive(true);
		} else {
			arenaSelect.Enabled = false;
			pageDots.gameObject.SetActive(false);
		}
	}

    public void DisableInput()
    {
        InputManager.Instance.RemoveEventHandler(HandleLeftSwipe);
        InputManager.Instance.RemoveEventHandler(HandleRightSwipe);
    }

    private void HandleLeftSwipe(Vector2 pos)
    {
        HandleSwipe(pos.x, pos.y, false);
    }

    private void HandleRightSwipe(Vector2 pos)
    {
        HandleSwipe(pos.x, pos.y, true);
    }

    /// <summary>
    /// A left swipe moves to the next arena and a right swipe to the previous one.
    /// </summary>
    private void HandleSwipe(float x, float y, bool prev)
    {
        if (prev)
            PrevArena();
        else
            NextArena();
    }
}
