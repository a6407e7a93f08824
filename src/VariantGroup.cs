/*
 * Shows a part's variants as swatch buttons and applies the selection to the part; Initialize must
 * run before SelectVariant, since it sets mPart.
 */
using UnityEngine;

public class VariantGroup : MonoBehaviour
{
	public VariantButton[] variantButtons;

	private BladeVariant[] mVariants;
	private BladePart mPart;
	
	public void Init()
	{
		for(int i = 0; i < variantButtons.Length; i ++)
		{
			variantButtons[i].Init();
		}
	}

	public void SelectVariant(int index)
	{
		mPart.SetVariant(index);
		
		DeSelectButtons();

		variantButtons[index].SelectVariant(true);
	}

	private void DeSelectButtons()
	{
		for(int i = 0; i < variantButtons.Length; i ++)
		{
			variantButtons[i].SelectVariant(false);
		}
	}

	public void Initialize(BladePart part)
	{
		mPart = part;
		
		mVariants = part.GetVariants();
		
		HideVariants();
		// Sets up one button per variant, so variantButtons must have at least as many entries as
		// the part has variants; extra buttons stay hidden.
		for(int i = 0; i < mVariants.Length; i ++)
		{
			SetupVariant(variantButtons[i], mVariants[i]);
		}

		// Marks the part's current variant, which also writes it back to the part through
		// SetVariant.
		SelectVariant(mPart.GetCurrentVariant());

	}

	private void HideVariants()
	{
		for(int i = 0; i < variantButtons.Length; i ++)
		{
			variantButtons[i].gameObject.SetActive(false);
			variantButtons[i].mGlow.SetActive(false);

			if(variantButtons[i].glowAlpha != null)
				variantButtons[i].glowAlpha.alpha = 0;
		}
	}

	private void SetupVariant(VariantButton button, BladeVariant variant)
	{
		button.gameObject.SetActive(true);

		if(button.glowAlpha != null)
			button.glowAlpha.alpha = 0;

		// The part id with this variant's Id swapped in, used only to check whether that variant
		// is unlocked.
		BladePartId id = mPart.GetBladePartId();

		id.VariantId = variant.Id;

		button.SetColor(new Color(variant.SwatchColor.r, variant.SwatchColor.g, variant.SwatchColor.b, 1.0f));

		button.SelectVariant(false);
		
		if(PlayerSaveDataManager.Instance.IsPartUnlocked(id))
		{
			button.Lock(false);
		}
		else
		{
			button.Lock(true);
		}
	}
}
