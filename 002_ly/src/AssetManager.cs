using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using Quabeto;
using ly;

/// <summary>
/// One file of the resource version list (package/assetversion.xml): its path under the package
/// folder, its MD5 and its size in bytes.
/// </summary>
public class ResourceFileInfo
{
	public string mstrFileName = string.Empty;
	public string mstrMD5 = string.Empty;
	public long mlSize;

	public void CloneTo(ResourceFileInfo kOther)
	{
		kOther.mstrFileName = mstrFileName;
		kOther.mstrMD5 = mstrMD5;
		kOther.mlSize = mlSize;
	}
}

/// <summary>
/// Loads assets (from the Resources data, or from the unpacked bundles through TnAssetLoader when
/// the game uses packages), keeps the data path and the local version list, and downloads the
/// version files and new bundles from the addresses the config's AssetsURL names.
/// </summary>
public class AssetManager : MonoBehaviour
{
	public enum VersionCfgInitState
	{
		VCIS_DownloadError,
		VCIS_VersionCheckError,
	}

	public delegate void DownloadedCB(string name, AssetBundle bundle, UnityEngine.Object obj, object userData);
	public delegate void AllDownloadedCB(string name, object userData);
	public delegate void delFileDownloaded(WWW kWWW, object kData);
	public delegate void delFileDownloadFailed(WWW kWWW, object kData);
	public delegate void delDataDownloaded(byte[] data, string error, object kData);
	public delegate void delDataUploaded(string feedback, string error, object kData);
	public delegate void delVersionFileDownloaded(object kArgs);
	public delegate void delVersionFileDownloadFailed(object kArgs, VersionCfgInitState eState);
	public delegate void delImageLoaded(Texture kTexture);
	public delegate void delFileUnziped(string strName);
	public delegate void delAllUnziped();

	public class WriteFileRequest
	{
		public delegate void delFileWrited(WriteFileRequest kCaller);

		public string mstrPath;
		public byte[] mkBytes;
		public delFileWrited mkCallback;
		public object mkUserData;

		public WriteFileRequest(string strPath, byte[] kBytes, delFileWrited kCallback, object kUserData)
		{
			mstrPath = strPath;
			mkBytes = kBytes;
			mkCallback = kCallback;
			mkUserData = kUserData;
		}
	}

	public const string SVersionFileName = "assetversion.xml";
	public const string SClientInfoFileName = "ClientInfo.bytes";

	/// <summary>
	/// The resource servers, from the config's AssetsURL (several may be given, split by ';').
	/// </summary>
	public static string[] SVersionFileAddrs = new string[0];

	static AssetManager mInstance;

	TnAssetLoader mkAssetLoader;
	public TnAssetLoader AssetLoader { get { return mkAssetLoader; } }

	public ClientInfoCfg mkRemoteVersionCfg;
	public bool ClientNeedUpdate;

	public Dictionary<string, ResourceFileInfo> LocalFileInfo = new Dictionary<string, ResourceFileInfo>();
	Dictionary<string, ResourceFileInfo> mkRemoteFileInfo = new Dictionary<string, ResourceFileInfo>();

	public List<ResourceFileInfo> DownloadFailedList = new List<ResourceFileInfo>();
	public bool IsNewFileDownloading;
	public long DownloadedLenght;
	public long AllFileLenght;
	public float DownloadBytesPersecond;

	Queue<WriteFileRequest> mkWriteRequests = new Queue<WriteFileRequest>();

	public static AssetManager GetInstance()
	{
		return mInstance;
	}

	void Awake()
	{
		mInstance = this;
		mkAssetLoader = gameObject.AddComponent<TnAssetLoader>();
		string strPackageDir = GetDataPath() + AssetDependencyManager.GetPackageDir();
		mkAssetLoader.Init(this, strPackageDir + AssetDependencyManager.SDependFileName, strPackageDir);
		AssetDependencyManager.GetInstance().LoadFromFile(strPackageDir + AssetDependencyManager.SDependFileName);
		string strVersionFile = strPackageDir + SVersionFileName;
		if (File.Exists(strVersionFile))
		{
			ParseVersionFile(File.ReadAllText(strVersionFile), LocalFileInfo);
		}
	}

	void Update()
	{
		while (true)
		{
			WriteFileRequest kRequest;
			lock (mkWriteRequests)
			{
				if (mkWriteRequests.Count == 0)
				{
					break;
				}
				kRequest = mkWriteRequests.Dequeue();
			}
			Directory.CreateDirectory(Path.GetDirectoryName(kRequest.mstrPath));
			File.WriteAllBytes(kRequest.mstrPath, kRequest.mkBytes);
			if (kRequest.mkCallback != null)
			{
				kRequest.mkCallback(kRequest);
			}
		}
	}

	/// <summary>
	/// Queued from any thread; written on the next frame.
	/// </summary>
	public void AddWriteRequest(WriteFileRequest kRequest)
	{
		lock (mkWriteRequests)
		{
			mkWriteRequests.Enqueue(kRequest);
		}
	}

	#region paths
	public static void InitDir()
	{
		Directory.CreateDirectory(GetDataPath());
		string strAddrs;
		Game kGame = Game.GetInstance();
		if (kGame.GameConfig != null && kGame.GameConfig.GetValue("AssetsURL", out strAddrs))
		{
			List<string> kAddrs = new List<string>();
			foreach (string strAddr in strAddrs.Split(';'))
			{
				if (strAddr.Trim().Length > 0)
				{
					kAddrs.Add(strAddr.Trim().TrimEnd('/'));
				}
			}
			SVersionFileAddrs = kAddrs.ToArray();
		}
	}

	public static string GetDataPath()
	{
		return Application.persistentDataPath;
	}

	public static string GetLocalPathNoPrefix(string strPath)
	{
		return GetDataPath() + "/" + strPath.TrimStart('/');
	}

	public static string GetHttpDir()
	{
		return SVersionFileAddrs.Length > 0 ? SVersionFileAddrs[0] : string.Empty;
	}

	public static string GetHttpPath(string strPath)
	{
		return GetHttpDir() + "/" + strPath.TrimStart('/');
	}

	/// <summary>
	/// The asset name with forward slashes and one leading slash: "a\b" gives "/a/b".
	/// </summary>
	public static string ConfirmAssetName(string strName)
	{
		return "/" + strName.Replace('\\', '/').TrimStart('/');
	}

	public static string GetBundleName(string strAsset)
	{
		return TnPathTools.GetRealPath("resources" + ConfirmAssetName(strAsset));
	}

	public static string GetPathWithNoExtend(string strPath)
	{
		int iDot = strPath.LastIndexOf('.');
		return iDot > strPath.LastIndexOf('/') ? strPath.Substring(0, iDot) : strPath;
	}

	public static bool IsFileExist(string strPath)
	{
		return File.Exists(strPath);
	}

	public void WriteFile(string strPath, byte[] kBytes)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(strPath));
		File.WriteAllBytes(strPath, kBytes);
	}
	#endregion

	#region text helpers
	public static string GetMD5(string strText)
	{
		byte[] kHash = MD5.HashData(Encoding.UTF8.GetBytes(strText));
		StringBuilder kBuilder = new StringBuilder();
		foreach (byte b in kHash)
		{
			kBuilder.Append(b.ToString("x2"));
		}
		return kBuilder.ToString();
	}

	public static string BinToUtf8(byte[] kBytes)
	{
		return Encoding.UTF8.GetString(kBytes).TrimStart('\uFEFF');
	}

	/// <summary>
	/// A downloaded key=value file is taken when it has at least one such line (an error page has
	/// none).
	/// </summary>
	public static bool IsCfgContentFileVaild(string strContent)
	{
		if (string.IsNullOrEmpty(strContent) || strContent.TrimStart().StartsWith("<"))
		{
			return false;
		}
		foreach (string strLine in strContent.Split('\n'))
		{
			if (strLine.IndexOf('=') > 0)
			{
				return true;
			}
		}
		return false;
	}

	public static long GetFilesByteCount(List<ResourceFileInfo> kFiles)
	{
		long lCount = 0;
		foreach (ResourceFileInfo kInfo in kFiles)
		{
			lCount += kInfo.mlSize;
		}
		return lCount;
	}

	public static string GetUpdateMsg(long lBytes)
	{
		return string.Format("发现新资源，需要下载{0:F2}MB，是否现在下载？", lBytes / (1024.0f * 1024.0f));
	}
	#endregion

	#region loading
	public AssetBundle GetCached(string strPath)
	{
		return mkAssetLoader.GetCachedBundle(TnPathTools.GetRealPath(strPath));
	}

	bool UsePackage()
	{
		return Game.GetInstance().IsUsePackage();
	}

	UnityEngine.Object LoadFromResources(string strPath)
	{
		return Resources.Load(TnPathTools.GetResLoadStandPath(strPath));
	}

	public void LoadAsset(string strPath, TnAssetLoader.LoadedCallback kCallback, object kData = null)
	{
		LoadAssetAndDepend(strPath, kCallback, null, kData);
	}

	/// <summary>
	/// strPath is under the Resources data ("base/x.prefab" or "/base/x.prefab"); the callbacks get
	/// it as "resources/base/x.prefab", the name the bundle loader gives.
	/// </summary>
	public void LoadAssetAndDepend(string strPath, TnAssetLoader.LoadedCallback kCallback, TnAssetLoader.AllLoadedCallback kAllCallback = null, object kData = null)
	{
		string strName = "resources" + ConfirmAssetName(strPath);
		if (UsePackage())
		{
			mkAssetLoader.LoadAssets(new List<string> { strName }, kCallback, kAllCallback, kData, true);
			return;
		}
		StartCoroutine(LoadFromResourcesNextFrame(strName, kCallback, kAllCallback, kData));
	}

	/// <summary>
	/// Without packages the asset is in the player; like a bundle load, it arrives in the background
	/// (on the next frame), after the caller has set up the object it waits on.
	/// </summary>
	IEnumerator LoadFromResourcesNextFrame(string strName, TnAssetLoader.LoadedCallback kCallback, TnAssetLoader.AllLoadedCallback kAllCallback, object kData)
	{
		yield return null;
		UnityEngine.Object kObj = LoadFromResources(strName);
		if (kCallback != null)
		{
			kCallback(strName, null, kObj, kData);
		}
		if (kAllCallback != null)
		{
			kAllCallback(strName, kData);
		}
	}

	public IEnumerator LoadAssetAndDependDelay(string strPath, TnAssetLoader.LoadedCallback kCallback, TnAssetLoader.AllLoadedCallback kAllCallback, object kData)
	{
		yield return null;
		LoadAssetAndDepend(strPath, kCallback, kAllCallback, kData);
	}

	/// <summary>
	/// Paths start with "resources/". The loaded objects stay in AssetLoader's cache under their
	/// bundle path.
	/// </summary>
	public void LoadBatchAsset(List<string> kAssets, TnAssetLoader.AllLoadedCallback kAllCallback, object kData, bool bLoadDependence)
	{
		if (UsePackage())
		{
			mkAssetLoader.LoadBatchAsset(kAssets.ToArray(), kAllCallback, kData, bLoadDependence);
			return;
		}
		string strLast = null;
		foreach (string strAsset in kAssets)
		{
			UnityEngine.Object kObj = LoadFromResources(strAsset);
			if (kObj != null)
			{
				mkAssetLoader.AddLoadedAsset(TnPathTools.GetRealPath(strAsset), kObj);
			}
			strLast = strAsset;
		}
		if (kAllCallback != null)
		{
			kAllCallback(strLast, kData);
		}
	}

	public void LoadUIAsset(string strPath, TnAssetLoader.LoadedCallback kCallback, object kData)
	{
		if (UsePackage())
		{
			mkAssetLoader.LoadUIAsset(strPath, kCallback, null, kData);
		}
		else if (kCallback != null)
		{
			kCallback(strPath, null, LoadFromResources(strPath), kData);
		}
	}

	/// <summary>
	/// Without packages the scene is in the player already, and the callback comes at once.
	/// </summary>
	public void LoadScene(string strPath, TnAssetLoader.LoadedCallback kCallback, object kData)
	{
		if (UsePackage())
		{
			mkAssetLoader.LoadScene(strPath, kCallback, kData);
		}
		else if (kCallback != null)
		{
			kCallback(strPath, null, null, kData);
		}
	}

	public void LoadImage(string strFile, delImageLoaded kCallback)
	{
		StartCoroutine(DoLoadImage(strFile, kCallback));
	}

	IEnumerator DoLoadImage(string strFile, delImageLoaded kCallback)
	{
		WWW kWWW = new WWW("file://" + strFile);
		yield return kWWW;
		kCallback(kWWW.error == null ? kWWW.texture : null);
	}

	public void DownloadAssetList(List<string> kAssets, TnAssetLoader.LoadedCallback kCallback, TnAssetLoader.AllLoadedCallback kAllCallback)
	{
		if (kAssets.Count == 0)
		{
			if (kAllCallback != null)
			{
				kAllCallback(null, null);
			}
			return;
		}
		mkAssetLoader.LoadAssets(kAssets, kCallback, kAllCallback, null, true);
	}

	public void GetAssetDependList(string strAsset, List<string> kList)
	{
		AssetDependencyManager.GetInstance().GetDependListExt(TnPathTools.GetRealPath(strAsset), kList);
	}

	public void FreeAllCache()
	{
		mkAssetLoader.ClearBundles();
	}

	public void StopAllMission()
	{
		StopAllCoroutines();
		IsNewFileDownloading = false;
	}
	#endregion

	#region downloads
	public void StartDownloadFile(string strUrl, delFileDownloaded kCallback, object kData)
	{
		StartDownloadFile_SF(strUrl, kCallback, kCallback == null ? null : new delFileDownloadFailed(kCallback), kData);
	}

	public void StartDownloadFile(string strUrl, delDataDownloaded kCallback)
	{
		StartDownloadFile_SF(strUrl, (w, d) => kCallback(w.bytes, null, d), (w, d) => kCallback(null, w.error, d), null);
	}

	/// <summary>
	/// The first callback gets a download that ended without error, the second one that failed.
	/// </summary>
	public void StartDownloadFile_SF(string strUrl, delFileDownloaded kSuccess, delFileDownloadFailed kFailed, object kData)
	{
		StartCoroutine(DoDownload(new WWW(strUrl), kSuccess, kFailed, kData));
	}

	IEnumerator DoDownload(WWW kWWW, delFileDownloaded kSuccess, delFileDownloadFailed kFailed, object kData)
	{
		yield return kWWW;
		if (kWWW.error == null)
		{
			if (kSuccess != null)
			{
				kSuccess(kWWW, kData);
			}
		}
		else if (kFailed != null)
		{
			kFailed(kWWW, kData);
		}
	}

	/// <summary>
	/// Posts the data to the resource server's address for that name; the reply text is the
	/// feedback.
	/// </summary>
	public void StartUploadFile(string strName, byte[] kData, delDataUploaded kCallback)
	{
		StartDownloadFile_SF(GetHttpPath(strName), (w, d) => kCallback(w.text, null, d), (w, d) => kCallback(null, w.error, d), null, kData);
	}

	void StartDownloadFile_SF(string strUrl, delFileDownloaded kSuccess, delFileDownloadFailed kFailed, object kData, byte[] kPost)
	{
		StartCoroutine(DoDownload(new WWW(strUrl, kPost), kSuccess, kFailed, kData));
	}

	/// <summary>
	/// Reads the server's client info (ClientInfo.bytes, key=value) into mkRemoteVersionCfg; the
	/// client needs an update when its ClientVersion is not this client's main version.
	/// </summary>
	public void DownloadVersionFile(string strUrl, delVersionFileDownloaded kSuccess, delVersionFileDownloadFailed kFailed, object kArgs)
	{
		StartDownloadFile_SF(strUrl + "/" + SClientInfoFileName, (w, d) =>
		{
			string strContent = BinToUtf8(w.bytes);
			if (!IsCfgContentFileVaild(strContent))
			{
				kFailed(d, VersionCfgInitState.VCIS_VersionCheckError);
				return;
			}
			mkRemoteVersionCfg = new ClientInfoCfg("RemoteVersionCfg", null);
			mkRemoteVersionCfg.InitFromString(strContent);
			string strRemote = mkRemoteVersionCfg.ClientVersion;
			ClientNeedUpdate = strRemote.Length > 0 && strRemote != ClientVersion.GetMainVersionStr();
			kSuccess(d);
		}, (w, d) => kFailed(d, VersionCfgInitState.VCIS_DownloadError), kArgs);
	}

	/// <summary>
	/// Reads the server's resource version list, which GetDifferentFiles compares with the local
	/// one.
	/// </summary>
	public void DownloadResVersionFile(string strUrl, delVersionFileDownloaded kSuccess, delVersionFileDownloadFailed kFailed, object kArgs)
	{
		StartDownloadFile_SF(strUrl + "/" + SVersionFileName, (w, d) =>
		{
			Dictionary<string, ResourceFileInfo> kRemote = new Dictionary<string, ResourceFileInfo>();
			if (!ParseVersionFile(BinToUtf8(w.bytes), kRemote))
			{
				kFailed(d, VersionCfgInitState.VCIS_VersionCheckError);
				return;
			}
			mkRemoteFileInfo = kRemote;
			kSuccess(d);
		}, (w, d) => kFailed(d, VersionCfgInitState.VCIS_DownloadError), kArgs);
	}

	/// <summary>
	/// &lt;AssetVersion&gt;&lt;File name="resources/x.assetbundle" md5="..." size="123"/&gt;...; false
	/// when the text is not such a list.
	/// </summary>
	public static bool ParseVersionFile(string strContent, Dictionary<string, ResourceFileInfo> kInfos)
	{
		XmlDocument kDoc = new XmlDocument();
		kDoc.XmlResolver = null;
		try
		{
			kDoc.LoadXml(strContent);
		}
		catch (XmlException)
		{
			return false;
		}
		foreach (XmlNode kNode in kDoc.DocumentElement.ChildNodes)
		{
			XmlElement kFile = kNode as XmlElement;
			if (kFile == null)
			{
				continue;
			}
			ResourceFileInfo kInfo = new ResourceFileInfo();
			kInfo.mstrFileName = kFile.GetAttribute("name");
			kInfo.mstrMD5 = kFile.GetAttribute("md5");
			long.TryParse(kFile.GetAttribute("size"), out kInfo.mlSize);
			kInfos[kInfo.mstrFileName] = kInfo;
		}
		return true;
	}

	public void UpdateLocalVersionFile()
	{
		XmlDocument kDoc = new XmlDocument();
		kDoc.AppendChild(kDoc.CreateXmlDeclaration("1.0", "utf-8", null));
		XmlElement kRoot = kDoc.CreateElement("AssetVersion");
		kDoc.AppendChild(kRoot);
		foreach (ResourceFileInfo kInfo in LocalFileInfo.Values)
		{
			XmlElement kFile = kDoc.CreateElement("File");
			kFile.SetAttribute("name", kInfo.mstrFileName);
			kFile.SetAttribute("md5", kInfo.mstrMD5);
			kFile.SetAttribute("size", kInfo.mlSize.ToString());
			kRoot.AppendChild(kFile);
		}
		string strPath = GetDataPath() + AssetDependencyManager.GetPackageDir() + SVersionFileName;
		Directory.CreateDirectory(Path.GetDirectoryName(strPath));
		kDoc.Save(strPath);
	}

	public ResourceFileInfo GetLocalInfo(string strFileName)
	{
		ResourceFileInfo kInfo = null;
		LocalFileInfo.TryGetValue(strFileName, out kInfo);
		return kInfo;
	}

	/// <summary>
	/// The server's files that are missing here or have another MD5.
	/// </summary>
	public List<ResourceFileInfo> GetDifferentFiles()
	{
		List<ResourceFileInfo> kDiff = new List<ResourceFileInfo>();
		foreach (ResourceFileInfo kRemote in mkRemoteFileInfo.Values)
		{
			ResourceFileInfo kLocal = GetLocalInfo(kRemote.mstrFileName);
			if (kLocal == null || kLocal.mstrMD5 != kRemote.mstrMD5)
			{
				kDiff.Add(kRemote);
			}
		}
		return kDiff;
	}

	public void ClearDownloadInfos()
	{
		DownloadFailedList.Clear();
		DownloadedLenght = 0;
		AllFileLenght = 0;
		DownloadBytesPersecond = 0;
	}

	/// <summary>
	/// Fetches each file from the resource server into the package folder, one after another; the
	/// ones that fail are in DownloadFailedList when kAllCallback is called.
	/// </summary>
	public void DownLoadNewVersionFiles(TnAssetLoader.AllLoadedCallback kAllCallback, List<ResourceFileInfo> kFiles)
	{
		StartCoroutine(DoDownloadFiles(kAllCallback, new List<ResourceFileInfo>(kFiles)));
	}

	IEnumerator DoDownloadFiles(TnAssetLoader.AllLoadedCallback kAllCallback, List<ResourceFileInfo> kFiles)
	{
		IsNewFileDownloading = true;
		DownloadFailedList.Clear();
		DownloadedLenght = 0;
		AllFileLenght = GetFilesByteCount(kFiles);
		float fStart = Time.realtimeSinceStartup;
		foreach (ResourceFileInfo kInfo in kFiles)
		{
			WWW kWWW = new WWW(GetHttpPath(kInfo.mstrFileName).Replace(" ", "%20"));
			yield return kWWW;
			if (kWWW.error != null)
			{
				DownloadFailedList.Add(kInfo);
				continue;
			}
			string strLocal = GetLocalPathNoPrefix(AssetDependencyManager.GetPackagePath(kInfo.mstrFileName));
			Directory.CreateDirectory(Path.GetDirectoryName(strLocal));
			File.WriteAllBytes(strLocal, kWWW.bytes);
			ResourceFileInfo kLocal = GetLocalInfo(kInfo.mstrFileName);
			if (kLocal == null)
			{
				kLocal = new ResourceFileInfo();
				LocalFileInfo.Add(kInfo.mstrFileName, kLocal);
			}
			kInfo.CloneTo(kLocal);
			DownloadedLenght += kInfo.mlSize;
			float fTime = Time.realtimeSinceStartup - fStart;
			DownloadBytesPersecond = fTime > 0 ? DownloadedLenght / fTime : 0;
		}
		IsNewFileDownloading = false;
		UpdateLocalVersionFile();
		if (kAllCallback != null)
		{
			kAllCallback(null, null);
		}
	}
	#endregion

	#region unzip
	/// <summary>
	/// Extracts every entry of the zip data under strDstDir, except those named in kExclude; the
	/// names written are added to kFiles.
	/// </summary>
	public static void UnZip(byte[] kZipData, string strDstDir, List<string> kExclude, List<string> kFiles)
	{
		using (ZipFile kZip = new ZipFile(new MemoryStream(kZipData)))
		{
			ExtractAll(kZip, strDstDir, kExclude, kFiles, null);
		}
	}

	static void ExtractAll(ZipFile kZip, string strDstDir, List<string> kExclude, List<string> kFiles, delFileUnziped kOnFile)
	{
		string strFullDst = Path.GetFullPath(strDstDir + "/");
		foreach (ZipEntry kEntry in kZip)
		{
			if (!kEntry.IsFile || (kExclude != null && kExclude.Contains(kEntry.Name)))
			{
				continue;
			}
			string strPath = Path.GetFullPath(Path.Combine(strFullDst, kEntry.Name));
			if (!strPath.StartsWith(strFullDst, StringComparison.Ordinal))
			{
				continue;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(strPath));
			using (Stream kIn = kZip.GetInputStream(kEntry))
			using (FileStream kOut = File.Create(strPath))
			{
				kIn.CopyTo(kOut);
			}
			if (kFiles != null)
			{
				kFiles.Add(kEntry.Name);
			}
			if (kOnFile != null)
			{
				kOnFile(kEntry.Name);
			}
		}
	}

	/// <summary>
	/// Extracts the zip file (the installed package) under strDstDir on a thread of its own,
	/// calling kOnFile for each file and kOnAll at the end.
	/// </summary>
	public Thread CreateUnzipThread(string strZipFile, string strDstDir, List<string> kFiles, List<string> kExclude, delFileUnziped kOnFile, delAllUnziped kOnAll)
	{
		Thread kThread = new Thread(() =>
		{
			try
			{
				using (ZipFile kZip = new ZipFile(strZipFile))
				{
					ExtractAll(kZip, strDstDir, kExclude, kFiles, kOnFile);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("unzip " + strZipFile + " failed: " + e.Message);
			}
			if (kOnAll != null)
			{
				kOnAll();
			}
		});
		kThread.IsBackground = true;
		kThread.Start();
		return kThread;
	}

	public GamePackage.package.GPMultithreadExtractor CreateUnzipProcesser_7zMulti(string strPackageFile, List<string> kFiles)
	{
		return new GamePackage.package.GPMultithreadExtractor(strPackageFile, kFiles);
	}
	#endregion
}
