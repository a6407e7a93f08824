/*
 * Shows a coin count beside an icon, with the pair centered horizontally every frame. Init sets
 * the count and text with no effects. Giving Coins a different value plays a sound, zeroes the
 * text group's alpha, then plays its scale and alpha animations, and restarts the coin effect only
 * when the count went up.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyPanel : MonoBehaviour
{

    #region Init
    [SerializeField] private GameObject icon;
    [SerializeField] private GameObject currency;
    [SerializeField] private Text currencyText;
    [SerializeField] private GameObject coinFX;

    /// <summary>
    /// Starting at -1 means that setting Coins before Init still counts as a change, and any value
    /// above -1 counts as a gain.
    /// </summary>
    private int _coins = -1;

    public void Init(int initCoins)
    {
        _coins = initCoins;
        currencyText.text = initCoins.ToString("#,##0");
    }

    void Update()
    {
        RectTransform iconRect = icon.GetComponent<RectTransform>();
        RectTransform moneyRect = currency.GetComponent<RectTransform>();

        float iconWidth = iconRect.sizeDelta.x;
        float spacing = 10;
        float moneyWidth = moneyRect.sizeDelta.x;
        float totalWidth = iconWidth + spacing + moneyWidth;
        // Example: an icon 50 wide and text 140 wide make 200 in total, so the icon goes at x -100
        // and the text at x -40.
        float iconXPos = -totalWidth / 2;
        float moneyXPos = iconXPos + iconWidth + spacing;

        icon.transform.localPosition = new Vector3(iconXPos, icon.transform.localPosition.y, 0);
        currency.transform.localPosition = new Vector3(moneyXPos, currency.transform.localPosition.y, 0);
    }
    #endregion

    #region Data Control
    public int Coins
    {
        get { return _coins; }
        set
        {
            if (_coins == value) return;
            AudioManager.Instance.PlayCue("Audio/Cues/Button_Small");
            currency.GetComponent<CanvasGroup>().alpha = 0;
            currencyText.text = value.ToString("#,##0");
            bool addCoins = false;
            if (_coins < value)
            {
                addCoins = true;
            }
            AnimateChange(addCoins);
            // _coins is only updated after the comparison above, which needs the old value.
            _coins = value;
        }
    }

    public void AnimateChange(bool addCoins)
    {
        currency.GetComponent<AnimateScale>().Play();
        currency.GetComponent<AnimateAlpha>().Play();
        if (addCoins && coinFX != null)
        {
            // Turning the effect off before turning it on puts it through a fresh enable, even if
            // it was already active.
            coinFX.SetActive(false);
            coinFX.SetActive(true);
        }
    }
    #endregion
}
