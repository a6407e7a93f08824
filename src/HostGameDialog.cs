/*
 * Hosting screen that shows the local IP address every frame and polls NetworkConnectionManager
 * for a connection. Once a peer connects, it stops broadcasting, syncs the players, moves to blade
 * choice and hides itself. Back tears down the hosting and returns to the join screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class HostGameDialog : DialogController
{
	public Text IPAddress;

	public HostGameDialog()
	{
	}

	public override bool Initialize(string name)
	{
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

		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		Exited();
	}
	
	void Update()
	{
        // The shared builder is reset before reuse, because it keeps whatever text its last user
        // left in it.
        Utility.s_StringBuilder.Length = 0;
        Utility.s_StringBuilder.Append("IP ADDRESS: ");
        Utility.s_StringBuilder.Append(NetworkConnectionManager.Instance.GetIPAddress());
        IPAddress.text = Utility.s_StringBuilder.ToString();
        // This check runs every frame while the dialog is active; the first frame that sees a
        // connection leaves the dialog.
        if (NetworkConnectionManager.Instance.GetNumberActiveConnections() > 0)
        {
            NetworkConnectionManager.Instance.StopServerBroadcast();
            NetworkConnectionManager.Instance.SyncPlayers();
            GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, 0);
            DialogManager.Instance.Hide("HostGameDialog");
        }
    }
    public void BackButtonPressed()
    {
        NetworkConnectionManager.Instance.StopServerBroadcast();
        NetworkConnectionManager.Instance.Disconnect();
        DialogManager.Instance.Hide("HostGameDialog");
        DialogManager.Instance.Show("JoinGameDialog");
    }
}
