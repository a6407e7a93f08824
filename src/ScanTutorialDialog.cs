/*
 * Drives a tutorial battle overlay. It fades the ability buttons in and out as both blades become,
 * or stop being, active. When the local blade's spirit reaches 1 it freezes game time and shows a
 * prompt until ActivateSpirit sends the spirit ability over the network and releases the pause.
 */
using UnityEngine;

public class ScanTutorialDialog : DialogController
{
    public GameObject pushButtonPrompt;
	public CanvasGroup ButtonContainer;

	private bool wasShowingButtons;
	private bool activatedSpirit;
	private TimingManager.Token pauseToken;
	
	public override void Enter ()
	{
		base.Enter ();

        pushButtonPrompt.SetActive(false);
        BladeManager.Instance.GetLocalBlade().AddBuff(BaseBuff.BuffType.TUTORIAL, 1.0f, 1000f);
		ButtonContainer.alpha = 0;
		wasShowingButtons = false;
		activatedSpirit = false;
		
		Entered ();
	}

	private void Update ()
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		
		bool showButtons = localBlade != null && localBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE && remoteBlade != null && remoteBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE;
		
		// Fades run only when showButtons changes, so they are not restarted every frame.
		if (showButtons && !wasShowingButtons)
		{
			ButtonContainer.gameObject.FadeIn(1.0f, EaseMode.In, EaseType.Quadratic, 0f);
			wasShowingButtons = true;
		}
		else if (!showButtons && wasShowingButtons)
		{
			ButtonContainer.gameObject.FadeOut(1.0f, EaseMode.Out, EaseType.Quadratic, 0f);
			wasShowingButtons = false;
		}
		
		// The prompt fires once: pauseToken blocks it while paused, and activatedSpirit blocks it
		// after use. ModifyTime(0) returns the token that keeps time stopped until it is disposed.
		if (!activatedSpirit && pauseToken == null && remoteBlade != null && BladeManager.Instance.GetLocalBlade().Attributes.GetSpirit() >= 1.0f)
		{
			pushButtonPrompt.SetActive(true);
			CameraManager.Instance.SetCamera (BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform,
			                                                 3f, new Vector3 (1.5f, 0.75f, 0f), new Vector3 (7f, 3.5f, 0f));
			pauseToken = TimingManager.Instance.ModifyTime(0f);
		}
		
	}

	public void ActivateSpirit () 
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		// If the AI reports the spirit ability unusable, the tap does nothing and the game stays
		// paused.
		if (AIBrain.Instance.IsSpiritAbiltyUsable ()) {
            pushButtonPrompt.SetActive(false);
			if (pauseToken != null) {
				pauseToken.Dispose ();
				pauseToken = null;
			}	
			activatedSpirit = true;
			
			NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.ACTIVATE_ABILITY_MESSAGE_ID, new ActivateAbilityMessage(localBlade.Id, (int)ActivateAbilityMessage.ABILITYTYPE.SPIRIT), true);			
		}
	}
    
	public void ActivateAbility ()
	{
		
	}
	
	public override void Exit (bool terminate)
	{
		base.Exit (terminate);
		
		// A prompt still up gives back its pause, so game time runs again after the tutorial.
		if (pauseToken != null) {
			pauseToken.Dispose ();
			pauseToken = null;
		}
		
		Exited ();
	}
}
