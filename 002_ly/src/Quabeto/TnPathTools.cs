using System.IO;

namespace Quabeto
{
	/// <summary>
	/// Path forms of an asset: the real path is the bundle that holds it in the package (lower case,
	/// '/' separated, its extension replaced by the bundle extension; a real path stays as it is),
	/// the load-stand path is the name Resources.Load takes (no "resources/" root, no extension).
	/// </summary>
	public static class TnPathTools
	{
		public static readonly string SBundleExt = ".assetbundle";

		const string SResourcesRoot = "resources/";

		public static string GetRealPath(string strPath)
		{
			string strReal = strPath.Replace('\\', '/').ToLower();
			if (strReal.EndsWith(SBundleExt))
			{
				return strReal;
			}
			return Path.ChangeExtension(strReal, null) + SBundleExt;
		}

		public static string GetResLoadStandPath(string strPath)
		{
			string strStand = strPath.Replace('\\', '/');
			if (strStand.ToLower().StartsWith(SResourcesRoot))
			{
				strStand = strStand.Substring(SResourcesRoot.Length);
			}
			strStand = strStand.TrimStart('/');
			return strStand.Substring(0, strStand.Length - Path.GetExtension(strStand).Length);
		}
	}
}
