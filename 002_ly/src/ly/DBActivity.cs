/*
 * Loads activity records keyed by unsigned id, either from a text table (ParseData) or from a
 * binary stream (ParseBinaryMemoryStream), and can write the loaded set back out in that binary
 * form (SaveToBinaryFile). The binary layout is a 32-bit record count, then for each record its
 * key and ten fields in a fixed order, so the writer and the reader must change together. Lookups
 * go through the shared dictionary, directly by id or by a linear scan by type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using csv;
using System.Runtime.CompilerServices;

namespace ly
{
    public class DBActivity : DBTextResource
    {

        /// <summary>
        /// Filled by ParseData with each record's own id as the key, or by the binary reader with
        /// the key stored in the stream.
        /// </summary>
        private Dictionary<uint, ActivityInfo> mItems;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
            FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);

            int count = mItems.Count;
            // The reader loops exactly this many times, so the count must match the records
            // written after it.
            bw.Write(count);

            foreach (KeyValuePair<uint, ActivityInfo> pair in mItems)
            {
                uint id = pair.Key;
                ActivityInfo _info = pair.Value;

                // Written as a signed int but read back with ReadUInt32; both take four bytes, so
                // a key above int.MaxValue keeps its value on the round trip.
                bw.Write((int)id);
                // Field order and widths here must mirror ParseBinaryMemoryStream: UInt32, two
                // UInt16, then strings with the Int32 level between them.
                bw.Write(_info.id);
                bw.Write(_info.style);
                bw.Write(_info.type);
                bw.Write(_info.name);
                bw.Write(_info.needLevel);
                bw.Write(_info.icon);
                bw.Write(_info.time);
                bw.Write(_info.description);
                bw.Write(_info.reward);
                bw.Write(_info.UI);
            }

            fs.Close();
            bw.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryFile(string binaryFileName)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // Reusing and clearing the dictionary means a reload replaces the earlier records
            // instead of colliding with their keys in Add.
            if (mItems == null)
            {
                mItems = new Dictionary<uint, ActivityInfo>();
            }                
            else
            {
                mItems.Clear();
            }

            BinaryReader br = new BinaryReader(memStream, Encoding.UTF8);

            int count = br.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                uint key = br.ReadUInt32();

                ActivityInfo _info = new ActivityInfo();
                _info.id = br.ReadUInt32();
                _info.style = (ushort)br.ReadUInt16();
                _info.type = (ushort)br.ReadUInt16();
                _info.name = br.ReadString();
                _info.needLevel = br.ReadInt32();
                _info.icon = br.ReadString();
                _info.time = br.ReadString();
                _info.description = br.ReadString();
                _info.reward = br.ReadString();
                _info.UI = br.ReadString();
       
                // Add throws on a key that appears twice in the stream.
                mItems.Add(key, _info);
            }
            // Closes the stream the caller passed in, so it cannot be read again afterwards.
            memStream.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBActivity(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<uint, ActivityInfo>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            mItems.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string data)
        {
            Table table = new Table();
            table.InitFromString(data);
            int rows = table.Count;

            // Unlike the binary path, this does not clear mItems first, so a row whose id is
            // already loaded makes Add throw.
            for (int i = 0; i < rows; i++)
            {
                ActivityInfo _info = new ActivityInfo();
                _info.id = ParseUI_s(table.Select(i, "id"), 0u);
                _info.style = ParseUS_s(table.Select(i, "style"), 0);
                _info.type = ParseUS_s(table.Select(i, "type"), 0);
                _info.name = (table.Select(i, "name"));
                _info.needLevel = ParseI_s(table.Select(i, "level"), 0);
                _info.icon = (table.Select(i, "icon"));
                _info.time = (table.Select(i, "time"));
                _info.description = (table.Select(i, "desc"));
                _info.reward = (table.Select(i, "reward"));
                _info.UI = (table.Select(i, "ui"));
                mItems.Add(_info.id, _info);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActivityInfo GetActivityInfoByType(ushort type)
        {
            // Returns the first match in dictionary enumeration order, or null when no record has
            // this type; with several matches, which one comes back is not fixed by insertion
            // order.
            foreach (ActivityInfo info in mItems.Values)
            {
                if (type == info.type)
                {
                    return info;
                }
            }
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActivityInfo GetActivityInfoByID(uint id)
        {
            ActivityInfo info = null;
            // Absent ids give null rather than an exception.
            if (mItems.TryGetValue(id, out info))
            {
                return info;
            }
            return null;
        }


        public uint[] ActitityIds
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A fresh copy sized to the current count, so changing the array leaves mItems
                // untouched.
                uint[] ids = new uint[mItems.Count];
                int i = 0;
                foreach (uint id in mItems.Keys)
                {
                    ids[i] = id;
                    i++;
                }
                return ids;
            }
        }

       

    }
}
