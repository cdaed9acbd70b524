/*
 * Drives the load of the current scene and the loading screen. Awake clears the game's stored load
 * operation and shows a random tip, and Start calls Load once the asset manager is known. Load
 * either starts LoadLevelAsync at once, for "fakescene" or when packages are off, or has the asset
 * manager load the scene bundle and starts the level load in OnAssetBundleLoaded. Both paths store
 * the operation in Game, copy it to LoadingAsyncOp and set IsSwitchingScene. From then on Update
 * rotates tips and updates the loading bar.
 */
using ly;

public class SceneLoader : UnityEngine.MonoBehaviour
{
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void Awake()
	{
		Game.GetInstance().SetLoadAsyncOp(null);
		// Stays false until a level load has started, and Update does nothing before that.
		mBundleLoaded = false;
		mTipUpdateTime = 0.0f;
		mTips = DBManager.GetInstance().GetDB("DBTips") as DBStringSet;
		SetRandomTip();
	}
	
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void Start()
	{
		mAssetMgr = Game.GetInstance().MainInterface.GetAssetManager();
		Load();
	}

	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void SetRandomTip()
	{
		// The length check keeps the index range non-negative. With no tips data the loading tip
		// is left as it is.
		if (mTips != null && mTips.Data != null && mTips.Data.Length > 0) {
			int tmp = mTips.Data.Length-1;
			int idx = ly.Maths.Random_.Range(0, tmp);
			string txt = mTips.Data[idx];
			ly.ui.UIManager.GetInstance().UIMain.SetLoadingTip(txt);
			
		}
	}
	
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void Update()
	{
		if (!mBundleLoaded)
			return;

		if (mTips != null) {
			// Time.deltaTime is in seconds, so tips change every 30 seconds once loading has
			// begun.
			mTipUpdateTime += UnityEngine.Time.deltaTime;
			if (mTipUpdateTime >= mTipUpdateTimeInteval) {
				mTipUpdateTime = 0.0f;
				SetRandomTip();
			}
		}
		if (LoadingAsyncOp != null) {
			double progress = LoadingAsyncOp.progress;
			// Forcing 1 on isDone makes the bar show full when the operation is done, whatever
			// progress it last reported.
			if (LoadingAsyncOp.isDone) {
				progress = 1;
			}
			ly.ui.UIManager.GetInstance().UIMain.UpdateLoadingBar(progress);
		}		
	}

	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void Load()
	{
		string curScene = Game.GetInstance().GetCurScene();
		if ("fakescene".Equals(curScene) || Game.GetInstance().IsUsePackage() == false) {
			mBundleLoaded = true;
			Game.GetInstance().SetLoadAsyncOp(UnityEngine.Application.LoadLevelAsync(curScene));
			LoadingAsyncOp = Game.GetInstance().GetLoadAsyncOp();
			Game.GetInstance().IsSwitchingScene = true;
			return;
		}
		//load scene bundle
		string scenepath = GetScenePath();
		// On an empty map path nothing is loaded and mBundleLoaded stays false, so the loading
		// screen stops updating.
		if (string.Empty.Equals(scenepath)) {
			UnityEngine.Debug.LogError("场景路径不正确");
			return;
		}
		mAssetMgr.LoadScene(scenepath, OnAssetBundleLoaded, null);
	}

	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetScenePath()
	{
		return DBMapPath.GetInstance().GetMapPath(Game.GetInstance().GetCurScene());
	}
	
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnAssetBundleLoaded(string name, UnityEngine.AssetBundle bundle, UnityEngine.Object obj, object userData)
	{
		mBundleLoaded = true;
		string curScene = Game.GetInstance().GetCurScene(); 
		if (Game.GetInstance().IsUsePackage()) {
			// In package mode the level is loaded by its lowercased name.
			Game.GetInstance().SetLoadAsyncOp(UnityEngine.Application.LoadLevelAsync(curScene.ToLower()));
		} else {
			
			Game.GetInstance().SetLoadAsyncOp(UnityEngine.Application.LoadLevelAsync(curScene));
		}
		LoadingAsyncOp = Game.GetInstance().GetLoadAsyncOp();
		Game.GetInstance().IsSwitchingScene = true;
	}
	
	protected bool mBundleLoaded = false;
	protected AssetManager mAssetMgr;
	public UnityEngine.AsyncOperation LoadingAsyncOp;

	private float mTipUpdateTimeInteval = 30.0f;
	private float mTipUpdateTime = 0.0f;
	private DBStringSet mTips = null;
}
