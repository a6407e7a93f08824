/// <summary>
/// When it starts, this setup state shows the game type dialog and fades the UI in, and its update
/// and end steps do nothing.
/// </summary>
public class MultiplayerSetupState : BaseState
{

	#region Public
	public MultiplayerSetupState()
	{
	}

	public override void Update(float dTime) 
	{

    }

	public override void StartState(int parameter)
	{
        DialogManager.Instance.Show("GameTypeDialog", null);
        UIManager.Instance.FadeIn(true, true, 1.0f, null);
    }

	public override void EndState()
	{
	}
	#endregion
}
