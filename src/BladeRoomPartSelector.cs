/*
 * A part-selector panel that prints a part name and level, revealing them with a widening mask on
 * the label and a scale-up on the level shield. UpdateContent changes the text only when the name
 * differs, ignoring case, and zeroes the cached width. PositionContent, run each frame from
 * Update, then sees the width mismatch, repositions both containers and starts fresh tweens.
 * Update drives those tweens until the mask tween reports complete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomPartSelector : BladeSelectPanelController {

    [SerializeField]
    private Text labelText;

    [SerializeField]
    private GameObject labelTextContainer;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private GameObject levelContainer;

    [SerializeField]
    private RectTransform shieldRect;

    private float _contentWidth;

    private string _currentPartName = string.Empty;

    private BasicTween maskTween, shieldTween;
    private bool _isMasking;

    public void UpdateContent(string partName, int level) {
        // A case-insensitive match returns early, so a new level for the same part name is not
        // written; partName must not be null.
        if(_currentPartName.ToLower() == partName.ToLower()) {
            return;
        }

        // Zeroing the cache forces PositionContent to restart the reveal on the next frame.
        _contentWidth = 0;
        _currentPartName = partName;

        labelText.text = partName.ToUpper();
        levelText.text = level.ToString();
    }

    public override void Open() {
        base.Open();
    }

    public override void Close() {
        // Clearing the name lets the next UpdateContent repaint even if it repeats the last part.
        _currentPartName = string.Empty;
        base.Close();
    }

    public void Update() {
        PositionContent();

        if(_isMasking) {
            float maskValue = maskTween.Update();

            RectTransform rt = labelTextContainer.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(maskValue, rt.sizeDelta.y);

            float shieldValue = shieldTween.Update();
            levelContainer.transform.localScale = new Vector3(shieldValue, shieldValue, 1);
        }
    }

    void PositionContent() {
        float shieldWidth = shieldRect.sizeDelta.x;
        float spacing = 10f;
        float labelTextWidth = labelText.GetComponent<RectTransform>().sizeDelta.x;

        float contentWidth = shieldWidth + spacing + labelTextWidth;
        // With shield 40 and label 120, contentWidth is 170, leftStart is -65 and labelStart is
        // -35.
        float leftStart = -contentWidth / 2 + shieldWidth / 2;
        float labelStart = leftStart + shieldWidth / 2 + spacing;

        if(_contentWidth != contentWidth) {
            levelContainer.transform.localPosition = new Vector3(leftStart, levelContainer.transform.localPosition.y, 0);
            labelTextContainer.transform.localPosition = new Vector3(labelStart, labelTextContainer.transform.localPosition.y, 0);

            if(maskTween != null) {
                // Dropping the old tween's listener keeps it from clearing _isMasking for its
                // replacement.
                maskTween.RemoveEventListener("complete", OnMaskComplete);
            }

            maskTween = new BasicTween(0, labelTextWidth + 10, 0.75f, new EaseFuntion(Ease.ExpoEaseOut), 0.1f);
            maskTween.AddEventListener("complete", OnMaskComplete);

            RectTransform rt = labelTextContainer.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(maskTween.value, rt.sizeDelta.y);

            shieldTween = new BasicTween(0.3f, 1, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), 0f);

            _contentWidth = contentWidth;
            _isMasking = true;
        }
    }

    void OnMaskComplete() {
        maskTween.RemoveEventListener("complete", OnMaskComplete);
        // The shield tween also stops being stepped here, since it shares this flag.
        _isMasking = false;
    }
}
