using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Purchase confirmation overlay of the store. Shows the product on the blade or the arena
/// display with its price; confirming raises the model's "purchaseMade", which the store dialog
/// turns into the purchase, and plays the display's purchase animation.
/// </summary>
public class StoreConfirmation : MonoBehaviour
{
	[SerializeField]
	private StoreBladeOverlayDisplay bladeDisplay;

	[SerializeField]
	private StoreArenaOverlayDisplay arenaDisplay;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private GameObject confirmButton;

	private bool _open;
	private bool confirmBlade;

	public bool IsOpen
	{
		get { return _open; }
	}

	public void Open(bool confirmBlade, BladeConfiguration bladeConfiguration, ArenaDesc arenaDesc, int price)
	{
		this.confirmBlade = confirmBlade;

		gameObject.SetActive(true);
		confirmButton.SetActive(true);
		priceText.text = price.ToString("#,##0");

		if (confirmBlade)
		{
			arenaDisplay.Close();
			bladeDisplay.Init(BuildBlade(bladeConfiguration));
			bladeDisplay.Open();
		}
		else
		{
			bladeDisplay.Close();
			arenaDisplay.Init(arenaDesc);
			arenaDisplay.Open();
		}

		_open = true;
	}

	public void Close()
	{
		bladeDisplay.Close();
		arenaDisplay.Close();
		gameObject.SetActive(false);

		_open = false;
	}

	/// <summary>
	/// Confirm button handler. The button hides so the product is bought once; the overlay stays
	/// until the player goes back to the overview.
	/// </summary>
	public void Purchase()
	{
		confirmButton.SetActive(false);

		StoreModel.Instance.DispatchEvent("purchaseMade");

		if (confirmBlade)
			bladeDisplay.Purchase();
		else
			arenaDisplay.Purchase();
	}

	/// <summary>
	/// Builds the blade the display shows, with its ring, disk and driver as children 0, 1 and 2:
	/// the configuration's parts, or for a part on sale, the parts of the first configuration that
	/// uses that part, with the part's variant put in.
	/// </summary>
	private GameObject BuildBlade(BladeConfiguration bladeConfiguration)
	{
		BladePartId top = null;
		BladePartId middle = null;
		BladePartId bottom = null;

		if (bladeConfiguration != null)
		{
			top = bladeConfiguration.GetTopPartId();
			middle = bladeConfiguration.GetMiddlePartId();
			bottom = bladeConfiguration.GetBottomPartId();
		}
		else
		{
			BladePartId part = StoreModel.Instance.purchasedPart.GetBladePartId();
			BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();

			for (int i = 0; i < configurations.Length && (object)top == null; i++)
			{
				if ((part.PartType == BladeManager.BladePartType.TOP && configurations[i].GetTopPartId().ObjectName == part.ObjectName)
					|| (part.PartType == BladeManager.BladePartType.MIDDLE && configurations[i].GetMiddlePartId().ObjectName == part.ObjectName)
					|| (part.PartType == BladeManager.BladePartType.BOTTOM && configurations[i].GetBottomPartId().ObjectName == part.ObjectName))
				{
					top = configurations[i].GetTopPartId();
					middle = configurations[i].GetMiddlePartId();
					bottom = configurations[i].GetBottomPartId();
				}
			}

			if (part.PartType == BladeManager.BladePartType.TOP)
				top = part;
			else if (part.PartType == BladeManager.BladePartType.MIDDLE)
				middle = part;
			else
				bottom = part;
		}

		GameObject blade = new GameObject("StoreBlade");
		Transform topObj = BladeManager.Instance.GetBladeTopObj(top).transform;
		Transform middleObj = BladeManager.Instance.GetBladeMiddleObj(middle).transform;
		Transform bottomObj = BladeManager.Instance.GetBladeBottomObj(bottom).transform;

		topObj.SetParent(blade.transform, false);
		middleObj.SetParent(blade.transform, false);
		bottomObj.SetParent(blade.transform, false);

		Vector3 topPosition;
		Vector3 middlePosition;
		Vector3 bottomPosition;
		ModelComponent.GetPositions(topObj, middleObj, bottomObj, out topPosition, out middlePosition, out bottomPosition);

		topObj.localPosition = topPosition;
		middleObj.localPosition = middlePosition;
		bottomObj.localPosition = bottomPosition;

		return blade;
	}
}
