/*
 * Loads team function entries (id, name, description, icon, function and param) keyed by numeric
 * id. They come from CSV text through ParseData or from a binary blob through
 * ParseBinaryMemoryStream, and SaveToBinaryFile writes the same binary form. The binary layout is
 * an Int32 count, then for each entry the UInt32 key, the UInt32 id and five length-prefixed UTF-8
 * strings, in the order both sides use. GetTeamFunctionList hands out the loaded dictionary
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using zenvodor.app.team;

namespace ly
{
    public class DBTeamFunction : DBTextResource
    {
        //所有的表现数据
        private Dictionary<uint, TeamFunctionDB> mItems = null;

        public DBTeamFunction(string name, string path)
            : base(name, path)
        {
            // Created here so that ParseData can add into it without a null check.
            mItems = new Dictionary<uint, TeamFunctionDB>();
        }

        public override void DoUnload()
        {
            mItems.Clear();
        }

        /// <summary>
        /// 保存为二进制文件
        /// </summary>
        public override void SaveToBinaryFile()
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(mDBBinaryFileName,
                System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs, System.Text.Encoding.UTF8);
                int Count = mItems.Count;
                writer.Write(Count);
                //头文件的KEY+数据
                foreach (KeyValuePair<uint, TeamFunctionDB> item in mItems)
                {
                    uint key = item.Key;
                    TeamFunctionDB data = item.Value;
                    // The key is written ahead of data.id, although ParseData uses the id as the
                    // key, so each record carries the id twice and the reader expects both.
                    writer.Write(key);
                    writer.Write(data.id);
                    writer.Write(data.name);
                    writer.Write(data.description);
                    writer.Write(data.icon);
                    writer.Write(data.function);
                    writer.Write(data.param);
                }
                writer.Close();
                fs.Close();
            }
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        /// <summary>
        /// 解析bytes
        /// </summary>
        public override void ParseBinaryMemoryStream(System.IO.MemoryStream memStream)
        {
            if (mItems == null)
            {
                mItems = new Dictionary<uint, TeamFunctionDB>();
            }
            else
            {
                mItems.Clear();
            }


            System.IO.BinaryReader reader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);

            Int32 Count = reader.ReadInt32();
            for (int i = 0; i < Count; i++)
            {
                // Reads mirror the write order: key, id, then name, description, icon, function
                // and param.
                UInt32 key = reader.ReadUInt32();

                TeamFunctionDB data = new TeamFunctionDB();
                data.id = reader.ReadUInt32();
                data.name = reader.ReadString();
                data.description = reader.ReadString();
                data.icon = reader.ReadString();
                data.function = reader.ReadString();
                data.param = reader.ReadString();

                // Add throws if the blob holds a repeated key.
                mItems.Add(key, data);
            }
            memStream.Close();
        }

        /// <summary>
        /// 解析数据,标准的数据
        /// </summary>
        protected override void ParseData(string data)
        {
            csv.Table table = new csv.Table();
            table.InitFromString(data);

            Int32 Count = table.Count;
            for (int i = 0; i < Count; i++)
            {
                TeamFunctionDB item = new TeamFunctionDB();
                // The id column goes through DBTextResource.ParseUI_s with 0 as its second
                // argument and becomes the dictionary key.
                item.id = DBTextResource.ParseUI_s(table.Select(i, "id"), 0);
                item.name = table.Select(i, "name");
                item.description = table.Select(i, "description");
                item.icon = table.Select(i, "icon");
                item.function = table.Select(i, "function");
                item.param = table.Select(i, "param");

                // Rows are added to whatever mItems already holds, and a repeated id makes Add
                // throw, which stops the parse.
                mItems.Add(item.id, item);
            }

            // The temporary table is cleared once all its rows have been copied out.
            table.Clear();
        }

        #region api
        /// <summary>
        /// 返回所有的TeamFunctionDB
        /// </summary>
        public Dictionary<uint, TeamFunctionDB> GetTeamFunctionList()
        {
            // Returns the live dictionary rather than a copy, so changes made by callers show up
            // here and DoUnload empties what callers hold.
            return mItems;
        }
        #endregion
    }
}
