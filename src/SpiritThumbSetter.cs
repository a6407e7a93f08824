using UnityEngine;
using UnityEngine.UI;

public class SpiritThumbSetter : MonoBehaviour {

    /// <summary>
    /// 1 shows the local blade and 2 the remote one; any other value shows nothing.
    /// </summary>
    public int Player = 1;
    private Image image;
    private bool initialized;
    private string lastIconName;

    private void Start()
    {
        this.Initialize();
    }

    void OnEnable()
    {
        // In case we are reenabled after our Start method's been called
        this.Initialize();
    }

    private void Initialize()
    {
        if (!this.initialized)
        {
            this.image = GetComponent<Image>();
            this.initialized = true;
        }

        // Clearing the last name forces the next Update to reload, even if the icon name has not
        // changed while disabled; the image stays transparent while there is no icon.
        this.lastIconName = null;
        this.image.sprite = null;
        this.image.color = new Color(0f, 0f, 0f, 0f);
        this.Update();
    }

    private BeyBlade GetBlade()
    {
        if (this.Player == 1)
        {
            return BladeManager.Instance.GetLocalBlade();
        }
        else if (this.Player == 2)
        {
            return BladeManager.Instance.GetRemoteBlade();
        }
        return null;
    }

	private string GetIconName()
    {
        var blade = this.GetBlade();
        if (blade == null)
        {
            return null;
        }
        return blade.Top.SpiritThumb;
    }

    private void Update()
    {
        var iconName = this.GetIconName();
        if (iconName != this.lastIconName)
        {
            this.lastIconName = iconName;
            // A null icon name still builds a path; whatever it loads, a null result leaves the
            // image transparent.
            var spiritImage = Resources.Load<Image>("UI/SpiritThumbs/" + iconName);
            this.image.sprite = spiritImage == null ? null : spiritImage.sprite;
            this.image.color = spiritImage == null ? new Color(0f, 0f, 0f, 0f) : new Color(1f, 1f, 1f, 1f);
        }
    }
}
