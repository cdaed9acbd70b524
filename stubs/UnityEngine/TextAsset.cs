// Stand-in for the Unity engine: a text file loaded as an asset (Resources.Load gives one for a file under Resources/).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;

		public TextAsset()
		{
			mBytes = new byte[0];
		}

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			mBytes = data;
		}

		public byte[] bytes { get { return mBytes; } }

		public string text
		{
			get
			{
				int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
