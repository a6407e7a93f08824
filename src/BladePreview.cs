/*
 * Builds a spinning blade model from layer, disk and driver prefabs, stacked top to bottom and
 * centered on this transform. Load adds up the parts' agility, height and names, then Attach swaps
 * in each new part and moves every child onto the UI layer. Once loaded, Update turns all three
 * parts together, and a mouse press raises Clicked.
 */
using System;
using UnityEngine;

public class BladePreview : MonoBehaviour {
	public event EventHandler Clicked;

	BladeLayer layer;
	BladeDisk disk;
	BladeDriver driver;

	public float TotalHeight{get;private set;}
	public string Name{get;private set;}

	float agility;
	float rotation;

	bool isLoaded;

	public void Load(BladeConfiguration configuration) {
		Load(configuration.Layer, configuration.Disk, configuration.Driver);
	}

	public void Load(BladeLayer layerPrefab, BladeDisk diskPrefab, BladeDriver driverPrefab) {
		agility = layerPrefab.Agility + diskPrefab.Agility + driverPrefab.Agility;
		// TotalHeight must be set before the Attach calls, because each one uses it to place its
		// part.
		TotalHeight = layerPrefab.Height + diskPrefab.Height + driverPrefab.Height;
		Name = layerPrefab.name + diskPrefab.name + driverPrefab.name;

		float offset = 0;
		layer = Attach(layer, layerPrefab, ref offset);
		disk = Attach(disk, diskPrefab, ref offset);
		driver = Attach(driver, driverPrefab, ref offset);

		isLoaded = true;
	}

	TPart Attach<TPart>(TPart existingPart, TPart prefab, ref float offset) where TPart : BladePart {
		if(existingPart != null) Destroy (existingPart.gameObject);

		TPart part = Instantiate<TPart>(prefab);
		part.transform.SetParent(transform, false);
		// Example: with heights 1, 2 and 1, TotalHeight is 4, so the tops of the layer, disk and
		// driver land at y 2, 1 and -1, each origin shifted down by that part's TopBound.
		float yOffset = TotalHeight / 2 - offset - part.TopBound;
		part.transform.localPosition = new Vector3(0, yOffset, 0);
		offset += part.Height;

		foreach (Transform t in part.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerMask.NameToLayer("UI");
		}

		return part;
	}

	void OnMouseDown() {
		if(Clicked != null) Clicked(this, EventArgs.Empty);
	}

	void Update() {
		if(isLoaded) {
			// Example: total agility 5 gives (1 + 0.5) * 360 = 540 degrees per second; agility 0
			// gives one turn per second.
			float degreesPerSecond = (1+agility/10) * 360;
			rotation = (rotation + degreesPerSecond * Time.deltaTime) % 360;
			layer.transform.localEulerAngles = new Vector3(0, rotation, 0);
			disk.transform.localEulerAngles = new Vector3(0, rotation, 0);
			driver.transform.localEulerAngles = new Vector3(0, rotation, 0);
		}
	}
}
