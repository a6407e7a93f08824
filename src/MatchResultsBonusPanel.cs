using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One earnings line of the results screen (coins or XP): the total earned and, when there is
/// one, the bonus within it. It appears after a fuse.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class MatchResultsBonusPanel : MonoBehaviour
{
    [SerializeField]
    private Text totalText;
    [SerializeField]
    private Text bonusText;
    [SerializeField]
    private GameObject bonusContainer;

    private float fuse;
    private bool opening;

    public void Init(int total, int bonus)
    {
        totalText.text = "+" + total.ToString("#,##0");
        bonusText.text = "+" + bonus.ToString("#,##0");
        bonusContainer.SetActive(bonus > 0);

        GetComponent<CanvasGroup>().alpha = 0f;
    }

    public void Open(float fuse)
    {
        this.fuse = fuse;
        opening = true;
    }

    void Update()
    {
        if (opening)
        {
            fuse -= Time.deltaTime;

            if (fuse <= 0f)
            {
                opening = false;
                GetComponent<CanvasGroup>().alpha = 1f;
            }
        }
    }
}
