/*
 * Reads notification message text from an XML string and registers each message with the UI notify
 * message manager under its numeric ID. The binary cache overrides are empty, so text parsing
 * through ParseData is the only route here that registers strings.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace ly
{
    public class DBNotifyMessages : DBTextResource
    {
        Dictionary<uint, string> mItems = null;

        // Called when data need to be parsed and write the cache
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBNotifyMessages(string name, string path) : base(name, path)
        {
            mItems = new Dictionary<uint, string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            mItems.Clear();
        }


        // Called when the data is loaded from the file, or created by another way.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string data)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(data);

            XmlElement root = doc.DocumentElement;
            // Only direct children of the root are scanned. A child named msg registers its inner
            // text once for each attribute named ID, and children with other names are ignored.
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name == "msg")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "ID")
                        {
                            // uint.Parse throws on an empty, negative or non-numeric ID, which
                            // aborts the rest of the parse. InnerText flattens any nested markup
                            // into plain text.
                            ui.UINotifyMessageManager.GetInstance().AddString(uint.Parse(attr.Value), node.InnerText);
                        }
                    }
                }
            }
        }
    }
}
