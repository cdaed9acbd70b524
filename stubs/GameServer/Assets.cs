// Stand-in of the resource server (cfg AssetsURL, http://127.0.0.1:<portal port>/assets/): the portal's
// HTTP port serves each file under /assets/ from the folder AssetsDir, as a plain file host does: the
// client's version file (ClientInfo.bytes), ClientUpdateCfg.bytes, the resource version list
// (assetversion.xml), changelog.txt and the bundles that list names. A missing file is a 404.
using System;
using System.IO;
using System.Net;

namespace GameServer
{
	public partial class Portal
	{
		// The folder of the files; by default "assets" beside the program.
		public static string AssetsDir = Path.Combine(AppContext.BaseDirectory, "assets");

		// Answers a request under /assets/; false for every other path.
		private static bool ServeAsset(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			if (!path.StartsWith("/assets/"))
				return false;
			string root = Path.GetFullPath(AssetsDir + "/");
			string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path.Substring(8))));
			if (file.StartsWith(root) && File.Exists(file))
			{
				byte[] bytes = File.ReadAllBytes(file);
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else
				ctx.Response.StatusCode = 404;
			ctx.Response.Close();
			return true;
		}
	}
}
