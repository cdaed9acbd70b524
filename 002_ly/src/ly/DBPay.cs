/*
 * Holds the purchasable goods table keyed by product id, built either from CSV rows or from a
 * binary cache. ParseData lets the DBCSV base fill mTable, then copies each row into a Good.
 * SaveToBinaryFile writes the dictionary out, and ParseBinaryMemoryStream rebuilds it from the
 * same layout. Lookups read the shared dictionary, so they see whatever the last parse or unload
 * left there.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using UnityEngine;
using System;

namespace ly
{
    public class DBPay : DBCSV
    {
        [Serializable]
        public class Good
        {
            public string name;
            public string id;
            public int gold_mount;
            public int present;
			public int cash;
        }
        Dictionary<string, Good> mGoods;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Good GetGood(string id)
        {
            Good result = null;
            if (mGoods.TryGetValue(id, out result))
                return result;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, Good>.ValueCollection GetGoods()
        {
            return mGoods.Values;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
            FileStream fs = new FileStream(mDBBinaryFileName,
                FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter w = new BinaryWriter(fs, System.Text.Encoding.UTF8);
            int itemCount = mGoods.Count;
            // Layout is an Int32 count, then for each good the key, name and id as length-prefixed
            // UTF-8 strings and the three ints in declaration order. ParseBinaryMemoryStream must
            // read the fields in exactly this order.
            w.Write(itemCount);

            foreach (KeyValuePair<string, Good> kvp in mGoods)
            {
                string id = kvp.Key;
                Good good = kvp.Value;
                w.Write(id);
                w.Write(good.name);
                w.Write(good.id);
                w.Write(good.gold_mount);
                w.Write(good.present);
                w.Write(good.cash);
            }
            fs.Close();
            w.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (mGoods == null)
            {
                mGoods = new Dictionary<string, Good>();
            }
            else
            {
                mGoods.Clear();
            }
            mGoods.Clear();

            BinaryReader r = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            // The leading count decides how many records are read. A stream holding fewer records
            // ends in EndOfStreamException.
            int itemCount = r.ReadInt32();

            for (int i = 0; i < itemCount; ++i)
            {
                string id = r.ReadString();
                Good good = new Good();
                good.name = r.ReadString();
                good.id = r.ReadString();
                good.gold_mount = r.ReadInt32();
                good.present = r.ReadInt32();
                good.cash = r.ReadInt32();
                mGoods.Add(id, good);
            }
            memStream.Close();
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBPay(string strName, string strPath) : base(strName, strPath)
        {
            mGoods = new Dictionary<string, Good>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            mGoods.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string strData)
        {
            // Rows are added without clearing mGoods first, so parsing a second time without
            // DoUnload hits duplicate keys and Add throws. A repeated product_id within one table
            // throws the same way.
            base.ParseData(strData);

            for (int i = 0; i < mTable.Count; ++i)
            {
                Good good = new Good();
                string str = mTable.Select(i, "product_id");
                good.id = str.Trim();
                str = mTable.Select(i, "gold_amount");
                good.gold_mount = DBTextResource.ParseI(str);
                str = mTable.Select(i, "present");
                good.present = DBTextResource.ParseI(str);
                str = mTable.Select(i, "cash");
                good.cash = DBTextResource.ParseI(str);
                good.name = mTable.Select(i, "name");
                mGoods.Add(good.id, good);
            }
        }
    }
}
