/*
 * Reads an XML version list. Each version child of the VersionList node gives its attributes,
 * which are formatted into a version string. That string is the key in two maps: one leads to the
 * element's text, the other to a heading line with the update time and version. Each numeric part
 * is tracked for its own maximum across all entries. The binary save and parse overrides are
 * empty, so data comes only through ParseData, and DoUnload resets the maxima and clears both
 * maps.
 */
namespace ly {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Xml;

    public class DBVersion : DBTextResource {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBVersion(string strName, string strPath) :base (strName, strPath) {
            mVersions = new Dictionary<string, string>();

            mVersionTotals = new Dictionary<string, string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
            public override void DoUnload() {
            this.mMaxMain = 0;
            this.mMaxSub = 0;
            this.mMaxMin = 0;
            this.mMaxBuild = 0;
            this.mReversion = 0;
            this.mVersions.Clear();
            this.mVersionTotals.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryFile(string binaryFileName) {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryMemoryStream(MemoryStream memStream) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string strData) {
            mXmlDoc = new XmlDocument();
            // With no resolver set, external DTDs or entities are not fetched while loading.
            mXmlDoc.XmlResolver = null;
            mXmlDoc.LoadXml(strData);
            // Only finds VersionList as the document's root element; if it is absent the result is
            // null and the loop below throws.
            XmlNode versionlist = mXmlDoc.SelectSingleNode(VERSION_TAG);
            foreach (XmlNode node in versionlist.ChildNodes) {
                // The tag match ignores case, so Version and VERSION count too; any other child
                // node is skipped.
                if (node.Name.ToLower() != VERSION_CHILD_TAG) {
                    continue;
                }
                XmlElement me = node as XmlElement;
                string strTime = me.GetAttribute(VERSION_TIME);
                // A fixed label is appended to the time text for the heading line built below.
                strTime = strTime + "更新内容";
                string vpre = me.GetAttribute(VERSION_PRE);
                string value = me.GetAttribute(VERSION_MAIN);
                // main, sub and min are required: GetAttribute returns an empty string for a
                // missing attribute, and ushort.Parse then throws, as it does for values above
                // 65535.
                ushort main = ushort.Parse(value);
                value = me.GetAttribute(VERSION_SUB);
                ushort sub = ushort.Parse(value);
                value = me.GetAttribute(VERSION_MIN);
                ushort min = ushort.Parse(value);
                value = me.GetAttribute(VERSION_BUILD);
                // build and reversion are optional and become 0 when the attribute is missing or
                // empty.
                ushort build = 0;
                if (value != null && value.Length > 0) {
                    build = ushort.Parse(value);
                }
                value = me.GetAttribute(VERSION_REVERSION);
                uint reversion = 0;
                if (value != null && value != null && value.Length > 0) {
                    reversion = uint.Parse(value);
                }
                // Each maximum is kept on its own, so the combined maxima need not match any one
                // entry: versions 1.9.0 and 2.0.0 give mMaxMain 2 and mMaxSub 9.
                if (main > this.mMaxMain) {
                    this.mMaxMain = main;
                }
                if (sub > this.mMaxSub) {
                    this.mMaxSub = sub;
                }
                if (min > this.mMaxMin) {
                    this.mMaxMin = min;
                }
                if (build > this.mMaxBuild) {
                    this.mMaxBuild = build;
                }
                if (reversion > this.mReversion) {
                    this.mReversion = reversion;
                }
                string strTemp = ClientVersion.FormatVersion((vpre == null ? string.Empty : vpre), main, sub, min, build, reversion);
                string strTotal = strTime + "      版本号：" + strTemp;
                string strContent = node.InnerText;
                // Add throws if two elements format to the same string. ParseData never clears
                // these maps, so parsing again without DoUnload throws on the first repeated
                // version.
                this.mVersions.Add(strTemp, strContent);
                this.mVersionTotals.Add(strTemp, strTotal);
            }
        }

		private const string VERSION_TAG = "VersionList";

		private const string VERSION_CHILD_TAG = "version";

		private const string VERSION_TIME = "updatetime";

		private const string VERSION_PRE = "vpre";

		private const string VERSION_MAIN = "main";

		private const string VERSION_SUB = "sub";

		private const string VERSION_MIN = "min";

		private const string VERSION_BUILD = "build";

		private const string VERSION_REVERSION = "reversion";

		private XmlDocument mXmlDoc;

		//版本号最大值

		//主版本号
		public ushort mMaxMain;

		//子版本号
		public ushort mMaxSub;

		//最小版本号
		public ushort mMaxMin;

		//修复版本号
		public ushort mMaxBuild;

		//修复版本号
		public uint mReversion;

		//多版本信息

		//版本号和对应更新内容表 
		public Dictionary<String, String> mVersions;

		//版本号和对应更新内容以及版本号的总表
		public Dictionary<String, String> mVersionTotals;
    }

}
