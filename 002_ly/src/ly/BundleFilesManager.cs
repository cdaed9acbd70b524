/*
 * Tracks, for each mini bundle, whether every resource file under that bundle's paths is already
 * up to date, and starts downloads of changed files. InitInstance builds the singleton and loads a
 * stored version config. UpdateAllBundleVersionInfo gets the list of differing files from the
 * asset manager, matches each template entry's paths against it through GetDiffFileList, sets that
 * entry's IsAllNew flag and saves the config. DownloadFiles hands a file list to the asset manager
 * and fires a begin event, and the completion callback recomputes all flags before firing the end
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ly
{
    public class BundleFilesManager
    {
        public enum BundleFileEvent
        {
            BFE_DownloadBegin,
            BFE_DownloadEnd,

        }

        public enum BundleIDPredef
        {
            BIDP_Core = 1,
            BIDP_Ext = 2,
        }
        public const int BundleLimitSecond = 25;
        public EventCtrlForBindEx<BundleFileEvent> mkEventCtrl = null;

        /// <summary>
        /// When false, IsBundleFilesNewVersion reports every bundle as up to date, whatever the
        /// stored flags say.
        /// </summary>
        public static bool SBEnable = true;
        static BundleFilesManager SInstance = null;
        /// <summary>
        /// Must run before GetInstance returns anything but null, and it also loads the stored
        /// version config.
        /// </summary>
        public static void InitInstance()
        {
            SInstance = new BundleFilesManager();
            SInstance.Init();
        }

        public BundleFilesManager()
        {
            mkEventCtrl = new EventCtrlForBindEx<BundleFileEvent>();
            mkBundlFilesVersionCfg = new BundleFilesVersionCfg("BundleFilesVersionCfg", "/package/bundle_files_version.xml");
            mkMiniBundleTemplate = new DBMiniBundleTemplate();
        }

        //------------------------------------------------------------------
        BundleFilesVersionCfg mkBundlFilesVersionCfg;

        public string LastGameInitVersion
        { 
            get
            {
                return mkBundlFilesVersionCfg.mstrLastGameInitVersion;
            }

            // Each assignment writes the whole config back through Save, not just this field.
            set
            {
                if (mkBundlFilesVersionCfg != null)
                {
                    mkBundlFilesVersionCfg.mstrLastGameInitVersion = value;
                    mkBundlFilesVersionCfg.Save();
                }
                
            }
        }

        DBMiniBundleTemplate mkMiniBundleTemplate;
        public DBMiniBundleTemplate GetDBMiniBundleTemplate()
        {
            return mkMiniBundleTemplate;
        }

        public static BundleFilesManager GetInstance()
        {
            return SInstance;
        }

        void Init()
        {
            mkBundlFilesVersionCfg.Load();
        }

        public void InitBundleVersionInfo()
        {
            UpdateAllBundleVersionInfo();
        }

        /// <summary>
        /// Clears IsAllNew on every stored record in memory only and saves nothing, so the next
        /// save decides what persists.
        /// </summary>
        public void ResetLocalInfos()
        {
            foreach (BundleFilesVersionCfg.BundleVersionInfo kInfo in mkBundlFilesVersionCfg.mkAllBundleInfo.Values)
            {
                kInfo.IsAllNew = false;
            }
        }

        /// <summary>
        /// Returns without changes when the game main interface or its asset manager is not yet
        /// available, leaving the flags and the file untouched.
        /// </summary>
        public void UpdateAllBundleVersionInfo()
        {
            Main kGameMain = Game.GetInstance().MainInterface;
            if (kGameMain == null)
            {
                return;
            }

            AssetManager kAssetLoader = kGameMain.GetAssetManager();

            if (kAssetLoader == null)
            {
                return;
            }

            // One diff list is fetched and shared by all template entries, so every entry is
            // matched against the same snapshot.
            List<ResourceFileInfo> kDiffFiles = kAssetLoader.GetDifferentFiles();

            foreach (DBMiniBundleTemplate.Data kData in mkMiniBundleTemplate.GetAllData())
            {
                UpdateBundleInfo(kData, kDiffFiles);
            }

            mkBundlFilesVersionCfg.Save();
        }

        void UpdateBundleInfo(DBMiniBundleTemplate.Data kData, List<ResourceFileInfo> kDiffFiles)
        {
            if (kData == null)
            {
                return;
            }

            // A template entry without a stored record gets one here, so after an update each
            // template ID has a record.
            BundleFilesVersionCfg.BundleVersionInfo kData2 = mkBundlFilesVersionCfg.GetData(kData.muiID);
            if (kData2 == null)
            {
                // AddNewData
                kData2 = mkBundlFilesVersionCfg.AddData(kData.muiID, false);
            }

            List<ResourceFileInfo> kSubDiffFiles = new List<ResourceFileInfo>();

            GetDiffFileList(kData, kSubDiffFiles, kDiffFiles);

            // A bundle counts as all new only when none of the differing files fall under its
            // paths: 3 matching diff files give false, 0 give true.
            kData2.IsAllNew = (kSubDiffFiles.Count == 0);
        }

        public bool IsBundleFilesNewVersion(uint uiID)
        {
            if (!SBEnable)
            {
                return true;
            }

            BundleFilesVersionCfg.BundleVersionInfo kData = mkBundlFilesVersionCfg.GetData(uiID);

            // An ID with no stored record is treated as up to date.
            return (kData == null) || (kData.IsAllNew);
        }

        public void DownloadFiles(List<ResourceFileInfo> kDownlist)
        {
            Main kGameMain = Game.GetInstance().MainInterface;
            if (kGameMain == null)
            {
                return;
            }

            AssetManager kAssetLoader = kGameMain.GetAssetManager();

            if (kAssetLoader == null)
            {
                return;
            }

            // OnDownladEnd is passed as the completion callback, and the begin event fires only
            // after the request has been handed over.
            kAssetLoader.DownLoadNewVersionFiles(OnDownladEnd, kDownlist);

            mkEventCtrl.FireEvent((uint)BundleFileEvent.BFE_DownloadBegin, null);
        }

        void OnDownladEnd(string name, object userData)
        {
            // Flags are recomputed and saved before the end event, so handlers that query
            // IsBundleFilesNewVersion see the state after the download.
            UpdateAllBundleVersionInfo();
            mkEventCtrl.FireEvent((uint)BundleFileEvent.BFE_DownloadEnd, null);
        }

        public void GetDiffFileList(uint uiID, List<ResourceFileInfo> kSubDiffFiles, List<ResourceFileInfo> kDiffInfos)
        {
            DBMiniBundleTemplate.Data kData = mkMiniBundleTemplate.GetData(uiID);
            GetDiffFileList(kData, kSubDiffFiles, kDiffInfos);
        }

        /// <summary>
        /// Appends to kSubDiffFiles without clearing it, and a null entry or null list leaves it
        /// unchanged.
        /// </summary>
        public void GetDiffFileList(DBMiniBundleTemplate.Data kData, List<ResourceFileInfo> kSubDiffFiles, List<ResourceFileInfo> kDiffInfos)
        {
            if (kData == null || kSubDiffFiles == null || kDiffInfos == null)
            {
                return;
            }

            foreach (ResourceFileInfo kFileInfo in kDiffInfos)
            {
                foreach (DBMiniBundleTemplate.PathInfo kPathInfo in kData.mkAllPathInfo)
                {
                    bool _bExsit = false;

                    // A directory entry matches any file name that contains the path anywhere, not
                    // only at the start. A file entry needs an exact name match.
                    if (kPathInfo.mbIsDir)
                    {
                        if (kFileInfo.mstrFileName.IndexOf(kPathInfo.mstrPath) < 0)
                        {
                            continue;
                        }

                        _bExsit = true;
                    }
                    else if (kFileInfo.mstrFileName.Equals(kPathInfo.mstrPath))
                    {
                        _bExsit = true;
                    }

                    if (_bExsit)
                    {
                        kSubDiffFiles.Add(kFileInfo);
                        // Stops at the first matching path, so a file is added at most once per
                        // call even if several paths cover it.
                        break;
                    }
                }

            }
        }
    }
}
