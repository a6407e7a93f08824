/*
 * Holds per-variant data for a blade part: the materials or colours that SetVariant applies, plus
 * unlock state and cost.
 */
using UnityEngine;

public class BladeVariant : MonoBehaviour 
{
    public Material[]  Materials;
    public Color MainColor;
    public Color ReflectColor;
    public Color SwatchColor;

    public int Id;
    public bool Unlocked;
    public int UnlockCost;
}
