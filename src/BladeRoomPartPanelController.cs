/*
 * Shows two part names with their levels side by side and swaps them using a slide animation.
 * UpdateData stores new data and starts a close. When the slide reports "close", onCloseComplete
 * writes the text and slides back in, unless Hide was called; then the panel stays shut until Show
 * refreshes and reopens it. Update recentres the two containers every frame from the measured
 * widths.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomPartPanelController : MonoBehaviour {

    /// <summary>
    /// Both name fields are upper-cased in UpdateContent, so they must not be null when the panel
    /// refreshes.
    /// </summary>
    public struct PanelData {
        public string middleName;
        public string bottomName;
        public int middleLevel;
        public int bottomLevel;
    }

    [SerializeField]
    private Image backing;

    [SerializeField]
    private GameObject middleName;

    [SerializeField]
    private Text middleLevelText;

    [SerializeField]
    private GameObject bottomName;

    [SerializeField]
    private Text bottomLevelText;

    [SerializeField]
    private RectTransform shieldRect;

    [SerializeField]
    private GameObject middleContainer;

    [SerializeField]
    private GameObject bottomContainer;

    [SerializeField]
    private GameObject contentContainer;

    private float _contentWidth;

    public float spacing = 10;

    private SlidePanel slide;

    private bool _init;
    /// <summary>
    /// Set by Hide and cleared by Open and Show; onCloseComplete reads it to decide whether a
    /// finished close should lead to a refresh and reopen.
    /// </summary>
    private bool _hide;

    private PanelData panelData;

    public void Init() {

        // This guard keeps a second call from adding another SlidePanel to contentContainer.
        if(_init) {
            ///already initted
            return;
        }

        contentContainer.AddComponent<SlidePanel>();

        slide = contentContainer.GetComponent<SlidePanel>();
        slide.Init(0, 0, 0, 90);
        slide.closeEase = new EaseFuntion(Ease.QuartEaseIn);
        slide.closeDuration = 0.1f;
        slide.openDuration = 0.3f;

        _init = true;
    }

    public void UpdateData(PanelData panelData) {
        this.panelData = panelData;
        Close();
    }

    public void Update() {
        float shieldWidth = shieldRect.sizeDelta.x;
        float middleNameWidth = middleName.GetComponent<RectTransform>().sizeDelta.x;
        float bottomNameWidth = bottomName.GetComponent<RectTransform>().sizeDelta.x;

        // The _contentWidth field is never written here.
        float contentWidth = shieldWidth + spacing + middleNameWidth + spacing + shieldWidth + spacing + bottomNameWidth;
        // The row holds shield, middle name, shield and bottom name with three gaps. With shield
        // 40, spacing 10, middle 100 and bottom 80, the width is 290 and the left edge is -145.
        float leftStart = -contentWidth / 2;

        float middleOffset = shieldWidth + spacing + middleNameWidth;
        // Continuing that example, middleOffset is 150 and the bottom container starts at -145 +
        // 150 + 10 = 15.
        float bottomContainerStart = leftStart + middleOffset + spacing;

        middleContainer.transform.localPosition = new Vector3(leftStart, middleContainer.transform.localPosition.y, 0);
        bottomContainer.transform.localPosition = new Vector3(bottomContainerStart, bottomContainer.transform.localPosition.y, 0);
    }

    void Open() {
        slide.Open(0f, 0);
        _hide = false;
    }

    public void Hide() {
        slide.Close(0f, 0, true);
        _hide = true;
    }

    public void Show() {
        UpdateContent();
        slide.Open(0f, 0);
        _hide = false;
    }

    void Close() {
        // UpdateContent removes this listener again, so it stays attached only until the next
        // refresh.
        slide.dispatch.AddEventListener("close", onCloseComplete);
        slide.Close(0f, 0, true);
    }

    void onCloseComplete() {
        if(_hide) {
            return;
        }

        UpdateContent();
        Open();
    }

    void UpdateContent() {
        slide.dispatch.RemoveEventListener("close", onCloseComplete);

        middleName.GetComponent<Text>().text = panelData.middleName.ToUpper();

        middleLevelText.text = panelData.middleLevel.ToString();

        bottomName.GetComponent<Text>().text = panelData.bottomName.ToUpper();
        bottomLevelText.text = panelData.bottomLevel.ToString();
    }
}
