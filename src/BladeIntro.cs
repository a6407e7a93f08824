/*
 * Puts three blade part objects, fetched by id from BladeManager, inside three containers. Each
 * LoadDescription call destroys the part loaded before in each slot, parents the new one under its
 * container while keeping its local transform, and zeroes its position. It copies the container's
 * layer to the part's root object only.
 */
using UnityEngine;

public class BladeIntro : MonoBehaviour {
	public GameObject layerContainer;
	public GameObject diskContainer;
	public GameObject driverContainer;

	GameObject layer;
	GameObject disk;
	GameObject driver;

	public void LoadDescription(BladePartId layerId, BladePartId diskId, BladePartId driverId) {
		if(layer != null) Destroy (layer);
		layer = BladeManager.Instance.GetBladeTopObj(layerId);
		layer.transform.SetParent(layerContainer.transform, false);
		layer.transform.localPosition = new Vector3();
		layer.layer = layerContainer.layer;

		if(disk != null) Destroy (disk);
		disk = BladeManager.Instance.GetBladeMiddleObj(diskId);
		disk.transform.SetParent(diskContainer.transform, false);
		disk.transform.localPosition = new Vector3();
		disk.layer = diskContainer.layer;

		if(driver != null) Destroy (driver);
		driver = BladeManager.Instance.GetBladeBottomObj(driverId);
		driver.transform.SetParent(driverContainer.transform, false);
		driver.transform.localPosition = new Vector3();
		driver.layer = driverContainer.layer;
	}
}
