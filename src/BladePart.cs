/*
 * Describes one blade part as a MonoBehaviour: integer stats scaled by a level multiplier,
 * vertical bounds drawn as gizmo planes, ability settings, and colour variants read from
 * BladeVariant components on the same object. Initialize gathers the variants once; SetVariant
 * then picks one by id, recolours the renderer and records the index that the colour getters read.
 * SetLevel replaces the multiplier used by every Amount property. GetBladePartId turns the part's
 * subclass into a TOP, MIDDLE or BOTTOM identifier.
 */
using UnityEngine;

public class BladePart : MonoBehaviour
{
    public enum AttributeType
    {
        ATTACK,
        DEFENSE,
        STAMINA,
        WEIGHT,
        AGILITY,
        BURST
    }

    public const float PLANE_SIZE = .5f;

    public int Attack;
    public int Defense;
    public int Stamina;
    public int Weight;
    public int Agility;
    public int Burst;

    public string[] Effects;

    public string PartName = "NoName";
    public string AliasName = "NoName";
    public float TopBound;
    public float BottomBound;

    public Ability.AbilityType AbilityType = Ability.AbilityType.NONE;
    public int AbilityValue = 0;
    public float AbilityRechargeTime = 10.0f;

	// Level of this part
	private bool mUnlocked = false;
	private int mLevel = 0;
	/// <summary>
	/// Multiplier applied to each stat until SetLevel replaces it with
	/// PlayerSaveDataManager.GetLevelBonus for the level.
	/// </summary>
	private float mExpMult = 0.48225f;

    private BladeVariant[] mVariants;
    private int mCurrentVariant;
    /// <summary>
    /// mCurrentVariant holds the chosen variant's Id and mCurrentVariantIndex its position in
    /// mVariants; the colour getters use the index.
    /// </summary>
    private int mCurrentVariantIndex;

    private bool mInitialized = false;

    /// <summary>
    /// Distance between the two bounds; e.g. TopBound 0.3 and BottomBound 0.1 give 0.2.
    /// </summary>
    public float Height
    {
        get { return this.TopBound - this.BottomBound; }
    }

	public float AttackAmount
	{
		// Each Amount is the stat times 0.1 times the level multiplier; e.g. Attack 10 with the
		// starting multiplier gives 10 × 0.1 × 0.48225 ≈ 0.482.
		get { return Attack*.1f*mExpMult; }
	}
	
	public float DefenseAmount
	{
		get { return Defense*.1f*mExpMult; }
	}
	
	public float StaminaAmount
	{
		get { return Stamina*.1f*mExpMult; }
	}
	
	public float WeightAmount
	{
		get { return Weight*.1f*mExpMult; }
	}
	
	public float AgilityAmount
	{
		get { return Agility*.1f*mExpMult; }
	}
	
	public float BurstAmount
	{
		get {return Burst*.1f*mExpMult;}
	}

    public int Level
    {
        get { return mLevel; }
    }

	public bool Unlocked
	{
		get {return mUnlocked;}
	}

    void Start()
    {
        Initialize();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
        // Drawing in the part's local space makes each bound a flat green square of side
        // PLANE_SIZE at that height above the object's origin.
        Gizmos.matrix = this.transform.localToWorldMatrix;
        Gizmos.DrawCube(new Vector3(0f, TopBound, 0f), new Vector3(PLANE_SIZE, 0.001f, PLANE_SIZE));
        Gizmos.DrawCube(new Vector3(0f, BottomBound, 0f), new Vector3(PLANE_SIZE, 0.001f, PLANE_SIZE));
    }

    public void Initialize()
    {
        // The guard makes the variant lookup run once, whether Start or an earlier caller invokes
        // it first.
        if (!mInitialized)
        {
            mVariants = this.gameObject.GetComponents<BladeVariant>();
            mInitialized = true;
        }
    }

	public void Unlock()
	{
		mUnlocked = true;
	}
	
	public void SetLevel(int level)
	{
		mLevel = level;
		mExpMult = PlayerSaveDataManager.GetLevelBonus(mLevel);
	}

    /// <summary>
    /// Finds the variant whose Id matches. If that variant carries materials, they replace the
    /// renderer's; otherwise only materials whose names contain BottomPlastic or Metal get the
    /// variant's main and reflect colours. An unknown id, or no variants yet, resets both the
    /// current id and the index to 0.
    /// </summary>
    public void SetVariant(int id)
    {
        if (mVariants != null)
        {
            for (int i = 0; i < mVariants.Length; i++)
            {
                if (mVariants[i].Id == id)
                {
                    mCurrentVariantIndex = i;
                    if (null != mVariants[i].Materials && mVariants[i].Materials.Length > 0)
                    {
                        mCurrentVariant = id;
                        MeshRenderer renderer = this.GetComponent<MeshRenderer>();
                        if (renderer != null)
                        {
                            renderer.materials = mVariants[i].Materials;
                        }
                    }
                    else
                    {
                        mCurrentVariant = id;

                        MeshRenderer renderer = this.GetComponent<MeshRenderer>();
                        if (renderer != null)
                        {
                            Material[] materials = renderer.materials;
                            for (int j = 0; j < materials.Length; j++)
                            {
                                if (materials[j].name.Contains("BottomPlastic") || materials[j].name.Contains("Metal"))
                                {
                                    materials[j].SetColor("_MainColor", mVariants[i].MainColor);
                                    materials[j].SetColor("_ReflectColor", mVariants[i].ReflectColor);
                                }
                            }
                        }
                    }
                    return;
                }
            }
        }

        mCurrentVariant = 0;
        mCurrentVariantIndex = 0;
    }

    public BladeVariant[] GetVariants()
    {
        return mVariants;
    }

    public int GetCurrentVariant()
    {
        return mCurrentVariant;
    }

    /// <summary>
    /// The subclass decides the slot: BladeLayer is TOP, BladeDisk is MIDDLE and anything else is
    /// BOTTOM, each paired with the object name and the current variant id.
    /// </summary>
    public BladePartId GetBladePartId()
    {
        if (this is BladeLayer)
        {
            return new BladePartId(this.name, mCurrentVariant, BladeManager.BladePartType.TOP);
        }
        else if (this is BladeDisk)
        {
            return new BladePartId(this.name, mCurrentVariant, BladeManager.BladePartType.MIDDLE);
        }

        return new BladePartId(this.name, mCurrentVariant, BladeManager.BladePartType.BOTTOM);
    }

    /// <summary>
    /// The colours of the variant SetVariant chose; white when there are no variants. Needs
    /// Initialize to have run first.
    /// </summary>
    public Color GetMainColor()
    {
        if (mCurrentVariantIndex < mVariants.Length)
        {
            return mVariants[mCurrentVariantIndex].MainColor;
        }

        return Color.white;
    }

    /// <summary>
    /// Same index check as GetMainColor for the reflect colour; GetSwatchColor below follows the
    /// same pattern.
    /// </summary>
    public Color GetReflectColor()
    {
        if (mCurrentVariantIndex < mVariants.Length)
        {
            return mVariants[mCurrentVariantIndex].ReflectColor;
        }

        return Color.white;
    }

    public Color GetSwatchColor()
    {
        if (mCurrentVariantIndex < mVariants.Length)
        {
            return mVariants[mCurrentVariantIndex].SwatchColor;
        }

        return Color.white;
    }
}
