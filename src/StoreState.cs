/*
 * Marks new store items as viewed and saves the player data before showing the store dialog;
 * ending the state hides nothing.
 */
using UnityEngine;

public class StoreState : BaseState
{
	public StoreState() : base()
	{
	}
	
	public override void Update(float dTime)
	{
	}
	
	public override void StartState(int parameter)
	{
		PlayerSaveDataManager.Instance.NewStoreItemsViewed = true;
		PlayerSaveDataManager.Instance.SavePlayerData();
		
		DialogManager.Instance.Show("StoreDialog");
	}
	
	public override void EndState()
	{
	}
}
