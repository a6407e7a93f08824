/*
 * Pairs a BladePart with a list of variant ids and builds BladePartId values from them, mapping
 * the part's subclass to its slot as BladePart.GetBladePartId does. Variant ids stay unique and in
 * insertion order, so an index picks the n-th distinct id added.
 */
using UnityEngine;
using System.Collections.Generic;

public class BladePartDef
{
    private BladePart mPart;
    private List<int> mVariants;
	
    public BladePartDef()
    {
        mVariants = new List<int>();
    }

	public BladePartDef(BladePart part)
	{
        mVariants = new List<int>();
        this.mPart = part;
	}

    public BladePart Part
    {
        get { return mPart; }
    }

    public string ObjectName
    {
        // Needs a part; the parameterless constructor leaves mPart null.
        get { return mPart.name; }
    }
    
    public int NumVariants
    {
        get { return mVariants.Count; }
    }

    public void AddVariant(int variantId)
    {
        if (!mVariants.Contains(variantId))
        {
            mVariants.Add(variantId);
        }
    }

    /// <summary>
    /// An index past the list falls back to variant id 0; e.g. with ids [3, 7], index 1 gives 7 and
    /// index 5 gives 0.
    /// </summary>
    public BladePartId GetPartIdWithVariantIndex(int variantIndex)
    {
        int variantId = 0;
        if (variantIndex < mVariants.Count)
        {
            variantId = mVariants[variantIndex];
        }

        return GetPartIdWithVariantId(variantId);
    }

    public BladePartId GetPartIdWithVariantId(int variantId)
    {
        if (mPart is BladeLayer)
        {
            return new BladePartId(mPart.name, variantId, BladeManager.BladePartType.TOP);
        }            
        else if (mPart is BladeDisk)
        {
            return new BladePartId(mPart.name, variantId, BladeManager.BladePartType.MIDDLE);
        }

        return new BladePartId(mPart.name, variantId, BladeManager.BladePartType.BOTTOM);
    }
}
