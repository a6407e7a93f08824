/*
 * Creates an offscreen meter from a resource at Start and turns it on and off as this component is
 * enabled and disabled. ActivateSpirit marks spirit as used on the local blade.
 */
using UnityEngine;

public class PrimaryMeter : MonoBehaviour 
{
    GameObject offscreenMeter;

	void Start () {
        offscreenMeter = Instantiate<GameObject>(Resources.Load<GameObject>("UI/PrimaryMeter/OffscreenMeter"));
	}

    void OnEnable()
    {
        // OnEnable runs before Start on the first enable, when the offscreen meter does not exist
        // yet.
        if (offscreenMeter != null)
            offscreenMeter.SetActive(true);
    }

    void OnDisable()
    {
        if (offscreenMeter != null)
            offscreenMeter.SetActive(false);
    }

    public void ActivateSpirit()
    {
        Debug.LogWarning("Activating spirit...");
        BladeManager.Instance.GetLocalBlade().Attributes.SpiritUsed();
    }
}
