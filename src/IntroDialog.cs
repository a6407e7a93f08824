/*
 * Title screen. Enter plays the logo sound, wires the settings overlay's close event and shows the
 * settings button only when a user name is saved. A tap either starts play or, without a saved
 * name, opens the name generator. The settings button hides while the overlay is open and comes
 * back on its close event.
 */
using UnityEngine;

public class IntroDialog : DialogController
{
	[SerializeField]
	private SettingsOverlay settingsOverlay;
	
	[SerializeField]
	private StartLogoAnimationController logo;
	
	[SerializeField]
	private GameObject settingsButton;
	
	public IntroDialog()
	{
	}

	public override void Enter()
	{
		base.Enter();
		
		settingsOverlay.Init();
		settingsOverlay.dispatch.AddEventListener("close", OnSettingsClose);
		
		logo.PlaySFX();
		
		if(!PlayerSaveDataManager.Instance.HasUserName())
		{
			settingsButton.SetActive(false);
		}
		else
		{
			settingsButton.SetActive(true);
		}
		
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		logo.Exit();
		// Unity's object test skips removal when the overlay has been destroyed or its dispatch
		// was never created.
		if(settingsOverlay && settingsOverlay.dispatch != null)
		{
			settingsOverlay.dispatch.RemoveEventListener("close", OnSettingsClose);
		}
		Exited();
	}
	
	public void OnTapScreen()
	{
		if(PlayerSaveDataManager.Instance.HasUserName())
		{
			AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);
			// Analytics is started with the saved name before play moves to blade choice with
			// argument -1.
			GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
			DialogManager.Instance.Hide("Intro");
		}
		else
		{
			DialogManager.Instance.Show("NameGeneratorDialog");
		}
	}
	
	public void OnSettingsButtonClick()
	{
		settingsButton.SetActive(false);
		settingsOverlay.Open();
	}
	
	private void OnSettingsClose()
	{
		settingsButton.SetActive(true);
	}
}
