/*
 * Runs an in-match tutorial that pauses the game to show help panels. Enter hides every panel,
 * adds a TUTORIAL buff to the local blade and resets the flags. Each frame, Update fades the
 * ability buttons in or out as both blades become active or stop being active, and shows the
 * remaining round time. While no pause is held, it opens the spirit help once spirit is full and
 * the ability help once the ability charge is full, pausing time through a TimingManager token.
 * After the ability is activated, one further second of unpaused time brings up the orb help.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : DialogController
{
	public GameObject SpiritAttackHelp;
	public GameObject BasicAbilityHelp;
	public GameObject OrbHelp;

	public Text RoundTime;
	public Text RoundText;

	public CanvasGroup ButtonContainer;
	public SpriteSheet AbilityActivator;
	public SpriteSheet SpiritActivator;

	/// <summary>
	/// Holds the previous visibility so FadeIn and FadeOut are called only when it changes, not
	/// every frame.
	/// </summary>
	private bool wasShowingButtons;

	private bool activatedSpirit;
	private bool activatedAbility;
	private bool showedOrbs;

	private float orbTimer;

	private TimingManager.Token pauseToken;

	public override void Enter()
	{
		base.Enter();

		SpiritAttackHelp.SetActive(false);
		BasicAbilityHelp.SetActive(false);
		OrbHelp.SetActive(false);
		orbTimer = 0;
		BladeManager.Instance.GetLocalBlade().AddBuff(BaseBuff.BuffType.TUTORIAL, 1f, 1000f);
		ButtonContainer.alpha = 0;
		wasShowingButtons = false;
		activatedSpirit = false;
		activatedAbility = false;
		showedOrbs = false;
		Entered();
	}

	void Update()
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		
		// After we activate our ability, we see the orb help
		if(activatedAbility && !showedOrbs)
		{
			// Only one pause is held at a time: every help check waits for pauseToken to be null.
			// In this frame order, if spirit and ability fill on the same frame, the spirit help
			// shows and the ability help waits for its release.
			if(pauseToken == null)
			{
				orbTimer += Time.deltaTime;
				if(orbTimer > 1f)
				{
					OrbHelp.SetActive(true);
					pauseToken = TimingManager.Instance.ModifyTime(0f);
				}
			}
		}

		bool showButtons = (localBlade != null && localBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE) && (remoteBlade != null && remoteBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE);
		if(showButtons && !wasShowingButtons)
		{
			ButtonContainer.gameObject.FadeIn(1f, EaseMode.In, EaseType.Quadratic);
			wasShowingButtons = true;
		}
		else if(!showButtons && wasShowingButtons)
		{
			ButtonContainer.gameObject.FadeOut(1f, EaseMode.Out, EaseType.Quadratic);
			wasShowingButtons = false;
		}

		// Shows the seconds left of a 90 s round, rounded up and floored at 0. A round time of
		// 12.3 gives 78.
		RoundTime.text = ((int)Mathf.Max(0, Mathf.Ceil(90f - MatchManager.Instance.GetRoundTime()))).ToString();
		
		if(!activatedSpirit)
		{
			if(pauseToken == null)
			{
				if(BladeManager.Instance.GetLocalBlade().Attributes.GetSpirit() >= 1f)
				{
					SpiritAttackHelp.SetActive(true);
										
					// Camera
					CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 3f, new Vector3(1.5f, .75f, 0), new Vector3(7f, 3.5f, 0));
					
					pauseToken = TimingManager.Instance.ModifyTime(0);
				}
			}
		}
		
		if(!activatedAbility)
		{
			if(pauseToken == null)
			{
				if(BladeManager.Instance.GetLocalBlade().Attributes.GetAbilityCharge() >= 1f)
				{
					BasicAbilityHelp.SetActive(true);
					
					// Camera
					CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 3f, new Vector3(1.5f, .75f, 0), new Vector3(7f, 3.5f, 0));
					
					pauseToken = TimingManager.Instance.ModifyTime(0);
				}
			}
		}
	}

	public void ActivateSpirit()
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		// Only when AIBrain reports the spirit ability usable does this close the spirit help,
		// release the pause and send the activation message for the local blade; otherwise the
		// call does nothing.
		if(AIBrain.Instance.IsSpiritAbiltyUsable())
		{
			SpiritAttackHelp.SetActive(false);
			if(pauseToken != null)
			{
				pauseToken.Dispose();
				pauseToken = null;
			}
			activatedSpirit = true;
			
			NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.ACTIVATE_ABILITY_MESSAGE_ID, new ActivateAbilityMessage(localBlade.Id, (int)ActivateAbilityMessage.ABILITYTYPE.SPIRIT), true);
			
		}
	}
	
	public void ContinueFromOrb()
	{
		OrbHelp.SetActive(false);
		if(pauseToken != null)
		{
			pauseToken.Dispose();
			pauseToken = null;
		}
		// Setting showedOrbs ends the orb check in Update, so the orb help appears once per Enter.
		showedOrbs = true;
	}
	
	public void ActivateAbility()
	{
		BasicAbilityHelp.SetActive(false);
		if(pauseToken != null)
		{
			pauseToken.Dispose();
			pauseToken = null;
		}
		// Setting activatedAbility stops the ability help from coming back and starts the orb
		// timer in Update.
		activatedAbility = true;
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		// A help panel still up gives back its pause, so game time runs again after the tutorial.
		if(pauseToken != null)
		{
			pauseToken.Dispose();
			pauseToken = null;
		}
		Exited();
	}
}
