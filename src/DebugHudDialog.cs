/*
 * Debug overlay that, once per frame, writes the address returned by
 * NetworkConnectionManager.GetIPAddress into the FPSCounter text. Its lifecycle overrides only
 * pass through to DialogController and report entry and exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugHudDialog : DialogController
{
    public Text FPSCounter;

	public DebugHudDialog()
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
		float fps = Time.deltaTime;
        FPSCounter.text = NetworkConnectionManager.Instance.GetIPAddress();
	}

}
