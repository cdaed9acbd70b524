/*
 * Maps map names to paths, loaded either from the map and path columns of CSV text or from a
 * binary stream in the layout SaveToBinaryFile writes. The constructor stores each new instance in
 * a static field, so GetInstance returns the most recently constructed table, or null before any
 * exists. GetMapPath returns an empty string, not null, for an unknown map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using csv;


namespace ly
{
    /// <summary>
    /// 地图路径数据库
    /// </summary>
	public class DBMapPath : DBTextResource
	{
		//重载，将db表信息保存成二进制，仅供技术导出使用
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void SaveToBinaryFile()
		{
			FileStream fileStream = new FileStream(this.mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter tagBinaryWriter = new BinaryWriter(fileStream, Encoding.UTF8);
			
			int iMapCnt = this.mkMapPaths.Count;
			tagBinaryWriter.Write(iMapCnt);
			foreach(KeyValuePair<string, string> kItem in mkMapPaths)
			{
				// Write(string) stores a length prefix before the UTF-8 bytes, which ReadString in
				// ParseBinaryMemoryStream reads back.
				tagBinaryWriter.Write(kItem.Key);
				tagBinaryWriter.Write(kItem.Value);
			}		
			
			fileStream.Close();
			tagBinaryWriter.Close();
			
		}
		
		//重载，读取二进制文件信息
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void ParseBinaryFile(string binaryFileName)
		{
		}
		
		//重载，读取内存流
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if(this.mkMapPaths == null)
			{
				this.mkMapPaths = new Dictionary<string, string>();
			}
			else
			{
				mkMapPaths.Clear();
			}
			mkMapPaths.Clear();
			
			BinaryReader tagBinaryReader = new BinaryReader(memStream, Encoding.UTF8);
			
			int iCount = tagBinaryReader.ReadInt32();
			
			for(int i = 0; i < iCount; i++)
			{
				string strNeddle = tagBinaryReader.ReadString();
				string strPath = tagBinaryReader.ReadString();
				// A name repeated in the stream makes Dictionary.Add throw ArgumentException.
				this.mkMapPaths.Add(strNeddle, strPath);
			}
			
			// Closes the caller's stream once all pairs are read.
			memStream.Close();
		}
		
		
		static private DBMapPath SInstance = null;
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static DBMapPath GetInstance()
		{
			return SInstance;
		}
		
        [MethodImpl( MethodImplOptions.NoInlining )]
        public DBMapPath(string strName, string strPath) 
            : base(strName, strPath)
        {
            mkMapPaths = new Dictionary<string, string>();
			SInstance = this;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void DoUnload()
        {
            mkMapPaths.Clear();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void ParseData(string strData)
        {
            base.ParseData(strData);

            var kTable = new csv.Table();
            kTable.InitFromString(strData);

            for (int i = 0; i < kTable.Count; ++i)
            {
                string strKey = kTable.Select(i, "map");
                string strValue = kTable.Select(i, "path");
                // Rows are added to whatever the dictionary already holds; a map name already
                // present, from this or an earlier load, throws ArgumentException.
                mkMapPaths.Add(strKey, strValue);
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public string GetMapPath(string strMap)
        {
            string result = null;
            if (mkMapPaths.TryGetValue(strMap, out result))
            {
                return result;
            }
            else
            {
                // Callers should test for an empty string rather than null to detect an unknown
                // map.
                return System.String.Empty;
            }
        }

        Dictionary<string, string> mkMapPaths;

    }
}
