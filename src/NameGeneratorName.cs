/*
 * Shows a name with two bracket objects that Update keeps 25 units outside each edge of the name
 * rect, so they follow the text width each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameGeneratorName : MonoBehaviour {
	[SerializeField]
	Text nameText;
	[SerializeField]
	RectTransform nameRect;
	[SerializeField]
	GameObject leftBracket;
	[SerializeField]
	GameObject rightBracket;
    private string _name;

	public string Name {
		get { return _name; }
		set { 
			_name = value;
			nameText.text = _name;
		}
	}

	void Update () {
		leftBracket.transform.localPosition = new Vector3( -nameRect.sizeDelta.x/2 - 25, 0, 0 );
		rightBracket.transform.localPosition = new Vector3( nameRect.sizeDelta.x/2 + 25, 0, 0 );
	}
}
