/*
 * Whenever iconName changes, loads an Image prefab from UI/SpiritThumbs and shows its sprite in
 * target using target's original color. If nothing loads, target becomes fully transparent. Start
 * hides target until a name is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritIcon : MonoBehaviour {

	public Image target;
	public string iconName;
	private string lastIconName;

	private Color originalColor;

	private void Start () {
		this.originalColor = target.color;
		target.color = Color.clear;
	}
	
	private void Update () {
		if (this.iconName != this.lastIconName) {
			this.lastIconName = this.iconName;
			var spiritImage = Resources.Load<Image>("UI/SpiritThumbs/" + this.iconName);
			target.sprite = spiritImage == null ? null : spiritImage.sprite;
			target.color = spiritImage == null ? Color.clear : this.originalColor;
		}
	}
}
