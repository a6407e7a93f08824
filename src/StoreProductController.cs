using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One product tile of the store: a part variant, a whole blade or an arena, with its price.
/// Tapping it asks the store model for the confirmation of that product.
/// </summary>
public class StoreProductController : MonoBehaviour
{
	[SerializeField]
	private Text nameText;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private GameObject partContainer;

	[SerializeField]
	private Image arenaImage;

	[SerializeField]
	private Button button;

	[SerializeField]
	private GameObject soldOverlay;

	// The product; only one of the three is set. mainPart is this tile's own part object, shown
	// in the variant being sold, so its part id carries that variant.
	[HideInInspector]
	public BladePart mainPart;

	[HideInInspector]
	public BladeConfiguration bladeConfiguration;

	[HideInInspector]
	public ArenaDesc arenaDesc;

	private int price;
	private Vector3 openScale;
	private BasicTween openTween;

	public void Init(BladePart part, int variant, int cost)
	{
		BladePartId id = new BladePartId(part.name, variant, part.GetBladePartId().PartType);
		GameObject partObj;

		switch (id.PartType)
		{
			case BladeManager.BladePartType.TOP:
				partObj = BladeManager.Instance.GetBladeTopObj(id);
				break;
			case BladeManager.BladePartType.MIDDLE:
				partObj = BladeManager.Instance.GetBladeMiddleObj(id);
				break;
			default:
				partObj = BladeManager.Instance.GetBladeBottomObj(id);
				break;
		}

		partObj.transform.SetParent(partContainer.transform, false);
		partObj.layer = gameObject.layer;
		mainPart = partObj.GetComponent<BladePart>();

		SetContent(part.PartName, cost);
	}

	public void Init(BladeConfiguration configuration, int variant, int cost)
	{
		bladeConfiguration = configuration;

		SetContent(configuration.Layer.PartName, cost);
	}

	public void Init(ArenaDesc arena, int variant, int cost)
	{
		arenaDesc = arena;
		arenaImage.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arena.Thumbnail);

		SetContent(arena.ArenaName, cost);
	}

	private void SetContent(string productName, int cost)
	{
		price = cost;
		openScale = transform.localScale;
		nameText.text = productName.ToUpper();
		// The tile is named after its product, so that a tap picks it from the others.
		name = nameText.text;
		priceText.text = cost.ToString("#,##0");
		soldOverlay.SetActive(false);
	}

	/// <summary>
	/// Button handler: puts this product in the model and switches it to the confirmation.
	/// </summary>
	public void OnClick()
	{
		StoreModel model = StoreModel.Instance;

		model.purchasedPart = mainPart;
		model.bladeConfiguration = bladeConfiguration;
		model.arenaDesc = arenaDesc;
		model.confirmBlade = arenaDesc == null;
		model.price = price;

		model.Mode = "confirmation";
	}

	/// <summary>
	/// The tile pops in to the scale it was given when placed, after delay seconds.
	/// </summary>
	public void Open(float delay)
	{
		gameObject.SetActive(true);

		openTween = new BasicTween(0f, 1f, 0.35f, new EaseFuntion(Ease.BackEaseOut), delay);
		transform.localScale = openScale * openTween.value;
	}

	public void Close()
	{
		gameObject.SetActive(false);
		openTween = null;
	}

	/// <summary>
	/// Marks the product as bought; it can no longer be tapped.
	/// </summary>
	public void Disable()
	{
		button.interactable = false;
		soldOverlay.SetActive(true);
	}

	public void Kill()
	{
		if (mainPart != null)
		{
			Destroy(mainPart.gameObject);
		}

		Destroy(gameObject);
	}

	void Update()
	{
		if (openTween != null)
		{
			transform.localScale = openScale * openTween.Update();
		}
	}
}
