/*
 * Shows the saved user name with every "#" removed, and hides itself on Init when none is stored.
 * Update re-reads the name whenever the stored value changes and widens the hit rect to cover the
 * text plus its offsets and a 10 unit buffer. Clicking opens the name generator dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserNamePanel : MonoBehaviour {
	[SerializeField]
	private Text userNameText;
	[SerializeField]
	private RectTransform hitRect;
	private string _userName = string.Empty;

	public void Init() {
		if(PlayerSaveDataManager.Instance.HasUserName()) {
			SetUserName();
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}

	public void Update() {
		// _userName holds the unstripped stored name, so this comparison is against the raw value
		// and not the displayed text.
		if(_userName != PlayerSaveDataManager.Instance.UserName) {
			SetUserName();
		}

		float textWidth = userNameText.GetComponent<RectTransform>().sizeDelta.x;
		float localXCenter = Mathf.Abs(userNameText.gameObject.transform.localPosition.x);
		float hitRectOffset = hitRect.transform.localPosition.x;
		float buffer = 10;
		// Example: text 200 wide at x -50 with the hit rect at x 20 gives 200 + 50 + 20 + 10 =
		// 280.
		float rectWidth = textWidth + localXCenter + hitRectOffset + buffer;

		hitRect.sizeDelta = new Vector2(rectWidth, hitRect.sizeDelta.y);
	}

	private void SetUserName() {
		userNameText.text = PlayerSaveDataManager.Instance.UserName.Replace("#", string.Empty);
		_userName = PlayerSaveDataManager.Instance.UserName;
	}

	public void OnClick() {
		DialogManager.Instance.Show("NameGeneratorDialog");
	}
}
