/*
 * Holds a table of forbidden chat words keyed by the word itself and uses it to mask or reject
 * player text. The table is filled from CSV text by ParseData or from a binary blob by
 * ParseBinaryMemoryStream, and SaveToBinaryFile writes that same binary form. The binary layout is
 * an Int32 count, then for each entry the key, keyword and replacement as length-prefixed UTF-8
 * strings, followed by the type and scope bytes. The writer and reader must keep that field order
 * in step. Matching in CheckedKeyword and IsStringVaild is a case-insensitive substring search
 * over every key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ly
{
    /// <summary>
    /// 文字屏蔽数据
    /// </summary>
    public class DBForbiddenKeyword : DBTextResource
    {
        //屏蔽字配置表
        private Dictionary<string, ForbiddenKeyword> forbiddenKeywordMap = null;

        /// <summary>
        /// 保存为二进制文件
        /// </summary>
        public override void SaveToBinaryFile()
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(mDBBinaryFileName,
                System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs, System.Text.Encoding.UTF8);
                // The count leads the stream so the reader knows how many records follow.
                int Count = forbiddenKeywordMap.Count;
                writer.Write(Count);
                //头文件的KEY+数据
                foreach (KeyValuePair<string, ForbiddenKeyword> item in forbiddenKeywordMap)
                {
                    string key = item.Key;

                    ForbiddenKeyword data = item.Value;
                    // Field order here must match the reads in ParseBinaryMemoryStream exactly:
                    // strings get a length prefix, and type and scope are one byte each.
                    writer.Write(key);
                    writer.Write(data.keyword);
                    writer.Write(data.replace);
                    writer.Write(data.type);
                    writer.Write(data.scope);
                }
                fs.Close();
                writer.Close();
            }
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        /// <summary>
        /// 解析 bytes
        /// </summary>
        public override void ParseBinaryMemoryStream(System.IO.MemoryStream memStream)
        {

            if (forbiddenKeywordMap == null)
            {
                forbiddenKeywordMap = new Dictionary<string, ForbiddenKeyword>();
            }
            else
            {
                forbiddenKeywordMap.Clear();
            }


            forbiddenKeywordMap.Clear();

            System.IO.BinaryReader reader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);
            // Reads the leading entry count, then exactly that many records in the order they were
            // written.
            Int32 Count = reader.ReadInt32();
            for (int i = 0; i < Count; i++)
            {
                string key = reader.ReadString();

                ForbiddenKeyword data = new ForbiddenKeyword();
                data.keyword = reader.ReadString();
                data.replace = reader.ReadString();
                data.type = reader.ReadByte();
                data.scope = reader.ReadByte();

                // Add throws on a repeated key, whereas ParseData lets a later row overwrite an
                // earlier one.
                forbiddenKeywordMap.Add(key, data);
            }
            // The caller's stream is closed once all records are read.
            memStream.Close();
        }

        public DBForbiddenKeyword(string strName, string strPath)
            : base(strName, strPath)
        {
        }

        public ForbiddenKeyword Get(string keyword)
        {
            ForbiddenKeyword _fobidKeyword;
            // The lookup is exact and case-sensitive on the stored key, and a miss yields null
            // rather than an exception.
            if (forbiddenKeywordMap.TryGetValue(keyword, out _fobidKeyword))
                return _fobidKeyword;

            return null;
        }

        public override void DoUnload()
        {
            forbiddenKeywordMap.Clear();
        }

        /// <summary>
        /// 解析数据,标准的数据
        /// </summary>
        protected override void ParseData(string strData)
        {
            csv.Table table = new csv.Table();
            table.InitFromString(strData);
            // Replaces the map outright, sized to the table's row count.
            forbiddenKeywordMap = new Dictionary<string, ForbiddenKeyword>(table.Count);
            for (int i = 0; i < table.Count; i++)
            {
                ForbiddenKeyword fobidKeywordData = new ForbiddenKeyword();
                fobidKeywordData.keyword = table.Select(i, "str");

                // Rows with an empty "str" column are dropped and never reach the map.
                if (!fobidKeywordData.keyword.Equals(string.Empty))
                {
                    fobidKeywordData.replace = table.Select(i, "str_replace");
                    // byte.Parse throws on a non-numeric value or one above 255, which aborts the
                    // whole parse.
                    fobidKeywordData.type = byte.Parse(table.Select(i, "type"));
                    fobidKeywordData.scope = byte.Parse(table.Select(i, "scope"));
                    // Uses indexer assignment, so a keyword listed twice keeps the values from its
                    // last row.
                    forbiddenKeywordMap[fobidKeywordData.keyword] = fobidKeywordData;
                }
            }
        }

        /// <summary>
        /// 将出现屏蔽词的地方用* 屏蔽
        /// </summary>
        public string CheckedKeyword(string str)
        {
            // Matching runs on a lower-cased copy so keys hit regardless of case. Each key is
            // replaced by a run of '*' of its own length, which keeps positions aligned with the
            // input.
            string tempStr = str.ToLower();
            foreach (string key in forbiddenKeywordMap.Keys)
            {
                tempStr = tempStr.Replace(key.ToLower(), new string('*', key.Length));
            }

            char[] tempTofind = tempStr.ToCharArray();
            char[] chars = str.ToCharArray();

            // Copies the mask back by index onto the original characters, so unmasked text keeps
            // its case. For example, keyword "bad" and input "A Bad day" give "a *** day" on the
            // copy and "A *** day" as the result. The replace column is not used here.
            for (int i = 0; i < tempTofind.Length; i++)
            {
                char c = tempTofind[i];
                if (c.Equals('*'))
                {
                    chars[i] = '*';
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// 判断是否存在非法字符
        /// </summary>
        public bool IsStringVaild(string strValue)
        {
            string _valueLower = strValue.ToLower();
            // Returns false at the first key found anywhere in the text, ignoring case, so an
            // empty map lets every string through.
            foreach (string keyForbie in forbiddenKeywordMap.Keys)
            {
                if (_valueLower.Contains(keyForbie.ToLower()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 屏蔽字
        /// </summary>
        [Serializable]
        public class ForbiddenKeyword
        {
            public string keyword; //屏蔽字符串
            public string replace; //屏蔽替换字符 *
            public byte type; //屏蔽类型 1:关键字屏蔽/2:数字屏蔽
            public byte scope; //屏蔽范围 1:私聊频道/2:聊天频道/3:私聊和聊天频道
        }
    }
}
