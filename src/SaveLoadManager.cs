using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// SaveLoadManager
/// Keeps the save as named records of named fields, each holding an int, bool, string, date or a
/// binary stream, in one file under Application.persistentDataPath.
/// </summary>
public class SaveLoadManager
{
    const string kFileName = "save.dat";
    const int kFormatVersion = 1;

    /// <summary>
    /// One typed slot; the last value written decides its type, and reading another type gives
    /// that type's default.
    /// </summary>
    public class SaveLoadField
    {
        public int Integer
        {
            get { return mValue is int ? (int)mValue : 0; }
            set { mValue = value; }
        }

        public bool Boolean
        {
            get { return mValue is bool ? (bool)mValue : false; }
            set { mValue = value; }
        }

        public string String
        {
            get { return mValue as string ?? string.Empty; }
            set { mValue = value; }
        }

        public DateTime Date
        {
            get { return mValue is DateTime ? (DateTime)mValue : new DateTime(); }
            set { mValue = value; }
        }

        /// <summary>
        /// Reads the stream from its start; a field holding no stream reads as empty.
        /// </summary>
        public BinaryReader BeginStreamRead()
        {
            return new BinaryReader(new MemoryStream(mValue as byte[] ?? new byte[0]));
        }

        /// <summary>
        /// The bytes written replace the field's value only when EndStreamWrite is called.
        /// </summary>
        public BinaryWriter BeginStreamWrite()
        {
            return new BinaryWriter(new MemoryStream());
        }

        public void EndStreamWrite(BinaryWriter writer)
        {
            writer.Flush();
            mValue = ((MemoryStream)writer.BaseStream).ToArray();
            writer.Close();
        }

        internal void Write(BinaryWriter writer)
        {
            if (mValue is int) { writer.Write((byte)1); writer.Write((int)mValue); }
            else if (mValue is bool) { writer.Write((byte)2); writer.Write((bool)mValue); }
            else if (mValue is string) { writer.Write((byte)3); writer.Write((string)mValue); }
            else if (mValue is DateTime) { writer.Write((byte)4); writer.Write(((DateTime)mValue).ToBinary()); }
            else if (mValue is byte[]) { writer.Write((byte)5); writer.Write(((byte[])mValue).Length); writer.Write((byte[])mValue); }
            else writer.Write((byte)0);
        }

        internal void Read(BinaryReader reader)
        {
            switch (reader.ReadByte())
            {
                case 1: mValue = reader.ReadInt32(); break;
                case 2: mValue = reader.ReadBoolean(); break;
                case 3: mValue = reader.ReadString(); break;
                case 4: mValue = DateTime.FromBinary(reader.ReadInt64()); break;
                case 5: mValue = reader.ReadBytes(reader.ReadInt32()); break;
                default: mValue = null; break;
            }
        }

        private object mValue;
    }

    public class SaveLoadRecord
    {
        /// <summary>
        /// Null when the field is missing, unless create is set.
        /// </summary>
        public SaveLoadField GetSaveLoadField(string name, bool create = false)
        {
            SaveLoadField field;
            if (!mFields.TryGetValue(name, out field) && create)
            {
                field = new SaveLoadField();
                mFields.Add(name, field);
            }
            return field;
        }

        internal Dictionary<string, SaveLoadField> mFields = new Dictionary<string, SaveLoadField>();
    }

    public class SaveLoadFile
    {
        /// <summary>
        /// Null when the record is missing, unless create is set.
        /// </summary>
        public SaveLoadRecord GetSaveLoadRecord(string name, bool create = false)
        {
            SaveLoadRecord record;
            if (!mRecords.TryGetValue(name, out record) && create)
            {
                record = new SaveLoadRecord();
                mRecords.Add(name, record);
            }
            return record;
        }

        internal Dictionary<string, SaveLoadRecord> mRecords = new Dictionary<string, SaveLoadRecord>();
    }

    // Singleton operation
    private static SaveLoadManager s_Instance = null;
    public static SaveLoadManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new SaveLoadManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Loads the save file at once, so the player data can be read straight after. The file object
    /// stays the same; only its records are replaced.
    /// </summary>
    public void Initialize()
    {
        mFile.mRecords.Clear();
        mSaveRequested = false;

        string path = SavePath;
        if (!File.Exists(path))
            return;

        using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
        {
            reader.ReadInt32();     // format version
            int numRecords = reader.ReadInt32();
            for (int r = 0; r < numRecords; ++r)
            {
                SaveLoadRecord record = mFile.GetSaveLoadRecord(reader.ReadString(), true);
                int numFields = reader.ReadInt32();
                for (int f = 0; f < numFields; ++f)
                    record.GetSaveLoadField(reader.ReadString(), true).Read(reader);
            }
        }
    }

    /// <summary>
    /// Writes the file when a save has been requested since the last write.
    /// </summary>
    public void Update(float dTime)
    {
        if (!mSaveRequested)
            return;

        mSaveRequested = false;
        Write();
    }

    public SaveLoadFile GetSaveLoadFile()
    {
        return mFile;
    }

    public void RequestSave()
    {
        mSaveRequested = true;
    }

    /// <summary>
    /// Empties the file in place and requests a save, so the cleared file is what is kept.
    /// </summary>
    public void ClearSave()
    {
        mFile.mRecords.Clear();
        RequestSave();
    }

    /// <summary>
    /// Written to a temporary file first, so an interrupted write leaves the old save whole.
    /// </summary>
    void Write()
    {
        string path = SavePath;
        string tempPath = path + ".tmp";
        Directory.CreateDirectory(Application.persistentDataPath);

        using (BinaryWriter writer = new BinaryWriter(File.Create(tempPath)))
        {
            writer.Write(kFormatVersion);
            writer.Write(mFile.mRecords.Count);
            foreach (KeyValuePair<string, SaveLoadRecord> record in mFile.mRecords)
            {
                writer.Write(record.Key);
                writer.Write(record.Value.mFields.Count);
                foreach (KeyValuePair<string, SaveLoadField> field in record.Value.mFields)
                {
                    writer.Write(field.Key);
                    field.Value.Write(writer);
                }
            }
        }
        File.Move(tempPath, path, true);
    }

    string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, kFileName); }
    }

    private SaveLoadFile mFile = new SaveLoadFile();
    private bool mSaveRequested = false;
}
