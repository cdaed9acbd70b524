/*
 * Drives game start-up as a parent state whose child states run in sequence. The sequence fetches
 * a client version config from one of several servers, then the resource version config. When the
 * stored last-init version differs from the running one, it unpacks the bundled package into the
 * data path. It then downloads changed resource files, loads databases, loads a scene and four
 * preview actors, and logs in through a platform SDK and the portal client. Asynchronous callbacks
 * advance the machine by calling mMachine.React, while update hooks poll flags such as
 * mIsUpdateCompleted, mAllActorLoaded and mEnterPortal that those callbacks set. Unpacking is
 * steered by mkDecompressUpdateFunc, a per-frame step that the callbacks swap.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using ly.ui;
using Quabeto;
using fsm;


namespace ly
{
    /// <summary>
    /// Parent state for the start-up sequence; the child states built in Init do the work, and this
    /// class holds the callbacks and fields they share.
    /// </summary>
    public class GameInitState : Machine.State
    {
        public enum UnzipState
        {
            US_None,
            US_GPFromApk,
            US_GP,
        }

        /// <summary>
        /// Signature of a routine that starts one version-config download from a URL and its index
        /// in AssetManager.SVersionFileAddrs. Passing it to BeginDownloadVersionCfg and
        /// OnVersionCfgDownloadFailed lets the client config and the resource config share one
        /// server failover loop.
        /// </summary>
        private delegate void delRecursiveDownloadVersionFile(string strHttpUrl, int iIdx);
        /// <summary>
        /// Index of the server tried first, chosen at random in BeginDownloadVersionCfg; failover
        /// stops once the walk wraps back to this index.
        /// </summary>
        private int miVersionCfgStartIdx = 0;
        private const string SDownloadClientUpdateCfgTip = "正在检测更新配置";
        /// <summary>
        /// Shown in a dialog whose confirm button calls DownloadClientUpdateCfg again, so a failed
        /// client update config fetch is retried each time the user confirms.
        /// </summary>
        private const string SDownloadClientUpdateCfgFailed = "更新失败，请确认已连接上网络后重试!";

        /// <summary>
        /// Set to true by AllCoreLoaded, or directly in StateEnter_AssetUpdating when offline
        /// without a package. StateUpdate_AssetUpdating polls it every frame to fire
        /// EEvent_AlreadyNewVersion. StateEnter_CheckingVersion resets it so each pass starts
        /// incomplete.
        /// </summary>
        private bool mIsUpdateCompleted = false;

        /// <summary>
        /// Assets loaded after the resource download finishes. Their bundles are moved out of the
        /// loader cache into mkCoreBundle by AllCoreLoaded, and they are unloaded by
        /// AllFileDownloaded before the next reload.
        /// </summary>
        private string[] mstrCoreAsset = { "Resources/Others/ShaderListPreload.prefab" };
        private Dictionary<string, AssetBundle> mkCoreBundle = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Created on the first successful download in DownloadClientUpdateCfg_Success and reused
        /// afterwards, being re-initialised from each new download.
        /// </summary>
        private ClientUpdateCfg mkClientUpdateCfg = null;

        /// <summary>
        /// Entry names filled in by the package extractor. Its Count is the total that OnFileWrited
        /// compares against, and EndDecompressGP passes the list on to ReloadLocalVersionFile as
        /// the set of files whose version records are refreshed.
        /// </summary>
        private List<string> mkAllUnZipFiles = new List<string>();
        /// <summary>
        /// Files finished in the current unpack phase. It is reset to zero at the start of each
        /// phase, so the same counter serves both the tmp unzip and the package extraction.
        /// </summary>
        private uint muiUnzipedFileCount = 0;
        /// <summary>
        /// False while files are unzipped into the tmp folder and true once that finishes.
        /// UpdateDecompressGP uses it to choose which progress formula applies.
        /// </summary>
        private bool mbIsGPUnziped = false;
        private delegate void UpdateFunc();
        /// <summary>
        /// Step run once per frame by StateUpdate_WaitForDecompressFiles. Callbacks swap it in
        /// order: UpdateDecompressGP, then BeginUnzipGP, then UpdateDecompressGP again, then
        /// EndDecompressGP, then null. The heavier work therefore runs inside the state update
        /// rather than inside the callback that signalled it.
        /// </summary>
        private UpdateFunc mkDecompressUpdateFunc = null;
        private Thread mkDecompressThread = null;
        private GamePackage.package.GPMultithreadExtractor mkGPMultithreadExtractor = null;
        /// <summary>
        /// Share of the loading bar given to the first unpack phase; the second phase adds its own
        /// fraction on top of this value.
        /// </summary>
        private readonly float SUnzipGPProgressCount = 0.4f;

        /// <summary>
        /// Both constructors register the state under EState_GameInit, and both call Init so the
        /// child states exist before the machine can enter this state.
        /// </summary>
        public GameInitState(fsm.Machine machine) : base((uint)EFsmStateDef.EState_GameInit, machine)
        {
            Init();
        }

        public GameInitState(fsm.Machine machine, fsm.Machine.State owner)
            : base((uint)EFsmStateDef.EState_GameInit, machine, owner)
        {
            Init();
        }

        /// <summary>
        /// Builds eleven child states as locals; they stay reachable only through the machine, via
        /// the transitions added below and the SetChild call at the end.
        /// </summary>
        private void Init()
        {
            Machine.State sm_update_client_version = new Machine.State((uint)EFsmStateDef.EState_GameInit_Begin, mMachine, this);
            Machine.State sm_download = new Machine.State((uint)EFsmStateDef.EState_GameInit_DownloadClient, mMachine, this);
            Machine.State sm_decompress_waitfor = new Machine.State((uint)EFsmStateDef.EState_GameInit_DownloadRes_Wait, mMachine, this);
            Machine.State sm_resource_version_received = new Machine.State((uint)EFsmStateDef.EState_GameInit_Begin, mMachine, this);
            Machine.State sm_download_res = new Machine.State((uint)EFsmStateDef.EState_GameInit_DownloadRes_Start, mMachine, this);
            Machine.State sm_kickOff = new Machine.State((uint)EFsmStateDef.EState_GameInit_ReturnToSelectRole, mMachine, this);
            Machine.State sm_databaseLoading = new Machine.State((uint)EFsmStateDef.EState_Init_DBLoading_Start, mMachine, this);
            Machine.State sm_tentativeLoading = new Machine.State((uint)EFsmStateDef.EState_Init_TentativeLoading_Start, mMachine, this);
            Machine.State sm_login = new Machine.State((uint)EFsmStateDef.EState_GameInit_LoginPlatform, mMachine, this);
            Machine.State sm_change_role = new Machine.State((uint)EFsmStateDef.EState_GameInit_ChangeRole, mMachine, this);
            Machine.State sm_success = new Machine.State((uint)EFsmStateDef.EState_GameInit_Success, mMachine, this);

            // Each child runs only the hooks set here; a child without an update hook waits for a
            // callback to call mMachine.React.
            sm_update_client_version.SetEnterFunction(StateEnter_CheckingVersion);
            sm_download.SetEnterFunction(StateEnter_CheckLocalPackage);

            sm_decompress_waitfor.SetEnterFunction(StateEnter_WaitForDecompressFiles);
            sm_decompress_waitfor.SetUpdateFunction(StateUpdate_WaitForDecompressFiles);
            sm_decompress_waitfor.SetExitFunction(StateExit_WaitForDecompressFiles);

            sm_resource_version_received.SetEnterFunction(StateEnter_WatiFotDownload);
            sm_download_res.SetEnterFunction(StateEnter_AssetUpdating);
            sm_download_res.SetUpdateFunction(StateUpdate_AssetUpdating);
            sm_download_res.SetExitFunction(StateExit_AssetUpdating);

            sm_kickOff.SetEnterFunction(StateEnter_UpdateClient);
            sm_kickOff.SetUpdateFunction(StateUpdate_UpdateClient);
            sm_databaseLoading.SetEnterFunction(StateEnter_LoadingDB);
            sm_databaseLoading.SetUpdateFunction(StateUpdate_LoadingDB);
            sm_tentativeLoading.SetEnterFunction(StateEnter_LoadingLevel);
            sm_tentativeLoading.SetUpdateFunction(StateUpdate_LoadingLevel);

            sm_login.SetEnterFunction(StateEnter_LoginPlatform);
            sm_login.SetUpdateFunction(StateUpdate_LoginPlatform);

            sm_change_role.SetEnterFunction(StateEnter_ChangeRole);
            sm_change_role.SetUpdateFunction(StateUpdate_ChangeRole);

            // The client-version check ends in one of three ways: no package in use skips straight
            // to database loading, a version that is fine goes on to the resource check, and a
            // forced client update goes to the update prompt state.
            sm_update_client_version.AddTransition((uint)EFsmEventBase.EEvent_AlreadyNewVersion, sm_databaseLoading);
            sm_update_client_version.AddTransition((uint)EFsmEventBase.EEvent_ClientVersionOK, sm_download);
            sm_update_client_version.AddTransition((uint)EFsmEventBase.EEvent_ClientNeedUpdate, sm_kickOff);

            // 检查版本信息
            sm_download.AddTransition((uint)EFsmEventBase.EEvent_DataReceive, sm_resource_version_received);
            // Raised by OnResVersionCfgDownloaded when the stored last-init version differs from
            // the running main version, which sends the flow through the unpack wait state first.
            sm_download.AddTransition((uint)EFsmEventBase.EEvent_NeedDecompress, sm_decompress_waitfor);
            // 等待解压
            sm_decompress_waitfor.AddTransition((uint)EFsmEventBase.EEvent_DataReceive, sm_resource_version_received);

            // 版本信息加载Ok
            sm_resource_version_received.AddTransition((uint)EFsmEventBase.EEvent_HasNewVersion, sm_download_res);
            // AllCoreLoaded fires this event. When StateEnter_WatiFotDownload finds nothing to
            // download, it jumps straight to database loading without entering the download state.
            sm_resource_version_received.AddTransition((uint)EFsmEventBase.EEvent_AlreadyNewVersion, sm_databaseLoading);

            // Fired by StateUpdate_AssetUpdating once mIsUpdateCompleted is true.
            sm_download_res.AddTransition((uint)EFsmEventBase.EEvent_AlreadyNewVersion, sm_databaseLoading);
            sm_download_res.AddTransition((uint)EFsmEventBase.EEvent_ClientNeedUpdate, sm_kickOff);

            // The order from here on is fixed: databases, then scene and actor preload, then
            // platform login, then success.
            sm_databaseLoading.AddTransition((uint)EFsmEventBase.EEvent_TentativeLoading_Prepare, sm_tentativeLoading);

            sm_tentativeLoading.AddTransition((uint)EFsmEventBase.EEvent_ArchiveData_OK, sm_login);

            sm_login.AddTransition((uint)EFsmEventBase.EEvent_NeedLogin, sm_success);

            // EEvent_ReturnToSelectRole routes the listed children back to the version check, so a
            // return to role selection reruns the whole sequence. Enter fires this event on every
            // entry.
            sm_databaseLoading.AddTransition((uint)EFsmEventBase.EEvent_ReturnToSelectRole, sm_update_client_version);

            sm_download_res.AddTransition((uint)EFsmEventBase.EEvent_ReturnToSelectRole, sm_update_client_version);

            sm_success.AddTransition((uint)EFsmEventBase.EEvent_ReturnToSelectRole, sm_update_client_version);

            sm_tentativeLoading.AddTransition((uint)EFsmEventBase.EEvent_ReturnToSelectRole, sm_update_client_version);

            sm_login.AddTransition((uint)EFsmEventBase.EEvent_ReturnToSelectRole, sm_update_client_version);

            sm_resource_version_received.AddTransition((uint)EFsmEventBase.EEvent_ReturnToSelectRole, sm_update_client_version);

            // The version-check state is the first child; the platform-specific component is then
            // added to the core object once for each construction.
            SetChild(sm_update_client_version);
            if (Game.GetInstance().Platform == Game.EPlatform.EP_PP)
            {
                Game.GetInstance().MainInterface.CoreObject.AddComponent<PPMain>();
            }
            else if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
            {
                Game.GetInstance().MainInterface.CoreObject.AddComponent<IOSMain>();
            }
        }

        /// <summary>
        /// Calls base.Enter first, subscribes the portal reply handlers, and then fires
        /// EEvent_ReturnToSelectRole to restart from the version check. Outside editor mode it
        /// reloads the "start" level unless that is already the loaded level; the name is
        /// lowercased before comparing.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY, OnLoginPortalCB);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, OnServerListReply);

            this.mMachine.React((uint)EFsmEventBase.EEvent_ReturnToSelectRole);

            if( Game.GetInstance().IsEditorMode() == false && Application.loadedLevelName.ToLower() != "start" )
            {
                Application.LoadLevel("start");
            }
        }

        /// <summary>
        /// Runs base.Exit and the game's post-init hook, then removes the same two handlers that
        /// Enter subscribed, so repeated entries do not stack duplicate subscriptions.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            Game.GetInstance().InitBehindGameInitExited();

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY, OnLoginPortalCB);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, OnServerListReply);
        }

        #region 状态机配置

        /// <summary>
        /// Clears any existing UI and marks the update as incomplete. In package mode it starts the
        /// client version config download, whose callbacks fire the next event. Without a package
        /// it fires EEvent_AlreadyNewVersion at once, which goes straight to database loading.
        /// </summary>
        private void StateEnter_CheckingVersion(Machine.State s)
        {
            Game kGame = Game.GetInstance();
            UIManager kUIMgr = UIManager.GetInstance();
            if (kUIMgr.UIMain != null)
            {
                kUIMgr.ClearUI();
            }
            mIsUpdateCompleted = false;
            if (kGame.IsUsePackage())
            {
                DownloadClientVersionInfo();
            }
            else
            {
                mMachine.React((uint)EFsmEventBase.EEvent_AlreadyNewVersion);
            }
        }

        /// <summary>
        /// Callback for the forced-update dialog; it opens the ClientUrl taken from the remote
        /// version config.
        /// </summary>
        private void OnClickClientUpdate(object param)
        {
            string url = AssetManager.GetInstance().mkRemoteVersionCfg.ClientUrl;
            Application.OpenURL(url);
        }

        /// <summary>
        /// Static, so it survives re-entering this state. Only the first pass in the process uses
        /// package ID 1 and asks the user before downloading; later passes use SDowloadPackageID
        /// and start without a prompt.
        /// </summary>
        static public bool SIsFirst = true;

        /// <summary>
        /// Confirm handler of the download-size dialog, also called directly on later passes;
        /// EEvent_HasNewVersion moves to the download state.
        /// </summary>
        private void OnUpdateOK(object kObj)
        {
            mMachine.React((uint)EFsmEventBase.EEvent_HasNewVersion);
        }

        private void OnUpdateCancle(object kObj)
        {
            Application.Quit();
        }

        /// <summary>
        /// Starts the resource version config download; OnResVersionCfgDownloaded then chooses
        /// between EEvent_DataReceive and EEvent_NeedDecompress.
        /// </summary>
        private void StateEnter_CheckLocalPackage(Machine.State s)
        {
            DownloadResVersionInfo();
        }

        /// <summary>
        /// Sets up the first unpack phase, and only when UIMain exists. Without UIMain no thread is
        /// started and the step stays as it was, so the update hook has nothing new to drive.
        /// </summary>
        private void StateEnter_WaitForDecompressFiles(Machine.State s)
        {
            UIManager kUIMgr = UIManager.GetInstance();
            UIMain kUIMain = kUIMgr.UIMain;

            if (kUIMain != null)
            {
                if (kUIMain != null)
                {
                    kUIMain.ShowLoadingBK(true);
                    kUIMain.SetLoadingTip("首次资源解压中，不会消耗您任何流量哦");

                }
                AssetManager kAM = AssetManager.GetInstance();
                if (kAM == null)
                {
                    return;
                }
                mbIsGPUnziped = false;
                // Staging folder for the first phase; EndDecompressGP deletes it recursively once
                // extraction ends.
                string strTmp = Application.persistentDataPath + "/tmp";
                List<string> kExcludeFiles = new List<string>();
                kExcludeFiles.Add("assets/package.gp");
                // The progress step is set and the counters are cleared before the thread is
                // created, so the first frame already shows phase-one progress starting from zero.
                mkDecompressUpdateFunc = UpdateDecompressGP;
                muiUnzipedFileCount = 0;
                mkAllUnZipFiles.Clear();
                // Unzips from Application.dataPath into the tmp folder and passes the exclude
                // list. It registers a per-file counter callback and a completion callback that
                // switches the frame step.
                mkDecompressThread = kAM.CreateUnzipThread(Application.dataPath, strTmp, null, kExcludeFiles, OnFileUnzipedToTmp, OnUnzipedGpToTmp);
            }
        }

        /// <summary>
        /// Counts files for the phase-one progress formula in UpdateDecompressGP.
        /// </summary>
        private void OnFileUnzipedToTmp(string strName)
        {
            muiUnzipedFileCount++;
        }

        /// <summary>
        /// Does not start phase two itself. It drops the thread handle, marks phase one done, and
        /// sets BeginUnzipGP as the next frame step so that phase two begins from the state update.
        /// </summary>
        private void OnUnzipedGpToTmp()
        {
            mkDecompressThread = null;
            mbIsGPUnziped = true;
            mkDecompressUpdateFunc = BeginUnzipGP;
        }

        /// <summary>
        /// Runs for one frame only, because it replaces itself with UpdateDecompressGP before
        /// extraction begins. If the tmp package file is missing, it clears the step and fires
        /// EEvent_DataReceive, going on without reloading the version file.
        /// </summary>
        private void BeginUnzipGP()
        {
            AssetManager kAM = AssetManager.GetInstance();
            if (kAM == null)
            {
                Debug.LogError("kAM == null || kUIMain == null");
                return;
            }
            string strGPFile = Application.persistentDataPath + "/tmp/assets/package.gp";
            if (AssetManager.IsFileExist(strGPFile) == true)
            {
                mkAllUnZipFiles.Clear();
                mkGPMultithreadExtractor = null;
                mkDecompressUpdateFunc = UpdateDecompressGP;
                mkGPMultithreadExtractor = kAM.CreateUnzipProcesser_7zMulti(strGPFile, mkAllUnZipFiles);
                // The count is passed as uint, so a non-positive value is raised to 1; a cast of
                // -1 would otherwise wrap to 4294967295 threads.
                int numProcessors = SystemInfo.processorCount;
                if (numProcessors <= 0)
                {
                    numProcessors = 1;
                }
                muiUnzipedFileCount = 0;
                // Counters restart at zero because mkAllUnZipFiles now holds the package entries,
                // and OnFileWrited compares against that new total. Each extracted entry reaches
                // OnFileUnziped.
                mkGPMultithreadExtractor.BeginExtracting((uint)numProcessors, OnFileUnziped, null, AssetManager.GetDataPath());
            }
            else
            {
                mkDecompressUpdateFunc = null;
                mMachine.React((uint)EFsmEventBase.EEvent_DataReceive);
            }

        }

        /// <summary>
        /// Pushes progress into the loading bar each frame; it does nothing when the UI manager or
        /// UIMain is missing.
        /// </summary>
        private void UpdateDecompressGP()
        {
            UIManager kUIMgr = UIManager.GetInstance();
            if (kUIMgr == null)
            {
                return;
            }
            UIMain kUIMain = kUIMgr.UIMain;
            if (kUIMain == null)
            {
                return;
            }

            float fProgress = 0.0f;
            if (mbIsGPUnziped == false)
            {
                // Phase one scales the file count against 850 and the 0.4 share. For example, 425
                // counted files give 425 / 850 * 0.4 = 0.2. The division is done in float because
                // 850.0f is a float.
                fProgress = muiUnzipedFileCount / 850.0f * SUnzipGPProgressCount;
            }
            else
            {
                fProgress = SUnzipGPProgressCount;
                if (mkAllUnZipFiles.Count > 0)
                {
                    // Phase two adds the finished fraction to 0.4; 50 of 200 entries gives 0.4 +
                    // 50 / 200 = 0.65. An empty entry list leaves the bar at 0.4.
                    fProgress += (float)muiUnzipedFileCount / mkAllUnZipFiles.Count;
                }
            }
            kUIMain.UpdateLoadingBar(fProgress);
        }

        private void EndDecompressGP()
        {

            AssetManager kAM = AssetManager.GetInstance();
            kAM.StartDownloadFile("file://" + AssetManager.GetDataPath() + AssetDependencyManager.GetPackageDir() + "assetversion.xml", ReloadLocalVersionFile, mkAllUnZipFiles);

            DirectoryInfo kTmpDir = new DirectoryInfo(Application.persistentDataPath + "/tmp");

            if (kTmpDir.Exists == true)
            {
                kTmpDir.Delete(true);
            }
            mkDecompressUpdateFunc = null;
            if (mkGPMultithreadExtractor != null)
            {
                mkGPMultithreadExtractor.Release();
            }
        }

        /// <summary>
        /// Builds the destination as base directory + '/' + entry path, with the base read from the
        /// extractor's mkArgs. Entries that resolve outside the base are not written, but they
        /// still go through OnFileWrited so that the finished count can reach the entry total and
        /// completion still fires.
        /// </summary>
        private void OnFileUnziped(GamePackage.package.GPMultithreadExtractor kCaller, GamePackage.package.EntryInfo kEntityInfo, byte[] kBytes)
        {
            string strBaseDir = kCaller.mkArgs as string;
            string dstPath = strBaseDir + '/' + kEntityInfo.mstrPath;

            if (IsPathUnderDir(strBaseDir, dstPath) == false)
            {
                Debug.LogError(string.Format("Skip package entry outside data path [{0}]", kEntityInfo.mstrPath));
                OnFileWrited(null);
                return;
            }

            // The write is queued with OnFileWrited as the request's callback, so counting and
            // completion are tied to the write request rather than to extraction.
            AssetManager.GetInstance().AddWriteRequest(new AssetManager.WriteFileRequest(dstPath, kBytes, OnFileWrited, kEntityInfo));
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, so ".." segments are collapsed before the
        /// prefix test. The trailing '/' on the base makes "/data" fail to match "/data2/x" while
        /// "/data/x" matches. Comparison is ordinal and therefore case-sensitive. Any exception
        /// during resolution, for example from illegal path characters, returns false.
        /// </summary>
        private static bool IsPathUnderDir(string strBaseDir, string strPath)
        {
            try
            {
                string strFullBase = Path.GetFullPath(strBaseDir + '/');
                string strFullPath = Path.GetFullPath(strPath);
                return strFullPath.StartsWith(strFullBase, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts one finished entry. With 200 entries, the 200th call triggers OnAllFilesUnziped.
        /// </summary>
        private void OnFileWrited(AssetManager.WriteFileRequest kCaller)
        {
            muiUnzipedFileCount++;
            if (muiUnzipedFileCount >= mkAllUnZipFiles.Count)
            {
                OnAllFilesUnziped();
            }
        }

        /// <summary>
        /// Sets EndDecompressGP as the next frame step so that cleanup and the version reload run
        /// from the state update.
        /// </summary>
        private void OnAllFilesUnziped()
        {
            mkDecompressThread = null;
            mkDecompressUpdateFunc = EndDecompressGP;

        }

        /// <summary>
        /// Download callback for a zip of resources. On a download error it still fires
        /// EEvent_DataReceive so the flow continues. Otherwise it unzips the bytes into the data
        /// path, collects the names, and reloads the local version file with them.
        /// </summary>
        private void OnZipDownloaded(WWW kWWW, object kData)
        {
            if (kWWW.error != null)
            {
                mMachine.React((uint)EFsmEventBase.EEvent_DataReceive);
                return;
            }

            AssetManager kAM = AssetManager.GetInstance();
            if (kAM == null)
            {
                return;
            }

            List<string> kFiles = new List<string>();
            AssetManager.UnZip(kWWW.bytes, AssetManager.GetDataPath(), null, kFiles);

            kAM.StartDownloadFile("file://" + AssetManager.GetDataPath() + AssetDependencyManager.GetPackageDir() + "assetversion.xml", ReloadLocalVersionFile, kFiles);

        }

        /// <summary>
        /// Parses the fetched version file into a name-to-info map and copies the record of each
        /// listed file into the local version data. It then saves the local version file, resets
        /// the bundle manager, and records the running main version as LastGameInitVersion. On a
        /// read error it only shows a loading tip and fires no event, so the machine stays in the
        /// current state.
        /// </summary>
        private void ReloadLocalVersionFile(WWW kWWW, object kData)
        {
            if (kWWW.error == null)
            {
                AssetManager kAM = AssetManager.GetInstance();


                if (kAM != null)
                {
                    List<string> kFileExists = kData as List<string>;
                    Dictionary<string, ResourceFileInfo> kAllFileInfos = new Dictionary<string, ResourceFileInfo>();
                    AssetManager.ParseVersionFile(AssetManager.BinToUtf8(kWWW.bytes), kAllFileInfos);
                    foreach (string s in kFileExists)
                    {
                        string fileName = s;
                        // Drops the first 8 characters to form the version-file key, so a
                        // 20-character name keeps its last 12. Every listed name must be at least
                        // 8 characters long, or Substring throws.
                        fileName = fileName.Substring(8, fileName.Length - 8);

                        ResourceFileInfo kRemote = null;
                        if (kAllFileInfos.TryGetValue(fileName, out kRemote))
                        {
                            ResourceFileInfo kLocal = kAM.GetLocalInfo(fileName);
                            if (kLocal != null)
                            {
                                // An existing local record is updated in place; otherwise the
                                // parsed remote object itself is added, keyed by its own
                                // mstrFileName.
                                kRemote.CloneTo(kLocal);
                            }
                            else
                            {
                                kAM.LocalFileInfo.Add(kRemote.mstrFileName, kRemote);
                            }
                        }
                    }
                    kAM.UpdateLocalVersionFile();
                    {
                        BundleFilesManager kBFM = BundleFilesManager.GetInstance();
                        kBFM.ResetLocalInfos();
                        kBFM.UpdateAllBundleVersionInfo();
                        // Storing the running main version here is what lets
                        // OnResVersionCfgDownloaded skip unpacking on later starts with the same
                        // version.
                        kBFM.LastGameInitVersion = ClientVersion.GetMainVersionStr();
                    }


                }
                // This event fires even when AssetManager is missing, moving the flow to the
                // resource-version-received state.
                mMachine.React((uint)EFsmEventBase.EEvent_DataReceive);
            }
            else
            {
                UIManager.GetInstance().UIMain.SetLoadingTip(string.Format("重新加载本地文件信息失败：错误([{0}])", kWWW.error));
            }
        }

        /// <summary>
        /// Runs whichever unpack step the callbacks last installed; a null step means the state
        /// idles until an event arrives.
        /// </summary>
        private void StateUpdate_WaitForDecompressFiles(Machine.State s)
        {
            if (mkDecompressUpdateFunc != null)
            {
                mkDecompressUpdateFunc();
            }
        }

        private void StateExit_WaitForDecompressFiles(Machine.State s)
        {
        }

        /// <summary>
        /// Static, so the static DownloadWaitList can read it. It is filled with differing files in
        /// StateEnter_WatiFotDownload and replaced by the failed files in OnRedownloadClick.
        /// </summary>
        public static List<ResourceFileInfo> mkWaitForDownloadFiles = new List<ResourceFileInfo>();

        /// <summary>
        /// Package ID checked on passes after the first; the first pass always uses 1.
        /// </summary>
        static public uint SDowloadPackageID = 1u;

        /// <summary>
        /// If the bundle files for the package are already current, or the diff list comes out
        /// empty, it goes straight to AllFileDownloaded. Otherwise the first pass asks the user
        /// with the total byte size, and later passes call OnUpdateOK at once. SIsFirst is cleared
        /// on both the early-return path and the normal path.
        /// </summary>
        private void StateEnter_WatiFotDownload(Machine.State s)
        {
            BundleFilesManager kBFM = BundleFilesManager.GetInstance();
            uint uiPackageID = SIsFirst ? 1u : SDowloadPackageID;
            if (kBFM.IsBundleFilesNewVersion(uiPackageID))
            {
                AllFileDownloaded(null, null);
                SIsFirst = false;
                return;
            }

            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            mkWaitForDownloadFiles.Clear();
            // The diff list is built from the package ID and the asset manager's own set of
            // differing files, and is written into the static wait list that was just cleared.
            kBFM.GetDiffFileList(uiPackageID, mkWaitForDownloadFiles, kAM.GetDifferentFiles());
            if (mkWaitForDownloadFiles.Count == 0)
            {
                AllFileDownloaded(null, null);
            }
            else
            {
                long length = AssetManager.GetFilesByteCount(mkWaitForDownloadFiles);

                if (SIsFirst)
                {
                    UIManager.GetInstance().ShowNoticeDlg(OnUpdateOK, AssetManager.GetUpdateMsg(length), null);
                }
                else
                {
                    OnUpdateOK(null);
                }

            }
            SIsFirst = false;
        }

        /// <summary>
        /// In offline mode it skips downloading: with a package it still reloads the core assets,
        /// and without one it only sets the completion flag. Either way StateUpdate_AssetUpdating
        /// then fires EEvent_AlreadyNewVersion. In online mode it clears previous download info,
        /// then fetches the core dependency list on the Windows web player or the wait list
        /// elsewhere.
        /// </summary>
        private void StateEnter_AssetUpdating(Machine.State s)
        {
            if (Game.GetInstance().IsNetMode() == false)
            {
                if (Game.GetInstance().IsUsePackage())
                {
                    AllFileDownloaded(null, null);
                }
                else
                {
                    mIsUpdateCompleted = true;
                }
                return;
            }

            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            kAM.ClearDownloadInfos();
            if (Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                List<string> kAssetList = GetCoreAssetList();
                kAM.DownloadAssetList(kAssetList, null, AllFileDownloaded);
            }
            else
            {
                DownloadWaitList(AllFileDownloaded);
            }
        }

        /// <summary>
        /// Time of the last progress refresh, used to limit ShowDownloadInfo to about one update
        /// per second.
        /// </summary>
        static private float SLastUpdateTime = 0;

        /// <summary>
        /// Static, so it can be restarted from the static retry handler. The completion lambda
        /// ignores its two arguments and only forwards the captured cb_all to OnWaitlistDonloaded.
        /// </summary>
        static public void DownloadWaitList(TnAssetLoader.AllLoadedCallback cb_all)
        {
            UIManager kUIMgr = UIManager.GetInstance();
            if (kUIMgr.UIMain != null)
            {
                kUIMgr.UIMain.ShowLoadingBK(true);
            }

            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            kAM.DownLoadNewVersionFiles((x, y) =>
            {
                OnWaitlistDonloaded(cb_all);
            }, mkWaitForDownloadFiles);
        }

        /// <summary>
        /// Any failed file turns into a retry dialog, and cb_all is handed to the dialog as its
        /// third argument. With no failures, cb_all is called with null arguments if it is set.
        /// </summary>
        static private void OnWaitlistDonloaded(TnAssetLoader.AllLoadedCallback cb_all)
        {
            UIManager kUIMgr = UIManager.GetInstance();
            List<ResourceFileInfo> kFailedFiles = AssetManager.GetInstance().DownloadFailedList;
            if (kFailedFiles.Count > 0)
            {
                kUIMgr.ShowNoticeDlg(OnRedownloadClick, kFailedFiles.Count + "个文件在下载过程中出错，请重新下载", cb_all);
            }
            else
            {
                if (cb_all != null)
                {
                    cb_all(null, null);
                }
            }
        }

        /// <summary>
        /// Casts its argument back to the completion callback, replaces the wait list with just the
        /// failed files, and downloads again; each retry therefore only fetches what failed last
        /// time.
        /// </summary>
        static private void OnRedownloadClick(object kArgs)
        {
            List<ResourceFileInfo> kFailedFiles = AssetManager.GetInstance().DownloadFailedList;
            mkWaitForDownloadFiles.Clear();
            mkWaitForDownloadFiles.AddRange(kFailedFiles);

            DownloadWaitList(kArgs as TnAssetLoader.AllLoadedCallback);
        }

        /// <summary>
        /// Entering the forced-update state shows the changelog; the update hook then adds the
        /// version notice window.
        /// </summary>
        private void StateEnter_UpdateClient(Machine.State s)
        {
            ChangelogManager.GetInstance().ShowChangelogWindow();
        }

        /// <summary>
        /// Once the version database is loaded, the notice window is fetched or created every
        /// frame. It is shown only when hidden, so Show is not called again while it is already
        /// open.
        /// </summary>
        private void StateUpdate_UpdateClient(Machine.State s)
        {
            DBVersion kDB = DBManager.GetInstance().GetDB<DBVersion>();
            bool bLoaded = kDB.IsLoaded;
            if (bLoaded == true)
            {
                UIBaseWindow kWindow = UIManager.GetInstance().GetWindow("UIVersionNoticeWindow");
                if (kWindow == null)
                {
                    kWindow = UIManager.GetInstance().CreateWindow("UIVersionNoticeWindow");
                }
                if (kWindow != null && kWindow.IsShow == false)
                {
                    kWindow.Show();
                }
            }
        }

        /// <summary>
        /// Appends each item of src that dst does not already hold, keeping first-seen order. For
        /// example, dst [a, b] merged with src [b, c, c] gives [a, b, c]. Contains is a linear
        /// scan, so the cost grows with both list sizes.
        /// </summary>
        private void MergeAssetList(List<string> dst, List<string> src)
        {
            int i = 0;
            for (i = 0; i < src.Count; i++)
            {
                string asset = src[i];
                if (dst.Contains(asset) == false)
                {
                    dst.Add(asset);
                }
            }
        }

        /// <summary>
        /// Builds the union of the dependency lists of the fixed scene and actor paths below. The
        /// temporary list is cleared before each lookup so that one item's dependencies do not leak
        /// into the next. The result has no duplicates because MergeAssetList filters them.
        /// </summary>
        public List<string> GetCoreAssetList()
        {
            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            List<string> dstAssetList = new List<string>();
            List<string> tmpAssetList = new List<string>();
            int i;

            string[] items = {
                "maps/SC_Candidates03/SC_Candidates03.unity", 
                "maps/SC_YDNdowntown/SC_YDNdowntown.unity",
                "base/actors/SC_Man_knight01/Pre_knight.prefab",
                "base/actors/SC_Man_knight01/Pre_knight01.prefab",
                "base/actors/SC_Man_knight01/Pre_knight02.prefab",
                "base/actors/SC_Man_knight01/Pre_knight03.prefab",
                "base/actors/SC_Man_knight01/Pre_knight04.prefab",
                "base/actors/SC_Man_knight01/Pre_knight07.prefab",
                "base/actors/SC_Man_knight01/Pre_Sword.prefab",
                "base/actors/SC_Man_knight01/Pre_Sword1.prefab",
                "base/actors/SC_Man_knight01/Pre_Sword2.prefab",
                "base/actors/SC_Man_knight01/Pre_Sword3.prefab",
                "base/actors/SC_Man_knight01/Pre_Sword4.prefab",
                "base/actors/SC_Man_knight01/Pre_Sword7.prefab",
                "base/actors/Warrior/Pre_Warrior.prefab",
                "base/actors/Warrior/Pre_Warrior_01.prefab",
                "base/actors/Warrior/Pre_Warrior_02.prefab",
                "base/actors/Warrior/Pre_Warrior_03.prefab",
                "base/actors/Warrior/Pre_Warrior_04.prefab",
                "base/actors/Warrior/Pre_Warrior_07.prefab",
                "base/actors/Warrior/SC_Axe.prefab",
                "base/actors/Warrior/SC_Axe_01.prefab",
                "base/actors/Warrior/SC_Axe_02.prefab",
                "base/actors/Warrior/SC_Axe_03.prefab",
                "base/actors/Warrior/SC_Axe_04.prefab",
                "base/actors/Warrior/SC_Axe_07.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Mage.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Mage01.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Mage02.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Mage03.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Mage04.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Mage07.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Wand.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Wand01.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Wand02.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Wand03.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Wand04.prefab",
                "base/actors/SC_Woman_Mage01/Pre_Wand07.prefab",
                "base/actors/SC_Woman_archer01/Pre_archer.prefab",
                "base/actors/SC_Woman_archer01/Pre_archer01.prefab",
                "base/actors/SC_Woman_archer01/Pre_archer02.prefab",
                "base/actors/SC_Woman_archer01/Pre_archer03.prefab",
                "base/actors/SC_Woman_archer01/Pre_archer04.prefab",
                "base/actors/SC_Woman_archer01/Pre_archer07.prefab"
            };


            for (i = 0;
                i < items.Length;
                i++)
            {
                tmpAssetList.Clear();
                kAM.GetAssetDependList(items[i], tmpAssetList);
                MergeAssetList(dstAssetList, tmpAssetList);
            }
            return dstAssetList;
        }

        /// <summary>
        /// Polled every frame: it fires EEvent_AlreadyNewVersion once the completion flag is set,
        /// and otherwise refreshes the download display.
        /// </summary>
        private void StateUpdate_AssetUpdating(Machine.State s)
        {
            if (mIsUpdateCompleted)
            {
                mMachine.React((uint)EFsmEventBase.EEvent_AlreadyNewVersion);
            }
            else
            {
                ShowDownloadInfo();
            }
        }

        /// <summary>
        /// Refreshes only while new files are downloading and at least one second of Time.time has
        /// passed. The byte ratio is computed in double and the sizes are shown in MB with two
        /// decimals. For example, 5,242,880 of 20,971,520 bytes shows 5.00/20.00MB and sets the bar
        /// to 0.25.
        /// </summary>
        static public void ShowDownloadInfo()
        {
            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();

            if (kAM.IsNewFileDownloading)
            {
                if (Time.time - SLastUpdateTime > 1.0f)
                {
                    UIMain kUIMain = UIManager.GetInstance().UIMain;
                    float fProgress = (float)((double)kAM.DownloadedLenght / (double)kAM.AllFileLenght);
                    kUIMain.SetLoadingTip(string.Format("正在下载:{0:F}/{1:F}MB  速率:{2:F}KB/ps",
                                kAM.DownloadedLenght * (1.0f / (1024 * 1024)),
                                kAM.AllFileLenght * (1.0f / (1024 * 1024)),
                                (float)kAM.DownloadBytesPersecond * (1.0f / 1024)));
                    kUIMain.UpdateLoadingBar(fProgress);
                    SLastUpdateTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Saves the local version file on leaving the download state, whichever event caused the
        /// exit.
        /// </summary>
        private void StateExit_AssetUpdating(Machine.State s)
        {
            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            kAM.UpdateLocalVersionFile();
        }

        /// <summary>
        /// Starts database loading only if it is not finished. On a repeat pass with everything
        /// loaded, the update hook moves on at once. mEnterPortal is reset so the login state can
        /// start the portal again.
        /// </summary>
        private void StateEnter_LoadingDB(Machine.State s)
        {
            if (DBManager.GetInstance().IsAllLoaded == false)
            {
                DBManager.GetInstance().Load();
                UIManager.GetInstance().UIMain.SetLoadingTip("加载数据库...");

                mEnterPortal = false;
            }
        }

        /// <summary>
        /// Once databases are loaded it resets the game. In replay mode it loads and starts the
        /// recorded input and adds the GM_Net flag. On EP_PP it waits each frame until PPMain
        /// reports IsUpdated before moving to scene loading.
        /// </summary>
        private void StateUpdate_LoadingDB(Machine.State s)
        {
            if (DBManager.GetInstance().IsAllLoaded == true)
            {
                Game.GetInstance().Reset();

                if (Game.GetInstance().IsReplayMode())
                {
                    GameInput.GetInstance().Load(Game.GetInstance().mReplayFileName);
                    GameInput.GetInstance().Start();

                    Game.GetInstance().GameMode = Game.GetInstance().GameMode | Game.EGameMode.GM_Net;
                }

                if (Game.GetInstance().Platform == Game.EPlatform.EP_PP)
                {
                    PPMain ppmain = PPMain.GetInstance();
                    if (ppmain.IsUpdated)
                    {
                        mMachine.React((uint)EFsmEventBase.EEvent_TentativeLoading_Prepare);
                    }
                }
                else
                {
                    mMachine.React((uint)EFsmEventBase.EEvent_TentativeLoading_Prepare);
                }
            }
        }

        /// <summary>
        /// Sets SMaxLoadingCount to -1, switches to the candidate scene, and clears both actor
        /// flags so the update hook starts the actor batch after the scene load is done.
        /// </summary>
        private void StateEnter_LoadingLevel(Machine.State s)
        {
            Game kGame = Game.GetInstance();
            TnAssetLoader.LoadingList.SMaxLoadingCount = -1;
            kGame.SwitchScene("SC_Candidates03", false);
            mAllActorLoaded = false;
            mStartLoadingActor = false;
        }

        public GameObject[] AllActorGameObjects
        {
            get { return mActorGameObjects; }
        }

        private void OnAllActorLoaded()
        {
            mAllActorLoaded = true;
        }

        /// <summary>
        /// Works in three stages per frame. It first waits for the scene's async operation, then
        /// starts the four-actor batch load once, then reports progress until mAllActorLoaded is
        /// set by an actor event, and finally fires EEvent_ArchiveData_OK.
        /// </summary>
        private void StateUpdate_LoadingLevel(Machine.State s)
        {
            if (Game.GetInstance().GetLoadAsyncOp() == null ||
                Game.GetInstance().GetLoadAsyncOp().isDone == false)
            {
                return;
            }

            if (mAllActorLoaded == false)
            {
                if (mStartLoadingActor == false)
                {
                    List<string> kPrefabs = new List<string>();
                    Game.UnitCacheInfo kUnitInfo = new Game.UnitCacheInfo();
                    for (int i = 0; i < 4; i++)
                    {
                        kUnitInfo.UnitID.type = 0;
                        // Slot i uses type_idx 100 * (i + 1) + 1, giving 101, 201, 301 and 401 for
                        // the four actors.
                        kUnitInfo.AOIPlayer.type_idx = (uint)(100 * (i + 1) + 1);
                        string strActorModelFile = "Resources/" + Game.GetInstance().MainInterface.GetPrefabName(kUnitInfo);

                        strActorModelFile += ".prefab";
                        kPrefabs.Add(strActorModelFile);
                    }
                    // The prefab list is passed both as the load list and as user data, which
                    // _AllModelLoaded reads back to create the actors in the same order.
                    AssetManager.GetInstance().LoadBatchAsset(kPrefabs, _AllModelLoaded, kPrefabs, true);
                    UIManager.GetInstance().UIMain.SetLoadingTip("数据准备中...");
                    mStartLoadingActor = true;
                }
                else
                {
                    AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
                    TnAssetLoader kLoader = kAM.AssetLoader;
                    if (kLoader != null)
                    {
                        // The bar is only ever raised, so a loader ratio lower than the current
                        // value never moves it backward.
                        float fCurProgress = (float)kLoader.SceneProcessedCount / kLoader.SceneRquestCount;
                        if (fCurProgress > UIManager.GetInstance().UIMain.GetLoadingBarValue())
                        {
                            UIManager.GetInstance().UIMain.UpdateLoadingBar(fCurProgress);
                        }
                    }
                    return;
                }
            }
            else
            {
                mMachine.React((uint)EFsmEventBase.EEvent_ArchiveData_OK);
            }
        }

        /// <summary>
        /// Casts the user data back to the prefab list and creates one actor per entry; list
        /// position i becomes actor slot i.
        /// </summary>
        private void _AllModelLoaded(string strName, object kData)
        {
            List<string> kFileNames = kData as List<string>;
            for (int i = 0; i < kFileNames.Count; ++i)
            {
                _CreateActor(kFileNames, i);
            }
        }

        /// <summary>
        /// Initialises the platform SDK: EP_UC initialises once per process through the static
        /// HavenInitUCSDK, and EP_360 switches account instead when HavenSwitchAccount is set. It
        /// then sends a platform-login status and resets the portal and first-login flags. EP_360,
        /// EP_91_ANDROID and YW platforms return here and leave the update hook to drive the SDK
        /// login. EP_IOS starts the portal, EP_PP opens its login view, and EP_BELRAVEL_WEB logs in
        /// from command-line arguments.
        /// </summary>
        private void StateEnter_LoginPlatform(Machine.State s)
        {
            if (Game.GetInstance().Platform == Game.EPlatform.EP_UC)
            {
                if (HavenInitUCSDK == false)
                {
                    PlatformSDKManager.GetInstance().Init(Game.GetInstance().Platform);
                    HavenInitUCSDK = true;
                }
            }
            else if (Game.GetInstance().Platform == Game.EPlatform.EP_360)
            {
                if (Game.GetInstance().HavenSwitchAccount)
                {
                    SDK360 sdk = PlatformSDKManager.GetInstance().GetPlatformSDK<SDK360>();
                    if (sdk != null)
                        sdk.SwitchAccount();
                }
                else
                {
                    PlatformSDKManager.GetInstance().Init(Game.GetInstance().Platform);
                }
                
            }
            else
            {
                PlatformSDKManager.GetInstance().Init(Game.GetInstance().Platform);
            }

            UIManager.GetInstance().UIMain.SetLoadingTip("正在登陆...请稍后...");

            Game.EPlatform platform = Game.GetInstance().Platform;
            PlatformSDKManager kSDKMgr = PlatformSDKManager.GetInstance();
            PortalClient.GetInstance().SendClientStatus(PortalClient.GetDeviceHash(), PortalClient.ClientStatus.SCS_PlatformLogin, (int)platform);
            Debug.Log("StateEnter_LoginPlatform");
            mEnterPortal = false;
            mbIsFirstLogin = true;

            if (Game.EPlatform.EP_360 == platform)
            {
                return;
            }
            else if (platform == Game.EPlatform.EP_91_ANDROID)
            {
                return;
            }
            else if (Game.GetInstance().IsYWPlatform())
            {
                return;
            }
            else if (platform == Game.EPlatform.EP_IOS)
            {
                PortalClient.GetInstance().Start();
                UIManager.GetInstance().UIMain.SetLoadingTip("正在连接服务器，请稍后...");
                return;
            }
            else if (platform == Game.EPlatform.EP_PP)
            {
                PPMain ppmain = PPMain.GetInstance();
                ppmain.IsLogin = false;
                PPPlatform.showLoginView();
            }
            else if (platform == Game.EPlatform.EP_BELRAVEL_WEB)
            {
                // Element 0 of the command-line arguments is the program itself, so the query
                // string is expected in element 1; without it the loading tip shows a failure and
                // login stops here.
                string[] CmdLines = System.Environment.GetCommandLineArgs();
                string line = string.Empty;
                if (CmdLines.Length > 1)
                {
                    line = CmdLines[1];
                }
                else
                {
                    UIManager.GetInstance().UIMain.SetLoadingTip("启动失败");
                    return;
                }


                // The ip, port and userName values are Base64-decoded while the token is used as
                // given. The port must decode to an integer and serverRealmID must be a plain
                // unsigned integer, or the Parse calls throw.
                System.Collections.Specialized.NameValueCollection QueryString = TextEncode.Convert.GetQueryString(line);

                string responseIp = QueryString["ip"];
                responseIp = PortalClient.DecodeBase64(responseIp);
                string responsePort = QueryString["port"];
                responsePort = PortalClient.DecodeBase64(responsePort);
                int iPort = int.Parse(responsePort);


                string responseToken = QueryString["token"];


                string userName = QueryString["userName"];
                userName = PortalClient.DecodeBase64(userName);

                string serverRealmID = QueryString["serverRealmID"];
                uint uiServerRealmID = uint.Parse(serverRealmID);


                Game game = Game.GetInstance();
                game.Account = userName;
                game.ServerIP = responseIp;
                game.ServerPort = iPort;
                game.ServerID = uiServerRealmID;
                game.ServerToken = responseToken;
                // Adds the network mode flag, logs in with the parsed values, then fires
                // EEvent_NeedLogin to move to the success state.
                game.GameMode = game.GameMode | Game.EGameMode.GM_Net;
                game.Login();

                this.mMachine.React((uint)EFsmEventBase.EEvent_NeedLogin);
            }
        }

        /// <summary>
        /// Each platform branch is guarded by mEnterPortal being false, so the portal is started at
        /// most once per entry into the login state. Once the SDK reports a login, the portal
        /// starts. Otherwise the SDK login UI is opened once, guarded by mbIsFirstLogin, and YW
        /// platforms also reopen it whenever their login UI was closed. The EP_PC branch logs in
        /// directly when returning to role selection, otherwise shows the login window, and then
        /// fires EEvent_NeedLogin.
        /// </summary>
        private void StateUpdate_LoginPlatform(Machine.State s)
        {
            PlatformSDKManager kSDKMgr = PlatformSDKManager.GetInstance();
            Game.EPlatform platform = Game.GetInstance().Platform;
            if (Game.GetInstance().IsYWPlatform() && mEnterPortal == false)
            {
                if (kSDKMgr.IsSDKInitialized() == true)
                {
                    bool bSDKLogined = kSDKMgr.IsLogined();
                    if (bSDKLogined)
                    {
                        PortalClient.GetInstance().Start();
                        mEnterPortal = true;
                    }
                    else
                    {
                        // SDK登录UI点击了切换账号，重新调起yw SDK登录界面
                        SDKBelravel kSDK = PlatformSDKManager.GetInstance().GetPlatformSDK<SDKBelravel>();
                        if (kSDK != null)
                        {
                            if (mbIsFirstLogin || kSDK.IsLoginUIClosed())
                            {
                                Debug.Log("yw SDK Login");
                                SDKUCLoginParams loginParams = new SDKUCLoginParams();
                                kSDK.Login(loginParams);
                                mbIsFirstLogin = false;
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("SDK Has no inited");

                }
            }
            else if (platform == Game.EPlatform.EP_360 && mEnterPortal == false)
            {
                if (kSDKMgr.IsSDKInitialized() == true)
                {
                    string strGatewayCode = kSDKMgr.GetAuthorizationCode();
                    if (strGatewayCode != null)
                    {
                        Debug.Log("360 SDK Logined, Portal start");
                        PortalClient.GetInstance().Start();
                        mEnterPortal = true;
                    }
                    else
                    {
                        SDK360 kSdk360 = PlatformSDKManager.GetInstance().GetPlatformSDK<SDK360>();
                        if (kSdk360 != null)
                        {
                            if (mbIsFirstLogin)
                            {
                                Debug.Log("360 SDK Login");
                                SDKLoginParams loginParams = new SDKLoginParams();
                                kSdk360.Login(loginParams);
                                mbIsFirstLogin = false;
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("SDK Has no inited");
                }

            }
            else if (platform == Game.EPlatform.EP_UC && mEnterPortal == false)
            {
                if (kSDKMgr.IsSDKInitialized() == true)
                {
                    bool bSDKLogined = kSDKMgr.IsLogined();
                    if (bSDKLogined)
                    {
                        Debug.Log("UC SDK Logined, Portal start");
                        PortalClient.GetInstance().Start();

                        mEnterPortal = true;
                    }
                    else
                    {
                        SDKUC kSdk360 = PlatformSDKManager.GetInstance().GetPlatformSDK<SDKUC>();
                        if (kSdk360 != null)
                        {
                            if (mbIsFirstLogin)
                            {
                                Debug.Log("UC SDK Login");
                                SDKUCLoginParams loginParams = new SDKUCLoginParams();
                                loginParams.EnableGameAccount = false;
                                loginParams.GameAccountTitle = string.Empty;
                                kSdk360.Login(loginParams);
                                mbIsFirstLogin = false;
                            }
                        }

                    }
                }
                else
                {
                    Debug.Log("SDK Has no inited");

                }
            }
            else if (platform == Game.EPlatform.EP_91_ANDROID && mEnterPortal == false)
            {
                if (kSDKMgr.IsSDKInitialized() == true)
                {
                    bool bSDKLogined = kSDKMgr.IsLogined();
                    if (bSDKLogined)
                    {
                        Debug.Log("baidu SDK Logined, Portal start");
                        PortalClient.GetInstance().Start();

                        mEnterPortal = true;
                    }
                    else
                    {
                        SDKBaidu kSdk = PlatformSDKManager.GetInstance().GetPlatformSDK<SDKBaidu>();
                        if (kSdk != null)
                        {
                            if (mbIsFirstLogin)
                            {
                                // On the first attempt this branch logs the SDK out before calling
                                // Login, so each first prompt begins from a logged-out SDK.
                                kSdk.Logout(true);
                                Debug.Log("baidu SDK Login");
                                SDKLoginParams loginParams = new SDKLoginParams();
                                kSdk.Login(loginParams);
                                mbIsFirstLogin = false;
                            }
                        }

                    }
                }
                else
                {
                    Debug.Log("SDK Has no inited");

                }
            }
            else if (platform == Game.EPlatform.EP_IOS && mEnterPortal == false)
            {
                if (kSDKMgr.IsSDKInitialized() == true)
                {
                    bool bSDKLogined = kSDKMgr.IsLogined();
                    if (bSDKLogined)
                    {
                        Debug.Log("360 SDK Logined, Portal start");
                        PortalClient.GetInstance().Start();
                        mEnterPortal = true;
                    }
                    else
                    {
                        SDK360 kSdk360 = PlatformSDKManager.GetInstance().GetPlatformSDK<SDK360>();
                        if (kSdk360 != null)
                        {
                            if (mbIsFirstLogin)
                            {
                                SDKLoginParams loginParams = new SDKLoginParams();
                                kSdk360.Login(loginParams);
                                mbIsFirstLogin = false;
                            }
                        }
                    }
                }
            }
            else if (platform == Game.EPlatform.EP_PP && mEnterPortal == false)
            {
                PPMain ppmain = PPMain.GetInstance();
                bool bResult = ppmain.IsLogin;
                if (bResult == true)
                {
                    Debug.Log("PP Logined, Portal start");
                    PortalClient.GetInstance().Start();
                    mEnterPortal = true;
                }
            }
            else if (platform != Game.EPlatform.EP_BELRAVEL_WEB && platform == Game.EPlatform.EP_PC)
            {
                if (Game.GetInstance().mReturnSelectRole)
                {
                    Game.GetInstance().Login();
                }
                else
                {
                    UIManager kUIMgr = UIManager.GetInstance();
                    kUIMgr.SwitchUI("UILoginWindow");
                    if (UIManager.GetInstance().UIMain != null)
                    {
                        UIManager.GetInstance().UIMain.ShowBlackScreen(false);
                    }

                    UIManager.GetInstance().UIMain.ShowLoadingBK(false);
                }

                mMachine.React((uint)EFsmEventBase.EEvent_NeedLogin);
            }

            // Retry armed by a failed server-list reply: after more than 5 seconds of Time.time
            // the portal is restarted, and the flag is cleared first so only one restart happens
            // per failure.
            if (mbNeedRequestServerList == true)
            {
                if (Time.time - mfLastRequestTime > 5)
                {
                    mbNeedRequestServerList = false;
                    PortalClient.GetInstance().Start();
                }
            }
        }

        private void StateEnter_ChangeRole(Machine.State s)
        {
        }

        private void StateUpdate_ChangeRole(Machine.State s)
        {
        }

        /// <summary>
        /// Set together with mbNeedRequestServerList in OnServerListReply; both drive the delayed
        /// retry at the end of StateUpdate_LoginPlatform.
        /// </summary>
        private float mfLastRequestTime = 0;
        private bool mbNeedRequestServerList = false;

        /// <summary>
        /// A result of 0 hides the loading background. EP_360, YW, EP_91_ANDROID and EP_UC then log
        /// in to PreServerID with slot 0 behind a notice with no button; EP_MI and a return to role
        /// selection do nothing; other platforms show the account input window. Any other result
        /// shows a reason and arms the five-second retry.
        /// </summary>
        private void OnServerListReply(CEventBaseArgs arg)
        {
            CAccessPortalInfoArgs _arg = arg as CAccessPortalInfoArgs;
            PortalClient kPortal = PortalClient.GetInstance();
            int result = (int)arg.arg;
            if (result == 0)//connect ok   
            {
                UIManager.GetInstance().UIMain.ShowLoadingBK(false);
                Game.EPlatform ePlatform = Game.GetInstance().Platform;
                if (ePlatform == Game.EPlatform.EP_360 || Game.GetInstance().IsYWPlatform())
                {
                    PortalClient kPortal2 = PortalClient.GetInstance();
                    UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
                    kPortal2.Login(kPortal2.PreServerID, 0);
                }
                else if (ePlatform == Game.EPlatform.EP_91_ANDROID)
                {
                    PortalClient kPortal91 = PortalClient.GetInstance();
                    UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
                    kPortal91.Login(kPortal91.PreServerID, 0);
                }
                else if (ePlatform == Game.EPlatform.EP_UC)
                {
                    PortalClient kPortalUC = PortalClient.GetInstance();
                    UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
                    kPortalUC.Login(kPortalUC.PreServerID, 0);
                }
                else if (ePlatform == Game.EPlatform.EP_MI)
                {
                }
                else if (Game.GetInstance().mReturnSelectRole)
                {
                    
                }
                else
                {
                    UIBaseWindow kWindow = UIManager.GetInstance().GetWindow("UIAccountInputWindow");
                    if (kWindow == null)
                    {
                        kWindow = UIManager.GetInstance().CreateWindow("UIAccountInputWindow");
                    }
                    kWindow.Show();
                }
            }
            else
            {
                // The reason comes from the first case that holds: the argument cast failed, the
                // argument has no Error so the result code is shown, or the Error text is used as
                // given.
                string strReason = "";
                if (_arg == null)
                {
                    strReason = "错误参数转换失败!";
                }
                else if (_arg.Error == null)
                {
                    strReason = string.Format("未知错误，错误码({0})", result);

                }
                else if (_arg.Error != null)
                {
                    strReason = _arg.Error;
                }
                UIManager.GetInstance().UIMain.SetLoadingTip("获取服务器列表失败(5秒后重新获取):" + strReason);

                mbNeedRequestServerList = true;
                mfLastRequestTime = Time.time;
            }
        }

        /// <summary>
        /// On success it stops the net client if the current child is the success state, then fires
        /// EEvent_NeedLogin. Failures are handled only while this state is the machine's current
        /// state. Known negative codes map to fixed messages, and -11 also appends the portal's
        /// TmpKey and Hash.
        /// </summary>
        private void OnLoginPortalCB(CEventBaseArgs arg)
        {
            int result = (int)arg.arg;
            CAccessPortalInfoArgs _arg = arg as CAccessPortalInfoArgs;
            if (result == 0)//on Login ok   
            {
                if (mMachine.GetCurState().GetChild().GetID() == (uint)EFsmStateDef.EState_GameInit_Success)
                {
                    Game.GetInstance().StopNetClient();
                }
                this.mMachine.React((uint)EFsmEventBase.EEvent_NeedLogin);
            }
            else
            {
                if (mMachine.GetCurState() == this)
                {
                    string reason = "登录失败";
                    if(result == -19)
                    {
                        reason = "密码错误";
                    }
                    else if (result == -11)
                    {
                        reason = "机器码错误，请联系客服";
                        reason = string.Format("{0}Tmp:{1}  \nHash:{2}", reason, PortalClient.GetInstance().TmpKey, PortalClient.GetInstance().Hash);
                    }
                    else if (result == -12)
                    {
                        reason = "操作超时";
                    }
                    else if (result == -14)
                    {
                        reason = "服务器已停止";
                    }
                    else if (result == -5)
                    {
                        reason = "已错误操作5次，请在1小时后登陆或联系客服";
                    }
                    else if (result == -16)
                    {
                        reason = "用户不存在";
                    }
                    else if (result == -17)
                    {
                        reason = "每个帐号最多登录5台移动设置\n(包括手机和平板电脑)";
                    }
                    else if (result == -999)
                    {
                        string strError = ( _arg != null ) ? _arg.Error : "param empty";
                        reason = "本地错误(-999):" + strError;
                    }
                    else
                    {
                        reason = "未知错误！";
                    }

                    // In the success state the error code and reason appear in a dialog. Elsewhere
                    // only EP_IOS reacts, and only when not returning to role selection: it hides
                    // the loading background, shows the reason, and opens the account input window
                    // so the user can enter credentials again.
                    if (mMachine.GetCurState().GetChild().GetID() == (uint)EFsmStateDef.EState_GameInit_Success)
                    {
                        UIManager.GetInstance().ShowNoticeDlg(string.Format("登录错误({0}):", result) + reason);
                    }
                    else
                    {
                        if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
                        {
                            if (Game.GetInstance().mReturnSelectRole)
                            {
                                return;
                            }
                            UIManager.GetInstance().UIMain.ShowLoadingBK(false);

                            UIManager.GetInstance().ShowNoticeDlg(reason);
                            UIBaseWindow kWindow = UIManager.GetInstance().GetWindow("UIAccountInputWindow");
                            if (kWindow == null)
                            {
                                kWindow = UIManager.GetInstance().CreateWindow("UIAccountInputWindow");
                            }
                            kWindow.Show();
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Static, so the EP_UC SDK is initialised only on the first entry into the login state in
        /// the process.
        /// </summary>
        static public bool HavenInitUCSDK = false; 

        /// <summary>
        /// Quits the game through Game.Quit.
        /// </summary>
        private void OnClientNeedUpdate(object param)
        {
            Game.GetInstance().Quit();
        }

        /// <summary>
        /// Set when the portal has been started and cleared on entering database loading or login.
        /// It keeps the update hook from starting the portal twice.
        /// </summary>
        private bool mEnterPortal = false;
        /// <summary>
        /// Allows one SDK login prompt per entry into the login state; the update hook clears it
        /// after the first prompt.
        /// </summary>
        private bool mbIsFirstLogin = true;

        /// <summary>
        /// 登陆界面资源加载完毕的回调函数,会在prefab加载成功的时候触发。
        /// </summary>
        private void LoginAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object prefab)
        {
            if (name == "/UI/login.prefab".ToLower())
            {
                if (bundle != null)
                {
                }
            }
        }

        /// <summary>
        /// Refreshes bundle version info, unloads the previously held core bundles with
        /// Unload(false), and clears the map before requesting the core list again. The clear is
        /// required because AllCoreLoaded uses Dictionary.Add, which throws on a key that is
        /// already present. With an empty core list, AllCoreLoaded runs at once.
        /// </summary>
        private void AllFileDownloaded(string lastAsset, object userData)
        {
            BundleFilesManager.GetInstance().UpdateAllBundleVersionInfo();
            if (mstrCoreAsset.Length > 0)
            {
                foreach (AssetBundle bundle in mkCoreBundle.Values)
                {
                    bundle.Unload(false);
                }
                mkCoreBundle.Clear();
                {
                    AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
                    {
                        List<string> kAssetPath = new List<string>();
                        kAssetPath.AddRange(mstrCoreAsset);
                        kAM.DownloadAssetList(kAssetPath, null, AllCoreLoaded);
                    }
                }
            }
            else
            {
                AllCoreLoaded(null, null);
            }

        }

        /// <summary>
        /// Takes each core bundle from the loader cache into mkCoreBundle and removes it from the
        /// loader, so its lifetime is now managed here. It then sets the completion flag and fires
        /// EEvent_AlreadyNewVersion.
        /// </summary>
        private void AllCoreLoaded(string lastAsset, object userData)
        {
            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            TnAssetLoader kLoader = kAM.AssetLoader;
            foreach (string strAsset in mstrCoreAsset)
            {
                string strPath = TnPathTools.GetRealPath(strAsset);
                mkCoreBundle.Add(strAsset, kLoader.GetCachedBundle(strPath));
                kLoader.RemoveBundle(strAsset);
            }
            mIsUpdateCompleted = true;

            mMachine.React((uint)EFsmEventBase.EEvent_AlreadyNewVersion);
        }

        #region Actor处理
        /// <summary>
        /// Four slots, one per preview actor in prefab order. The weapon and model ID arrays are
        /// read with the same 0-based slot index.
        /// </summary>
        private GameObject[] mActorGameObjects = new GameObject[4];
        private bool mAllActorLoaded = false;
        /// <summary>
        /// Keeps the batch load to a single start per scene load; StateEnter_LoadingLevel resets it
        /// together with mAllActorLoaded.
        /// </summary>
        private bool mStartLoadingActor = false;
        private uint[] mWeaponIds = { 111107, 112107, 113207, 114207 };
        private uint[] mModelIds = { 121106, 122106, 123206, 124206 };

        /// <summary>
        /// Packs the path and a 1-based index as user data, and the callee subtracts 1 to get the
        /// slot: list position 0 becomes index 1 and slot 0. In package mode the object comes from
        /// the loader cache by real path; otherwise it is loaded with Resources.Load by stand path.
        /// A null object only logs an error, so that slot stays empty.
        /// </summary>
        private void _CreateActor(List<string> kFileNames, int index)
        {
            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            string strRealKey = kFileNames[index];
            object[] kSelfData = new object[2] { strRealKey, index + 1 };

            UnityEngine.Object kObject = null;
            if (Game.GetInstance().IsUsePackage())
            {
                string kv = TnPathTools.GetRealPath(strRealKey);
                kObject = AssetManager.GetInstance().AssetLoader.GetCacheObject(kv);
            }
            else
            {
                string kv = TnPathTools.GetResLoadStandPath(strRealKey);
                kObject = Resources.Load(kv);
            }
            if (kObject != null)
            {
                _ActorAssetLoadedForSelectionCharacter(kObject, kSelfData);
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("Load object [{0}] failed", strRealKey));
            }
        }

        /// <summary>
        /// Adapter with the loader callback signature that logs a null object and otherwise
        /// forwards to the shared actor setup.
        /// </summary>
        private void __ActorAssetLoadedForSelectionCharacter(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            if (obj == null)
            {
                UnityEngine.Debug.LogError(string.Format("Load object [{0}] failed", name));
                return;
            }

            _ActorAssetLoadedForSelectionCharacter(obj, userData);
        }

        /// <summary>
        /// Instantiates the prefab at a fixed position and rotation, scales it by 2.125, adds an
        /// Actor with shadows off, and puts the root on the UIPreview layer and every child
        /// renderer on the Player layer. It subscribes to the weapon-switch event when a weapon ID
        /// is set, otherwise to the model-switch event, and does so before the switch calls so that
        /// a completion raised during them still reaches the handler.
        /// </summary>
        private void _ActorAssetLoadedForSelectionCharacter(UnityEngine.Object obj, object userData)
        {
            UnityEngine.Object kObject = obj;
            object[] userVar = (object[])userData;
            string ModelFile = (string)userVar[0];
            int index = (int)userVar[1];
            GameObject kActor = UnityEngine.Object.Instantiate(kObject, new Vector3(-9.4f, 0.4285f, -6.65f), Quaternion.Euler(0.0f, 145.8f, 0.0f)) as GameObject;
            mActorGameObjects[index - 1] = kActor;
            kActor.name = "MaxLevel_Actor_" + index;
            kActor.transform.localScale = 2.125f * kActor.transform.localScale;
            Actor kActorComponent = kActor.AddComponent<Actor>();
            kActorComponent.ClearTextMesh();

            kActorComponent.Freeze(2);

            kActorComponent.ShadowEnable = false;
            uint weapon = mWeaponIds[index - 1];
            uint model = mModelIds[index - 1];
            kActorComponent.AvatarCtrl = new AvatarCtrl(kActorComponent);
            int previewLayer = LayerMask.NameToLayer("UIPreview");
            int meshLayer = LayerMask.NameToLayer("Player");
            kActor.layer = previewLayer;
            Renderer[] kRdrArray = kActor.GetComponentsInChildren<Renderer>();
            foreach (Renderer rdr in kRdrArray)
            {
                rdr.gameObject.layer = meshLayer;
            }
            AnimationController kAnimCtrl = kActor.GetComponent<AnimationController>();
            if (kAnimCtrl != null)
            {
                kAnimCtrl.Init();

                string[] kTypes = { "Appearance" };
                EffectManager.GetInstance().InitEffectOption(kTypes, kAnimCtrl.EffectComponent, null, null);
            }
            if (weapon != 0)
            {
                kActorComponent.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
            else if (model != 0)
            {
                kActorComponent.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
            kActorComponent.AvatarCtrl.SwitchModel(model);
            kActorComponent.AvatarCtrl.SwitchWeapon(weapon);
        }

        /// <summary>
        /// Same setup as _ActorAssetLoadedForSelectionCharacter, but it first removes the loaded
        /// bundle and its dependencies from the loader, scales by 2.5, and logs a failure message
        /// of its own for a null object.
        /// </summary>
        private void _ActorAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            UnityEngine.Object kObject = obj;
            if (kObject == null)
            {
                Debug.LogError("加载失败[" + name + "]");
                return;
            }

            TnAssetLoader.SRemoveBundleAndDepend(name);

            object[] userVar = (object[])userData;
            string ModelFile = (string)userVar[0];
            int index = (int)userVar[1];
            GameObject kActor = UnityEngine.Object.Instantiate(kObject, new Vector3(-9.4f, 0.4285f, -6.65f), Quaternion.Euler(0.0f, 145.8f, 0.0f)) as GameObject;
            kActor.name = "MaxLevel_Actor_" + index;
            mActorGameObjects[index - 1] = kActor;
            kActor.transform.localScale = 2.5f * kActor.transform.localScale;
            Actor kActorComponent = kActor.AddComponent<Actor>();
            kActorComponent.ClearTextMesh();

            kActorComponent.Freeze(2);

            kActorComponent.ShadowEnable = false;
            uint weapon = mWeaponIds[index - 1];
            uint model = mModelIds[index - 1];
            kActorComponent.AvatarCtrl = new AvatarCtrl(kActorComponent);
            int previewLayer = LayerMask.NameToLayer("UIPreview");
            int meshLayer = LayerMask.NameToLayer("Player");
            kActor.layer = previewLayer;
            Renderer[] kRdrArray = kActor.GetComponentsInChildren<Renderer>();
            foreach (Renderer rdr in kRdrArray)
            {
                rdr.gameObject.layer = meshLayer;
            }
            AnimationController kAnimCtrl = kActor.GetComponent<AnimationController>();
            if (kAnimCtrl != null)
            {
                kAnimCtrl.Init();

                string[] kTypes = { "Appearance" };
                EffectManager.GetInstance().InitEffectOption(kTypes, kAnimCtrl.EffectComponent, null, null);
            }
            if (weapon != 0)
            {
                kActorComponent.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
            else if (model != 0)
            {
                kActorComponent.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
            kActorComponent.AvatarCtrl.SwitchModel(model);
            kActorComponent.AvatarCtrl.SwitchWeapon(weapon);
        }

        /// <summary>
        /// Completion is judged by the actor in slot 3 alone: when it reports, mAllActorLoaded is
        /// set. Each reporting actor then unsubscribes, so it is counted once, and is hidden until
        /// it is needed.
        /// </summary>
        private void OnActorModelLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs kEventArg = kArgs as CEventActorArgs;
            Actor kActor = kEventArg.Act;
            if (kActor != null)
            {
                if (kActor.gameObject != null && kActor.gameObject == mActorGameObjects[3])
                {
                    OnAllActorLoaded();
                }
                kActor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
                kActor.Visible = false;
            }
        }

        /// <summary>
        /// Weapon-switch counterpart of OnActorModelLoaded, used for slots with a non-zero weapon
        /// ID.
        /// </summary>
        private void OnActorWeaponLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs kEventArg = kArgs as CEventActorArgs;
            Actor kActor = kEventArg.Act;
            if (kActor != null)
            {
                if (kActor.gameObject != null && kActor.gameObject == mActorGameObjects[3])
                {
                    OnAllActorLoaded();
                }
                kActor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
                kActor.Visible = false;
            }
        }

        #endregion

        #region update client

        /// <summary>
        /// Starts the shared server failover, using the client version config downloader as the
        /// per-server routine.
        /// </summary>
        private void DownloadClientVersionInfo()
        {
            BeginDownloadVersionCfg(RecursiveDownloadClientVersionCfg);
        }

        /// <summary>
        /// The server index travels as the download's user data and comes back as kArgs in the
        /// failure handler, which uses it to pick the next server.
        /// </summary>
        private void RecursiveDownloadClientVersionCfg(string strUrl, int iIdx)
        {
            Game kGame = Game.GetInstance();
            AssetManager kAM = kGame.MainInterface.GetAssetManager();
            kAM.DownloadVersionFile(strUrl, OnClientVersionCfgDownloaded, OnClientVersionCfgDownloadFailed, iIdx);
        }

        private void OnClientVersionCfgDownloadFailed(object kArgs, AssetManager.VersionCfgInitState eState)
        {
            OnVersionCfgDownloadFailed(kArgs, eState, RecursiveDownloadClientVersionCfg);
        }

        /// <summary>
        /// When the asset manager reports that the client needs an update, the update config is
        /// fetched to decide whether to force it. Otherwise EEvent_ClientVersionOK goes on to the
        /// resource check.
        /// </summary>
        private void OnClientVersionCfgDownloaded(object kArgs)
        {
            AssetManager kAM = Game.GetInstance().MainInterface.GetAssetManager();
            if (kAM.ClientNeedUpdate == true)
            {
                DownloadClientUpdateCfg();
            }
            else
            {
                mMachine.React((uint)EFsmEventBase.EEvent_ClientVersionOK);
            }
        }

        /// <summary>
        /// Picks a reason for the two known failure states; any other state leaves the reason
        /// empty. An empty or missing address list ends handling with no message and no event.
        /// </summary>
        private void OnVersionCfgDownloadFailed(object kArgs, AssetManager.VersionCfgInitState eState, delRecursiveDownloadVersionFile kDLCB)
        {
            string[] strAddr = AssetManager.SVersionFileAddrs;
            if (strAddr != null && strAddr.Length > 0)
            {
                string strReason = string.Empty;
                switch (eState)
                {
                    case AssetManager.VersionCfgInitState.VCIS_DownloadError:
                        {
                            strReason = "版本信息文件下载出错，请检查网络！";
                            break;
                        }
                    case AssetManager.VersionCfgInitState.VCIS_VersionCheckError:
                        {
                            strReason = "版本信息校验错误，请检查网络！";
                            break;
                        }
                }
                // kArgs is the index of the server that just failed. Failover walks forward from
                // it, wrapping at the end of the list, and stops once it is back at the start index.
                int iIdx = (int)kArgs;
                // For example, with 3 servers and a start index of 1, failures move the index from
                // 1 to 2, then from 2 to 0. The next failure wraps back to 1, which equals the
                // start, so the error tip is shown instead.
                iIdx = (iIdx + 1) % strAddr.Length;
                if (iIdx != miVersionCfgStartIdx)
                {
                    string strUrl = strAddr[iIdx];

                    Game kGame = Game.GetInstance();
                    AssetManager kAM = kGame.MainInterface.GetAssetManager();
                    if (kDLCB != null)
                    {
                        kDLCB(strUrl, iIdx);
                    }
                }
                else
                {
                    // Once every server has failed, no event is fired, so the machine stays in the
                    // current state with only the tip and the log entry.
                    UIManager.GetInstance().UIMain.SetLoadingTip("连接资源服务器错误:" + strReason);
                    Debug.LogError("连接资源服务器错误:" + strReason);
                }
            }
        }

        /// <summary>
        /// An empty or null address list shows a URL tip and starts nothing. Otherwise it records a
        /// random start index, calls the given downloader, and then shows the loading background
        /// and tip.
        /// </summary>
        private void BeginDownloadVersionCfg(delRecursiveDownloadVersionFile kDLCB)
        {
            string[] strAddr = AssetManager.SVersionFileAddrs;
            UIManager kUIMgr = UIManager.GetInstance();

            if (strAddr == null || strAddr.Length <= 0)
            {
                kUIMgr.UIMain.SetLoadingTip("请检查客户端Url...");
                Debug.LogError("请检查客户端Url...");
                return;
            }

            // Random.Range with int arguments excludes the upper bound, so the index is always
            // between 0 and Length - 1.
            int iRanIdx = UnityEngine.Random.Range(0, strAddr.Length);
            miVersionCfgStartIdx = iRanIdx;
            string strUrl = strAddr[iRanIdx];
            if (kDLCB != null)
            {
                kDLCB(strUrl, iRanIdx);
            }

            if (kUIMgr.UIMain != null)
            {
                kUIMgr.UIMain.ShowLoadingBK(true);
                kUIMgr.UIMain.SetLoadingTip("正在检测版本信息，请稍后...");
            }
        }

        /// <summary>
        /// Fetches ClientUpdateCfg.bytes from the first address in the list, not from the server
        /// that answered the version check. Missing AssetManager stops it with no event.
        /// </summary>
        private void DownloadClientUpdateCfg()
        {
            UIManager kUIMgr = UIManager.GetInstance();
            UIMain kUIMain = kUIMgr.UIMain;

            if (kUIMain != null)
            {
                kUIMain.SetLoadingTip(SDownloadClientUpdateCfgTip);
            }

            AssetManager kAM = AssetManager.GetInstance();
            if (kAM == null)
            {
                return;
            }
            string strCfgFileName = AssetManager.SVersionFileAddrs[0] + "/ClientUpdateCfg.bytes";
            kAM.StartDownloadFile_SF(strCfgFileName, DownloadClientUpdateCfg_Success, DownloadClientUpdateCfg_Failed, null);
        }

        /// <summary>
        /// Content that fails the validity check is treated as a failed download. Valid content
        /// re-initialises the config. If client update is enabled, it shows the update prompt when
        /// UIMain exists and fires EEvent_ClientNeedUpdate; otherwise it fires
        /// EEvent_ClientVersionOK.
        /// </summary>
        private void DownloadClientUpdateCfg_Success(WWW kWWW, object kData)
        {
            string strContent = AssetManager.BinToUtf8(kWWW.bytes);
            if (AssetManager.IsCfgContentFileVaild(strContent) == true)
            {
                if (mkClientUpdateCfg == null)
                {
                    mkClientUpdateCfg = new ClientUpdateCfg("ClientUpdateCfg");
                }
                mkClientUpdateCfg.InitFromString(strContent);

                if (mkClientUpdateCfg.ClientUpdateEnable == true)
                {
                    UIManager kUIMgr = UIManager.GetInstance();
                    UIMain kUIMain = kUIMgr.UIMain;
                    if (kUIMain != null)
                    {
                        kUIMain.SetLoadingTip("请更新最新客户端");
                        kUIMgr.ShowNoticeDlg(OnClickClientUpdate, "您的游戏版本过低，需要更新游戏", null);
                    }
                    mMachine.React((uint)EFsmEventBase.EEvent_ClientNeedUpdate);
                    return;
                }
                else
                {
                    mMachine.React((uint)EFsmEventBase.EEvent_ClientVersionOK);
                }
            }
            else
            {
                DownloadClientUpdateCfg_Failed(null, null);
            }
        }

        /// <summary>
        /// Logs any transfer error and shows a dialog whose confirm button refetches the config, so
        /// the flow waits here until a fetch succeeds.
        /// </summary>
        private void DownloadClientUpdateCfg_Failed(WWW kWWW, object kData)
        {
            if (kWWW != null)
            {
                if (kWWW.error != null)
                {
                    Debug.LogError(kWWW.error);
                }
            }

            UIManager.GetInstance().ShowNoticeDlg(OnDownloadClientUPdateOKClick, SDownloadClientUpdateCfgFailed, null);
        }

        private void OnDownloadClientUPdateOKClick(object kArgs)
        {
            DownloadClientUpdateCfg();
        }

        #endregion

        #region update resource

        /// <summary>
        /// Public entry to the same failover loop, using the resource version config downloader.
        /// </summary>
        public void DownloadResVersionInfo()
        {
            BeginDownloadVersionCfg(RecursiveDownloadResVersionCfg);
        }

        private void RecursiveDownloadResVersionCfg(string strUrl, int iIdx)
        {
            Game kGame = Game.GetInstance();
            AssetManager kAM = kGame.MainInterface.GetAssetManager();
            kAM.DownloadResVersionFile(strUrl, OnResVersionCfgDownloaded, OnResVersionCfgDownloadFailed, iIdx);
        }

        private void OnResVersionCfgDownloadFailed(object kArgs, AssetManager.VersionCfgInitState eState)
        {
            OnVersionCfgDownloadFailed(kArgs, eState, RecursiveDownloadResVersionCfg);
        }

        /// <summary>
        /// Compares the stored LastGameInitVersion with the running main version. For example, a
        /// stored value of A and a running value of B leads to EEvent_NeedDecompress, whose unpack
        /// path then stores B. Equal values fire EEvent_DataReceive and skip unpacking. A missing
        /// Main or AssetManager stops here with no event.
        /// </summary>
        private void OnResVersionCfgDownloaded(object kArgs)
        {
            Main kMain = Game.GetInstance().MainInterface;
            if (kMain == null)
            {
                return;
            }
            AssetManager kAM = kMain.GetAssetManager();
            if (kAM == null)
            {
                return;
            }
            string strLastGameInitVersion = BundleFilesManager.GetInstance().LastGameInitVersion;
            string strCurVersion = ClientVersion.GetMainVersionStr();
            Debug.Log(strLastGameInitVersion + "?=" + strCurVersion);
            if (strCurVersion.Equals(strLastGameInitVersion) == true)
            {
                mMachine.React((uint)EFsmEventBase.EEvent_DataReceive);
            }
            else
            {
                mMachine.React((uint)EFsmEventBase.EEvent_NeedDecompress);
            }
        }

        #endregion

    }
}
