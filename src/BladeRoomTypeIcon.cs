/*
 * Animates one type icon. Start collapses it to zero size and hides the glow. Update eases the
 * layout size and the glow and icon scale toward a target, which SetAsActive switches between 100
 * (opaque) and 70 (faded).
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomTypeIcon : MonoBehaviour {

    public GameObject mGlow;
    public Image mIcon;

    float mScale;
    LayoutElement mLayout;

    float mScaleTarget = 70f;

	// Use this for initialization
	void Start () {
        mScale = 0f;
        mLayout = GetComponent<LayoutElement>();
        mLayout.preferredHeight = mScale;
        mLayout.preferredWidth = mScale;
        mGlow.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
        mGlow.SetActive(false);
        mIcon.gameObject.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
    }
	
	// Update is called once per frame
	void Update () {
        // Each frame closes 35% of the gap: going from 0 toward 70, the size is 24.5, then about
        // 40.4. A size of 70 gives a scale of 0.7.
        mScale = mScale + (mScaleTarget - mScale) * 0.35f;
        mLayout.preferredHeight = mScale;
        mLayout.preferredWidth = mScale;
        mGlow.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
        mIcon.gameObject.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
    }

    public void SetAsActive(bool active) {
        if (active) {
            mScaleTarget = 100f;
            mIcon.color = new Color(1f, 1f, 1f, 1f);
        } else {
            mScaleTarget = 70f;
            mIcon.color = new Color(1f, 1f, 1f, 0.2f);
        }
    }

    public void Reset() {
        mScale = 0f;
        // mLayout is only set in Start, so a Reset before then changes just the stored size.
        if (mLayout != null) {
            mLayout.preferredHeight = mScale;
            mLayout.preferredWidth = mScale;
            mGlow.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
            mIcon.gameObject.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
        }
    }
}
