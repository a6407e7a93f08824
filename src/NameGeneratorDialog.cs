/*
 * Overlay for building a player name from two generated parts. With no saved name, it generates
 * both parts, hides Back and, on Close, also leaves the intro for blade choice. With a saved name,
 * it restores the saved parts. Update watches both panels and rebuilds the shown name when either
 * changes, which marks the name as updated. SaveName closes without saving if nothing changed.
 * Otherwise it stores the parts, saves the player data, waits for user registration, starts
 * analytics and closes.
 */
using UnityEngine;
using System.Collections;

public class NameGeneratorDialog : DialogController
{
	[SerializeField]
	private OverlayPanelController overlay;
		
	[SerializeField]
	private NameGeneratorPanel firstNamePanel;
	
	[SerializeField]
	private NameGeneratorPanel secondNamePanel;
	
	[SerializeField]
	private NameGeneratorName generatorName;
	
	[SerializeField]
	private GameObject backButton;
	
	/// <summary>
	/// Set only by UpdateName and cleared on each Enter; it decides whether SaveName saves
	/// anything.
	/// </summary>
	private bool nameUpdated;
	private string currFirstName = string.Empty;
	private string currSecondName = string.Empty;
	/// <summary>
	/// Chosen in Enter from whether a user name was saved; Close uses it to leave the intro on the
	/// first run.
	/// </summary>
	bool firstTime = true;
	
	public NameGeneratorDialog()
	{
	}
	
	public override void Enter()
	{
		base.Enter();
		
		nameUpdated = false;
		
		overlay.Open();
		if(!PlayerSaveDataManager.Instance.HasUserName())
		{
			firstTime = true;
			firstNamePanel.GenerateName();
			secondNamePanel.GenerateName();
			backButton.SetActive(false);
		}
		else
		{
			firstTime = false;
			generatorName.Name = PlayerSaveDataManager.Instance.UserName;
			firstNamePanel.SetName(PlayerSaveDataManager.Instance.NameTumbler1, NameGeneratorUtility.NameType.First);
			secondNamePanel.SetName(PlayerSaveDataManager.Instance.NameTumbler2, NameGeneratorUtility.NameType.Second);
			// The current panel names are recorded so the next Update sees no change and the
			// restored name doesn't count as updated.
			currFirstName = firstNamePanel.Name;
			currSecondName = secondNamePanel.Name;
			backButton.SetActive(true);
		}
		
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
		DialogManager.Instance.Hide("NameGeneratorDialog");
		
		if(firstTime)
		{
			DialogManager.Instance.Hide("Intro");
			GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
		}
	}
	
	public void Update()
	{
		if(!IsEntered)
		{
			return;	
		}
		
		// Both branches call UpdateName, which records both names, so a single call settles a
		// change in either panel.
		if(currFirstName != firstNamePanel.Name)
		{
			UpdateName();
		}
		else if(currSecondName != secondNamePanel.Name)
		{
			UpdateName();
		}
	}
	
	private void UpdateName()
	{
		nameUpdated = true;
		// The shown name is the first part followed directly by the second, with nothing between
		// them.
		generatorName.Name = firstNamePanel.Name + secondNamePanel.Name;
		
		currFirstName = firstNamePanel.Name;
		currSecondName = secondNamePanel.Name;
	}
	
	public void SaveName()
	{
		if(!nameUpdated)
		{
			Close ();
			return;
		}
		
		// The name is stored from the panels' Value members and written to disk before the
		// registration coroutine starts.
		PlayerSaveDataManager.Instance.SetUserName(firstNamePanel.Value, secondNamePanel.Value);
		PlayerSaveDataManager.Instance.SavePlayerData();
		
		StartCoroutine(DoSave ());
	}
	
	public IEnumerator DoSave ()
	{
		// Waits for the nested registration coroutine to finish before starting analytics with the
		// saved name and closing.
		yield return StartCoroutine(DataManager.TryRegisterUser ());
		
		AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);
	
		Close ();
	}

}
