/*
 * Holds a single block of log text. ParseData loads it from raw text, and SaveToBinaryFile and
 * ParseBinaryMemoryStream store and read it as one length-prefixed UTF-8 string.
 */
using System.IO;

// 日志数据表
namespace ly
{
    // 日志数据配置文件
    public class DBLog : DBTextResource
    {
        // 文本
        private string mText;

        public string Text
        {
            get { return mText; }
        }

        public DBLog(string strName, string strPath)
            : base(strName, strPath)
        {
        }

        // 卸载数据
        public override void DoUnload()
        {
            // Resets to an empty string rather than null, so Text stays non-null after unloading.
            mText = string.Empty;
        }

        // 保存到二进制文件
        public override void SaveToBinaryFile()
        {
            FileStream tSaveFileStream = new FileStream(mDBBinaryFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            BinaryWriter tSave = new BinaryWriter(tSaveFileStream, System.Text.Encoding.UTF8);

            tSave.Write(mText);

            tSaveFileStream.Close();
            tSave.Close();
        }

        // 解析二进制文件
        public override void ParseBinaryFile(string binaryFileName)
        {
            //do nothing
            return;
        }

        // 解析二进制数据流
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            // Reads exactly the one string that SaveToBinaryFile wrote, then closes the caller's
            // stream.
            mText = reader.ReadString();

            memStream.Close();
        }

        // 解析数据
        protected override void ParseData(string strData)
        {
            // Turns the two-character sequence backslash-n into a real newline, so the source text
            // "a\nb" becomes two lines.
            mText = strData.Replace("\\n", "\n");
        }
    }
}
