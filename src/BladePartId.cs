/*
 * Identifies a blade part by object name, variant id and slot, with binary save and load and value
 * equality over all three fields.
 */
using UnityEngine;
using System.IO;

public class BladePartId
{    
    public string ObjectName;
    public int VariantId;
    public BladeManager.BladePartType PartType;

    public BladePartId()
    {
    }

    public BladePartId(BinaryReader reader)
    {
        Load(reader);
    }

    public BladePartId(string objectName, int variantId, BladeManager.BladePartType type)
    {
        this.ObjectName = objectName;
        this.VariantId = variantId;
        this.PartType = type;
    }

    /// <summary>
    /// The layout is the string as Utility.WriteString writes it, then a 32-bit variant id, then
    /// the part type as one byte. Load reads in the same order, so the two methods must change
    /// together.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        Utility.WriteString(writer, ObjectName);
        writer.Write(VariantId);
        writer.Write((byte)PartType);
    }

    public void Load(BinaryReader reader)
    {
        ObjectName = Utility.ReadString(reader);
        VariantId = reader.ReadInt32();
        PartType = (BladeManager.BladePartType)reader.ReadByte();
    }

    /// <summary>
    /// Compares fields rather than references, so two separately loaded ids for the same part and
    /// variant are equal.
    /// </summary>
    public static bool operator ==(BladePartId a, BladePartId b)
    {
        return a.PartType == b.PartType && a.ObjectName == b.ObjectName && a.VariantId == b.VariantId;
    }

    public static bool operator !=(BladePartId a, BladePartId b)
    {
        return !(a.PartType == b.PartType && a.ObjectName == b.ObjectName && a.VariantId == b.VariantId);
    }
}
