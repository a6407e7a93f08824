/*
 * Tints this object's Image each frame with a color from the top part of the local blade (Player
 * 1) or the remote blade (Player 2). It falls back to white when there is no blade, when Player is
 * any other value, or for SecondaryColor, which the switch has no case for.
 */
using UnityEngine;
using UnityEngine.UI;

public class Colorizer : MonoBehaviour {
	public enum ColorSource {
		PrimaryColor, SecondaryColor,
		UIColor1, UIColor2, UIColor3,
		UIColor4, UIColor5
	}

	public ColorSource Source;
	
	Image image;
	public int Player = 1;
	
	void Start () {
		image = GetComponent<Image>();
		Update();
	}

	BeyBlade GetBlade() {

		if(Player == 1) return BladeManager.Instance.GetLocalBlade();
		else if(Player == 2) return BladeManager.Instance.GetRemoteBlade();
        return null;
	}

	Color GetValue() {
		BeyBlade blade = GetBlade();
		if(blade == null) return Color.white;

		switch(Source) {
		case ColorSource.PrimaryColor:
			return blade.Top.PrimaryColor;
		case ColorSource.UIColor1:
			return blade.Top.UIColor1;
		case ColorSource.UIColor2:
			return blade.Top.UIColor2;
		case ColorSource.UIColor3:
			return blade.Top.UIColor3;
		case ColorSource.UIColor4:
			return blade.Top.UIColor4;
		case ColorSource.UIColor5:
			return blade.Top.UIColor5;
		default:
			return Color.white;
		}
	}

	void Update () {
		// With no Image on this object, Update does nothing.
		if(image == null) return;
		image.color = GetValue();
	}
}
