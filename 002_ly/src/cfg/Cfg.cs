/*
 * Holds string settings parsed from line-oriented key=value text, or from raw bytes first turned
 * into a string by AssetManager.BinToUtf8, in one dictionary. Each parse replaces the previous
 * contents, and the lookups and SetValue then read or change that dictionary directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cfg
{
	public class Cfg
	{
        public Dictionary<string, string> mData                     = null;
		
		public Cfg ()
		{
            mData = new Dictionary<string, string>();
        }

        public Cfg ( byte[] raw )
        {
            mData = new Dictionary<string, string>();
            InitFromMemory(raw);
        }

		public Cfg( string data )
		{
            mData = new Dictionary<string, string>();
			InitFromString(data);
		}
		
		public void InitFromMemory(byte[] raw)
		{
            string data = AssetManager.BinToUtf8(raw);
            InitFromString(data);
        }
		
		public void InitFromString(string data)
		{
            // Reloading discards every earlier entry, including ones added through SetValue.
            mData.Clear();

            string[] items = data.Split('\n');
            foreach( var item in items )
            {
                // Trim also strips a trailing '\r', so text with Windows line endings parses the
                // same way.
                string tmp = item.Trim();
                if(tmp.Length == 0)
                {
                    continue;
                }
                if(tmp.StartsWith("//", StringComparison.Ordinal) || tmp.StartsWith(";", StringComparison.Ordinal))
                {
                    continue;
                }
                int nSplit = tmp.IndexOf("=");
                // Skips lines with no '=' and lines that start with '='; since tmp is already
                // trimmed, any key that gets past this is non-empty.
                if(nSplit <= 0)
                {
                    continue;
                }
                string strKey = tmp.Substring(0, nSplit).Trim();
                string strValue = tmp.Substring(nSplit + 1);
                // Keeps any '=' after the separator, so "a=b=c" stores key "a" with value "b=c".
                strValue = strValue.Trim();
                // For a duplicate key the first line wins and later ones are ignored.
                if(mData.ContainsKey(strKey) == false)
                {
                    mData.Add(strKey, strValue);
            }
        }
        }

        public bool Contains(string key)
        {
            return mData.ContainsKey(key);
        }

        public bool GetValue(string key, out string value)
        {
            return mData.TryGetValue(key, out value);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key; use the out overload to test first.
        /// </summary>
        public string GetValue(string key)
        {
            return mData[key];
        }

        public void SetValue(string strKey, string strValue)
        {
            // Unlike parsing, this overwrites an existing key.
            mData[strKey] = strValue;
        }
	}

}
