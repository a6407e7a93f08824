/*
 * Modal overlay for typing a multiplayer game code. Enter resets the field to the "ENTER CODE"
 * text and hides the enter button. Each frame the button is shown only while
 * NetworkConnectionManager accepts the code, and the text is uppercased. Tapping the field clears
 * the text only when it still reads "ENTER CODE". Enter connects with the code and closes.
 */
using UnityEngine;

public class MultiplayerCodeDialog : DialogController {
	
	[SerializeField]
	private OverlayPanelController overlay;
		
	[SerializeField]
	private UnityEngine.UI.InputField inputField;
	
	[SerializeField]
	private GameObject enterButton;
	
	public MultiplayerCodeDialog()
	{
	}
	
	public override void Enter()
	{
		base.Enter();
		
		overlay.Open();
		
		inputField.text = "ENTER CODE";
		enterButton.SetActive(false);
		
		Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		overlay.Close();
		
		Exited();
	}
	
	public void Close()
	{
		DialogManager.Instance.Hide("MultiplayerCodeDialog");
	}
	
	public void Update()
	{
		// The check runs on the text as it is before this frame's uppercasing; the uppercased text
		// is checked on the next frame.
		if(NetworkConnectionManager.Instance.IsGameIdValid(inputField.text))
		{
			enterButton.SetActive(true);
		}
		else
		{
			enterButton.SetActive(false);
		}
		inputField.text = inputField.text.ToUpper();
	}
	
	public void OnEnterClick()
	{
		NetworkConnectionManager.Instance.ConnectToGameId(inputField.text);
		
		Close ();
	}

	public void OnClickField()
	{
		if(inputField.text == "ENTER CODE")
		{
			inputField.text = string.Empty;
		}
	}
}
