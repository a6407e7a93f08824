/*
 * Extends SnappyButton into an on/off switch: Toggle shows either the normal or the off backing
 * and icon, and a click flips the state before dispatching CLICK, so listeners read the new IsOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSnappyButton : SnappyButton {

	[SerializeField]
	private Image iconOff;
	[SerializeField]
	private Image backingOff;
	
	private bool _isOn = true;
	public bool IsOn{get {return _isOn;}}
	
	public override void Init()
	{
		base.Init();
		// Off images join the tint list so press and disable tint whichever state is showing.
		tintableImages.Add(backingOff);
		if(iconOff != null)
			tintableImages.Add(iconOff);
	}
	
	public void Toggle(bool on)
	{
		if(on)
		{
			backingOff.gameObject.SetActive(false);
			backing.gameObject.SetActive(true);
			if(iconOff != null)
			{
				iconOff.gameObject.SetActive(false);
				icon.gameObject.SetActive(true);
			}
			_isOn = true;
		}
		else
		{
			backingOff.gameObject.SetActive(true);
			backing.gameObject.SetActive(false);
			if(iconOff != null)
			{
				iconOff.gameObject.SetActive(true);
				icon.gameObject.SetActive(false);
			}
			_isOn = false;
		}
			
	}
	
	public override void OnClick ()
	{
		Toggle(!_isOn);
		base.OnClick ();
	}
}
