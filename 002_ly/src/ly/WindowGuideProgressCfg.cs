/*
 * Stores the current player's guide progress, one ProgressData per window name holding the current
 * step ID, and reads and writes it as XML. ParseData loads child nodes only when the root version
 * matches SVersion. Save rewrites the whole table under a WinGuideCfg root at mStrPath and creates
 * the folder if needed. The table changes through AddWindowProgress and RemoveWindowProgress, and
 * through edits to the returned ProgressData objects, which are the same instances Save writes.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ly
{
    /// <summary>
    /// 当前窗口引导进度Cfg
    /// 
    /// 保存当前玩家所有窗口的进度
    /// </summary>
    public class WindowGuideProgressCfg : CFGTextResource
    {
        /// <summary>
        /// 窗口引导进度信息
        /// </summary>
        public class ProgressData : InitDataFromXml
        {
            [StringParse]
            public string WinName;
            [UintStringParse(0)]
            public uint CurStep;
            public ProgressData()
            {
                WinName = string.Empty;
            }
            public ProgressData(string strWindowName, uint uiStep)
            {
                WinName = string.Empty;
                WinName = strWindowName;
                CurStep = uiStep;
            }
        }
        /// <summary>
        /// Members number from 0, so CV_Current is 1 and SVersion below is 1; adding a member
        /// before CV_Current changes SVersion, and ParseData then ignores older files.
        /// </summary>
        public enum CfgVersion : int
        {
            /// <summary>
            /// 创建
            /// </summary>
            CV_14_02_24,
            /// <summary>
            /// 当前版本
            /// </summary>
            CV_Current,
        }
        const uint SVersion = (uint)CfgVersion.CV_Current;
        /// <summary>
        /// Keyed by window name; each value's WinName equals its key.
        /// </summary>
        private Dictionary<string, ProgressData> mkAllWindowProgress;

        public WindowGuideProgressCfg(string strName, string strPath)
            : base(strName, strPath)
        {
            mkAllWindowProgress = new Dictionary<string, ProgressData>();
        }

        public ProgressData GetWindowProgress(string strWindow)
        {
            ProgressData kProgressData = null;
            if (mkAllWindowProgress.TryGetValue(strWindow, out kProgressData))
            {
                return kProgressData;
            }
            return null;
        }

        public void AddWindowProgress(string strWindow, uint uiStep)
        {
            // Add throws if the window already has progress, so callers check with
            // GetWindowProgress first.
            mkAllWindowProgress.Add(strWindow, new ProgressData(strWindow, uiStep));
        }

        public void RemoveWindowProgress(string strWindow)
        {
            // Removing an unknown window does nothing.
            mkAllWindowProgress.Remove(strWindow);
        }

        public override void DoUnload()
        {
            // Clears the in-memory table, so a reload from another path starts empty.
            mkAllWindowProgress.Clear();
        }

        protected override void ParseData(string strData)
        {
            base.ParseData(strData);
            XmlDocument kDoc = new XmlDocument();
            kDoc.LoadXml(strData);
            XmlElement root = kDoc.DocumentElement;
            if(null == root)
            {
                return;
            }

            XmlAttribute attr = root.Attributes["Verstion"];
            // A missing or mismatched Verstion leaves the table empty, so progress saved under
            // another version is dropped rather than converted.
            if (null == attr ||
                SVersion != DBTextResource.ParseUI_s(attr.Value, uint.MaxValue))
            {
                return;
            }
            for (int i = 0; i < root.ChildNodes.Count; ++i )
            {
                XmlNode node = root.ChildNodes[i];
                ProgressData kData = new ProgressData();
                DBTextResource.InitDataFromXml.SLoadFromXMLNode(kData, node, null);
                // Two nodes with the same WinName make Add throw partway through, with the earlier
                // nodes already loaded.
                mkAllWindowProgress.Add(kData.WinName, kData);
            }
        }

        public override void Save()
        {
            base.Save();
            XmlDocument kXMLDoc = new XmlDocument();
            XmlDeclaration kDecl = kXMLDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            kXMLDoc.AppendChild(kDecl);
            XmlElement kRoot = kXMLDoc.CreateElement("WinGuideCfg");
            kXMLDoc.AppendChild(kRoot);
            kRoot.SetAttribute("Verstion", SVersion.ToString());
            foreach (ProgressData kData in mkAllWindowProgress.Values)
            {
                XmlElement kChild = DBTextResource.InitDataFromXml.SCreateXMLNodeFromObject(kXMLDoc, kData);
                // WinName and CurStep are set explicitly on the node after the generic
                // serialization, in the form ParseData expects.
                kChild.SetAttribute("WinName", kData.WinName);
                kChild.SetAttribute("CurStep", kData.CurStep.ToString());
                kRoot.AppendChild(kChild);
            }
            string strPath = AssetManager.GetLocalPathNoPrefix(mStrPath);
            string strFolder = Path.GetDirectoryName(strPath);
            if (!Directory.Exists(strFolder))
            {
                Directory.CreateDirectory(strFolder);
            }
            kXMLDoc.Save(strPath);
        }
    }
}
