/*
 * A single colour swatch button for a part variant, with a selection border, a lock icon and a
 * glow that mirrors the button's scale and fade each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class VariantButton : MonoBehaviour
{
	public GameObject mSelectedBorder;
	public Image mColor;
	public GameObject mLockIcon;
	public GameObject mGlow;
	public SnappyButton mButton;
	public CanvasGroup glowAlpha;

	public void Init()
	{
		mButton.Init();
		// Adds a CanvasGroup to the glow when none is assigned, so Update can fade it.
		if(glowAlpha == null)
			glowAlpha = mGlow.AddComponent<CanvasGroup>();
	}

	public void SetColor(Color color)
	{
		mColor.color = color;
	}

	public void Update()
	{
		// While the button is shrunk below 1, the glow copies its transform scale; otherwise it
		// uses the button's Scale.
		if(mButton.gameObject.transform.localScale.x < 1)
		{
			mGlow.transform.localScale = mButton.gameObject.transform.localScale;
		}
		else
		{
			mGlow.transform.localScale = new Vector3(mButton.Scale.x, mButton.Scale.y, 1);
		}

		if(glowAlpha != null)
		{
			glowAlpha.alpha = mButton.gameObject.GetComponent<CanvasGroup>().alpha;
		}
	}

	public void Lock(bool locked)
	{
		if(locked)
		{
			mButton.Disable(false);
			mLockIcon.SetActive(true);
			mGlow.SetActive(false);
		}
		else
		{
			mButton.Enable();
			mLockIcon.SetActive(false);
			mGlow.SetActive(true);

			if(glowAlpha != null)
				glowAlpha.alpha = 0;
		}
	}

	public void SelectVariant(bool selected)
	{
		mSelectedBorder.SetActive(selected);
	}
}
