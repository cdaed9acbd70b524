using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ly
{
	/// <summary>
	/// Which bundles each bundle needs, read from the package's dependency file
	/// (package/assetdepend.xml: &lt;File name="a"&gt;&lt;Depend name="b"/&gt;&lt;/File&gt;, bundle paths as
	/// TnPathTools.GetRealPath gives them).
	/// </summary>
	public class AssetDependencyManager
	{
		public class FileDepend
		{
			public string mstrFileName;
			public List<string> mDependFiles = new List<string>();
		}

		public const string SDependFileName = "assetdepend.xml";

		static AssetDependencyManager mInstance;

		Dictionary<string, FileDepend> mkAllDepends = new Dictionary<string, FileDepend>();

		public static AssetDependencyManager GetInstance()
		{
			if (mInstance == null)
			{
				mInstance = new AssetDependencyManager();
			}
			return mInstance;
		}

		/// <summary>
		/// The folder under the data path that holds the unpacked bundles and their lists.
		/// </summary>
		public static string GetPackageDir()
		{
			return "/package/";
		}

		public static string GetPackagePath(string strFileName)
		{
			return "package/" + strFileName;
		}

		public void LoadFromFile(string strFile)
		{
			mkAllDepends.Clear();
			if (File.Exists(strFile))
			{
				LoadFromString(File.ReadAllText(strFile));
			}
		}

		public void LoadFromString(string strData)
		{
			XmlDocument kDoc = new XmlDocument();
			kDoc.XmlResolver = null;
			kDoc.LoadXml(strData);
			foreach (XmlNode kNode in kDoc.DocumentElement.ChildNodes)
			{
				XmlElement kFile = kNode as XmlElement;
				if (kFile == null)
				{
					continue;
				}
				FileDepend kDepend = new FileDepend();
				kDepend.mstrFileName = kFile.GetAttribute("name");
				foreach (XmlNode kChild in kFile.ChildNodes)
				{
					XmlElement kDependNode = kChild as XmlElement;
					if (kDependNode != null)
					{
						kDepend.mDependFiles.Add(kDependNode.GetAttribute("name"));
					}
				}
				mkAllDepends[kDepend.mstrFileName] = kDepend;
			}
		}

		public FileDepend GetFileDepend(string strBundlePath)
		{
			FileDepend kDepend = null;
			mkAllDepends.TryGetValue(strBundlePath, out kDepend);
			return kDepend;
		}

		/// <summary>
		/// The bundle itself first, then every bundle it needs, directly or through another, once.
		/// </summary>
		public void GetDependListExt(string strBundlePath, List<string> kList)
		{
			if (kList.Contains(strBundlePath))
			{
				return;
			}
			kList.Add(strBundlePath);
			FileDepend kDepend = GetFileDepend(strBundlePath);
			if (kDepend != null)
			{
				foreach (string strPath in kDepend.mDependFiles)
				{
					GetDependListExt(strPath, kList);
				}
			}
		}
	}
}
