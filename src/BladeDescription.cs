/*
 * Describes a blade as three part identifiers with one level per part and an Id, and reads or
 * writes that in a fixed binary layout. Load must read fields in exactly the order Save writes
 * them: Id, top, middle, bottom, then the three levels.
 */
using System.IO;
using UnityEngine;

public class BladeDescription
{
    public BladePartId Top;
    public BladePartId Middle;
    public BladePartId Bottom;

    public int Id;
    public int UnlockCost;
    public int TopLevel;
    public int MiddleLevel;
    public int BottomLevel;

    public BladeDescription(BinaryReader reader)
    {
        // The reader must be positioned at the start of a record written by Save(BinaryWriter).
        Load(reader);
    }

    public BladeDescription(SaveLoadManager.SaveLoadField field)
    {
        BinaryReader reader = field.BeginStreamRead();
        Load(reader);
    }

    /// <summary>
    /// Id and UnlockCost stay 0 here; UnlockCost is also never saved or loaded.
    /// </summary>
    public BladeDescription(BladePartId top, BladePartId middle, BladePartId bottom, int topLevel, int middleLevel, int bottomLevel)
    {
        Top = top;
        Middle = middle;
        Bottom = bottom;
        TopLevel = topLevel;
        MiddleLevel = middleLevel;
        BottomLevel = bottomLevel;
    }

    public void Save(SaveLoadManager.SaveLoadField field)
    {
        BinaryWriter writer = field.BeginStreamWrite();
        Save(writer);
        // EndStreamWrite is given the same writer so the field can finish the stream it opened.
        field.EndStreamWrite(writer);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(Id);
        Top.Save(writer);
        Middle.Save (writer);
        Bottom.Save (writer);
        writer.Write(TopLevel);
        writer.Write(MiddleLevel);
        writer.Write(BottomLevel);
    }

    public void Load(BinaryReader reader)
    {
        Id = reader.ReadInt32();
        Top = new BladePartId(reader);
        Middle = new BladePartId(reader);
        Bottom = new BladePartId(reader);
        TopLevel = reader.ReadInt32();
        MiddleLevel = reader.ReadInt32();
        BottomLevel = reader.ReadInt32();
    }
}
