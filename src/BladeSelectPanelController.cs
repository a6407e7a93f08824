/*
 * Base for panels with a pop-out details box flanked by two arrows. Init must run first, since it
 * adds the PopOutPanel and SlidePanel components that Open, Close and Exit use. Open shows them
 * with timed starts, while Close hides the object and snaps everything shut at once.
 */
using UnityEngine;

public class BladeSelectPanelController : MonoBehaviour {

    [SerializeField]
    private GameObject detailsPanel;

    [SerializeField]
    private GameObject leftArrow, rightArrow;

    private PopOutPanel detailsPopOut;
    private SlidePanel leftArrowSlide, rightArrowSlide;

    public void Init() {
        detailsPanel.AddComponent<PopOutPanel>();
        detailsPopOut = detailsPanel.GetComponent<PopOutPanel>();
        leftArrow.AddComponent<SlidePanel>();
        leftArrowSlide = leftArrow.GetComponent<SlidePanel>();
        Vector3 leftPos = leftArrow.transform.localPosition;
        // The left arrow's second x lies 100 to its left and the right arrow's lies 100 to its
        // right, mirroring each other.
        leftArrowSlide.Init(leftPos.x, leftPos.x - 100, leftPos.y, leftPos.y);

        rightArrow.AddComponent<SlidePanel>();
        rightArrowSlide = rightArrow.GetComponent<SlidePanel>();
        Vector3 rightPos = rightArrow.transform.localPosition;
        rightArrowSlide.Init(rightPos.x, rightPos.x + 100, rightPos.y, rightPos.y);

    }

    public virtual void Open() {
        gameObject.SetActive(true);

        detailsPopOut.Open(0.5f, 0);

        leftArrowSlide.Open(0.25f, 0);
        rightArrowSlide.Open(0.25f, 0);
    }

    public virtual void Close() {
        gameObject.SetActive(false);

        detailsPopOut.SnapClose();

        leftArrowSlide.SnapClose();
        rightArrowSlide.SnapClose();
    }

    public void Exit() {
        detailsPopOut.Exit();
        leftArrowSlide.Exit();
        rightArrowSlide.Exit();
    }
}
