/*
 * After-match screen. Enter hides the rematch button in multiplayer, subscribes to
 * MatchResultModel's change event and opens the results screen. The model's State then switches
 * between the results and level-up screens. Continue goes back to blade choice. Rematch rebuilds
 * both blades with their parts and levels and restarts at the battle intro. Exit stops the battle
 * ambience and unsubscribes from the model.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchResultsDialog : DialogController
{
	public MatchResultsScreen resultsScreen;
	public MatchResultsLevelUpScreen levelUpScreen;

    public GameObject rematchButton;

    MatchResultModel model;
	
	public MatchResultsDialog()
	{
	}

	public override void Enter()
	{
		base.Enter();
		
		if(NetworkConnectionManager.Instance.IsMultiplayer())
		{
			rematchButton.SetActive(false);
		}
		else
		{
			rematchButton.SetActive(true);
		}
		
		model = MatchResultModel.Instance;
		model.AddEventListener("change", onModelChange);
		
		levelUpScreen.Init();
		
		resultsScreen.Init();
		resultsScreen.Open(false);
			
		Entered();
	}
	
	public void Continue()
	{
        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
    }

    public void Rematch()
    {
        // Every part id and level of both blades is read before ClearBlades, so the new match uses
        // the blades as they were at the end.
        BeyBlade localBeyBlade = BladeManager.Instance.GetLocalBlade();

        BladePartId topPart = localBeyBlade.Top.GetBladePartId();
        BladePartId middlePart = localBeyBlade.Middle.GetBladePartId();
        BladePartId bottomPart = localBeyBlade.Bottom.GetBladePartId();

        int topLevel = localBeyBlade.Top.Level;
        int middleLevel = localBeyBlade.Middle.Level;
        int bottomLevel = localBeyBlade.Bottom.Level;

        BeyBlade remoteBeyBlade = BladeManager.Instance.GetRemoteBlade();

        BladePartId remoteTopPart = remoteBeyBlade.Top.GetBladePartId();
        BladePartId remoteMiddlePart = remoteBeyBlade.Middle.GetBladePartId();
        BladePartId remoteBottomPart = remoteBeyBlade.Bottom.GetBladePartId();

        int remoteTopLevel = remoteBeyBlade.Top.Level;
        int remoteMiddleLevel = remoteBeyBlade.Middle.Level;
        int remoteBottomLevel = remoteBeyBlade.Bottom.Level;

        BladeManager.Instance.ClearBlades();
        AIBrain.Instance.StopMatch();

        MatchManager.Instance.NewMatch();

        // Creation messages are sent for both blades, index 0 from the local blade and index 1
        // from the remote one, before the switch to the battle intro.
        NetworkMessageManager.Instance.SendMessage(NetworkMessageBase.MessageTypes.CREATE_BLADE, new CreateBladeMessage(0, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);
        NetworkMessageManager.Instance.SendMessage(NetworkMessageBase.MessageTypes.CREATE_BLADE, new CreateBladeMessage(1, remoteTopPart, remoteMiddlePart, remoteBottomPart, remoteTopLevel, remoteMiddleLevel, remoteBottomLevel), true);
        GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLEINTRO, 0);
    }
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		AudioManager.Instance.StopCue("Audio/Cues/Battle_Ambience");
		model.RemoveEventListener("change", onModelChange);
		
		Exited();
	}
	
	private void onModelChange()
	{
		switch(model.State)
		{
			// Returning to results closes the level-up screen only if it is open, and lets the
			// results screen resume. In any other case this state does nothing.
			case "results":
				if(levelUpScreen.IsOpen)
				{
					levelUpScreen.Close();
					resultsScreen.OnReturnFromLevelUp();
				}
				break;
			case "levelUp":
				levelUpScreen.Open();
				break;
		}
	}
}
