/*
 * Loads Unity asset bundles from a local directory, caches both the bundles and the assets taken
 * from them, and runs queued load requests one at a time from the frame Update. LoadAsset,
 * LoadAssets and LoadBatchAsset turn paths into request objects. Update begins the request at the
 * head of the queue, which fills a LoadingList with the bundle and its dependency paths and loads
 * each through the synchronous LoadBundle. Once every entry is counted, the request is dequeued
 * and its End takes the asset out of the bundle, caches it and calls the user callbacks. Init must
 * run first because it hands this instance to the static mkLoader fields that the nested classes
 * call back through, and FinishAllRequest resets the queues and progress counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

namespace Quabeto
{
	// 资源加载器负责对用户资源的加载处理
	// 包括简单缓冲策略等
	public class TnAssetLoader : MonoBehaviour
    {
        /// <summary>
        /// Signature of every per-bundle callback here: LoadBundle passes the bundle, which is null
        /// when loading failed, and a null object, while SingleBundleRequest.End passes the asset
        /// it loaded and the path as the caller gave it.
        /// </summary>
        public delegate void LoadedCallback(string name, AssetBundle bundle, UnityEngine.Object obj, object userData);
		/// <summary>
		/// Called when a request finishes; BundleRequest.End passes a null name and LoadUIAsset
		/// passes the mapped path.
		/// </summary>
		public delegate void AllLoadedCallback(string name, object userData);
        public delegate void BeginLoadingCallback(object userData);
        /// <summary>
        /// Fired by a LoadingList once its main bundle has been handled or found cached; the loader
        /// subscribes OnLoadingListLoaded to count finished lists.
        /// </summary>
        public delegate void delOnLoadingListLoaded(LoadingList kCaller);
		private const float SClearStep = 20f;
		/// <summary>
		/// Set by Init. Bundle paths are appended with no separator, so the directory must end with
		/// one; for example "data/" plus "ui/main" gives "data/ui/main".
		/// </summary>
		public static string SLocalAssetPath = string.Empty;
		public static string SLocalAssetPathWWW = string.Empty;
		
        /// <summary>
        /// Loaded bundles keyed by the exact path LoadBundle or LoadSingleBundle was given; emptied
        /// by ClearBundles and the RemoveBundle methods.
        /// </summary>
        Dictionary<string, AssetBundle> mkCacheBundle = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Assets taken out of bundles by the request End methods, keyed by mapped path;
        /// ClearBundles empties it entirely.
        /// </summary>
        Dictionary<string, UnityEngine.Object> mkCacheLoadedAssets = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Paths pinned by AddDependCache; ClearBundles skips these, while the RemoveBundle methods
        /// do not consult this list.
        /// </summary>
        List<string> mkAlwaysCacheBundle = new List<string>();
        /// <summary>
        /// Pending callbacks per path, looked up and removed by LoadSingleBundle when its read
        /// finishes; FinishAllRequest clears it.
        /// </summary>
        Dictionary<string, BundleLoadedCallback> mkLoadingBundle = new Dictionary<string, BundleLoadedCallback>();
        /// <summary>
        /// Requests run strictly in order, and the head of this queue is the request currently
        /// running, so EndLastRequest can simply dequeue it.
        /// </summary>
        Queue<BundleRequest> mkRequestQueue = new Queue<BundleRequest>();
        AssetManager mkAssetManager;
        Queue<BundleRequest> mkUIRequestQueue = new Queue<BundleRequest>();
        ////////////////////////////////////////////////////////////////////////////////
        // 当前任务加载进度
        private uint muiSceneRquestCount;
        /// <summary>
        /// One per queued single request and one per path of a batch since the last
        /// FinishAllRequest; cache hits that LoadAsset ends at once are not counted.
        /// </summary>
        public uint SceneRquestCount { get { return muiSceneRquestCount; } }
        // 当前任务已加载量
        private uint muiSceneProcessedCount;
        /// <summary>
        /// Grows by one each time a list subscribed to OnLoadingListLoaded finishes, so with
        /// SceneRquestCount it gives progress such as 3 of 5.
        /// </summary>
        public uint SceneProcessedCount { get { return muiSceneProcessedCount; } }
        /// <summary>
        /// Shared by every queued SingleBundleRequest. Reuse works because the queue runs one
        /// request at a time and each Begin calls Init on it, which resets its counters.
        /// </summary>
        public LoadingList CurrentList { get { return mkLoadingList; } }
        // 加载列表
        private LoadingList mkLoadingList = new LoadingList();
        /// <summary>
        /// True from ProcessNextRequest starting a request until EndLastRequest ends it; Update
        /// polls IsEnding only while it is set.
        /// </summary>
        private bool mbIsLoading;
        private BundleRequest mkCurrentBundleRequest;
        #region BundleRequest
        /// <summary>
        /// Base queue entry: Begin fires the begin callback, IsEnding reports whether all work is
        /// counted, and End fires the all-loaded callback. The base version has no work, so it
        /// reports ended at once.
        /// </summary>
        public class BundleRequest
        {
            /// <summary>
            /// Set by Init. The BatchBundleRequest constructor already calls through it, so no
            /// request may be built before Init runs.
            /// </summary>
            public static TnAssetLoader mkLoader;
            public LoadedCallback mkCallback;
            public object mkData;
            public BeginLoadingCallback mkBeginLoadingCallback;
            public object mkBegimData;
            public AllLoadedCallback mkAllLoadedCallback;
            public bool mbLoadDependencies = true;
            public BundleRequest(BeginLoadingCallback kBeginCallback, object kBeginData, LoadedCallback kCallback, object kData)
            {
                mkBeginLoadingCallback = kBeginCallback;
                mkBegimData = kBeginData;
                mkCallback = kCallback;
                mkData = kData;
            }
            public virtual void Begin()
            {
                if (mkBeginLoadingCallback != null)
                {
                    // Passes mkData, the same value later handed to the completion callbacks.
                    mkBeginLoadingCallback(mkData);
                }
            }
            public virtual bool IsEnding()
            {
                return true;
            }
            public virtual void End()
            {
                if (mkAllLoadedCallback != null)
                {
                    // The name argument is null on this path.
                    mkAllLoadedCallback(null, mkData);
                }
            }
        }

        /// <summary>
        /// Loads one bundle and its dependencies through the loader's shared LoadingList, then
        /// hands the asset named by the mapped path to the callback.
        /// </summary>
        public class SingleBundleRequest : BundleRequest
        {
            /// <summary>
            /// Kept as the caller gave it. It is mapped with TnPathTools.GetRealPath whenever the
            /// bundle or asset is looked up, but the callback receives this unmapped form.
            /// </summary>
            public string mstrBundlePath;
            /// <summary>
            /// Null for cache hits that LoadAsset ends at once; set to the loader's shared list
            /// only when the request is queued.
            /// </summary>
            public LoadingList mkLoadingList;
            public SingleBundleRequest(string strBundlePath, BeginLoadingCallback kBeginCallback, object kBeginData, LoadedCallback kCallback, object kData) :
                base(kBeginCallback, kBeginData, kCallback, kData)
            {
                mstrBundlePath = strBundlePath;
            }

            public override bool IsEnding()
            {
                // With no list there is nothing to wait for. Otherwise the request is done when
                // every entry has been counted. LoadBundle runs synchronously and always calls
                // back, so this is normally already true when Begin returns.
                if (mkLoadingList == null || mkLoadingList.ResCount == mkLoadingList.muiLoadedCount)
                {
                    return true;
                }
                return false;
            }

            public override void Begin()
            {
                base.Begin();
                if (mkLoadingList != null)
                {
                    string strBundlePath = TnPathTools.GetRealPath(mstrBundlePath);
                    // Init resets the shared list's counters and gathers this request's paths, so
                    // counts left by the previous request cannot reach IsEnding.
                    mkLoadingList.Init(strBundlePath, mbLoadDependencies);
                    mkLoadingList.LoadList();
                }
            }

            public override void End()
            {
                // Uses the bundle the list ended with, which is null if the main bundle failed to
                // load; in that case only the all-loaded callback runs.
                End(mkLoadingList.mkBundle);
            }
            /// <summary>
            /// Also called directly by LoadAsset with a cached bundle. The per-bundle callback runs
            /// only when both it and the bundle exist, while the base End runs in every case.
            /// </summary>
            public void End(AssetBundle kBundle)
            {
                if (mkCallback != null && kBundle != null)
                {
                    string strBundlePath = TnPathTools.GetRealPath(mstrBundlePath);
                    // The asset name is the mapped bundle path itself. The result, which may be
                    // null, is cached before the callback sees it.
                    UnityEngine.Object kObj = kBundle.Load(strBundlePath);

                    BundleRequest.mkLoader.AddLoadedAsset(strBundlePath, kObj);
                    mkCallback(mstrBundlePath, kBundle, kObj, mkData);
                }
                base.End();
            }
        }

        /// <summary>
        /// Loads several bundles, each through its own LoadingList, all started in Begin. It ends
        /// when every list is complete, then caches one asset per loaded bundle and fires the
        /// all-loaded callback once.
        /// </summary>
        public class BatchBundleRequest : BundleRequest
        {
            private uint muiLoadedCount;
            private LoadingList[] mkAllLoadingList;

            public BatchBundleRequest(string[] kBatchPaths, BeginLoadingCallback kBeginCallback, object kBeginData, LoadedCallback kCallback, object kData) :
                base(kBeginCallback, kBeginData, kCallback, kData)
            {
                if (kBatchPaths != null)
                {
                    mkAllLoadingList = new LoadingList[kBatchPaths.Length];
                    for (int i = 0; i < mkAllLoadingList.Length; i++)
                    {
                        LoadingList list = new LoadingList();
                        string strBundlePath = TnPathTools.GetRealPath(kBatchPaths[i]);
                        list.Init(strBundlePath, mbLoadDependencies);
                        // Each finished list adds one to the loader's processed count, matching
                        // the one request count that LoadBatchAsset adds per path.
                        list.mkOnLoaded += BundleRequest.mkLoader.OnLoadingListLoaded;
                        list.mkOnLoaded += OnListLoaded;
                        mkAllLoadingList[i] = list;
                    }
                }
            }
            /// <summary>
            /// Unlike the base Begin, this fires no begin callback; LoadBatchAsset passes none
            /// anyway.
            /// </summary>
            public override void Begin()
            {
                if (mkAllLoadingList != null)
                {
                    foreach (LoadingList list in mkAllLoadingList)
                    {
                        list.LoadList();
                    }
                }
            }

            public override bool IsEnding()
            {
                // A null path array leaves no lists, so the base result ends the request at once.
                // For example, lists with ResCount 2 and 3 end only when their loaded counts reach
                // 2 and 3.
                if (mkAllLoadingList != null)
                {
                    foreach (LoadingList list in mkAllLoadingList)
                    {
                        if (list.ResCount != list.muiLoadedCount)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return base.IsEnding();
            }
            private void OnListLoaded(LoadingList kCaller)
            {
                muiLoadedCount++;
            }
            public override void End()
            {
                // Lists whose main bundle failed hold a null bundle and are skipped. No per-bundle
                // callback is called, only the base all-loaded one.
                foreach (LoadingList list in mkAllLoadingList)
                {
                    if (list.mkBundle != null)
                    {
                        BundleRequest.mkLoader.AddLoadedAsset(list.mstrBundlePath, list.mkBundle.Load(list.mstrBundlePath));
                    }
                }
                base.End();
            }
        }

        /// <summary>
        /// Depth-first loader over the dependency graph. The constructor recursively builds one
        /// node per dependency, and LoadTree loads each node's children in order before the node
        /// itself, so a bundle is loaded only after everything it depends on.
        /// </summary>
        public class LoadingTree
        {
            /// <summary>
            /// These counters are shared by all trees and reset by CreateTree. SChildCount counts
            /// nodes built and SLoadedCount counts nodes whose load callback ran, so building a
            /// second tree resets the first tree's counts.
            /// </summary>
            public static uint SChildCount = 0;
            public static uint SLoadedCount = 0;
            public string mstrBundlePath = string.Empty;
            public List<LoadingTree> mkChildren = new List<LoadingTree>();
            public AssetBundle mkBundle;

            public uint muiLoadedChild = 0;
            public LoadingTree mkParent;
            public static TnAssetLoader mkLoader;
            
            /// <summary>
            /// With bLoadChild false the tree is a single node. For example, A depending on B and
            /// C, with B depending on D, gives SChildCount 4 and the load order D, B, C, A.
            /// </summary>
            public static LoadingTree CreateTree(string strBundlePath, bool bLoadChild)
            {
                SChildCount = 0;
                SLoadedCount = 0;
                return new LoadingTree(null, strBundlePath, bLoadChild);
            }
            private LoadingTree(LoadingTree kParent, string strBundlePath, bool bLoadChild)
            {
                SChildCount++;
                mstrBundlePath = strBundlePath;
                mkParent = kParent;
                if (bLoadChild)
                {
                    // Dependency paths are used as listed, without GetRealPath; a path with no
                    // FileDepend entry becomes a leaf.
                    ly.AssetDependencyManager.FileDepend kFileDepend = ly.AssetDependencyManager.GetInstance().GetFileDepend(strBundlePath);
                    if (kFileDepend != null)
                    {
                        foreach (string strPath in kFileDepend.mDependFiles)
                        {
                            mkChildren.Add(new LoadingTree(this, strPath, bLoadChild));
                        }
                    }
                }
            }

            /// <summary>
            /// A leaf loads its own bundle at once; any other node starts with child
            /// muiLoadedChild, which is 0 on a fresh node.
            /// </summary>
            public void LoadTree()
            {
                if (mkChildren.Count == 0)
                {
                    BeginLoad();
                    return;
                }
                LoadCurrentChild();
            }
            private void LoadCurrentChild()
            {
                mkChildren[(int)muiLoadedChild].LoadTree();
            }
            private void BeginLoad()
            {
                mkLoader.LoadBundle(mstrBundlePath, OnLoaded, null);
            }
            /// <summary>
            /// Called from a child's OnLoaded. It moves on to the next child, or loads this node's
            /// own bundle once the last child has reported.
            /// </summary>
            private void ChildLoadEnd()
            {
                muiLoadedChild++;
                if (muiLoadedChild >= mkChildren.Count)
                {
                    BeginLoad();
                }
                else
                {
                    LoadCurrentChild();
                }
            }

            /// <summary>
            /// Runs even when the bundle is null, because LoadBundle always calls back, so a failed
            /// dependency does not stall its parent. The root has no parent, so when it finishes
            /// SLoadedCount equals SChildCount and nothing else is notified.
            /// </summary>
            public void OnLoaded(string strPath, AssetBundle kBundle, UnityEngine.Object obj, object kData)
            {
                SLoadedCount++;
                mkBundle = kBundle;

                if (mkParent != null)
                {
                    mkParent.ChildLoadEnd();
                }
            }
        }

        /// <summary>
        /// Holds a bundle path with its dependency paths and loads them through the loader. It
        /// counts completions in muiLoadedCount until they equal ResCount, and mkOnLoaded fires
        /// once the main bundle has been handled.
        /// </summary>
        public class LoadingList
        {
            /// <summary>
            /// Public so the request IsEnding checks can compare it with ResCount.
            /// </summary>
            public uint muiLoadedCount = 0;
            public static int SMaxLoadingCount = -1;
            public string mstrBundlePath = string.Empty;
            
            public static TnAssetLoader mkLoader;

            public uint ResCount { get { return muiLoadResCount; } }
            
            public AssetBundle mkBundle;
            public delOnLoadingListLoaded mkOnLoaded;
            private int miLoadingCount=0;
            private uint muiLoadResCount = 0;
            private List<string> mkResPath;
            public LoadingList()
            {
                mkResPath = new List<string>();
            }
            /// <summary>
            /// With bLoadChild the paths come from GetDependListExt; otherwise the list holds only
            /// the bundle itself. Call it before LoadList and again before each reuse, because it
            /// also zeroes both counters and fixes ResCount.
            /// </summary>
            public void Init(string strBundlePath,bool bLoadChild)
            {
                muiLoadedCount = 0;
                mstrBundlePath = strBundlePath;
                mkResPath.Clear();
                if (bLoadChild)
                {
                    ly.AssetDependencyManager.GetInstance().GetDependListExt(mstrBundlePath, mkResPath);
                }
                else
                {
                    mkResPath.Add(strBundlePath);
                }
                muiLoadResCount = (uint)mkResPath.Count;
                miLoadingCount = 0;
            }
            /// <summary>
            /// An empty list returns without loading anything or firing mkOnLoaded, yet IsEnding
            /// still passes because 0 equals 0.
            /// </summary>
            public void LoadList()
            {
                if (ResCount == 0)
                {
                    return;
                }

                // A cached main bundle marks the whole list as loaded without touching its
                // dependencies.
                mkBundle = mkLoader.GetCachedBundle(mstrBundlePath);
                if (mkBundle != null)
                {
                    muiLoadedCount = ResCount;
                    if (mkOnLoaded != null)
                    {
                        mkOnLoaded(this);
                    }
                    return;
                }

                // Entry 0 is skipped and the main bundle is loaded last by LoadMain, so
                // dependencies load before the bundle that needs them. For ResCount 3, entries 1
                // and 2 and then the main bundle bring the count to 3.
                if(mkResPath.Count>1)
                {
                    for (int i = 1; i < mkResPath.Count; ++i)
                    {
                        mkLoader.LoadBundle(mkResPath[i], OnSingleLoaded, null);
                    }
                }

                LoadMain();
            }

            private void LoadMain()
            {
                mkLoader.LoadBundle(mstrBundlePath, OnMainLoaded, null);
            }
            private void OnLimitAssetLoaded(string strPath, AssetBundle kBundle, UnityEngine.Object obj, object kData)
            {
                muiLoadedCount++;
                LoadLast();
            }
            private void LoadLast()
            {
                if (miLoadingCount < ResCount)
                {
                    if (miLoadingCount == ResCount - 1)
                    {
                        miLoadingCount++;
                        LoadMain();
                    }
                    else
                    {
                        miLoadingCount++;
                        mkLoader.LoadBundle(mkResPath[miLoadingCount], OnLimitAssetLoaded, null);
                    }
                }
            }
            /// <summary>
            /// Only counts; on success LoadBundle has already cached the dependency bundle.
            /// </summary>
            private void OnSingleLoaded(string strPath, AssetBundle kBundle, UnityEngine.Object obj, object kData)
            {
                muiLoadedCount++;
            }
            /// <summary>
            /// Fires mkOnLoaded even when the bundle is null, since LoadBundle also calls back on
            /// failure. For the loader's own shared list, this increments SceneProcessedCount.
            /// </summary>
            private void OnMainLoaded(string strPath, AssetBundle kBundle, UnityEngine.Object obj, object kData)
            {
                muiLoadedCount++;
                mkBundle = kBundle;
                if (mkOnLoaded != null)
                {
                    mkOnLoaded(this);
                }
            }
        }
        ////////////////////////////////////////////////////////////////////////////////
        #endregion

        #region BundleLoadedCallback

        public class BundleLoadedCallback
        {
            public delegate void LoadedFunction(AssetBundle kBundle);
            public LoadedFunction mkLoadFunction;
			/// Call the callback function
            public void Call(AssetBundle kBundle)
            {

                if (mkLoadFunction != null)
                {
                    mkLoadFunction(kBundle);
                }
            }
        }
        #endregion
        /// <summary>
        /// Must run before any request is built or queued. It sets the local directories and points
        /// the static mkLoader fields of BundleRequest, LoadingTree and LoadingList at this
        /// instance. It subscribes OnLoadingListLoaded again on every call, so calling it twice
        /// counts each finished list twice. It returns true in every case.
        /// </summary>
        public bool Init(AssetManager kAssetManager, string strDependCfg, string strLocalDir)
        {
            mkAssetManager = kAssetManager;

            SLocalAssetPath = strLocalDir;
            SLocalAssetPathWWW = "file://" + SLocalAssetPath;
            BundleRequest.mkLoader = this;
			LoadingTree.mkLoader = this;
			LoadingList.mkLoader = this;
			mkLoadingList.mkOnLoaded += OnLoadingListLoaded;
            return true;
        }

        // Unload all the resource on the machine
        public void ClearBundles()
        {
            // The whole asset cache is emptied, including assets from pinned bundles, whose
            // bundles stay cached.
            mkCacheLoadedAssets.Clear();
            // Keys are collected and removed after the loop, because removing from a Dictionary
            // while enumerating it throws.
            List<string> kNeedClear = new List<string>();
            foreach (KeyValuePair<string, AssetBundle> kBundle in mkCacheBundle)
            {
                if (kBundle.Key != null && kBundle.Value != null)
                {
                    if (!mkAlwaysCacheBundle.Contains(kBundle.Key))
                    {
                        // Unload(false) frees the bundle but leaves assets already loaded from it
                        // alive.
                        kBundle.Value.Unload(false);
                        kNeedClear.Add(kBundle.Key);
                    }
                }
            }
            foreach (string strChild in kNeedClear)
            {
                mkCacheBundle.Remove(strChild);
            }
        }
        /// <summary>
        /// Maps the path, then unloads the cached bundle and drops it from the cache.
        /// </summary>
        public void RemoveBundle(string strBundleName)
        {
            RemoveBundle(strBundleName, true);
        }

        public void RemoveBundleAndDependenice(string strBundleName)
        {
			// remove loaded object
            string realPath = TnPathTools.GetRealPath(strBundleName);
            RemoveLoadAsset(realPath);
            RemoveBundleAndDepend_Imp(realPath);
        }
        private void RemoveBundleAndDepend_Imp(string strBundleName)
        {
            RemoveBundle(strBundleName);
            ly.AssetDependencyManager.FileDepend kFileDepend = ly.AssetDependencyManager.GetInstance().GetFileDepend(strBundleName);
            if(kFileDepend != null)
            {
                foreach(string strPath in kFileDepend.mDependFiles)
                {
                    RemoveBundleAndDepend_Imp(strPath);
                }
            }
        }

        public void RemoveBundle(string strBundleName, bool bUnload)
        {
            // Does nothing if the mapped path is not cached. With bUnload false the entry is only
            // forgotten and the bundle stays loaded.
            string realPath = TnPathTools.GetRealPath(strBundleName);        
            AssetBundle kBundle = GetCachedBundle(realPath);
            if (kBundle != null)
            {
                if (bUnload)
                {
                    kBundle.Unload(false);
                }
                mkCacheBundle.Remove(realPath);
            }
        }


        /// <summary>
        /// The current BatchRequests are finished
        /// </summary>
        public void FinishAllRequest()
        {
            // Drops every queued and pending request without calling End, so their callbacks never
            // run. StopCoroutine with a name stops only coroutines started with that same name.
            mkLoadingBundle.Clear();
            StopCoroutine("LoadSingleBundle");
            mkRequestQueue.Clear();

            muiSceneProcessedCount = 0;
            muiSceneRquestCount = 0;

            mkUIRequestQueue.Clear();

            mbIsLoading = false;
            // Clearing the current request together with the queue keeps Update from calling
            // EndLastRequest, whose Dequeue would throw on the empty queue.
            mkCurrentBundleRequest = null;

        }

        #region LoadScene
        /// <summary>
        /// Behaves as LoadAsset apart from its own warning text for an empty path.
        /// </summary>
        public void LoadScene(string strPath, LoadedCallback kCallback, object kData)
        {
            if (strPath.Equals(string.Empty))
            {
                Debug.LogWarning("LoadScene path empty");
                return;
            }
            LoadAsset(strPath, kCallback, kData);
        }
        #endregion

        #region LoadAsset
        /// <summary>
        /// Loads with dependencies and without an all-loaded callback.
        /// </summary>
        public void LoadAsset(string strPath, LoadedCallback kCallback, object kData)
        {
            LoadAsset(strPath, kCallback, null, kData, true);
        }
        private void LoadAsset(string strPath, LoadedCallback kCallback, AllLoadedCallback kAllLoadedCallback, object kData ,bool bLoadDependence)
        {
            if (strPath.Equals(string.Empty))
            {
                Debug.LogWarning("LoadAsset path empty");
                return;
            }

            // The cache check uses the mapped path, while the request keeps the original one for
            // its callback.
            string realPath = TnPathTools.GetRealPath(strPath);
            AssetBundle kBundle = GetCachedBundle(realPath);
            SingleBundleRequest kRequest = new SingleBundleRequest(strPath, null, null,kCallback, kData);
            kRequest.mkAllLoadedCallback = kAllLoadedCallback;
            kRequest.mbLoadDependencies = bLoadDependence;
            // A cache hit ends the request at once, without queuing it or counting it in the scene
            // progress totals, unless it carries the all-loaded callback behind queued requests.
            if (kBundle != null && (kAllLoadedCallback == null || mkRequestQueue.Count == 0))
            {
                kRequest.End(kBundle);
				return;
			}
            // Every queued single request shares mkLoadingList, which is only filled when Begin
            // runs.
            kRequest.mkLoadingList = mkLoadingList;
            mkRequestQueue.Enqueue(kRequest);
            muiSceneRquestCount++;
        }
        /// <summary>
        /// Subscribed to the shared list in Init and to each batch list, so every finished list
        /// counts once.
        /// </summary>
        public void OnLoadingListLoaded(LoadingList kCaller)
        {
            muiSceneProcessedCount++;
        }

        #region BatchAssets
        /// <summary>
        /// 批量加载资源
        /// </summary>
        /// <param name="strAssets">资源数组</param>
        public void LoadBatchAsset(string[] strAssets, AllLoadedCallback kAllLoadedCallback, object kData, bool bLoadDependence)
        {
            if (strAssets == null || strAssets.Length == 0)
            {
                // A null or empty batch completes synchronously by calling the all-loaded callback
                // at once.
                kAllLoadedCallback(null, kData);
                return;
            }

            BatchBundleRequest kRequest = new BatchBundleRequest(strAssets, null, null, null, kData);
            kRequest.mkAllLoadedCallback = kAllLoadedCallback;
            kRequest.mbLoadDependencies = bLoadDependence;
            mkRequestQueue.Enqueue(kRequest);
            // Adds one per path, matching one OnLoadingListLoaded per batch list.
            muiSceneRquestCount+=(uint)strAssets.Length;
        }

        /// <summary>
        /// Every path gets kPreBundleCallback, but only the last carries the all-loaded callback,
        /// so with a non-empty queue it waits behind the earlier requests. For example, three
        /// cached paths on an empty queue all finish synchronously inside this call.
        /// </summary>
        public void LoadAssets(List<string> bundleNames, LoadedCallback kPreBundleCallback, AllLoadedCallback kAllLoadedCallback, object kData, bool bLoadDependence)
        {
            if (bundleNames.Count == 0)
            {
                return;
            }
            for (int i = 0; i < bundleNames.Count - 1; i++)
            {
                LoadAsset(bundleNames[i], kPreBundleCallback, null, kData, bLoadDependence);
            }
            LoadAsset(bundleNames[bundleNames.Count - 1], kPreBundleCallback, kAllLoadedCallback, kData, bLoadDependence);
        }
        #endregion
        #endregion

        #region CacheOperator
        /// <summary>
        /// A plain lookup with no path mapping; callers pass mapped paths.
        /// </summary>
        public AssetBundle GetCachedBundle(string strBundle)
        {
            AssetBundle kBundle = null;
            if (mkCacheBundle.TryGetValue(strBundle, out kBundle))
            {
                return kBundle;
            }
            return null;
        }

        /// <summary>
        /// Returns assets cached by the request End methods, keyed by mapped path.
        /// </summary>
        public UnityEngine.Object GetCacheObject(string strBundle)
        {
            UnityEngine.Object obj = null;
            if (mkCacheLoadedAssets.TryGetValue(strBundle, out obj))
            {
                return obj;
            }
            return null;
        }	

        private BundleLoadedCallback GetLoadingCallback(string strPath)
        {
            BundleLoadedCallback kLoadFunc = null;
            if (mkLoadingBundle.TryGetValue(strPath, out kLoadFunc))
            {
                return kLoadFunc;
            }
            return null;
        }
        #endregion

        #region Process Loader

        /// <summary>
        /// Synchronous: opens the bundle from the local directory with AssetBundle.CreateFromFile
        /// and caches it. The callback runs in every case, with null when the file is missing or
        /// cannot be opened, which lets the counting callbacks in LoadingList and LoadingTree move
        /// past failures.
        /// </summary>
        private void LoadBundle(string strPath, LoadedCallback kCallback, object kData)
		{
			AssetBundle kBundle = GetCachedBundle(strPath);
			if (kBundle == null)	// 不存在则从本地加载资源包
			{
				// local mode
				string strLocal = GetBundleLocalPath(strPath);
				if (File.Exists(strLocal))
				{
                    kBundle = AssetBundle.CreateFromFile(strLocal);
                    if (kBundle != null)
                    {
                        mkCacheBundle[strPath] = kBundle;
                    }
                    else
                    {
                        ly.Game instance = ly.Game.GetInstance();
                        if (instance!=null)
                        {
                             uint uiInstance = instance.CurSceneTypeID;
                             byte uiInsType =instance.CurInstanceType;
                            // The allocated byte count is scaled to the megabyte figure the
                            // message prints; the scene and instance type are added only when a
                            // game instance exists.
                            Debug.LogError(string.Format("File is exist but can't create from file : {0} CurrentMem={1}MB Instance={2} InstType={3}", strPath,Profiler.GetTotalAllocatedMemory() * 9.536743e-07f,uiInstance,uiInsType));
                        }
                        else
                        {
                            Debug.LogError(string.Format("File is exist but can't create from file : {0} CurrentMem={1}MB", strPath, Profiler.GetTotalAllocatedMemory() * 9.536743e-07f));
                        }
                    }
				}
				else
				{
                    ly.Game instance = ly.Game.GetInstance();
                    if (instance != null)
                    {
                        uint uiInstance = instance.CurSceneTypeID;
                        byte uiInsType = instance.CurInstanceType;
                        Debug.LogError("file do not exist : " + strPath + "\tInstance=" + uiInstance + " InstanceType=" + uiInsType);
                    }
                    else
                    {
                        Debug.LogError("file do not exist : " + strPath);
                    }
				}
			}
            if (kCallback != null)
            {
                kCallback(strPath, kBundle, null, kData);
            }
		}

        private IEnumerator LoadSingleBundle(string strPath, LoadedCallback kCallback, object kData)
        {
            string strLocal = GetBundleLocalWWW(strPath);
			// The using block disposes the WWW after the bundle has been taken from it.
			using (WWW www = new WWW(strLocal))
			{
				yield return www;
				AssetBundle kBundle = null;
				// On error kBundle stays null and nothing is cached, but the pending callback
				// still runs.
				if (www.error != null)
				{
					Debug.LogError(www.error);
				}
				else
				{
					if(www.assetBundle == null)
					{
						Debug.LogError("Has no bundle : " + strLocal);
					}
					mkCacheBundle[strPath] = www.assetBundle;
					kBundle = www.assetBundle;
				}
				BundleLoadedCallback kLoadingCbk = GetLoadingCallback(strPath);
				mkLoadingBundle.Remove(strPath);
				if (kLoadingCbk != null)
				{
					kLoadingCbk.Call(kBundle);
				}
			}
        }

        public string GetBundleLocalPath(string strBundlePath)
        {
            return SLocalAssetPath + strBundlePath;
        }
        public string GetBundleLocalWWW(string strBundlePath)
        {
            return SLocalAssetPathWWW + strBundlePath;
        }
        public string GetBundleHttpPath(string strBundlePath)
        {
            // Spaces are escaped as %20; every other character is left as it is.
            string strBundle = AssetManager.GetHttpDir() + '/' + strBundlePath;
            string newUrl = strBundle.Replace(" ", "%20");
            return newUrl;
        }

        #endregion

        #region Load_Static_Asset
        /// <summary>
        /// The else branch starts at most one request per frame, while a request that has ended
        /// lets the next one start in the same frame. Because loads are synchronous, a request
        /// normally ends inside ProcessNextRequest itself.
        /// </summary>
        void Update()
        {
            if (mbIsLoading && mkCurrentBundleRequest != null)
            {
                if (mkCurrentBundleRequest.IsEnding())
                {
                    EndLastRequest();
                    ProcessNextRequest();
                }
            }
            else
            {
                ProcessNextRequest();
            }
        }
        void ProcessNextRequest()
        {
            if (mkRequestQueue.Count != 0)
            {
                // Peek rather than Dequeue: the request stays at the head while it runs, so
                // EndLastRequest dequeues exactly this one.
                mkCurrentBundleRequest = mkRequestQueue.Peek();
                mkCurrentBundleRequest.Begin();
                mbIsLoading = true;

                // Requests that complete during Begin end here without waiting for another frame.
                if (mkCurrentBundleRequest.IsEnding())
                {
                    EndLastRequest();
                }
            }
        }

        /// <summary>
        /// Process after load the bundle
        /// </summary>
        void EndLastRequest()
        {
            // Dequeued before End, so callbacks inside End see a queue without the finished
            // request; LoadAsset's cache-hit check depends on that count. A request queued by such
            // a callback starts on a later ProcessNextRequest.
            mkRequestQueue.Dequeue();
            if (mkCurrentBundleRequest != null)
            {
                mkCurrentBundleRequest.End();
                mkCurrentBundleRequest = null;
            }
            mbIsLoading = false;
        }
        #endregion

        #region AssetBundle
        //============= BundleMgr ============= 
        public static void SRemoveBundleAndDepend(string strBundleName)
        {
            // Static route to the running game's loader; does nothing when the main interface is
            // not set.
            ly.Game instance = ly.Game.GetInstance();
            Main kMainInterface = instance.MainInterface;
            if (kMainInterface != null)
            {
                kMainInterface.GetAssetManager().AssetLoader.RemoveBundleAndDependenice(strBundleName);
            }
        }

        /// <summary>
        /// Pins the path and, recursively, every dependency so ClearBundles keeps them. Duplicates
        /// are not added again, but their dependencies are still walked.
        /// </summary>
        public void AddDependCache(string strRealPath)
        {
            if (!mkAlwaysCacheBundle.Contains(strRealPath))
            {
                mkAlwaysCacheBundle.Add(strRealPath);
            }
            ly.AssetDependencyManager.FileDepend kFileDepend = ly.AssetDependencyManager.GetInstance().GetFileDepend(strRealPath);
            if (kFileDepend != null && kFileDepend.mDependFiles.Count > 0)
            {
                foreach (string strPath in kFileDepend.mDependFiles)
                {
                    AddDependCache(strPath);
                }
            }
        }
        #endregion

        #region Etc
        void OnDestroy()
        {
        }
        #endregion

     
#region UILoadAsset
        /// <summary>
        /// Bypasses the queue and the progress counters. It loads the mapped path synchronously
        /// without dependencies and passes the bundle with a null object to kCallback, then calls
        /// kAllLoadedCallback with the mapped path. No asset is taken out of the bundle or cached.
        /// </summary>
        public void LoadUIAsset(string strPath, LoadedCallback kCallback, AllLoadedCallback kAllLoadedCallback, object kData)
        {
            if (strPath.Equals(string.Empty))
            {
                Debug.LogWarning("LoadAsset path empty");
                return;
            }

            string realPath = TnPathTools.GetRealPath(strPath);

            LoadBundle(realPath, kCallback, kData);
            if (kAllLoadedCallback != null)
            {
                kAllLoadedCallback(realPath, kData);
            }
        }
#endregion

		/// <summary>
		/// Overwrites any earlier asset stored under the same name.
		/// </summary>
		public void AddLoadedAsset(string strBundleName, UnityEngine.Object kAsset)
		{
            mkCacheLoadedAssets[strBundleName] = kAsset;
		}

        /// <summary>
        /// Only drops the cache entry; the asset object itself is left alone.
        /// </summary>
        public void RemoveLoadAsset(string strBundleName)
		{
			mkCacheLoadedAssets.Remove(strBundleName);
		}

        #region Debug
        /// <summary>
        /// Logs every cached bundle path, then pauses play with Debug.Break when running in the
        /// editor.
        /// </summary>
        public void DebugAllCacheInfo()
        {
            Debug.Log(string.Format("--------------Cache Bundles Count[{0}]----------------", mkCacheBundle.Count));
            foreach (string str in mkCacheBundle.Keys)
            {
                Debug.Log("\t\t" + str);
            }
            if (Application.isEditor)
            {
                Debug.Break();
            }
        }

        public void DebugAllAssetInfo()
        {
            // Same pattern as DebugAllCacheInfo, over the cached asset names.
            Debug.Log(string.Format("--------------Cache Assets Count[{0}]----------------", mkCacheLoadedAssets.Count));
            foreach (string str in mkCacheLoadedAssets.Keys)
            {
                Debug.Log("\t\t" + str);
            }
            if (Application.isEditor)
            {
                Debug.Break();
            }
        }
        #endregion

    }
}
