using System;
using UnityEngine;

/// <summary>
/// Badge on the store button. Once the saved store list is a sale duration old, new stock is due,
/// so the new items count as not yet viewed and the badge shows until the store is entered. A sold
/// out store has no sale time; it restocks on entry.
/// </summary>
public class StoreRefreshChecker : MonoBehaviour
{
	[SerializeField]
	private GameObject badge;

	void OnEnable()
	{
		PlayerSaveDataManager.StoreList storeList = PlayerSaveDataManager.Instance.GetStoreItemList();

		if (!PlayerSaveDataManager.Instance.StoreSoldOut && storeList.GetNumberItems() > 0
			&& (DateTime.Now - storeList.TimeSaleStart).TotalSeconds >= StoreDialog.kStoreSaleDuration)
		{
			PlayerSaveDataManager.Instance.NewStoreItemsViewed = false;
		}

		badge.SetActive(!PlayerSaveDataManager.Instance.NewStoreItemsViewed);
	}

	public void HideBadge()
	{
		badge.SetActive(false);
	}
}
