using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Headline of the blade room: the name of the blade shown, its top's level, and its disk and
/// driver.
/// </summary>
public class BladeRoomHeadlineController : MonoBehaviour
{
    [SerializeField]
    private Text bladeNameText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text descriptionText;

    private BladeRoomModel model;

    public void Init()
    {
        model = BladeRoomModel.Instance;
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    public void ChangeContent()
    {
        BladeRoomModel.Blade blade = model.CurrentBlade;

        bladeNameText.text = blade.top.PartName.ToUpper();
        levelText.text = blade.top.Level.ToString();
        descriptionText.text = (blade.middle.PartName + " | " + blade.bottom.PartName).ToUpper();
    }
}
