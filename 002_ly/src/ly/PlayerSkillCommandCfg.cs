/*
 * Holds the local player's command-input list for each skill, keyed by skill ID, and reads and
 * writes it as XML. ParseData accepts a file only when its root version is 0 and its Type equals
 * the local actor's vocation. It then turns each child node's dash-separated CmdList into up to
 * four OPFlag values. Save writes the same layout back, so a saved file passes these checks on the
 * next load for the same vocation. AddCfgData edits the in-memory table, which Save then writes
 * out.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;

namespace ly
{
    public class PlayerSkillCommandCfg : CFGTextResource
    {
        public class CfgData : InitDataFromXml
        {
            [UintStringParse(0)]
            public uint SkillID;
            public List<DBCommandList.Command.OPFlag> mkCmdActions;
            public CfgData()
            {
                mkCmdActions = new List<DBCommandList.Command.OPFlag>();
            }
        }
        const uint SVersion = 0;

        /// <summary>
        /// Cap on the commands kept per skill when parsing; any further entries in CmdList are
        /// ignored.
        /// </summary>
        const byte SMaxCmdCount = 4;
        Dictionary<uint, CfgData> mkAllData;
        public PlayerSkillCommandCfg(string strName, string strPath)
            : base(strName, strPath)
        {
            mkAllData = new Dictionary<uint, CfgData>();
        }

        protected override void ParseData(string strData)
        {
            XmlDocument kDoc = new XmlDocument();
            kDoc.LoadXml(strData);
            XmlElement root = kDoc.DocumentElement;
            if(null == root)
            {
                return;
            }

            // The attribute name is spelled Verstion, matching what Save writes, so both places
            // must change together.
            XmlAttribute attr = root.Attributes["Verstion"];
            if (null == attr ||
                0 != DBTextResource.ParseUI_s(attr.Value, uint.MaxValue))
            {
                return;
            }
            attr = root.Attributes["Type"];
            if (null == attr ||
                DBActor.LocalActorInfo.vocation_type != DBTextResource.ParseUI_s(attr.Value, uint.MaxValue))
            {
                return;
            }
            for (int i = 0; i < root.ChildNodes.Count; ++i)
            {
                XmlNode node = root.ChildNodes[i];
                CfgData kCfgData = new CfgData();
                DBTextResource.InitDataFromXml.SLoadFromXMLNode(kCfgData, node, null);
                // Nodes without a CmdList attribute are not stored at all.
                attr = node.Attributes["CmdList"];
                if (null != attr)
                {
                    string[] cmds = attr.Value.Split('-');
                    // Example: CmdList "3-1-2-5-4" splits into five strings and Min gives 4, so
                    // actions 3, 1, 2 and 5 are kept and 4 is dropped.
                    uint uiLen = (uint)Mathf.Min(cmds.Length, SMaxCmdCount);
                    bool bIsSuc = true;
                    int iResult;
                    for (int j = 0; j < uiLen; ++j)
                    {
                        // One non-integer entry drops the whole skill, even if earlier commands
                        // were already added to kCfgData.
                        if (!int.TryParse(cmds[j], out iResult))
                        {
                            bIsSuc = false;
                            Debug.LogError("搓招命令解析错误！");
                            break;
                        }
                        kCfgData.mkCmdActions.Add((DBCommandList.Command.OPFlag)iResult);
                    }
                    if (bIsSuc)
                    {
                        // Add throws if two nodes carry the same SkillID.
                        mkAllData.Add(kCfgData.SkillID, kCfgData);
                    }
                }

            }
            SaveToBinaryFile();
        }

        public override void DoUnload()
        {
            mkAllData.Clear();
        }
        public override void Save()
        {
            XmlDocument kXMLDoc = new XmlDocument();
            XmlDeclaration kDecl = kXMLDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            kXMLDoc.AppendChild(kDecl);
            XmlElement kRoot = kXMLDoc.CreateElement("SkillCfg");
            kXMLDoc.AppendChild(kRoot);
            kRoot.SetAttribute("Verstion", SVersion.ToString());
            kRoot.SetAttribute("Type", DBActor.LocalActorInfo.vocation_type.ToString());
            foreach (CfgData kData in mkAllData.Values)
            {
                // Skills with no commands are left out of the file.
                if (0 == kData.mkCmdActions.Count)
                {
                    continue;
                }
                XmlElement kChild = InitDataFromXml.SCreateXMLNodeFromObject(kXMLDoc, kData);
                string[] cmds = new string[kData.mkCmdActions.Count];
                for (int i = 0; i < kData.mkCmdActions.Count; ++i)
                {
                    // Commands are written as their integer values joined with dashes, the form
                    // ParseData reads; if more than four are written here, the next load keeps
                    // only the first four.
                    cmds[i] = ((int)kData.mkCmdActions[i]).ToString();
                }
                kChild.SetAttribute("CmdList", string.Join("-", cmds));
                kRoot.AppendChild(kChild);
            }
            string strPath = AssetManager.GetLocalPathNoPrefix(mStrPath);
            string strFolder = Path.GetDirectoryName(strPath);
            // The folder may not exist yet, and XmlDocument.Save does not create directories.
            if (!Directory.Exists(strFolder))
            {
                Directory.CreateDirectory(strFolder);
            }
            kXMLDoc.Save(strPath);
        }
        public CfgData GetCfgDataByID(uint uiID)
        {
            CfgData kCfgData = null;
            if (!mkAllData.TryGetValue(uiID, out kCfgData))
            {
                return null;
            }
            return kCfgData;
        }
        public void AddCfgData(CfgData kData)
        {
            // Replaces any existing entry with the same SkillID, unlike ParseData, which uses Add.
            mkAllData[kData.SkillID] = kData;
        }

        public Dictionary<uint, CfgData>.ValueCollection GetCfgDatas()
        {
            // Returns a live view of the table; changing the table while iterating this view
            // throws.
            return mkAllData.Values;
        }
    }
}
