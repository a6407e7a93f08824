/*
 * Shows the store badge on enable only while new store items are still unviewed.
 */
using UnityEngine;

public class StoreTutorial : MonoBehaviour
{
	public GameObject storeBadge;

	void OnEnable()
	{
		if(!PlayerSaveDataManager.Instance.NewStoreItemsViewed)
		{
			storeBadge.SetActive(true);
		}
		else
		{
			storeBadge.SetActive(false);
		}
	}
}
