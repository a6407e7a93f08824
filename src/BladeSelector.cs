/*
 * Builds a horizontal row of blade previews under this object, one per configuration returned by
 * BladeManager, spaced BLADE_WIDTH apart, and subscribes to each preview's Clicked event.
 */
using UnityEngine;
using System.Collections.Generic;

public class BladeSelector : MonoBehaviour
{
	public const float BLADE_WIDTH = 0.55f;
	
	private List<BladePreview> _configurations = new List<BladePreview>();
	
	// Use this for initialization
	void Start ()
	{			
		// Starting at half a width centres each preview in its own slot, giving x = 0.275, 0.825,
		// 1.375 and so on.
		float x = BLADE_WIDTH * 0.5f;
		
		BladeConfiguration[] bladeConfigurations = BladeManager.Instance.GetBladeConfigurations();
		
		for(int i = 0; i < bladeConfigurations.Length; ++i)
		{
			BladePreview bladePreview = GameObject.Instantiate(Resources.Load<BladePreview>("BladeParts/BeyBladePreview"));
			bladePreview.Load(bladeConfigurations[i]);
			bladePreview.transform.SetParent(transform, false);
			bladePreview.transform.localPosition = new Vector3(x,0,0);
			x += BLADE_WIDTH;
			
			bladePreview.Clicked += PreviewClicked;
		}
	}
	
	private void PreviewClicked (object sender, System.EventArgs args)
	{
		BladePreview clickedBladeButton = sender as BladePreview;
		throw new System.Exception(clickedBladeButton.Name);
	}
	
	void Update ()
	{
	}
}
