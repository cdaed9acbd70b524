/*
 * Loads the window guide table, from CSV text or a binary stream, into two lookups: elements by ID
 * and groups by window name. Each group holds that window's elements and its single starting
 * element. ParseData and ParseBinaryMemoryStream both clear the maps first and pass every record
 * through AddElementInfoToGroup, so the two lookups hold the same ElementInfo objects.
 * SaveToBinaryFile writes the layout that ParseBinaryMemoryStream reads back, and GetInstance
 * returns the most recently constructed table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using csv;
using ly;

namespace ly
{
    /// <summary>
    /// 窗口引导项定义表
    /// </summary>
    public class DBWindowGuide : DBTextResource
    {
        /// <summary>
        /// 表中单个引导项描述结构
        /// </summary>
        [Serializable]
        public class ElementInfo
        {
            public uint muiID; // 引导ID
            public string mstrWindowName; // 引导窗口名
            public string mstrElementName; // 引导窗口元素路径(相对于窗口)
            public bool mbIsFirst; // 是否为初始引导项
            public uint[] mkNextElements; // 依序执行的下一引导项ID列表
            public string[] mkFinishedWindow; // 需要完成的界面
        }

        /// <summary>
        /// 窗口引导组
        /// </summary>
        [Serializable]
        public class GroupInfo
        {
            public string mstrWindowName; // 窗口名
            public ElementInfo mkFirstElement; // 该组的初始引导项
            private Dictionary<uint, ElementInfo> mkAllElementInfos; // 该组所有的引导项: k==>引导项ID，v==>对象

            public GroupInfo(string strWindow)
            {
                mkAllElementInfos = new Dictionary<uint, ElementInfo>();
                mstrWindowName = strWindow;
            }

            public ElementInfo GetElementInfo(uint uiID)
            {
                ElementInfo kInfo = null;
                if (mkAllElementInfos.TryGetValue(uiID, out kInfo))
                {
                    return kInfo;
                }

                return null;
            }

            public Dictionary<uint, ElementInfo>.ValueCollection GetAllInfo()
            {
                return mkAllElementInfos.Values;
            }

            /// <summary>
            /// A second starting element is only logged: the first one stays mkFirstElement, yet
            /// the duplicate is still stored as an ordinary element. If no element in the group is
            /// marked first, mkFirstElement stays null.
            /// </summary>
            public void AddElementInfo(ElementInfo kInfo)
            {
                // 初始引导项唯一性
                if (kInfo.mbIsFirst)
                {
                    if (mkFirstElement != null)
                    {
                        Debug.LogError(string.Format("Group[{0}]存在相同的初始引导项[{1}]和[{2}]", mstrWindowName, mkFirstElement.muiID, kInfo.muiID));
                    }
                    else
                    {
                        mkFirstElement = kInfo;
                    }
                }

                // Dictionary.Add throws on a repeated ID instead of overwriting it.
                mkAllElementInfos.Add(kInfo.muiID, kInfo);
            }
        }

        /// <summary>
        /// Overwritten by each constructor call; it is null until a table object has been built.
        /// </summary>
        static DBWindowGuide SInstance = null;

        /// <summary>
        /// Keyed by element ID across all windows, so IDs must be unique table-wide, not just per
        /// window.
        /// </summary>
        Dictionary<uint, ElementInfo> mkAllElementInfos;
        /// <summary>
        /// Keyed by window name; each GroupInfo references the same ElementInfo objects stored in
        /// mkAllElementInfos.
        /// </summary>
        Dictionary<string, GroupInfo> mkAllGroupInfos;

        public static DBWindowGuide GetInstance()
        {
            return SInstance;
        }

        public DBWindowGuide(string strName, string strPath)
            : base(strName, strPath)
        {
            mkAllElementInfos = new Dictionary<uint, ElementInfo>();
            mkAllGroupInfos = new Dictionary<string, GroupInfo>();
            SInstance = this;
        }

        /// <summary>
        /// Only empties the maps; SInstance still points at this object.
        /// </summary>
        override public void DoUnload()
        {
            mkAllElementInfos.Clear();
            mkAllGroupInfos.Clear();
        }

        public ElementInfo GetElementInfo(uint uiID)
        {
            ElementInfo kInfo = null;
            if (mkAllElementInfos.TryGetValue(uiID, out kInfo))
            {
                return kInfo;
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown window; a null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public GroupInfo GetGroupInfoByName(string strWindow)
        {
            GroupInfo kInfo = null;
            if (mkAllGroupInfos.TryGetValue(strWindow, out kInfo))
            {
                return kInfo;
            }

            return null;
        }

        /// <summary>
        /// The record layout, in order, is an Int32 count, then for each element: the UInt32
        /// dictionary key, the UInt32 ID, the window and element names as BinaryWriter
        /// length-prefixed UTF-8 strings, a Boolean first flag, an Int32 count with that many
        /// UInt32 next IDs, and an Int32 count with that many finished-window strings.
        /// </summary>
        override public void SaveToBinaryFile()
        {
            FileStream kFileStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter kBinaryWriter = new BinaryWriter(kFileStream, System.Text.Encoding.UTF8);

            int iCount = mkAllElementInfos.Count;
            kBinaryWriter.Write(iCount);

            foreach (var kValue in mkAllElementInfos)
            {
                uint uiKey = kValue.Key;
                ElementInfo kInfo = kValue.Value;

                kBinaryWriter.Write(uiKey);
                kBinaryWriter.Write(kInfo.muiID);
                kBinaryWriter.Write(kInfo.mstrWindowName);
                kBinaryWriter.Write(kInfo.mstrElementName);
                kBinaryWriter.Write(kInfo.mbIsFirst);

                // A null array is written as count 0, so reading gives it back as null; an empty
                // array also comes back null.
                if (kInfo.mkNextElements != null)
                {
                    kBinaryWriter.Write(kInfo.mkNextElements.Length);
                    foreach (uint uiNext in kInfo.mkNextElements)
                    {
                        kBinaryWriter.Write(uiNext);
                    }
                }
                else
                {
                    kBinaryWriter.Write(0);
                }

                if (kInfo.mkFinishedWindow != null)
                {
                    kBinaryWriter.Write(kInfo.mkFinishedWindow.Length);
                    foreach (string strWindow in kInfo.mkFinishedWindow)
                    {
                        kBinaryWriter.Write(strWindow);
                    }
                }
                else
                {
                    kBinaryWriter.Write(0);
                }
            }

            kBinaryWriter.Close();
            kFileStream.Close();
        }

        override public void ParseBinaryFile(string binaryFileName)
        {
        }

        /// <summary>
        /// Must read fields in exactly the order SaveToBinaryFile writes them; a change to either
        /// side shifts every later field.
        /// </summary>
        override public void ParseBinaryMemoryStream(System.IO.MemoryStream memStream)
        {
            if (mkAllElementInfos == null)
            {
                mkAllElementInfos = new Dictionary<uint, ElementInfo>();
            }
            else
            {
                mkAllElementInfos.Clear();
            }
            if (mkAllGroupInfos == null)
            {
                mkAllGroupInfos = new Dictionary<string, GroupInfo>();
            }
            else
            {
                mkAllGroupInfos.Clear();
            }

            System.IO.BinaryReader kBinaryReader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);

            int iCount = kBinaryReader.ReadInt32();
            for (int i = 0; i < iCount; i++)
            {
                // The stored key becomes the lookup key, while grouping uses muiID; after a CSV
                // load the two are equal, because ParseData keys by muiID.
                uint uiKey = kBinaryReader.ReadUInt32();
                ElementInfo kInfo = new ElementInfo();
                kInfo.muiID = kBinaryReader.ReadUInt32();
                kInfo.mstrWindowName = kBinaryReader.ReadString();
                kInfo.mstrElementName = kBinaryReader.ReadString();
                kInfo.mbIsFirst = kBinaryReader.ReadBoolean();

                int iSize = kBinaryReader.ReadInt32();
                if (iSize > 0)
                {
                    if (kInfo.mkNextElements == null)
                    {
                        kInfo.mkNextElements = new uint[iSize];
                    }
                    for (int j = 0; j < iSize; j++)
                    {
                        kInfo.mkNextElements[j] = kBinaryReader.ReadUInt32();
                    }
                }

                iSize = kBinaryReader.ReadInt32();
                if (iSize > 0)
                {
                    if (kInfo.mkFinishedWindow == null)
                    {
                        kInfo.mkFinishedWindow = new string[iSize];
                    }
                    for (int j = 0; j < iSize; j++)
                    {
                        kInfo.mkFinishedWindow[j] = kBinaryReader.ReadString();
                    }
                }

                // The lookup entry is added before the group entry, so a repeated key throws here
                // before any group is touched.
                mkAllElementInfos.Add(uiKey, kInfo);

                AddElementInfoToGroup(kInfo);
            }

            // Closing the reader also closes memStream, so the caller cannot reuse the stream
            // afterwards.
            kBinaryReader.Close();
            memStream.Close();
        }

        /// <summary>
        /// Expects the columns id, window, element, is_first, next_elements and finished_window;
        /// window and element names are trimmed so stray spaces do not break lookups by name.
        /// </summary>
        override protected void ParseData(string strData)
        {
            // 清空原始数据[这里只处理一份同类表的读取]
            mkAllElementInfos.Clear();
            mkAllGroupInfos.Clear();

            csv.Table kCSVTable = new Table();
            kCSVTable.InitFromString(strData);

            for (int i = 0; i < kCSVTable.Count; i++)
            {
                ElementInfo kInfo = new ElementInfo();
                kInfo.muiID = ParseUI_s(kCSVTable.Select(i, "id"));
                kInfo.mstrWindowName = kCSVTable.Select(i, "window").Trim();
                kInfo.mstrElementName = kCSVTable.Select(i, "element").Trim();
                // Only a parsed value of exactly 1 marks the starting element; any other value
                // means not first.
                kInfo.mbIsFirst = ParseUI_s(kCSVTable.Select(i, "is_first")) == 1;
                string strNext = kCSVTable.Select(i, "next_elements").Trim();
                if (!strNext.Equals(string.Empty))
                {
                    // List cells are ';'-separated; e.g. "3;7" becomes next IDs {3, 7}, and an
                    // empty cell leaves the array null.
                    string[] arrayNext = strNext.Split(';');
                    if (arrayNext.Length > 0)
                    {
                        kInfo.mkNextElements = new uint[arrayNext.Length];
                        for (int j = 0; j < arrayNext.Length; j++)
                        {
                            kInfo.mkNextElements[j] = ParseUI_s(arrayNext[j]);
                        }
                    }
                }
                strNext = kCSVTable.Select(i, "finished_window").Trim();
                if (!strNext.Equals(string.Empty))
                {
                    kInfo.mkFinishedWindow = strNext.Split(';');
                }

                mkAllElementInfos.Add(kInfo.muiID, kInfo);

                AddElementInfoToGroup(kInfo);
            }
        }

        /// <summary>
        /// Creates a window's group on first use, so groups exist only for windows that have at
        /// least one element.
        /// </summary>
        void AddElementInfoToGroup(ElementInfo kInfo)
        {
            GroupInfo kGroup = GetGroupInfoByName(kInfo.mstrWindowName);
            if (kGroup == null)
            {
                kGroup = new GroupInfo(kInfo.mstrWindowName);
                mkAllGroupInfos.Add(kInfo.mstrWindowName, kGroup);
            }

            kGroup.AddElementInfo(kInfo);
        }
    }
}
