/*
 * Holds the team-instance table as a dictionary of TeamInstanceTypeInfoDB keyed by uint. The table
 * is filled either from CSV text by ParseData or from a binary stream by ParseBinaryMemoryStream.
 * SaveToBinaryFile writes the layout that ParseBinaryMemoryStream reads back: an int32 count, then
 * for each entry the key, instance_id and a length-prefixed UTF-8 name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

namespace ly
{
    public class DBTeamInstance : DBTextResource
    {
        /// <summary>
        /// When loaded from CSV, each entry is keyed by its own instance_id. DoUnload empties the
        /// dictionary but keeps the same object.
        /// </summary>
        public Dictionary<uint, zenvodor.app.team.TeamInstanceTypeInfoDB> mItems;
        public DBTeamInstance(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<uint, zenvodor.app.team.TeamInstanceTypeInfoDB>();
        }
        public override void DoUnload()
        {
            mItems.Clear();
        }

        public override void SaveToBinaryFile()
        {
            // FileMode.Create overwrites any existing binary file, and FileShare.None keeps other
            // handles out until both Close calls run.
            FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter file = new BinaryWriter(fs, Encoding.UTF8);
            int count = mItems.Count;
            file.Write(count);

            foreach (KeyValuePair<uint, zenvodor.app.team.TeamInstanceTypeInfoDB> kv in mItems)
            {
                uint Key = kv.Key;
                zenvodor.app.team.TeamInstanceTypeInfoDB Value = kv.Value;
                file.Write((uint)Key);
                file.Write((uint)Value.instance_id);
                file.Write((string)Value.name);
            }
            file.Close();
            fs.Close();
        }
        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        //处理下载下来的二进制数据
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // Clearing first lets a second load replace the entries instead of failing on
            // duplicate keys in Add.
            if (mItems == null)
                mItems = new Dictionary<uint, zenvodor.app.team.TeamInstanceTypeInfoDB>();
            else
                mItems.Clear();
            BinaryReader stream = new BinaryReader(memStream, Encoding.UTF8);
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                uint Key = stream.ReadUInt32();
                zenvodor.app.team.TeamInstanceTypeInfoDB Value = new zenvodor.app.team.TeamInstanceTypeInfoDB();
                Value.instance_id = stream.ReadUInt32();
                Value.name = stream.ReadString();
                mItems.Add(Key, Value);
            }
            // The caller's stream is closed here, so it cannot be read again after parsing.
            memStream.Close();
        }

        protected override void ParseData(string strData)
        {
            csv.Table _Table = new csv.Table();
            _Table.InitFromString(strData);
            for (int i = 0; i < _Table.Count; ++i)
            {
                zenvodor.app.team.TeamInstanceTypeInfoDB Value = new zenvodor.app.team.TeamInstanceTypeInfoDB();
                // UInt32.Parse throws on an empty or non-numeric cell, and Add throws if two rows
                // share an instance_id. mItems is not cleared first, so reloading CSV onto a
                // filled table also hits duplicates.
                Value.instance_id = UInt32.Parse(_Table.Select(i, "instance_id"));
                Value.name = _Table.Select(i, "name");
                mItems.Add(Value.instance_id, Value);
            }
            _Table.Clear();
        }
    }
}
