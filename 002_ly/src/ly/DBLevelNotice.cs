/*
 * Stores level notice rows keyed by id. They are filled either from CSV text by ParseData or from
 * a binary stream by ParseBinaryMemoryStream. SaveToBinaryFile writes the same dictionary in the
 * exact field order that the binary reader expects: an Int32 count, then for each entry a UInt32
 * key followed by the record's fields. The lookup methods all read the shared mItems dictionary,
 * and DoUnload empties it.
 */
using System.IO;
using System.Collections.Generic;

namespace ly
{
    public class DBLevelNotice : DBTextResource
    {
        /// <summary>
        /// Entries are keyed by notice id. The CSV path uses info.id as the key, while the binary
        /// path stores the key separately from the record's own id field.
        /// </summary>
        private Dictionary<uint, LevelNoticeInfo> mItems;

        public DBLevelNotice(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<uint, LevelNoticeInfo>();
        }

        public override void DoUnload()
        {
            mItems.Clear();
        }

        #region
        /// <summary>
        /// The write order must match the reads in ParseBinaryMemoryStream field for field. The
        /// reader takes type, hide, show_main_menu and need_vocation as single bytes, need_level as
        /// two bytes, and id and param as four bytes. Both strings are length-prefixed UTF-8.
        /// </summary>
        public override void SaveToBinaryFile()
        {
            FileStream saveFileStream = new FileStream(mDBBinaryFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            BinaryWriter save = new BinaryWriter(saveFileStream, System.Text.Encoding.UTF8);

            // The count goes first so the reader knows how many records to loop over.
            int nCount = mItems.Count;
            save.Write(nCount);

            foreach (KeyValuePair<uint, LevelNoticeInfo> kvp in mItems)
            {
                uint uiKey = kvp.Key;
                LevelNoticeInfo tInfo = kvp.Value;

                save.Write(uiKey);

                save.Write(tInfo.id);
                save.Write(tInfo.type);
                save.Write(tInfo.hide);
                save.Write(tInfo.show_main_menu);
                save.Write(tInfo.need_level);
                save.Write(tInfo.need_vocation);
                save.Write(tInfo.param);
                save.Write(tInfo.transform_name);
                save.Write(tInfo.notice);
            }

            saveFileStream.Close();
            save.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
            //do nothing
            return;
        }

        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // Existing entries are cleared so a reload replaces the data instead of merging with
            // it. Add throws ArgumentException if the stream holds the same key twice.
            if (mItems == null)
            {
                mItems = new Dictionary<uint, LevelNoticeInfo>();
            }
            else
            {
                mItems.Clear();
            }

            BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            int nCount = reader.ReadInt32();

            for (int i = 0; i < nCount; i++)
            {
                uint uiKey = reader.ReadUInt32();
                LevelNoticeInfo info = new LevelNoticeInfo();

                info.id = reader.ReadUInt32();
                info.type = reader.ReadByte();
                info.hide = reader.ReadByte();
                info.show_main_menu = reader.ReadByte();
                info.need_level = reader.ReadUInt16();
                info.need_vocation = reader.ReadByte();
                info.param = reader.ReadUInt32();
                info.transform_name = reader.ReadString();
                info.notice = reader.ReadString();

                mItems.Add(uiKey, info);
            }

            // Closing here disposes the caller's stream, so it can't be read again after parsing.
            memStream.Close();
        }
        #endregion
        /// <summary>
        /// Each CSV row becomes one entry, and the column names must match the header exactly. The
        /// two text columns are stored as given.
        /// </summary>
        protected override void ParseData(string strData)
        {
            csv.Table tTable = new csv.Table();
            tTable.InitFromString(strData);

            int nCount = tTable.Count;
            for (int i = 0; i < nCount; i++)
            {
                LevelNoticeInfo info = new LevelNoticeInfo();
                info.id = ParseUI_s(tTable.Select(i, "id"));
                info.type = ParseBT_s(tTable.Select(i, "type"));
                info.hide = ParseBT_s(tTable.Select(i, "hide"));
                info.show_main_menu = ParseBT_s(tTable.Select(i, "show_main_menu"));
                info.need_level = ParseUS_s(tTable.Select(i, "need_level"));
                info.need_vocation = ParseBT_s(tTable.Select(i, "need_vocation"));
                info.param = ParseUI_s(tTable.Select(i, "param"));
                info.transform_name = tTable.Select(i, "transform_name");
                info.notice = tTable.Select(i, "notice");

                // mItems is not cleared here, so parsing again without DoUnload throws on any
                // repeated id.
                mItems.Add(info.id, info);
            }

            tTable.Clear();
        }

        /// <summary>
        /// Returns the live dictionary, so changes the caller makes show up in every later lookup.
        /// </summary>
        public Dictionary<uint,LevelNoticeInfo> GetAllLevelNoticeInfo()
        {
            return mItems;
        }

        /// <summary>
        /// Returns null rather than throwing when the id is absent.
        /// </summary>
        public LevelNoticeInfo GetLevelNoticeInfo(uint id)
        {
            if(mItems.ContainsKey(id))
            {
                return mItems[id];
            }

            return null;
        }

        /// <summary>
        /// A row matches only when need_level equals level exactly. A need_vocation of 0 accepts
        /// any vocation; any other value must equal the local actor's vocation_type. For example,
        /// at level 10 a row with need_vocation 0 is always kept, and a row with need_vocation 2 is
        /// kept only for vocation_type 2. The result is a new list, empty if nothing matches, in
        /// dictionary enumeration order.
        /// </summary>
        public List<LevelNoticeInfo> GetLevelNoticeInfoByLevel(ushort level)
        {
            List<LevelNoticeInfo> listInfo = new List<LevelNoticeInfo>();
            foreach (LevelNoticeInfo v in mItems.Values)
            {
                if (v.need_level != level)
                {
                    continue;
                }

                if (v.need_vocation != 0 && v.need_vocation != DBActor.LocalActorInfo.vocation_type)
                {
                    continue;
                }

                listInfo.Add(v);
            }

            return listInfo;
        }
    }
}
