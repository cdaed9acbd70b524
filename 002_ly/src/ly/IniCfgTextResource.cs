/*
 * Wraps a Cfg key/value store as a text resource. ParseData and InitFromString load it from text,
 * and GetValue and SetValue read and change keys in memory. Save writes every pair as a key=value
 * line to the local path derived from mStrPath.
 */
namespace ly {
	using System.IO;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	using cfg;

	public class IniCfgTextResource:CFGTextResource{

		protected Cfg mkMyCfg;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IniCfgTextResource(string strName,string strPath):base(strName,strPath){
			mkMyCfg = new Cfg ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ParseData (string strData)
		{
			mkMyCfg.InitFromString (strData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitFromString(string strData){
			this.ParseData(strData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetValue(string strKey){
			string strValue = null;
			// A missing key gives an empty string, never null.
			if (!mkMyCfg.GetValue (strKey, out strValue)) {
				return string.Empty;		
			}
			return strValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetValue(string strKey,string strValue){
			mkMyCfg.SetValue (strKey, strValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Save(){
			// Without a configured path, Save does nothing and writes no file.
			if (null == mkMyCfg || null == mStrPath || 0 == mStrPath.Length) {
				return;		
			}
			string strFullPath = AssetManager.GetLocalPathNoPrefix (mStrPath);
			string strDir = Path.GetDirectoryName (strFullPath);
			// Creates the folder when missing; if creation fails it logs and returns before any
			// file is opened.
			if (!Directory.Exists (strDir) && !Directory.CreateDirectory (strDir).Exists) {
				Debug.LogError ("create dir error:"+strDir);
				return;		
			}
			// FileMode.Create overwrites any existing file, so keys removed from the store
			// disappear from disk.
			StreamWriter writer = new StreamWriter (File.Open(strFullPath,FileMode.Create));
			foreach (KeyValuePair<string,string> kvp in  mkMyCfg.mData) {
				writer.WriteLine (kvp.Key+'='+kvp.Value);
			}
			writer.Flush ();
			writer.Close ();
		}

	}

}
