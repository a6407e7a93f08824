/*
 * Animates one stat meter. Init gives the object a SlidePanel once, and SetStat starts a tween
 * from the current fill amount that Update applies to the image each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomStatController : MonoBehaviour {

    [HideInInspector]
    public SlidePanel slideTween;

    [SerializeField]
    private Image meterFill;

    private BasicTween fillTween;

    private bool _init;

    public void Init() {
        if(_init) {
            return;
        }

        gameObject.AddComponent<SlidePanel>();

        slideTween = gameObject.GetComponent<SlidePanel>();
        slideTween.Init(0, 613, transform.localPosition.y, transform.localPosition.y);

        _init = true;
    }

    public void SetStat(float value) {
        // Starting from meterFill.fillAmount means a value arriving mid-animation begins where the
        // meter currently is.
        fillTween = new BasicTween(meterFill.fillAmount, value, 0.35f, new EaseFuntion(Ease.QuartEaseOut), 0f);
        meterFill.fillAmount = fillTween.value;
    }

    public void Update() {
        if(fillTween != null) {
            float tweenValue = fillTween.Update();
            meterFill.fillAmount = tweenValue;
        }
    }
}
