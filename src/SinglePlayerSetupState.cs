/*
 * Drives the single-player setup dialog. Each button handler starts a 0.1 second fade-out and
 * passes a callback that runs after the fade. The callback hides the dialog and then opens one of
 * three states: battle history, opponent choice or blade choice. The random opponent path does not
 * switch state itself. It rolls random parts, raises the local blade's part levels by chance, and
 * sends a CreateBlade message instead.
 */
using UnityEngine;

public class SinglePlayerSetupState : BaseState
{
	public SinglePlayerSetupState() : base()
	{
	}
	
	public override void Update(float dTime)
	{
	}
	
	public override void StartState(int parameter)
	{
		DialogManager.Instance.Show("SinglePlayerDialog");
		// Fades in over 0.5 seconds after the dialog is shown.
		UIManager.Instance.FadeIn(true, true, 0.5f);
	}
	
	public override void EndState()
	{
	}
	
	public void CustomOpponent()
	{
		UIManager.Instance.FadeOut(true, true, 0.1f, FadeOutForCustomOpponent);
	}
	
	public void RandomOpponent()
	{
		UIManager.Instance.FadeOut(true, true, 0.1f, FadeOutForRandomOpponent);
	}
	
	public void RecentOpponent()
	{
		UIManager.Instance.FadeOut(true, true, 0.1f, FadeOutForHistory);
	}
	
	public void GoBack()
	{
		UIManager.Instance.FadeOut(true, true, 0.1f, FadeOutForGoBack);
	}
	
	public void FadeOutForHistory()
	{
		DialogManager.Instance.Hide("SinglePlayerDialog");
		
		//go to the history
		GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_HISTORY, MatchManager.Instance.GetLocalPlayerBladeSlot());
	}
	
	public void FadeOutForCustomOpponent()
	{
		DialogManager.Instance.Hide("SinglePlayerDialog");
		GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEOPPONENT, 0);
	}
	
	public void FadeOutForRandomOpponent()
	{
		DialogManager.Instance.Hide("SinglePlayerDialog");

		//let's get some random parts
		BladePartId topPart = new BladePartId();
		BladePartId middlePart = new BladePartId();
		BladePartId bottomPart = new BladePartId();
		// The three part ids are filled through the ref arguments.
		BladeManager.Instance.GetRandomParts(ref topPart, ref middlePart, ref bottomPart);
		
	
		//now let's get the player's parts and upgrade them
		BeyBlade playerBlade = BladeManager.Instance.GetLocalBlade();
		
		int topLevel = playerBlade.Top.Level;
		int middleLevel = playerBlade.Middle.Level;
		int bottomLevel = playerBlade.Bottom.Level;
		//top level up
		float randomNumber  = Random.value;
		// Each part is rolled separately: a roll of 0.9 or more adds 2 levels (about 10%), 0.75 up
		// to 0.9 adds 1 (about 15%), and anything lower leaves the level unchanged.
		if (randomNumber >= 0.9f)
		{
			topLevel += 2;	
		}
		else if (randomNumber >= 0.75f)
		{
			topLevel += 1;
		}
		//middle level up
		randomNumber  = Random.value;
		if (randomNumber >= 0.9f)
		{
			middleLevel += 2;	
		}
		else if (randomNumber >= 0.75f)
		{
			middleLevel += 1;
		}
		//bottom level up
		randomNumber  = Random.value;
		if (randomNumber >= 0.9f)
		{
			bottomLevel += 2;	
		}
		else if (randomNumber >= 0.75f)
		{
			bottomLevel += 1;
		}
		
		//send a message to generate a blade
		NetworkMessageManager.Instance.SendMessage(NetworkMessageManager.MessageId.CreateBlade,
			new CreateBladeMessage(1, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);	
	}
	
	public void FadeOutForGoBack()
	{
		DialogManager.Instance.Hide("SinglePlayerDialog");
		// Blade choice is entered with -1 as its parameter.
		GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE,-1);
	}
}
