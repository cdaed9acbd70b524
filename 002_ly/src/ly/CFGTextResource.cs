/*
 * Base for config files that are read as plain uncompressed files. Load resolves mStrPath to a
 * local path, reads the whole file, converts the bytes to UTF-8 text and passes that text to
 * ParseData, which subclasses override. Save is an empty hook for subclasses that write their data
 * back.
 */
using UnityEngine;
using System.IO;

namespace ly
{
    /// <summary>
    /// 配置资源 -->不压缩加载方式
    /// </summary>
    public class CFGTextResource : DBTextResource
    {
        public CFGTextResource(string strName, string strPath) : base(strName, strPath)
        { }

        public override void DoUnload()
        {
            //nothing to unload
        }

        public void SetPath(string strPath)
        {
            mStrPath = strPath;
        }

        public override void Load()
        {
            string path = AssetManager.GetLocalPathNoPrefix(mStrPath);
            // A missing file is skipped silently: nothing is parsed and IsLoaded is not set here.
            if (File.Exists(path))
            {
                FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                if (fileStream != null)
                {
                    byte[] data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, (int)fileStream.Length);
                    IsLoaded = true;
                    string content = AssetManager.BinToUtf8(data);
                    ParseData(content);
                    fileStream.Close();
                }
            }
        }

        public virtual void Save()
        { }
    }
}
