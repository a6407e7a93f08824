using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Arena name header whose mask widens with a tween whenever the arena or the rendered text width
/// changes.
/// </summary>
public class MultiplayerLoungeArenaSelect : MonoBehaviour
{
	[SerializeField]
	private GameObject leftArrow;
	[SerializeField]
	private GameObject rightArrow;
	[SerializeField]
	private GameObject headlineContainer;
	[SerializeField]
	private RectTransform arenaNameMaskRect;
	[SerializeField]
	private Text arenaName;
	[SerializeField]
	private CanvasGroup arenaNameCanvasGroup;
    
	private ArenaDesc currentArena;
	private BasicTween maskTween;
	private float currentArenaNameWidth;

	private bool _enabled = true;

	public void Init (ArenaDesc arenaDescription)
	{
		arenaName.text = arenaDescription.ArenaName.ToUpper();
        
		this.gameObject.SetActive(false);
		this.gameObject.SetActive(true);
        
		currentArena = arenaDescription;
	}

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			leftArrow.SetActive(value);
			rightArrow.SetActive(value);
			_enabled = value;
		}
	}

	/// <summary>
	/// Alpha stays at 0 until Update sees the new width and restarts the reveal tween.
	/// </summary>
	public void UpdateArena (ArenaDesc arenaDescription )
	{
		arenaName.text = string.Empty;
		arenaNameCanvasGroup.alpha = 0;
		arenaName.text = arenaDescription.ArenaName.ToUpper();
		currentArena = arenaDescription;
		// Forgets the width so Update restarts the reveal even for a name as wide as the last.
		currentArenaNameWidth = -1f;
	}

	public void Update()
	{
		float arenaNameWidth = arenaName.GetComponent<RectTransform>().sizeDelta.x;
        
		// Width changes a frame after the text changes, once layout has run, which is why the
		// check is polled here.
		if( arenaNameWidth != currentArenaNameWidth)
		{
			currentArenaNameWidth = arenaNameWidth;
			// Tween runs from 0 to the text width plus 10 of padding, over half a second after a
			// 0.1 delay.
			maskTween = new BasicTween(0, currentArenaNameWidth + 10f, .5f, new EaseFuntion(Ease.ExpoEaseOut), .1f);
			arenaNameMaskRect.sizeDelta = new Vector2(maskTween.value, 100f);
			arenaNameCanvasGroup.alpha = 1f;
		}

		if(maskTween != null)
		{
			float maskWidth = maskTween.Update();
			arenaNameMaskRect.sizeDelta = new Vector2(maskWidth, 100);
		}
	}
}
