/*
 * Holds one blade setup as a scene component: the top, middle and bottom part assets with their
 * variants, unlock data and a catalog name. Each getter builds a part identifier from the part
 * asset's name, its variant and its slot.
 */
using UnityEngine;

public class BladeConfiguration : MonoBehaviour
{
    // Data
    public int Id;
    public bool IsEnabled = true;
    public int UnlockCost = 100;

    // Top (Layer) Parts
    public BladeLayer Layer = null;
    public int TopVariant;

    // Middle (Disk) Parts
    public BladeDisk Disk = null;
    public int MiddleVariant;

    // Bottom (Driver) Parts
    public BladeDriver Driver = null;
    public int BottomVariant;

    //Unlocked
    public bool Unlocked;
    
    //Catalog Item Name
    public string ProjectNumItemName;
    public BladePartId GetTopPartId()
    {
        // Layer must be assigned before calling; the same holds for Disk and Driver in the getters
        // below.
        return new BladePartId(Layer.name, TopVariant, BladeManager.BladePartType.TOP);
    }

    public BladePartId GetMiddlePartId()
    {
        return new BladePartId(Disk.name, MiddleVariant, BladeManager.BladePartType.MIDDLE);
    }

    public BladePartId GetBottomPartId()
    {
        return new BladePartId(Driver.name, BottomVariant, BladeManager.BladePartType.BOTTOM);
    }
}
