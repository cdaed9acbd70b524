/*
 * Main is the scene-level MonoBehaviour hub. It builds or reuses a persistent "Core" object that
 * carries music, the debug console, HTTP and asset components, and it keeps inspector settings in
 * step with the Game singleton across scene loads. Actors are spawned through
 * CreateGameObjectForActorType: a prefab already held in mActorPrefabHash is instantiated at once;
 * otherwise CreateObject_ places a loading placeholder, and _ActorAssetLoaded later moves the real
 * prefab's children, animations and settings onto it. Live actors are tracked by UnitID in
 * mActorSet and mPlayerSet, and other objects in mObjectSet, until DestroyActor or DestroyScene
 * removes them. OnProcessCmd runs console commands, and Update fades the Core music toward the
 * configured volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ly;
using Net;
using ly.ui; 
using Quabeto;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Update overwrites this every frame with whether Game currently has a joystick, so the
    /// inspector value lasts only until the first Update outside editor mode.
    /// </summary>
    public bool UseSimJoyStick = false;

    /// <summary>
    /// On the first Awake these inspector values are copied into Game. On later Awakes, once Game
    /// is initialised, they are overwritten from Game, so they show the live session values.
    /// </summary>
    public string ServerIP;
    public int ServerPort;
    public string Account;
    public string Password;

    /// <summary>
    /// Applied to Game only on the first Awake; later Awakes read GameMode back from Game. The
    /// console hook in Awake tests it as a bit flag.
    /// </summary>
    public Game.EGameMode GameMode;
    public Game.EPlatform Platform;

    /// <summary>
    /// Passed to Game on first initialisation and restored from Game afterwards.
    /// </summary>
    public string mReplayFileName;
    /// <summary>
    /// Bounds used by ClampScenePosition; the Vector2 y component limits world z in the 3D
    /// overload. Awake resets a (0,0) maximum to (100,100).
    /// </summary>
    public Vector2 MapSizeMin = new Vector2(00f, 00f);
    public Vector2 MapSizeMax = new Vector2(100f, 100f);

    /// <summary>
    /// Set in Awake to the Game singleton, and Main registers itself as Game.MainInterface.
    /// </summary>
    protected Game mGame;
    protected DebugUI mDebugUI;
    protected CameraControl mCameraControl;
    protected Camera mCamera;
    /// <summary>
    /// Replaced every frame by Update from Game.Joystick, so SetJoyStick only holds until the next
    /// frame.
    /// </summary>
    protected ly.ui.UIJoystick mJoyStickInstance;
    protected Actor mLocalPlayer;
    /// <summary>
    /// mAssetMgr and mHttpReq are components on the persistent Core object, fetched or added in
    /// Awake.
    /// </summary>
    protected AssetManager mAssetMgr;
    protected HttpRequest mHttpReq;
    /// <summary>
    /// Created with the Main instance; Init runs in Start, and actors are added in
    /// SetPlayerByConfig and removed in DestroyActor and DestroyScene.
    /// </summary>
    protected UIPlayerStatusManager mUIPSM = new UIPlayerStatusManager();

    /// <summary>
    /// Static, so it keeps its value across scene reloads; Awake starts scene music only while it
    /// is true, and the audio_off and audio_on commands set it.
    /// </summary>
    public static bool MusicEnable = true;
    /// <summary>
    /// Flipped by the guidedebug console command and applied to every UISprite of UIHintWindow.
    /// </summary>
    public bool showGuideSprite;

    /// <summary>
    /// The Core object is created once with DontDestroyOnLoad and later found again by name, so
    /// every Main in later scenes shares it.
    /// </summary>
    private GameObject mCoreObject = null;
    public GameObject CoreObject
    {
        get { return mCoreObject; }
    }

    // 记录相同prefabname的叠加数量
    // Key 为Prefabname
    // Value 为叠加次数.
    protected Dictionary<string, int> mActorPrefabNameCountDict;

    // 记录gameObject的Hashcode和它的prefabName的对应关系，通过这个关系可以查到prefab的叠加数量.
    protected Dictionary<int, string> mActorHashCodePrefabNameDict;

    /// <summary>
    /// Two lookups, hash code to prefab name and then name to count; a hash code that was never
    /// recorded and a name with no count entry both give 0.
    /// </summary>
    public int GetPrefabCloneCountByGameObjectHashCode(int gameObjectHashCode)
    {
        string fullPrefabName = string.Empty;
        bool keyExist = mActorHashCodePrefabNameDict.TryGetValue(gameObjectHashCode, out fullPrefabName);
        if ( keyExist )
        {
            int cloneCount = 0;
            keyExist = mActorPrefabNameCountDict.TryGetValue(fullPrefabName, out cloneCount);
            if ( keyExist == false)
            {
                return 0;
            }
            else
            {
                return cloneCount;
            }
        }
        return 0;
    }

    /// <summary>
    /// Loaded prefab objects keyed by a lowercase "resources..." path with ".prefab" suffix,
    /// initial capacity 53. _ActorAssetLoaded and OnAllActorPrefabsCached fill it,
    /// CreateGameObjectForActorType reads it, a name whose clone count drops to zero loses its
    /// entry, and ClearAllCacheObjects empties it.
    /// </summary>
    protected Hashtable mActorPrefabHash;

    /// <summary>
    /// 当GameObject的第一次添加时，要进行GameObject和Prefab相互关系的记录，这样好在由GameObject反查出Prefab
    /// </summary>
    /// <returns>增加之后的值</returns>
    protected int RecordGameObjectHashCodeAndIncreasePrefabCloneCount(int gameObjectHashCode, string fullPrefabName)
    {
        // An already recorded hash code changes nothing: the current count is returned when the
        // stored name matches, and 0 when it does not. Example: recording two new objects of "a/b"
        // returns 1, then 2; recording the second one again returns 2 without incrementing.
        int curPrefabCloneCount = 0;
        string tempFullPrefabName = string.Empty;
        bool keyExist = mActorHashCodePrefabNameDict.TryGetValue(gameObjectHashCode, out tempFullPrefabName);
        if ( keyExist )
        {
            if (tempFullPrefabName.Equals(fullPrefabName))
            {
                keyExist = mActorPrefabNameCountDict.TryGetValue(tempFullPrefabName, out curPrefabCloneCount);
                if (keyExist == false)
                {
                    return 0;
                }
                else
                {
                    return curPrefabCloneCount;
                }//IF Count Key is Exist End
            }
            else//TempFullPrefabName not equals fullPrefabName
            {
                return 0;
            }
        }
        // 插入Hash数据
        mActorHashCodePrefabNameDict.Add(gameObjectHashCode, fullPrefabName);

        // 增加计数
        keyExist = mActorPrefabNameCountDict.TryGetValue(fullPrefabName, out curPrefabCloneCount);
        // A name seen for the first time starts at 1; otherwise the stored count is increased by
        // one and returned.
        if ( keyExist )
        {
            mActorPrefabNameCountDict[fullPrefabName] = curPrefabCloneCount + 1;
            return curPrefabCloneCount + 1;
        }
        else
        {
            mActorPrefabNameCountDict[fullPrefabName] = 1;
            return 1;
        }
    }

    /// <summary>
    /// Returns the remaining clone count, 0 when the last clone is gone, and -1 when the hash code
    /// or its count is unknown.
    /// </summary>
    protected int RemoveGameObjectHashCodeAndDecresePrefabCloneCount(int gameObjectHashCode)
    {
        int curPrefabCloneCount = 0;
        string fullPrefabName = string.Empty;
        bool keyExist = mActorHashCodePrefabNameDict.TryGetValue(gameObjectHashCode, out fullPrefabName);
        if (keyExist)
        {
            keyExist = mActorPrefabNameCountDict.TryGetValue(fullPrefabName, out curPrefabCloneCount);
            if (keyExist)
            {
                // Example: a count of 3 becomes 2 and 2 is returned. A count of 1 removes the
                // count entry and the cached prefab in mActorPrefabHash, so the next creation of
                // that prefab has to load it again.
                if (curPrefabCloneCount - 1 == 0)
                {
                    mActorPrefabNameCountDict.Remove(fullPrefabName);
                    mActorPrefabHash.Remove(fullPrefabName);
                    return 0;
                }
                else
                {
                    mActorPrefabNameCountDict[fullPrefabName] = curPrefabCloneCount - 1;
                    return curPrefabCloneCount - 1;
                }
            }
            else
            {
                return -1;
            }
        }// IF HashCode Key is Exist End

        return -1; // DELETE FAILED
    }

    /// <summary>
    /// Set in Awake, so the Main that awoke last is returned by GetInstance, which returns null
    /// before any Awake.
    /// </summary>
    private static Main SInstance = null;

    public UIPlayerStatusManager ActorStatus
    {
        get { return mUIPSM; }
    }

    /// <summary>
    /// Set by the exit console command; Update calls Game.Quit on the following frame instead of
    /// quitting inside the command handler.
    /// </summary>
    protected bool mPendingExit = false;
    /// <summary>
    /// In the create methods shown, every player, remote player, robot and monster goes into
    /// mActorSet, and only players and robots also go into mPlayerSet. mObjectSet holds non-actor
    /// objects such as invasion portals. NPCs go to NpcManager instead. Dictionary.Add throws on a
    /// duplicate UnitID, so an id must be destroyed before it is reused.
    /// </summary>
    protected Dictionary<zenvodor.app.unit.UnitID, Actor> mActorSet;
    protected Dictionary<zenvodor.app.unit.UnitID, Actor> mPlayerSet;
    protected Dictionary<zenvodor.app.unit.UnitID, GameObject> mObjectSet;
    public Dictionary<zenvodor.app.unit.UnitID, Actor> PlayerSet
    {
        get { return mPlayerSet; }
    }
    public Dictionary<zenvodor.app.unit.UnitID, Actor> ActorSet
    {
        get { return mActorSet; }
    }

    /// <summary>
    /// Returns the first Camera found under the UIMain object of UIManager.
    /// </summary>
    public Camera GetUICamera()
    {
        UIMain uiMain = UIManager.GetInstance().UIMain;
        Camera vUICamear = uiMain.GetComponentInChildren<Camera>();
        return vUICamear;
    }

    void Awake()
    {
        Debug.Log("GameMode:" + GameMode);
        Debug.Log("Platform:" + Platform);

        // Assigned before any other setup, so Main.GetInstance already returns this object while
        // the rest of Awake, including Game.Init, runs.
        SInstance = this;
        mActorPrefabHash = new Hashtable(53);
        mActorPrefabNameCountDict = new Dictionary<string, int>();
        mActorHashCodePrefabNameDict = new Dictionary<int, string>();
        mGame = Game.GetInstance();
        ly.ClientEventMgr vClientEvtMgr = ClientEventMgr.GetInstance();
        mGame.MainInterface = this;
        // A maximum of exactly (0,0) is taken as unset and replaced by the default 100 by 100 map.
        if (this.MapSizeMax.x == 0 && this.MapSizeMax.y == 0)
        {
            this.MapSizeMax.Set(100, 100);
        }
        mActorSet = new Dictionary<zenvodor.app.unit.UnitID, Actor>();
        mPlayerSet = new Dictionary<zenvodor.app.unit.UnitID, Actor>();
        mObjectSet = new Dictionary<zenvodor.app.unit.UnitID, GameObject>();
        mPendingExit = false;
        // CameraControl and Camera are taken from this same GameObject; either may be null, and
        // CreateLocalPlayer checks CameraControl before use.
        mCameraControl = (CameraControl)GetComponent("CameraControl");
        mCamera = GetComponent<Camera>();
        GameObject core = null;
        // First-time path: mode and platform go into Game, and a new Core gets a looping
        // AudioSource and a Heart component. DontDestroyOnLoad keeps Core alive through scene
        // changes, so later Awakes take the else branch and find it by name.
        if (!mGame.IsInited())
        {
            mGame.GameMode = this.GameMode;
            // When Game does not report net mode, the static BundleFilesManager.SBEnable flag is
            // switched off before anything else loads.
            if(!mGame.IsNetMode())
            {
                BundleFilesManager.SBEnable = false;
            }

            mGame.Platform = this.Platform;
            core = new GameObject("Core");
            if(core != null)
            {
                AudioSource audioSource = core.AddComponent<AudioSource>();
                audioSource.playOnAwake = true;
                audioSource.loop = true;
                // 给Core加上Heart监控客户端的健康度
                core.AddComponent<ly.Heart>();
            }

            GameObject.DontDestroyOnLoad(core);
        }
        else
        {
            core = GameObject.Find("Core");
        }
        mCoreObject = core;

        // Get-or-add reuses the components already on the persistent Core on later scene loads
        // instead of stacking duplicates; the same pattern follows for HttpRequest and
        // AssetManager.
        mDebugUI = core.GetComponent<DebugUI>();
        if(mDebugUI == null)
        {
            mDebugUI = core.AddComponent<DebugUI>();
        }
        // GameMode is tested as a bit flag: console commands are hooked up only when the GM_Game
        // bit is clear. Unsubscribing first replaces a handler left by an earlier Main rather than
        // adding a second one.
        if((mGame.GameMode & ly.Game.EGameMode.GM_Game) != ly.Game.EGameMode.GM_Game)
        {
            mDebugUI.UnsubscribeAllProcessCmd();
            mDebugUI.SubscribeProcessCmd(this.OnProcessCmd);
        }

        ////////////////////////////////////////////
        // 执行 Notidication Hook
        Debug.Log("____Notifcation Init");
        // Pending notifications are cleared on every Awake, not only on the first one.
        ly.PortalClient.ClearAllNotification();
        ////////////////////////////////

        Screen.orientation = ScreenOrientation.Landscape;

        mHttpReq = core.GetComponent<HttpRequest>();
        if(mHttpReq == null)
        {
            mHttpReq = core.AddComponent<HttpRequest>();
        }

        mAssetMgr = core.GetComponent<AssetManager>();
        if(mAssetMgr == null)
        {
            mAssetMgr = core.AddComponent<AssetManager>();
        }

        // The same IsInited test as above chooses between first-time setup and restoring inspector
        // fields from Game. mGame.Init() is the last step of the first-time path, after the
        // settings and the UI root are in place.
        if (!mGame.IsInited())
        {
            mGame.ServerIP = this.ServerIP;
            mGame.ServerPort = this.ServerPort;
            mGame.Account = this.Account;
            mGame.Password = this.Password;
            mGame.mReplayFileName = mReplayFileName;

            ly.ui.UIManager.InitInstance();

            // The UI root prefab is loaded from Resources and instantiated once; the instance
            // itself is not kept in a field here.
            UnityEngine.Object uiRoot = Resources.Load("UI/UIRoot");
            GameObject vUIRootGameObject = (GameObject)GameObject.Instantiate(uiRoot);

            mGame.Init();
        }
        else
        {
            // On later loads the inspector fields take the values stored in Game, so this
            // component shows the session settings rather than its own.
            ServerIP = mGame.ServerIP;
            ServerPort = mGame.ServerPort;
            Account = mGame.Account;
            Password = mGame.Password;
            GameMode = mGame.GameMode;
            mReplayFileName = mGame.mReplayFileName;
        }

        // An AudioSource on the Main object is treated as the scene's music. When its clip differs
        // from Core's, the clip moves to the Core source at volume 0 so Update can fade it in. If
        // the clips are equal, Core keeps playing untouched. The local source is destroyed in both
        // cases.
        AudioSource aus = GetComponent<AudioSource>();
        if(aus != null)
        {
            AudioSource auCore = core.GetComponent<AudioSource>();
            if(auCore.clip != aus.clip)
            {
                auCore.clip = aus.clip;
                auCore.volume = 0;
                auCore.enabled = !ly.GlobalSettings.GetInstance().Mute;
                // The clip starts only when the Core source is enabled (not muted) and MusicEnable
                // is set; with MusicEnable cleared it is stopped instead.
                if(MusicEnable)
                {
                    if (auCore.enabled && MusicEnable)
                    {
                        auCore.Play();
                    }                        
                }
                else
                {
                    auCore.Stop();
                }
            }
            Destroy(aus);
        }
        // Whatever happened above, the Core music source's enabled state is brought in line with
        // the Mute setting.
        aus = mCoreObject.GetComponent<AudioSource>();
        if(aus != null)
        {
            aus.enabled = !ly.GlobalSettings.GetInstance().Mute;
        }
    }

    /// <summary>
    /// Null or empty input changes nothing. Otherwise, among the direct children of the scene
    /// object named "collision", only the child whose name equals the argument is activated and all
    /// others are deactivated; with no match, every child ends up inactive.
    /// </summary>
    public void InitCollision(String strActiveCollistion)
    {
        if(strActiveCollistion == null || strActiveCollistion.Length == 0)
        {
            return;
        }
        GameObject vGameObj = GameObject.Find("collision");
        if(vGameObj != null)
        {
            for(int i = 0; i < vGameObj.transform.childCount; i++)
            {
                Transform vTransform = vGameObj.transform.GetChild(i);
                if(vTransform.name.Equals(strActiveCollistion))
                {
                    vTransform.gameObject.SetActive(true);
                }
                else
                {
                    vTransform.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Example: with bounds (0,0)-(100,100), (120,-5) becomes (100,0).
    /// </summary>
    public Vector2 ClampScenePosition(Vector2 v)
    {
        v.x = Mathf.Clamp(v.x, MapSizeMin.x, MapSizeMax.x);
        v.y = Mathf.Clamp(v.y, MapSizeMin.y, MapSizeMax.y);
        return v;
    }
    /// <summary>
    /// Clamps x and z only, and z uses the y components of the map bounds; height y is left
    /// unchanged.
    /// </summary>
    public Vector3 ClampScenePosition(Vector3 v)
    {
        v.x = Mathf.Clamp(v.x, MapSizeMin.x, MapSizeMax.x);
        v.z = Mathf.Clamp(v.z, MapSizeMin.y, MapSizeMax.y);
        return v;
    }

    public static Main GetInstance()
    {
        return SInstance;
    }

    /// <summary>
    /// Asset-load callback that logs the name and the text of the bundle's main asset; the cast to
    /// TextAsset with "as" yields null for other asset types.
    /// </summary>
    void _InitFileLoaded(string name, AssetBundle bundle, UnityEngine.Object obj)
    {
        mGame.Log("Asset Loaded:" + name);
        UnityEngine.TextAsset vTextAsset = (bundle.mainAsset as UnityEngine.TextAsset);
        mGame.Log(vTextAsset.text);
    }

    /////////////////////////////////////////////////////////////////////////////
    //以下为客户端访问main节点的相关信息
    //这些在最终发布时建议按根据功能类别分散到不同的manager中, 不能堆在main节点下

    public Camera GetCamera()
    {
        return mCamera;
    }

    public CameraControl GetCameraControl()
    {
        return mCameraControl;
    }

    /// <summary>
    /// Reflects the joystick Update copied from Game on the last frame.
    /// </summary>
    public ly.ui.UIJoystick GetJoyStick()
    {
        return mJoyStickInstance;
    }
    public void SetJoyStick(ly.ui.UIJoystick joy)
    {
        mJoyStickInstance = joy;
    }

    public AssetManager GetAssetManager()
    {
        return mAssetMgr;
    }

    public HttpRequest GetHttpRequest()
    {
        return mHttpReq;
    }
    
    public void SetLocalPlayer(Actor player)
    {
        mLocalPlayer = player;
    }

    /// <summary>
    /// The "as" cast returns null when no player is stored or the stored actor is not a
    /// LocalPlayer.
    /// </summary>
    public LocalPlayer GetLocalPlayer()
    {
        return mLocalPlayer as LocalPlayer;
    }

    /// <summary>
    /// Reads the "ModelName" column of the DBActor record keyed by the id as text, turns every
    /// double quote into '/' and strips one leading '/'. Example: a stored value of "\"actor\"hero"
    /// becomes "/actor/hero", then "actor/hero". A missing table, a missing record (logged) or an
    /// empty value gives an empty string.
    /// </summary>
    public string GetPrefabName( uint type_id )
    {        
        ly.DBActor dBActor = DBManager.GetInstance().GetDB<ly.DBActor>();   
        if(dBActor.Table == null) return string.Empty;     
        string sID = type_id.ToString();
        if(!dBActor.Table.RecordExist(sID))
        {
            Debug.LogError(string.Format("GetPreFabName Id:[{0}] don't exist", sID));
            return "";
        }
        string sKey = "ModelName";
        string sFullName = dBActor.Table.Select(sID, sKey);
        if(sFullName.Length == 0) return string.Empty;
        sFullName = sFullName.Replace("\"", "/");
        if(sFullName[ 0 ] == '/')
        {
            sFullName = sFullName.Substring( 1 );
        }
        return sFullName;
    }

    /// <summary>
    /// The type index comes from the structure that matches the unit type: AOIPlayer for player and
    /// system units, AOIMonster for monsters, ClientNpc for NPCs, and "0" for anything else. It is
    /// then resolved through DBActor.GetModelNameByID.
    /// </summary>
    public string GetPrefabName(Game.UnitCacheInfo info)
    {
        string uid = "0";
        if((int)info.UnitType == (int)zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER || info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_SYSTEM)
        {
            uid = info.AOIPlayer.type_idx.ToString();
        }
        else if(info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_MONSTER)
        {
            uid = info.AOIMonster.type_idx.ToString();
        }
        else if(info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_NPC)
        {
            uid = info.ClientNpc.type_idx.ToString();
        }
        string modelName = DBActor.GetInstance().GetModelNameByID(uid);
        return modelName;
    }

    /// <summary>
    /// The object is registered under Game's LocalPlayerID rather than info.UnitID. Because
    /// Dictionary.Add throws on an existing key, any previous local player must be removed first,
    /// as the localplayer and reloadskill commands do with DestroyActor. A failed creation is
    /// logged and returns null with nothing registered.
    /// </summary>
    public GameObject CreateLocalPlayer(Game.UnitCacheInfo info, Quaternion rot)
    {
        string prefab = GetPrefabName(info);
        bool synLoaded = true;
        GameObject lp = CreateGameObjectForActorType(info, prefab, info.PosBorn, rot, ref synLoaded, "LocalPlayer");
        if(lp == null)
        {
            string des = string.Format("Can not create local player by {0}", info.UnitID);
            Debug.Log(des);
            return lp;
        }
        // When the prefab came from the cache, no component was added by name, so LocalPlayer is
        // added here if it is missing.
        Actor player = lp.GetComponent<LocalPlayer>();
        if(null == player)
        {
            player = lp.AddComponent<LocalPlayer>();
        }
        player.InitActorData(info);
        // Local players go into group 0, while remote players, monsters and robots are put into
        // group 1.
        player.SetGroup(Actor.EActorGroup.EAG_Group0);
        player.SetTag("Player");
        this.SetLocalPlayer(player);
        mGame.SetLocalPlayer(player);
        mGame.LocalPlayerAOIInfo = info.AOIPlayer;
        // The camera follows the new player's transform when a CameraControl exists on this
        // object.
        if(mCameraControl != null)
        {
            mCameraControl.Target = lp.GetComponent<Transform>();
        }
        else
        {
            Debug.Log("No CameraControl!");
        }
        this.mActorSet.Add(mGame.LocalPlayerID, player);
        this.mPlayerSet.Add(mGame.LocalPlayerID, player);

        // RockCommandSystem is initialised only after the local player is registered in Main and
        // in Game.
        RockCommandSystem.GetInstance().Init();
        return lp;
    }

    /// <summary>
    /// Same flow as the local player, plus avatar model and weapon from the AOIPlayer indices and
    /// visibility from the HidePlayers setting. OnResLoaded runs here only when synLoaded reports
    /// the model was ready; otherwise _ActorAssetLoaded completes the placeholder later.
    /// </summary>
    public GameObject CreateRemotePlayer(Game.UnitCacheInfo info, Quaternion rote)
    {
        string prefab = GetPrefabName(info);
        bool synLoaded = true;
        var go = CreateGameObjectForActorType(info, prefab, info.PosBorn, rote, ref synLoaded,"RemotePlayer");
        if(go == null)
        {
            return null;
        }
        RemotePlayer rp = go.GetComponent<RemotePlayer>();
        if(null == rp)
        {
            rp = go.AddComponent<RemotePlayer>();
        }
        rp.InitActorData(info);
        rp.SetGroup(Actor.EActorGroup.EAG_Group1);
        rp.SetTag("Player");

        rp.AvatarCtrl.SwitchModel(info.AOIPlayer.loricae_idx);
        rp.AvatarCtrl.SwitchWeapon(info.AOIPlayer.weapon_idx);

        rp.ActorVisible(!ly.GlobalSettings.GetInstance().HidePlayers);

        // The player is added to both mActorSet and mPlayerSet under info.UnitID; a duplicate id
        // makes Add throw.
        this.mActorSet.Add(info.UnitID, rp);        
        this.mPlayerSet.Add(info.UnitID, rp);
        if(synLoaded)
        {
            rp.OnResLoaded();
        }
        return go;
    }

    /// <summary>
    /// Ids not in mPlayerSet are ignored, so monsters cannot be given a camp through this method.
    /// </summary>
    public void SetPlayerCamp(zenvodor.app.unit.UnitID uid, byte camp)
    {
        Actor find = null;
        if(mPlayerSet.TryGetValue(uid, out find))
        {
            find.Camp = camp;
        }
    }

    public void SetPlayerIcon(zenvodor.app.unit.UnitID uid)
    {
        Actor find = null;
        if (mPlayerSet.TryGetValue(uid, out find))
        {
            find._setPlayerIcon();
        }
    }

    /// <summary>
    /// Actors use the ActorLoading placeholder from Resources while their real model loads.
    /// </summary>
    public GameObject CreateActor(Game.UnitCacheInfo unitCacheInfo, string prefabName, Vector3 pos, Quaternion rot, ref bool synLoaded, string componentTypeName)
    {
        return CreateObject_(unitCacheInfo, "Core/Prefabs/ActorLoading", prefabName, pos, rot, ref synLoaded, componentTypeName);
    }

    /// <summary>
    /// Instantiates the placeholder at pos and rot and returns it, or null when the placeholder
    /// resource is missing. If AssetManager already holds the bundle for the prefab's path, the
    /// model is merged in before returning and synLoaded is true. Otherwise an asynchronous load
    /// finishes the object later through _ActorAssetLoaded and synLoaded is false.
    /// </summary>
    public GameObject CreateObject_(Game.UnitCacheInfo unitCacheInfo, string loading, string prefabName, Vector3 pos, Quaternion rot, ref bool synLoaded, string componentTypeName)
    {
        string vTrueBundlePath = Quabeto.TnPathTools.GetRealPath(@"resources/" + prefabName + ".prefab");
        AssetBundle vBundle = mAssetMgr.GetCached(vTrueBundlePath);

        string loadingPath = loading;
        UnityEngine.Object loadingPrefab = Resources.Load(loadingPath);
        if(null == loadingPrefab)
        {
            return null;
        }
        
        GameObject actorObject = (GameObject)GameObject.Instantiate(loadingPrefab, pos, rot);
        Actor desAct = null;
        // A null or empty component name adds nothing, and no actor data is initialised.
        if(componentTypeName != null && componentTypeName.Length > 0)
        {
            Component com = actorObject.AddComponent(componentTypeName);
            if(unitCacheInfo != null)
            {
                // Npc is tested first, so an Npc component is never chosen for InitActorData here;
                // every other Actor type is, but only when unit data was supplied.
                if(com is Npc)
                {
                    ;
                }
                else if(com is Actor)
                {
                    desAct = com as Actor;
                }
            }
        }

        // CreateInfo carries the placeholder and the final ".prefab" asset name to
        // _ActorAssetLoaded, which is needed on the asynchronous path.
        CreateInfo info = new CreateInfo();
        prefabName = AssetManager.ConfirmAssetName(prefabName);
        info.prefabName = prefabName + ".prefab";
        info.go = actorObject;  
        if(vBundle == null)
        {
            // Actor data is set up right away, so game logic can use the actor while only the
            // placeholder is visible.
            mAssetMgr.LoadAssetAndDepend(info.prefabName, new TnAssetLoader.LoadedCallback(_ActorAssetLoaded), null, info);
            if(desAct != null)
            {
                desAct.InitActorData(unitCacheInfo);
            }
            synLoaded = false;
        }
        else
        {
            if(desAct != null)
            {
                desAct.InitActorData(unitCacheInfo);
            }
            // Synchronous path: the prefab is loaded from the cached bundle and the same
            // completion callback is called directly, with a null bundle.
            _ActorAssetLoaded(info.prefabName, null, vBundle.Load(vTrueBundlePath), info);

            synLoaded = true;
        }

        return actorObject;
    }

    /// <summary>
    /// Coroutine form of the completion step: waits one frame and then merges an object already at
    /// hand into the placeholder.
    /// </summary>
    IEnumerator DelayLoadObject(string strName, UnityEngine.Object kObject, CreateInfo kInfo)
    {
        yield return null;
        _ActorAssetLoaded(strName, null, kObject, kInfo);
    }

    /// <summary>
    /// After one frame, normalises the asset name, prefixes "/resources", lowercases it and reports
    /// whatever AssetManager has cached under that path to the per-bundle callback; cb_all is not
    /// called here.
    /// </summary>
    IEnumerator WaitOneFrameCall(string asset, AssetManager.DownloadedCB cb_PerBundleLoaded, AssetManager.AllDownloadedCB cb_all, object userData)
    {
        yield return null;

        asset = AssetManager.ConfirmAssetName(asset);
        asset = "/resources" + asset;
        asset = asset.ToLower();
        cb_PerBundleLoaded(asset, mAssetMgr.GetCached(asset), null,
            userData);
    }

    /// <summary>
    /// The pet cache is checked under "resources" plus the confirmed ".prefab" path. A hit
    /// instantiates at once; a miss loads the asset with dependencies and continues in the callback
    /// overload of InitPet.
    /// </summary>
    public void CreatePet(string prefabName, zenvodor.app.unit.UnitID kOwner)
    {
        string vRealVirtualPath = prefabName;
        vRealVirtualPath = AssetManager.ConfirmAssetName(vRealVirtualPath) + ".prefab";

        string vVirtualPath = "resources" + vRealVirtualPath;
        CreatePetInfo vInfo = new CreatePetInfo(vRealVirtualPath, kOwner);
        UnityEngine.Object vPetPrefab = null;
        if (mkPetPrefabs.TryGetValue(vVirtualPath, out vPetPrefab))
        {
            this.InitPet(vPetPrefab, vInfo);
            return;
        }

        mAssetMgr.LoadAssetAndDepend(vInfo.prefabName, new TnAssetLoader.LoadedCallback(this.InitPet), null, vInfo);
    }

    /// <summary>
    /// A failed load creates no pet. The prefab is kept in mkPetPrefabs under the loader's name,
    /// and its bundle and dependencies are released because the object itself is now held.
    /// </summary>
    void InitPet(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
    {
        if(null == obj)
        {
            return;
        }
        mkPetPrefabs[name] = obj;
        TnAssetLoader.SRemoveBundleAndDepend(name);

        CreatePetInfo vInfo = userData as CreatePetInfo;
        this.InitPet(obj, vInfo);
    }

    /// <summary>
    /// The pet is instantiated at the prefab's own transform, and Pet.Init receives the owner's
    /// unit id.
    /// </summary>
    void InitPet(UnityEngine.Object kPrefab, CreatePetInfo kInfo)
    {
        GameObject vGameObj = GameObject.Instantiate(kPrefab) as GameObject;

        Pet vPet = vGameObj.AddComponent<Pet>();
        vPet.Init(kInfo.mkOnwer);
    }

    /// <summary>
    /// Merges a loaded prefab into the placeholder created by CreateObject_. A temporary donor
    /// instance gives up its scale, children, animation clips and configuration components, then is
    /// destroyed. userData must be the CreateInfo from CreateObject_.
    /// </summary>
    void _ActorAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
    {
        CreateInfo info = userData as CreateInfo;
        // The placeholder may already be destroyed, for example by DestroyActor, before an
        // asynchronous load finishes; then nothing is instantiated.
        if(null == info.go)
        {
            return;
        }
        UnityEngine.Object pfobject = obj;
        if(pfobject == null)
        {
            Debug.LogError(string.Format("{0} Load failed", name));
            return ;
        }

        // Normalises the cache key to match CreateGameObjectForActorType. Example:
        // "/Actor/Hero.prefab" becomes "resources/actor/hero.prefab", and a name already starting
        // with "resources" after lowercasing is left as it is.
        string srealBundlePath = name.ToLower();
        string sprefix = @"resources";
        if( srealBundlePath.Length < sprefix.Length
          || (sprefix.Equals(srealBundlePath.Substring(0, sprefix.Length) ) == false) )
        {
            srealBundlePath = sprefix + srealBundlePath;
        }

        // Only the first load of a prefab caches the object and releases its bundle; later
        // creations are served from the cache by CreateGameObjectForActorType.
        if(!mActorPrefabHash.Contains(srealBundlePath))
        {
            mActorPrefabHash.Add(srealBundlePath, pfobject);
            TnAssetLoader.SRemoveBundleAndDepend(name);
        }
        // A throw-away donor instance; the placeholder takes its name, which includes Unity's
        // "(Clone)" suffix.
        GameObject prefab = GameObject.Instantiate(pfobject) as GameObject;
        info.go.name = prefab.name;

        #region delete some child object not for counter

        // The placeholder is expected to contain all three of these children; each one is detached
        // before Destroy so it leaves the hierarchy at once, since Destroy only completes at the
        // end of the frame.
        string[] sChildNames =
        {
             "___001","Bip001","polySurface4"
        };
        foreach(string sDelName in sChildNames)
        {
            Transform delChild = info.go.transform.Find(sDelName);
            delChild.parent = null;
            GameObject.DestroyObject(delChild.gameObject);			
        }
        #endregion

        // adjust scale
        {
            // The donor's scale is used, but the placeholder's facing is kept: a negative
            // placeholder x mirrors it. Example: donor (1.2,1.2,1.2) and placeholder x of -1 give
            // (-1.2,1.2,1.2).
            Vector3 s = prefab.transform.localScale;
            if(info.go.transform.localScale.x < 0)
            {
                s.x = -s.x;
            }
            info.go.transform.localScale = s;
        }

        #region Move child
        {
            // Child 0 is always taken because reparenting removes it from the donor. The local
            // transform is saved and restored so each child keeps its donor-relative offset, and
            // only the moved top-level child gets the placeholder's layer.
            while(prefab.transform.childCount > 0)
            {
                Transform t = prefab.transform.GetChild(0);
                Vector3 p = t.localPosition;
                Vector3 sc = t.localScale;
                Quaternion rr = t.localRotation;
                t.parent = info.go.transform;
                t.localPosition = p;
                t.localRotation = rr;
                t.localScale = sc;
                t.gameObject.layer = info.go.layer;
            }
            #endregion

            #region start test din move

            // Remembers the clip the placeholder is playing and its wrap mode so the real model
            // can resume it; with nothing playing, "wait" is used.
            string sPlayAnimationClip = "";
            WrapMode eWarpMode = WrapMode.Loop;
            foreach(AnimationState vAnimationState in info.go.animation)
            {
                if(info.go.animation.IsPlaying(vAnimationState.name))
                {
                    sPlayAnimationClip = vAnimationState.name;
                    eWarpMode = vAnimationState.wrapMode;
                    break;
                }
            }

            if(sPlayAnimationClip == "")
            {
                sPlayAnimationClip = "wait";
            }

            
            // The placeholder's legacy Animation is stopped before its clip set is replaced.
            var vNewAnimationComp = prefab.GetComponent<Animation>();
            info.go.animation.Stop();
            
            if(vNewAnimationComp != null)
            {

                // Placeholder clip names are listed, each donor clip is added under the same name
                // and struck from the list, and names left over are removed. A donor state without
                // a clip is logged, and because its name is struck, a placeholder clip of that
                // name stays.
                List<string> vTempAnimationClipNameList = new List<string>();
                foreach (AnimationState vAnimationState in info.go.animation)
                {
                    vTempAnimationClipNameList.Add(vAnimationState.name);
                }

                foreach(AnimationState vSourceAnimationState in vNewAnimationComp)
                {

                    string clipName = vSourceAnimationState.name;
                    AnimationClip clip = vNewAnimationComp.GetClip(clipName);
                    if(clip != null)
                    {
                        info.go.animation.AddClip(clip, clipName);   
                    }
                    else
                    {
                        mGame.LogError("No animation clip:" + clipName);
                    }

                    vTempAnimationClipNameList.Remove(clipName);
                }

                foreach (string vRemoveClipName in vTempAnimationClipNameList)
                {
                    info.go.animation.RemoveClip(vRemoveClipName);
                }

                info.go.animation.clip = vNewAnimationComp.clip;
            }

            #endregion

            #region Play animation

            // If the remembered clip exists after the swap, it gets the old wrap mode, and culling
            // is set to AlwaysAnimate so it keeps animating off screen.
            if (sPlayAnimationClip.Length > 0)
            {
                AnimationState animation = info.go.animation[sPlayAnimationClip];
                if(animation != null)
                {
                    info.go.animation.cullingType = AnimationCullingType.AlwaysAnimate;
                    animation.wrapMode = eWarpMode;
                }
            }
            #endregion

            #region Copy Effect Option Component

            // The donor's effect trigger set is assigned to the placeholder's
            // EffectOptionComponent, which is added if missing.
            EffectOptionComponent  sourceEo = prefab.GetComponent<EffectOptionComponent>();
            if (sourceEo != null)
            {
                var old = info.go.GetComponent<EffectOptionComponent>();
                if (old == null)
                {
                    old = info.go.AddComponent<EffectOptionComponent>();
                }

                old.EffectTriggerSet = sourceEo.EffectTriggerSet;

            }

            #endregion


            #region Copy CharacterJoint
            
            // Joint configuration is copied field by field, then Init runs and the character
            // joints start disabled.
            CharacterJointConfigComponent vSrcCharJointConfig = prefab.GetComponent<CharacterJointConfigComponent>();
            if( vSrcCharJointConfig != null )
            {
                CharacterJointConfigComponent vOldCharJointConfig = info.go.GetComponent<CharacterJointConfigComponent>();
                if( vOldCharJointConfig == null )
                {
                    vOldCharJointConfig = info.go.AddComponent<CharacterJointConfigComponent>();
                }

                vOldCharJointConfig.RootRigidbody = vSrcCharJointConfig.RootRigidbody;
                vOldCharJointConfig.WeaponSearchNode = vSrcCharJointConfig.WeaponSearchNode;
                vOldCharJointConfig.mkHeadJoint = vSrcCharJointConfig.mkHeadJoint; 
                vOldCharJointConfig.Init();
                vOldCharJointConfig.EnableCharacterJoints( false );
            }


            #endregion

            #region Copy Actor

            // Actor path: OnResLoaded runs first. Then the Actor's own current animation state,
            // with "wait" for an empty name, takes priority over the remembered clip. The donor's
            // CharacterController only supplies the height, radius and center for MoveImplement.
            Actor desAct = info.go.GetComponent<Actor>();
            if(desAct != null)
            {
                desAct.OnResLoaded();

                if (desAct.CurAnimationState != null)
                {
                    sPlayAnimationClip = desAct.CurAnimationState.name;
                    if (sPlayAnimationClip == "")
                        sPlayAnimationClip = "wait";
                    desAct.Play(sPlayAnimationClip);
                }

                // Actor进行移动实现的CC插入。
                CharacterController vOldCC = prefab.GetComponent<CharacterController>();
                if (vOldCC != null)
                {
                    desAct.MoveImplement.CharacterHeight = vOldCC.height;
                    desAct.MoveImplement.CharacterRadius = vOldCC.radius;
                    desAct.MoveImplement.CharacterCenter = vOldCC.center;
                }
            }
            else
            {
                // Non-actor path: the clip is played only if it exists on the placeholder and the
                // donor had an Animation. The placeholder's CharacterController is removed, and
                // the donor's BoxCollider is copied.
                AnimationState as1 = info.go.animation[sPlayAnimationClip];
                if(as1 != null && vNewAnimationComp != null)
                {
                    if (info.go.animation.Play(sPlayAnimationClip) == false)
                    {
                        mGame.LogError("Play animation error! clip:" + sPlayAnimationClip);
                    }
                }
                

                CharacterController cc = info.go.GetComponent<UnityEngine.CharacterController>();
                if(cc != null)
                {
                    UnityEngine.Object.Destroy(cc);
                }

                BoxCollider oldBC = prefab.GetComponent<BoxCollider>();
                if(oldBC != null)
                {
                    BoxCollider bc = info.go.AddComponent<BoxCollider>();
                    bc.center = oldBC.center;
                    bc.size = oldBC.size;
                }


                ///////////////////////////////
                // Update Position
                ///////////////////////////////
                Npc vNpc = info.go.GetComponent<Npc>();
                if(vNpc != null)
                {
                    vNpc.UpdateNamePosition();
                }

                // 替代Animation
                AnimationController vAnimationController = info.go.GetComponent<AnimationController>();
                // An AnimationController is made to play the clip; a state without a clip throws
                // MissingReferenceException naming the object and the loaded asset.
                if(null == vAnimationController)                
                {
                    vAnimationController = info.go.AddComponent<AnimationController>();
                }
                vAnimationController.Init();
                AnimationState vANState = vAnimationController.animation[sPlayAnimationClip];
                if(vANState.clip == null)
                {
                    throw new MissingReferenceException(string.Format("gameObject[{0}] animation[{1}]", vAnimationController.gameObject.name, name));
                }
                vAnimationController.PlayAnimation( vANState );
            }

            #endregion

            // Only the emptied donor is destroyed; its children already belong to the placeholder.
            GameObject.Destroy(prefab);
        }
    }

    /// <summary>
    /// Waits one second of scaled time, then plays the named clip with the given wrap mode when the
    /// object still has an Animation.
    /// </summary>
    IEnumerator _PlayerAnimation(GameObject go, string name, WrapMode wm)
    {
        yield return new WaitForSeconds(1);
        
        if(go.animation != null)
        {
            AnimationState anim = go.animation[name];
            anim.wrapMode = wm;
            go.animation.Play(name);
        }
    }

    /// <summary>
    /// No unit data and no component name, so this yields a bare placeholder plus model; the
    /// synLoaded result is discarded.
    /// </summary>
    public GameObject CreateActor(string prefabName, Transform transform)
    {
        bool c = true;
        return CreateActor(null, prefabName, transform.position, transform.rotation, ref c, null);
    }

    public DebugUI GetDebugUI()
    {
        return mDebugUI;
    }

    /// <summary>
    /// Returns null for ids not in mActorSet, which includes ids already destroyed.
    /// </summary>
    public Actor GetActor(zenvodor.app.unit.UnitID id)
    {
        Actor find = null;
        if(mActorSet.TryGetValue(id, out find))
        {
            return find;
        }
        return null;
    }

    /// <summary>
    /// Only players and robots are found here; monsters give null.
    /// </summary>
    public Actor GetPlayerOrRobot(zenvodor.app.unit.UnitID id)
    {
        Actor find = null;
        if(mPlayerSet.TryGetValue(id, out find))
        {
            return find;
        }
        return null;
    }

    /// <summary>
    /// Removes the actor from the status UI, destroys its GameObject and drops it from mActorSet.
    /// mPlayerSet is cleaned separately, so an id that exists only there is still removed, without
    /// any object being destroyed.
    /// </summary>
    public void DestroyActor(zenvodor.app.unit.UnitID id)
    {
        {
            Actor find = null;
            if(mActorSet.TryGetValue(id, out find))
            {
                mUIPSM.Del(find);
                GameObject.Destroy(find.gameObject);
                mActorSet.Remove(id);
            }
        }
        {
            Actor find = null;
            if(mPlayerSet.TryGetValue(id, out find))
            {
                mPlayerSet.Remove(id);
            }
        }
    }

    /// <summary>
    /// The GameObject is destroyed only after delayTime seconds, but the id leaves both sets at
    /// once, so GetActor returns null while the object is still on screen.
    /// </summary>
    public void DestroyActor(zenvodor.app.unit.UnitID id, float delayTime)
    {
        {
            Actor find = null;
            if(mActorSet.TryGetValue(id, out find))
            {
                if (id.type == 1)
                {
                    Debug.Log("dbg Destory Monster: " + id.obj_idx);
                }
                mUIPSM.Del(find);
                GameObject.Destroy(find.gameObject, delayTime);
                mActorSet.Remove(id);
            }
        }
        {
            Actor find = null;
            if(mPlayerSet.TryGetValue(id, out find))
            {
                mPlayerSet.Remove(id);
            }
        }
    }

    /// <summary>
    /// Destroys every tracked actor, clears both sets, clears the local player in Main and Game,
    /// and clears the cull, item and prefab caches. Only after that are the asset cache freed,
    /// pending loads stopped, unused assets unloaded and a GC run, so the cleared caches no longer
    /// hold the prefabs.
    /// </summary>
    public void DestroyScene()
    {
        {
            foreach(Actor a in mActorSet.Values)
            {
                if(a != null && a.gameObject != null)
                {
                    mUIPSM.Del(a);
                    GameObject.Destroy(a.gameObject);
                }
            }
            this.mActorSet.Clear();
            this.mPlayerSet.Clear();
            SetLocalPlayer(null);
            mGame.SetLocalPlayer(null);
            CullManager.GetInstance().Clear();
            ItemManager.GetInstance().ClearIcons();
            ItemManager.GetInstance().ClearWaitingIcons();
            ClearAllCacheObjects();
        }

        mAssetMgr.FreeAllCache();
        mAssetMgr.StopAllMission();
        Resources.UnloadUnusedAssets();

        GC.Collect();
    }

    /// <summary>
    /// Console command handler subscribed in Awake. The first word is compared in lower case;
    /// parameters are kept as typed unless a branch lowers them. True reports a handled command;
    /// unknown commands and branches that end without a return give false.
    /// </summary>
    private bool OnProcessCmd(DebugUI.Command cmd)
    {
        string msg;
        if(cmd.main.ToLower() == "h" || cmd.main.ToLower() == "help")
        {
            msg = "常用GM指令如下:";
            mDebugUI.PushLog(msg);
            msg = "\t.testpve\t进入PVE";
            mDebugUI.PushLog(msg);
            msg = "\t.testgve\t进入GVE";
            mDebugUI.PushLog(msg);
            msg = "\t.testpvp\t随机拉两人进入PVP";
            mDebugUI.PushLog(msg);
            msg = "\t.mail send [主题] [内容]\t创建一封邮件";
            mDebugUI.PushLog(msg);
            return true;
        }
        else if(cmd.main.ToLower() == "camoff")
        {
            mCamera.enabled = false;
        }
        else if(cmd.main.ToLower() == "camon")
        {
            mCamera.enabled = true;
        }
        else if(cmd.main.ToLower() == "savebin")
        {
            // The Resources/DB/dbf folder under the data path is created if needed before every
            // database is saved in binary form.
            string sDestPath = Application.dataPath + "/Resources/DB/dbf";
            if(!System.IO.Directory.Exists(sDestPath))
            {
                System.IO.Directory.CreateDirectory(sDestPath);
            }
            DBManager.GetInstance().SaveAllDataBaseToBinaryFile();
        }
        else if(cmd.main.ToLower() == "exit")
        {
            // Exit is only flagged; Update performs the quit on the next frame.
            this.mPendingExit = true;
            return true;
        }
        else if (cmd.main.ToLower() == "fps")
        {
            // Each of the three overlays is flipped on its own, so overlays that start out of step
            // stay out of step.
            mDebugUI.DrawFPS = !mDebugUI.DrawFPS;
            mDebugUI.DrawMousePosInWorld = !mDebugUI.DrawMousePosInWorld;
            mDebugUI.DrawPing = !mDebugUI.DrawPing;
            return true;
        }
        else if (cmd.main.ToLower() == "map")
        {
            if (cmd.paramArray.Count > 0)
            {
                uint mapResID = uint.Parse(cmd.paramArray[0]);
            }
            return true;
        }
        else if (cmd.main.ToLower() == "instance")
        {
            // Without a parameter the instance switch uses 20001; uint.Parse throws on text that
            // is not a number.
            uint ResID = 20001;
            if (cmd.paramArray.Count > 0)
            {
                ResID = uint.Parse(cmd.paramArray[0]);
            }
            mGame.SwitchInstance(ResID);
            return true;
        }
        else if (cmd.main.ToLower() == "monster")
        {
            // Defaults are type 10001 and count 1; empty parameters keep the defaults. monster
            // spawns test monsters with AI, and sandbag below does the same without AI.
            int type_id = 10001;
            int count = 1;
            if (cmd.paramArray.Count >= 1)
            {
                if (cmd.paramArray[0] != "")
                {
                    type_id = int.Parse(cmd.paramArray[0]);
                }
                if (cmd.paramArray.Count > 1 && cmd.paramArray[1] != "")
                {
                    count = int.Parse(cmd.paramArray[1]);
                }
            }
            for (int i = 0; i < count; i++)
            {
                this.CreateTestMonster(i, true, type_id);
            }
            return true;
        }
        else if (cmd.main.ToLower() == "sandbag")
        {
            int type_id = 10001;
            int count = 1;
            if (cmd.paramArray.Count >= 1)
            {
                if (cmd.paramArray[0] != "")
                {
                    type_id = int.Parse(cmd.paramArray[0]);
                }
                if (cmd.paramArray.Count > 1 && cmd.paramArray[1] != "")
                {
                    count = int.Parse(cmd.paramArray[1]);
                }
            }
            for (int i = 0; i < count; i++)
            {
                this.CreateTestMonster(i, false, type_id);
            }
            return true;
        }
        else if (cmd.main.ToLower() == "skilldebug")
        {
            ly.Skill.bShowSkillDebug = !ly.Skill.bShowSkillDebug;
            return true;
        }
        else if (cmd.main.ToLower() == "ai")
        {
            LocalPlayer lp = ly.Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (lp != null)
            {
                bool aiState = lp.GetAIEnable();
                lp.ActiveAI(!aiState);
            }
        }
        else if (cmd.main.ToLower()[0] == '.')
        {       
            string[] paramlist = new string[cmd.paramArray.Count + 1];
            paramlist[0] = cmd.main.Substring(1);
            for (int i = 0; i < cmd.paramArray.Count; i++)
            {
                paramlist[i + 1] = cmd.paramArray[i];
            }
            
	        zenvodor.protocol.c2ss.DebugCommand packet = new zenvodor.protocol.c2ss.DebugCommand();
            int index = 0;
            for (int i = 0, size = paramlist.Length; i < size; ++i)
            {
                if (index >= 257)
                {
                    break;
                }

                string str = paramlist[ i ] + " ";
                byte[] by = System.Text.Encoding.UTF8.GetBytes(str);
                System.Array.Copy(by, 0, packet.content, index, by.Length);
                index += by.Length;
            }

            // len counts the encoded bytes including each trailing space.
            packet.len = (ushort)index;

            NetClient.GetInstance().SendData(packet.ToBin());

            return true;
        }
        else if (cmd.main.ToLower() == "fsm_trace")
        {
            // Needs exactly three parameters, type, serial index and object index, to form the
            // UnitID; an unknown actor falls through to false.
            if (cmd.paramArray.Count == 3)
            {
                zenvodor.app.unit.UnitID unit_id = new zenvodor.app.unit.UnitID();
                unit_id.type = byte.Parse(cmd.paramArray[0]);
                unit_id.serial_idx = uint.Parse(cmd.paramArray[1]);
                unit_id.obj_idx = uint.Parse(cmd.paramArray[2]);

                Actor actor = this.GetActor(unit_id);
                if (actor != null)
                {
                    actor.FSM.bIsDebug = !actor.FSM.bIsDebug;
                    return true;
                }
            }
        }
        else if (cmd.main.ToLower() == "fsm_getcurstate")
        {
            if (cmd.paramArray.Count == 3)
            {
                zenvodor.app.unit.UnitID unit_id = new zenvodor.app.unit.UnitID();
                unit_id.type = byte.Parse(cmd.paramArray[0]);
                unit_id.serial_idx = uint.Parse(cmd.paramArray[1]);
                unit_id.obj_idx = uint.Parse(cmd.paramArray[2]);

                Actor actor = this.GetActor(unit_id);
                if (actor != null)
                {
                    string curState = actor.FSM.GetCurState().Name;
                    mDebugUI.PushLog("CurState: " + curState);
                    return true;
                }
            }
        }
        else if (cmd.main.ToLower() == "localplayerid")
        {
            mDebugUI.PushLog("type:" + ly.Game.GetInstance().LocalPlayerID.type + ",serial_id:" + ly.Game.GetInstance().LocalPlayerID.serial_idx + ",obj_id:" + ly.Game.GetInstance().LocalPlayerID.obj_idx);
            return true;
        }
        else if (cmd.main.ToLower() == "attackspeed")
        {
            // With no parameter the local player's attack speed is reset to 1.0.
            float t = 1.0f;
            if (cmd.paramArray.Count >= 1 && cmd.paramArray[0] != "")
            {
                t = float.Parse(cmd.paramArray[0]);
            }
            this.GetLocalPlayer().AttackSpeed = t;
            return true;
        }
        else if (cmd.main.ToLower() == "timescal" || cmd.main.ToLower() == "ts")
        {
            // No parameter resets the time scale to 1, while an empty first parameter leaves it
            // unchanged.
            if (cmd.paramArray.Count >= 1)
            {
                if (cmd.paramArray[0] != "")
                {
                    float t = float.Parse(cmd.paramArray[0]);
                    Time.timeScale = t;
                }
            }
            else
            {
                Time.timeScale = 1;
            }

            return true;
        }
        else if (cmd.main.ToLower() == "cls")
        {
            mDebugUI.Clear();
            return true;
        }
        else if (cmd.main.ToLower() == "globalcfg")
        {
            // Finds a public GlobalSettings field by case-insensitive name through reflection and
            // parses the value as bool, float or int. A matching field of another type returns
            // true without being set. Parse errors are logged and give false.
            if (cmd.paramArray.Count >= 2)
            {
                try
                {
                    GlobalSettings gs = GlobalSettings.GetInstance();
                    System.Reflection.FieldInfo[] fis = gs.GetType().GetFields();
                    foreach (System.Reflection.FieldInfo fi in fis)
                    {
                        if (fi.Name.ToLower() == cmd.paramArray[0].ToLower())
                        {
                            if (fi.FieldType == typeof(bool))
                            {
                                fi.SetValue(gs, bool.Parse(cmd.paramArray[1]));
                            }
                            else if (fi.FieldType == typeof(float))
                            {
                                fi.SetValue(gs, float.Parse(cmd.paramArray[1]));
                            }
                            else if (fi.FieldType == typeof(int))
                            {
                                fi.SetValue(gs, int.Parse(cmd.paramArray[1]));
                            }
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Game.GetInstance().Log(e.Message);
                }
            }
        }
        else if( cmd.main.ToLower() == "relive" )
        {
            this.mLocalPlayer.Relive();
            return true;
        }
        else if (cmd.main.ToLower() == "reliveall")
        {
            // Every object tagged "Player" that has an Actor is revived, whether local, remote or
            // robot.
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject player in players)
            {
                Actor playerActor = player.GetComponent<Actor>();
                if (null != playerActor)
                {
                    playerActor.Relive();
                }
            }
            return true;
        }
        else if(cmd.main.ToLower() == "ip" )
        {
            // Only Game's address is changed; the inspector fields here keep their old values
            // until the next Awake copies them from Game.
            if(cmd.paramArray.Count >= 1)
            {
                mGame.ServerIP = cmd.paramArray[0];
            }
            if(cmd.paramArray.Count >= 2)
            {
                mGame.ServerPort = int.Parse(cmd.paramArray[1]);
            }
            return true;
        }
        else if(cmd.main.ToLower() == "pos")
        {
            if(mLocalPlayer != null)
            {
                mDebugUI.PushLog("Player Pos:" + mLocalPlayer.transform.position);
            }
            return true;
        }
        else if(cmd.main.ToLower() == "localplayer")
        {
            // Rebuilds the local player with another type id while keeping its UnitID, position,
            // rotation and facing; the default is 0, and asking for the current type does nothing.
            int typeId = 0;
            if(cmd.paramArray.Count >= 1)
            {
                typeId = int.Parse(cmd.paramArray[0]);
            }

            if(GetLocalPlayer().TypeIdx == typeId)
            {
                mDebugUI.PushLog("We need't recreate localplayer!");
                return true;
            }
            // Position, rotation and facing are read before DestroyActor, since the old object is
            // gone afterwards.
            LocalPlayer rp = GetLocalPlayer();
            zenvodor.app.unit.UnitID uid = rp.UID;
            Vector3 pos = rp.transform.position;
            float dir = rp.transform.localScale.x > 0 ? 1 : -1;
            Quaternion rote = rp.transform.rotation;
            this.DestroyActor(uid);
            ////////////////////////
            // 先把人物站到地面上
            ////////////////////////
            pos.y = GetHeight(pos.x, pos.z);
            Game.UnitCacheInfo unit = new Game.UnitCacheInfo();
            unit.UnitID = uid;
            unit.CacheType = Game.UnitCacheInfo.EType.ET_Create;
            unit.PosBorn = pos;
            unit.IsMoving = false;
            unit.UnitID.type = 0;
            unit.AOIPlayer.type_idx = (uint)typeId;
            var lPlayerGO = CreateLocalPlayer(unit, rote);
            //恢复原来方向
            Vector3 localScale = lPlayerGO.transform.localScale;
            localScale.x = dir;
            lPlayerGO.transform.localScale = localScale;
            var lPlayerNGO = lPlayerGO.GetComponent<LocalPlayer>();
            Vector3 actorLocalPos = lPlayerNGO.transform.localPosition;
            //脚踩地面
            actorLocalPos.y = pos.y + lPlayerNGO.MoveImplement.CharacterHeight / 2 - lPlayerNGO.MoveImplement.CharacterCenter.y + 0.0001f;
            //人物世界位置不变
            Vector3 movePos = new Vector3(0, actorLocalPos.y - pos.y, 0);
            lPlayerNGO.MoveImplement.Move(movePos);
            return true;
        }
        else if(cmd.main.ToLower() == "player")
        {
            // Spawns a remote player of the given type at the local player's position and facing.
            // Both id indices are the whole seconds since startup; for example 12.7 seconds gives
            // 12.
            int typeId = 0;
            if(cmd.paramArray.Count >= 1)
            {
                typeId = int.Parse(cmd.paramArray[0]);
            }
            zenvodor.app.unit.UnitID id = new zenvodor.app.unit.UnitID();
            id.type = 0;
            id.obj_idx = (uint)Time.realtimeSinceStartup;
            id.serial_idx = (uint)Time.realtimeSinceStartup;
            Vector3 pos = this.GetLocalPlayer().transform.position;
            float dir = this.GetLocalPlayer().transform.localScale.x > 0 ? 1 : -1;
            Quaternion rote = this.GetLocalPlayer().transform.rotation;
            Game.UnitCacheInfo unit = new Game.UnitCacheInfo();
            unit.UnitID = id;
            unit.CacheType = Game.UnitCacheInfo.EType.ET_Create;
            unit.PosBorn = pos;
            unit.IsMoving = false;
            unit.UnitID.type = 0;
            unit.AOIPlayer.type_idx = (uint)typeId;
            var rPlayerGO = this.CreateRemotePlayer(unit, rote);
            Vector3 remoteScale = rPlayerGO.transform.localScale;
            remoteScale.x = dir;
            rPlayerGO.transform.localScale = remoteScale;
            return true;
        }
        else if(cmd.main.ToLower() == "reloadskill")
        {
            // The seven skill-related tables are all unloaded first and then loaded in the same
            // order; after that the local player is destroyed and recreated in place with its old
            // facing.
            ly.DBManager.GetInstance().GetDB<ly.DBAuraSev>().Unload();
            ly.DBManager.GetInstance().GetDB<ly.DBBulletSev>().Unload();
            ly.DBManager.GetInstance().GetDB<ly.DBSpellSev>().Unload();
            ly.DBManager.GetInstance().GetDB<ly.DBSkillSev>().Unload();
            ly.DBManager.GetInstance().GetDB<ly.DBSkill>().Unload();
            ly.DBManager.GetInstance().GetDB<ly.DBCommandList>().Unload();
            ly.DBManager.GetInstance().GetDB<ly.DBScene>().Unload();

            ly.DBManager.GetInstance().GetDB<ly.DBAuraSev>().Load();
            ly.DBManager.GetInstance().GetDB<ly.DBBulletSev>().Load();
            ly.DBManager.GetInstance().GetDB<ly.DBSpellSev>().Load();
            ly.DBManager.GetInstance().GetDB<ly.DBSkillSev>().Load();
            ly.DBManager.GetInstance().GetDB<ly.DBSkill>().Load();
            ly.DBManager.GetInstance().GetDB<ly.DBCommandList>().Load();
            ly.DBManager.GetInstance().GetDB<ly.DBScene>().Load();

            LocalPlayer rp = GetLocalPlayer();
            zenvodor.app.unit.UnitID uid = rp.UID;
            Vector3 pos = rp.transform.position;
            float dir = rp.transform.localScale.x > 0 ? 1 : -1;
            Quaternion rote = rp.transform.rotation;
            this.DestroyActor(uid);
            Game.UnitCacheInfo unit = new Game.UnitCacheInfo();
            unit.UnitID = uid;
            unit.CacheType = Game.UnitCacheInfo.EType.ET_Create;
            unit.PosBorn = pos;
            unit.IsMoving = false;
            unit.UnitID.type = 0;
            unit.AOIPlayer.type_idx = uid.type;
            var lPlayerGO = CreateLocalPlayer(unit, rote);
            //恢复原来方向
            Vector3 localScale = lPlayerGO.transform.localScale;
            localScale.x = dir;
            lPlayerGO.transform.localScale = localScale;
            return true;
        }
        else if (cmd.main.ToLower() == "qtex")
        {
            int v = 0;
            if (int.TryParse(cmd.paramArray[0], out v))
            {
                // The master texture limit is set straight from the parsed value.
                QualitySettings.masterTextureLimit = v;                
                return true;
            }
        }
        else if (cmd.main.ToLower() == "tgp")//打开关闭角色渲染
        {
            // For root objects tagged player (any case), each renderer is flipped on its own, so
            // running the command twice restores the previous state.
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
            foreach (UnityEngine.Object g in objs)
            {
                GameObject go = g as GameObject;
                if (go.transform.root == go.transform &&
                    go != null &&
                    go.tag.ToLower() == "player")
                {
                    Renderer[] renders = go.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in renders)
                    {
                        r.enabled = !r.enabled;
                    }
                }
            }

            return true;
        }
        else if (cmd.main.ToLower() == "tgs")
        {
            // Same toggle for root objects that are not players, not on the UI layer and have no
            // Collider anywhere beneath them.
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
            foreach (UnityEngine.Object g in objs)
            {
                GameObject go = g as GameObject;
                if (go.transform.root == go.transform &&
                    go != null &&
                    go.tag.ToLower() != "player" && go.layer != LayerMask.NameToLayer("UI") && go.GetComponentInChildren<Collider>() == null)
                {
                    Renderer[] renders = go.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in renders)
                    {
                        r.enabled = !r.enabled;
                    }
                }
            }

            return true;
        }
        else if (cmd.main.ToLower() == "tgl")
        {
            // Toggles Lights under root objects that are not players and have no Collider beneath
            // them; the UI layer is not excluded here.
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
            foreach (UnityEngine.Object g in objs)
            {
                GameObject go = g as GameObject;
                if (go.transform.root == go.transform &&
                    go != null &&
                    go.tag.ToLower() != "player" && go.GetComponentInChildren<Collider>() == null)
                {
                    Light[] ls = go.GetComponentsInChildren<Light>();
                    foreach (Light r in ls)
                    {
                        r.enabled = !r.enabled;
                    }
                }
            }

            return true;
        }
        else if (cmd.main.ToLower() == "gl")
        {
            if (cmd.paramArray.Count > 0)
            {
                int l = 0;
                if (int.TryParse(cmd.paramArray[0], out l))
                {
                    mGame.GraphicLevel = l;

                    return true;
                }
            }
        }
        else if (cmd.main.ToLower() == "test")
        {
            int arg = 0;
            if (cmd.paramArray.Count > 0)
            {
                int.TryParse(cmd.paramArray[0], out arg);
            }
            // The parameter is read as 0 to 255; for example 128 gives about 0.502. A value that
            // fails to parse gives 0.
            this.GetLocalPlayer().Alpha = Mathf.Clamp01((float)(arg / 255.0f));
            return true;
        }
        else if (cmd.main.ToLower() == "killmonster")
        {
            // Every object tagged "Monster" with an Actor is killed through TestKillSelf, with the
            // local player's id as the attacker.
            zenvodor.app.unit.UnitID atkid = Game.GetInstance().LocalPlayerID;
            GameObject[] players = GameObject.FindGameObjectsWithTag("Monster");
            foreach (GameObject player in players)
            {
                Actor mta = player.GetComponent<Actor>();
                if (null != mta)
                {
                    mta.BeattackedCtrl.TestKillSelf(atkid);
                }
            }
            return true;
        }

        else if (cmd.main.ToLower() == "tgshadow")//打开关闭阴影
        {
            Game.GetInstance().ShadowEnable = !Game.GetInstance().ShadowEnable;
            return true;
        }
        else if (cmd.main.ToLower() == "petskill")
        {
            // Needs UIMainmapWindow to exist. The pet skill window is created and attached as its
            // child only once; later calls just select it and toggle its visibility.
            UIMainmapWindow vUIMainmapWindow = ly.ui.UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (vUIMainmapWindow == null)
            {
                return true;
            }

            UIBaseWindow vUIWindow = UIManager.GetInstance().GetWindow("UIPetSkillWindow");
            if (vUIWindow == null)
            {
                vUIWindow = UIManager.GetInstance().CreateWindow("UIPetSkillWindow");
                vUIMainmapWindow.AddChildWindow(vUIWindow);
            }
            vUIMainmapWindow.SetCurChildWnd(vUIWindow);
            vUIWindow.ChangeVisible();
            return true;
        }
        else if (cmd.main.ToLower() == "guildwar")
        {
            Game.GetInstance().EnterFakeSceneForActivity(zenvodor.app.activity.ActivityType.ACTIVITY_TYPE_GUILD_WAR, "UIGuildWarWindow");
        }
        ////////////////////////////////
        // GuideDebug
        ////////////////////////////////
        else if (cmd.main.ToLower() == "guidedebug")
        {
            showGuideSprite = ! showGuideSprite;
            UIBaseWindow vGuideWindow = ly.ui.UIManager.GetInstance().GetWindow("UIHintWindow");
            if (vGuideWindow != null)
            {
                UISprite[] vUISpriteArr = vGuideWindow.UIObject.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < vUISpriteArr.GetLength(0); i++)
                {
                    vUISpriteArr[i].enabled = showGuideSprite;
                }
            }

            return true;
        }
        ////////////////////////////////
        // 跨服
        ////////////////////////////////
        else if (cmd.main.ToLower() == "cross")
        {
            // Only when the cross score war activity is reported open: sections 3V3 and 5V5 both
            // pick E3V3 mode, any other section picks E1V1, and the fake scene 1008 opens with the
            // tournament UI.
            string ui = "";
            zenvodor.protocol.ws2c.NotifyActivityStat stat = ly.ActivityManager.GetInstance().GetActivityState((ushort)zenvodor.app.activity.ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);
            if(stat != null && stat.activity_stat == (int)zenvodor.app.activity.ActivityState.ACTIVITY_STATE_OPEN)
            {
                ui = "UICrossTournament";
                if(stat.activity_section == (int)ly.ui.UICrossTournament.EMode.E3V3 || stat.activity_section == (int)ly.ui.UICrossTournament.EMode.E5V5)
                {
                    ly.ui.UICrossTournament.msMode = ly.ui.UICrossTournament.EMode.E3V3;
                }
                else
                {
                    ly.ui.UICrossTournament.msMode = ly.ui.UICrossTournament.EMode.E1V1;
                }
            }

            if(ui == "")
            {
                Debug.Log("活动未开启或状态错误");
                return true;
            }

            Game.GetInstance().EnterFakeScene(1008u, ui);
            return true;
        }
        else if (cmd.main.ToLower() == "hof")
        {
            Game.GetInstance().EnterFakeScene(1009u, "UICrossWorshipWindow");
            return true;
        }
        else if (cmd.main.ToLower() == "stopcross")
        {
            ly.CrossServerIntegration.GetInstance().Stop();
            return true;
        }
        ////////////////////////////////
        // 阵营战
        ////////////////////////////////
        else if (cmd.main.ToLower() == "camp")
        {
            // Enters the camp war fake scene with the UI named by the activity info; without
            // activity info nothing happens, but the command still counts as handled.
            ly.ActivityInfo actInfo = ly.ActivityManager.GetInstance().GetActivityInfo((ushort)zenvodor.app.activity.ActivityType.ACTIVITY_TYPE_CAMP_WAR);
            if(actInfo != null)
            {
                Game.GetInstance().EnterFakeSceneForActivity(zenvodor.app.activity.ActivityType.ACTIVITY_TYPE_CAMP_WAR, actInfo.UI);
            }
            return true;
        }
        else if(cmd.main.ToLower() == "ka")
        {
            // Monsters are collected into a separate list before any kill, so mActorSet is not
            // being enumerated while KillActor runs.
            List<Actor> monsterList = new List<Actor>();
            foreach(Actor actor in mActorSet.Values)
            {
                if(actor is Monster)
                {
                    monsterList.Add(actor);
                }
            }
            foreach(Actor monster in monsterList)
            {
                monster.ActorAttribute.hp = 0;
                monster.BeattackedCtrl.KillActor(monster.UID);
            }
            return true;
        }
        else if (cmd.main.ToLower() == "cm")
        {
            // cm and cw switch the local player's avatar model or weapon to a numeric index; a
            // value that fails to parse falls through to false.
            if (cmd.paramArray.Count > 0)
            {
                uint vArg = 0;
                if (uint.TryParse(cmd.paramArray[0], out vArg))
                {
                    mLocalPlayer.AvatarCtrl.SwitchModel(vArg);
                    return true;
                }
            }
        }
        else if (cmd.main.ToLower() == "cw")
        {
            if (cmd.paramArray.Count > 0)
            {
                uint vArg = 0;
                if (uint.TryParse(cmd.paramArray[0], out vArg))
                {
                    mLocalPlayer.AvatarCtrl.SwitchWeapon(vArg);
                    return true; 
                }
            }
        }

        else if (cmd.main.ToString() == "delkey")
        {
            // delkey is matched without lowercasing the command. "all" deletes the temporary key
            // and the "HasActor" value, "tmpkey" deletes only the temporary key, and any other
            // argument is deleted as a value name.
            if (cmd.paramArray.Count > 0)
            {
                string arg = cmd.paramArray[0];
                if (arg.ToLower() == "all")
                {
                    ly.PortalClient.DeleteTmpKey();
                    ly.PortalClient.DeleteValue("HasActor");
                }
                else if (arg.ToLower() == "tmpkey")
                {
                    ly.PortalClient.DeleteTmpKey();
                }
                else
                {
                    ly.PortalClient.DeleteValue(arg);
                }
            }
        }

        else if (cmd.main.ToLower().Equals("op_bundles"))
        {
            // op_bundles and op_assets dump the loader's bundle cache and asset cache to the log.
            AssetManager.GetInstance().AssetLoader.DebugAllCacheInfo();
            return true;
        }

        else if (cmd.main.ToLower().Equals("op_assets"))
        {
            AssetManager.GetInstance().AssetLoader.DebugAllAssetInfo();
            return true;
        }
        else if (cmd.main.ToLower().Equals("all_off"))
        {
            SetAllObjectsEnable(false);
            return true;
        }
        else if (cmd.main.ToLower().Equals("all_on"))
        {
            SetAllObjectsEnable(true);
            return true;
        }
        else if (cmd.main.ToLower().Equals("det_off"))
        {
            ShowDetail(false);
            return true;
        }
        else if (cmd.main.ToLower().Equals("det_on"))
        {
            ShowDetail(true);
            return true;
        }
        else if (cmd.main.ToLower().Equals("rd_off"))
        {
            if (cmd.paramArray.Count > 0)
            {
                string sObjName = cmd.paramArray[0];

                // rd_off and rd_on set the renderers of every object whose name matches
                // case-insensitively.
                SetTarRender(sObjName, false);
                return true;
            }
        }
        else if (cmd.main.ToLower().Equals("rd_on"))
        {
            if (cmd.paramArray.Count > 0)
            {
                string sObjName = cmd.paramArray[0];

                SetTarRender(sObjName, true);
                return true;
            }
        }
        else if (cmd.main.ToLower().Equals("actor_rd_off"))
        {
            SetActorRender(false);
            return true;
        }
        else if (cmd.main.ToLower().Equals("actor_rd_on"))
        {
            SetActorRender(true);
            return true;
        }
        else if (cmd.main.ToLower().Equals("shader_to"))
        {
            if (cmd.paramArray.Count >= 2)
            {
                // Needs the current shader name and the name of the replacement shader.
                SetShaderTo(cmd.paramArray[0], cmd.paramArray[1]);
                return true;
            }
        }
        else if (cmd.main.ToLower().Equals("ai_off"))
        {
            // ai_off and ai_on set one static switch in the AI class instead of touching
            // individual actors.
            ly.AI.SAllEnable = false;
            return true;
        }
        else if (cmd.main.ToLower().Equals("ai_on"))
        {
            ly.AI.SAllEnable = true;
            return true;
        }
        else if (cmd.main.ToLower().Equals("audio_off"))
        {
            // Turns off effect sounds, clears the static music flag and stops the Core music
            // source at once.
            ly.EffectManager.SEffectAudioEnable = false;
            Main.MusicEnable = false;
            var auCore = CoreObject.GetComponent<AudioSource>();
            auCore.Stop();
            return true;
        }
        else if (cmd.main.ToLower().Equals("audio_on"))
        {
            ly.EffectManager.SEffectAudioEnable = true;
            Main.MusicEnable = true;
            var auCore = CoreObject.GetComponent<AudioSource>();
            auCore.Play();
            return true;
        }
        else if (cmd.main.ToLower().Equals("beh_off"))
        {
            if (cmd.paramArray.Count > 0)
            {
                // The Behaviour type name is lowercased here because SetBehaviourEnable compares
                // against a lowercase name.
                SetBehaviourEnable(cmd.paramArray[0].ToLower(), false);
                return true;
            }
        }
        else if (cmd.main.ToLower().Equals("beh_on"))
        {
            if (cmd.paramArray.Count > 0)
            {
                SetBehaviourEnable(cmd.paramArray[0].ToLower(), true);
                return true;
            
            }
        }
        else if (cmd.main.ToLower().Equals("2guide"))
        {
            // An id that fails to parse leaves the guide unchanged, but the command still reports
            // as handled.
            if (cmd.paramArray.Count > 0)
            {
                uint guideId = 0;
                if (uint.TryParse(cmd.paramArray[0], out guideId))
                {
                    ly.GuideManager.GetInstance().SetToGuide(guideId);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// strName must be lowercase. A Behaviour matches when its own type name or its direct base
    /// type name equals it; deeper base types are not checked.
    /// </summary>
    private void SetBehaviourEnable(string strName, bool bEnable)
    {
        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(Behaviour));
        foreach (Behaviour obj in objs)
        {
            System.Type vInstType = obj.GetType();
            if (vInstType.Name.ToLower().Equals(strName)
              || vInstType.BaseType.Name.ToLower().Equals(strName))
            {
                obj.enabled = bEnable;
                Debug.Log("Obj:" + obj.name + " on:" + bEnable);
            }
        }

        return;
    }

    /// <summary>
    /// Shader.Find needs the exact new shader name, and nothing changes when it is not found. Old
    /// shader names are compared without case. Reading Renderer.materials makes per-renderer
    /// material instances.
    /// </summary>
    private void SetShaderTo(string strShader, string strNewShader)
    {
        string sName = strShader.ToLower();
        Renderer[] objs = UnityEngine.Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];

        //找到新Shader
        Shader vNewShader = Shader.Find(strNewShader);
        if (vNewShader == null)
        {
            return;
        }

        foreach (Renderer obj in objs)
        {
            if (obj != null)
            {
                foreach (Material vMaterial in obj.materials)
                {
                    if (vMaterial.shader != null
                       && vMaterial.shader.name.ToLower().Equals(sName))
                    {
                        vMaterial.shader = vNewShader;
                    }
                }
            }
        }

        return;
    }

    /// <summary>
    /// Calls ActorVisible on every Actor that FindObjectsOfType returns.
    /// </summary>
    void SetActorRender(bool bRender)
    {
        Actor[] objs = UnityEngine.Object.FindObjectsOfType(typeof(Actor)) as Actor[];
        foreach (Actor g in objs)
        {
            if(null != g)
            {
                ((Actor)g).ActorVisible(bRender);
            }            
        }
    }

    /// <summary>
    /// All objects whose name matches without case are affected, including their child renderers.
    /// </summary>
    void SetTarRender(string strObjName, bool bRender)
    {
        string sName = strObjName.ToLower();
        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
        foreach (UnityEngine.Object g in objs)
        {
            GameObject go = g as GameObject;
            if (go != null &&
                    go.name.ToLower().Equals(sName) )
            {
                var renders = go.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in renders)
                {
                    r.enabled = bRender;
                }
            }
        }
    }

    void ShowDetail(bool bOn)
    {
        Game.SShowDetail = bOn;
        Game.DoShowDetail(bOn);
    }

    /// <summary>
    /// Sets every root object active or inactive, except the ones named "core" or "main camera" in
    /// any case.
    /// </summary>
    void SetAllObjectsEnable(bool bEnable)
    {
        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(Transform));
        foreach (UnityEngine.Object g in objs)
        {
            Transform t = g as Transform;
            if (t != null && t.parent == null)
            {
                string s = t.name.ToLower();
                if (!s.Equals("core") && !s.Equals("main camera"))
                {
                    t.gameObject.SetActive(bEnable);
                }
            }
        }
    }

    public Vector3 GetPosition(float x, float z)
    {
        return new Vector3(x, GetHeight(x, z), z);
    }

    /// <summary>
    /// Casts down from y = 20 for 25 units against the ground mask only, so ground between y = 20
    /// and y = -5 is found. A miss returns -20.
    /// </summary>
    public static float SGetHeight(float x, float z)
    {
        RaycastHit hit;
        if (Physics.Raycast(new Vector3(x, 20, z), Vector3.down, out hit, 25f, (int)EPhysicsFlag.EPF_GroundMask))
        {
            return hit.point.y;
        }
        return -20f;
    }

    public float GetHeight(float x, float z)
    {
        return SGetHeight(x, z);
    }

    /// <summary>
    /// Reads the message type from offset 0 and ignores packets of any other type after logging
    /// them. Positions arrive in hundredths and the packet's y becomes world z; for example 1200
    /// becomes 12.
    /// </summary>
    public void CreateMonsterFromNetdata(ByteArray packet)
    {
        ushort iMsgType = 0;
        packet.Get(out iMsgType, 0);

        if ((int)zenvodor.protocol.GameServerRecvMsg.RepPVEAddMonster != iMsgType)
        {
            Debug.Log("[CreateMonsterFromNetdata][ERROR]NeedMessage:" + (int)zenvodor.protocol.GameServerRecvMsg.RepPVEAddMonster + " ReceiveMessage:" + iMsgType);
            return;
        }

        zenvodor.protocol.ss2c.RepPVEAddMonster rip = new zenvodor.protocol.ss2c.RepPVEAddMonster();
        rip.FromBin(packet);

        Game.UnitCacheInfo unit = new Game.UnitCacheInfo();
        unit.UnitID = rip.unit_id;
        unit.AOIMonster.type_idx = rip.type_id;
        unit.PosBorn = GetPosition(rip.position.x/100, rip.position.y/100);
        unit.HoleIndex = rip.hole_idx;
        CreateRemoteMonster(unit, Quaternion.identity);
    }

    /// <summary>
    /// Spawns a monster locally and then tells the server with ReqPVEAddMonster under the same unit
    /// id. HoleIndex is the number of actors at that moment, and ids come from the whole seconds
    /// since startup plus i.
    /// </summary>
    private void CreateTestMonster(int i, bool bHasAI, int typeId)
    {
        Game.UnitCacheInfo unit = new Game.UnitCacheInfo();
        unit.UnitID.type = (byte)zenvodor.app.unit.EUnitType.UNITTYPE_MONSTER;
        unit.UnitID.obj_idx = (uint)(Time.realtimeSinceStartup + i);
        unit.UnitID.serial_idx = (uint)(Time.realtimeSinceStartup + i);
        unit.AOIMonster.type_idx = (uint)typeId;
        unit.PosBorn = GetPosition(10, 5);
        unit.HoleIndex = (byte)mActorSet.Count;
        this.CreateLocalMonster(unit, Quaternion.identity, bHasAI);

        Actor localPlayer = GetActor(mLocalPlayer.UID);

        zenvodor.protocol.c2ss.ReqPVEAddMonster rap = new zenvodor.protocol.c2ss.ReqPVEAddMonster();
        rap.unit_id = unit.UnitID;
        rap.target_unit_id = unit.UnitID;
        rap.type_id = 10001;
        rap.order_id = 1;
        rap.dir = (byte)ly.Maths.Random_.Range(0, 2);
        // The cast comes before the multiplication: x = 10.0 gives 1000, and z = 5 gives 500 for
        // the packet's y.
        rap.position.x = (int)unit.PosBorn.x*100;
        rap.position.y = (int)unit.PosBorn.z*100;
        NetClient.GetInstance().SendData(rap.ToBin());
    }

    /// <summary>
    /// A UnitID already in mActorSet is logged and refused. Otherwise the monster is marked
    /// LocalMonster, faces direction 1, optionally gets AI, and goes into mActorSet only.
    /// </summary>
    public bool CreateLocalMonster(Game.UnitCacheInfo info, Quaternion rote, bool bHasAI)
    {
        Actor cachedMonster = null;
        if(mActorSet.TryGetValue(info.UnitID, out cachedMonster))
        {
            Debug.LogError("CreateLocalMonster: " + info.UnitID + " already exist.");
            return false;
        }

        string prefab = GetPrefabName(info);
        bool synLoaded = true;
        GameObject monsterGO = CreateGameObjectForActorType(info, prefab, info.PosBorn, rote, ref synLoaded, "Monster");
        if(monsterGO == null)
        {
            return false;
        }
        Monster monster = monsterGO.GetComponent<Monster>();
        if(null == monster)
        {
            monster = monsterGO.AddComponent<Monster>();
        }
        monster.InitActorData(info);
        monster.SetGroup(Actor.EActorGroup.EAG_Group1);
        monster.SetTag("Monster");
        monster.HoleIndex = info.HoleIndex;
        monster.SetMonsterType(Monster.MonsterType.LocalMonster);
        monster.TurnDir(1);

        if(bHasAI)
        {
            monster.ActiveAI(true);
        }

        this.mActorSet.Add(monster.UID, monster);
        if(synLoaded)
        {
            monster.OnResLoaded();
        }
        else
        {
            Debug.Log("not synLoaded");
        }
        mGame.Log("Create LocalMonster, UID:" + monster.UID.obj_idx);
        return true;
    }

    /// <summary>
    /// Returns null for an empty name. The cache key is "resources/&lt;name&gt;.prefab" in lower
    /// case; for example "Actor/Hero" becomes "resources/actor/hero.prefab". On a hit the cached
    /// prefab is instantiated directly, with no placeholder and no component added by name, which
    /// is why callers get or add their component afterwards.
    /// </summary>
    private GameObject CreateGameObjectForActorType(Game.UnitCacheInfo unitCacheInfo, string prefabNameWithoutSuffix, Vector3 pos, Quaternion rot, ref bool synLoaded, string componentTypeName)
    {
        if(prefabNameWithoutSuffix.Length == 0)
        {
            return null;
        }

        string trueBundlePath = string.Format("resources/{0}.prefab", prefabNameWithoutSuffix);
        string CachedKey = trueBundlePath.ToLower();
        // The Hashtable indexer gives null for a missing key, and that null selects the
        // placeholder path.
        object o = mActorPrefabHash[CachedKey];
        synLoaded = o != null;
        
        if(synLoaded)
        {
            GameObject newGO = GameObject.Instantiate(o as UnityEngine.Object, pos, rot) as GameObject;
            return newGO;
        }
        
        bool syncLoaded = true;
        var actorGO = CreateActor(unitCacheInfo, prefabNameWithoutSuffix, pos, rot, ref syncLoaded, componentTypeName);
        // On the placeholder path synLoaded is whatever CreateObject_ reported for the bundle.
        synLoaded = synLoaded || syncLoaded;
        return actorGO;
    }

    /// <summary>
    /// 玩家登录或则跨地图后，缓存本地玩家及其周边玩家信息，提高战斗过程中的加载效率
    /// </summary>
    /// <param name="kPrefabList"></param>
    /// <param name="kAllCachedCB"></param>
    /// <param name="kObj"></param>
    public void CacheActorPrefabs(List<string> kPrefabList, ly.FunctionEncapsulation.FunctionCallback kAllCachedCB, object kObj)
    {
        // Loads all listed prefabs in one batch; once the batch finishes, only the second callback
        // argument is passed on, together with the original list.
        AssetManager.GetInstance().LoadBatchAsset(kPrefabList, ((x, y) => { OnAllActorPrefabsCached(kPrefabList, kAllCachedCB, y); }), kObj, true);
    }

    /// <summary>
    /// Each entry is lowercased and looked up in the loader's object cache. Found objects go into
    /// mActorPrefabHash and their bundles are released, and missing ones are skipped. The entries
    /// hit CreateGameObjectForActorType's cache only when written as
    /// "resources/&lt;name&gt;.prefab". The callback runs even if nothing was found.
    /// </summary>
    private void OnAllActorPrefabsCached(List<string> kPrefabList, ly.FunctionEncapsulation.FunctionCallback kAllCachedCB, object kArgs)
    {
        string vRealBundlePath;
        UnityEngine.Object vObject;
        foreach (string vPrefab in kPrefabList)
        {
            vRealBundlePath = vPrefab.ToLower();
            vObject = AssetManager.GetInstance().AssetLoader.GetCacheObject(vRealBundlePath);
            if (vObject != null)
            {
                mActorPrefabHash[vRealBundlePath] = vObject;
                TnAssetLoader.SRemoveBundleAndDepend(vRealBundlePath);
            }
        }

        if (kAllCachedCB != null)
        {
            kAllCachedCB(kArgs);
        }
    }

    /// <summary>
    /// Same flow as CreateLocalMonster. The monster counts as GVELocalMonster on the main machine
    /// and as RemoterMonster otherwise, and CE_REMOTEMONSTECREATEED is fired after it is
    /// registered.
    /// </summary>
    public bool CreateRemoteMonster(Game.UnitCacheInfo info, Quaternion rote)
    {
        Actor cachedMonster = null;
        if(info.UnitID.type == (byte)zenvodor.app.unit.EUnitType.UNITTYPE_MONSTER)
        {
            Debug.Log("dbg CreateRemoteMonster Net: " + info.UnitID.obj_idx);
        }


        if (mActorSet.TryGetValue(info.UnitID, out cachedMonster))
        {
            Debug.LogError("CreateRemoteMonster: " + info.UnitID + " already exist.");
            return false;
        }

        string prefab = GetPrefabName(info);
        bool synLoaded = true;
        GameObject monsterGO = CreateGameObjectForActorType(info, prefab, info.PosBorn, rote, ref synLoaded, "Monster");
        if(monsterGO == null)
        {
            return false;
        }
        Monster monster = monsterGO.GetComponent<Monster>();
        if(null == monster)
        {
            monster = monsterGO.AddComponent<Monster>();
        }
        monster.InitActorData(info);
        monster.SetGroup(Actor.EActorGroup.EAG_Group1);
        monster.SetTag("Monster");
        monster.HoleIndex = info.HoleIndex;
        monster.SetMonsterType(Game.GetInstance().IsMainMachine ? Monster.MonsterType.GVELocalMonster : Monster.MonsterType.RemoterMonster);
        monster.TurnDir(1);

        this.mActorSet.Add(monster.UID, monster);
        if(synLoaded)
        {
            monster.OnResLoaded();
        }
        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_REMOTEMONSTECREATEED, new CEventObjectArgs(monster.UID));
        mGame.Log("Create RemoteMonster, UID:" + monster.UID.obj_idx);
        return true;
    }

    /// <summary>
    /// NPCs stay out of mActorSet and mPlayerSet and are registered with NpcManager by mObjId. The
    /// NPC-specific fields are copied only when the UnitID type is UNITTYPE_NPC.
    /// </summary>
    public bool CreateNpc(Game.UnitCacheInfo info, Quaternion rote)
    {
        string prefabName = GetPrefabName(info);
        bool synLoaded = true;
        GameObject npcGO = CreateGameObjectForActorType(info, prefabName, info.PosBorn, rote, ref synLoaded, "Npc");
        if(npcGO == null)
        {
            return false;
        }
        Npc npc = npcGO.GetComponent<Npc>();
        if(null == npc)
        {
            npc = npcGO.AddComponent<Npc>();
        }

        if (info.UnitID.type == (byte)zenvodor.app.unit.EUnitType.UNITTYPE_NPC)
        {
            npc.mObjId = info.ClientNpc.obj_idx;
            npc.mTypeId = info.ClientNpc.type_idx;
            npc.mName = info.ClientNpc.name;
            npc.mNpcData = info.ClientNpc;
            
        }
        npcGO.layer = LayerMask.NameToLayer("Npc");
        npcGO.tag = "Npc";
        ly.NpcManager.GetInstance().AddNpc(npc.mObjId, npc);
        return true;
    }

    /// <summary>
    /// Uses the InvasionLoading placeholder with no actor component. A PortalColliderComponent
    /// targets the unit's object index and calls OnPortalTrigger. The title reads "&lt;name&gt;
    /// lv&lt;level&gt;" from DBActor, for example "X lv12", and the same level goes into the portal
    /// data.
    /// </summary>
    public bool CreateInvasion(Game.UnitCacheInfo info, Quaternion rote)
    {
        string prefabName = GetPrefabName(info.AOIPlayer.type_idx);
        bool synLoaded = true;
        GameObject objet = CreateObject_(null, "Core/Prefabs/InvasionLoading", prefabName, info.PosBorn, rote, ref synLoaded, null);
        if(null != objet)
        {
            objet.layer = LayerMask.NameToLayer("Invasion");
            var portal = objet.GetComponent<PortalColliderComponent>(); 
            if(null == portal)
            {
                portal = objet.AddComponent<PortalColliderComponent>();
            }
            portal.TargetID = info.UnitID.obj_idx;
            ly.PortalArgs argx = new ly.PortalArgs();
            argx.Type = ly.PortalType.PT_MonsterInvasion;
            int monsterlevel = 0;
            TitleName objectTitle = objet.GetComponent<TitleName>();
            if(null != objectTitle)
            {
                DBActor mdb = DBManager.GetInstance().GetDB<DBActor>();
                if(mdb != null)
                {
                    monsterlevel = int.Parse(mdb.Table.Select(info.AOIPlayer.type_idx.ToString(), "level"));
                    string name = string.Format("{0} lv{1}", mdb.Table.Select(info.AOIPlayer.type_idx.ToString(), "name"), monsterlevel);
                    objectTitle.SetName(name);
                }
            }

            // PortalData is attached to argx after argx is given to the portal; the portal holds
            // the same object, so it sees the data.
            portal.mkArgs = argx;
            portal.mkTriggerCB = OnPortalTrigger;
            DBMap.PortalData data_ = new DBMap.PortalData();
            argx.PortalData = data_;
            data_.city_type_idx = (uint)monsterlevel;
            this.AddObject(info.UnitID, objet);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A UnitID already present keeps its first object; the new one is not tracked.
    /// </summary>
    public void AddObject(zenvodor.app.unit.UnitID uid, GameObject obj)
    {
        if(!mObjectSet.ContainsKey(uid))
        {
            mObjectSet.Add(uid, obj);
        }
    }

    /// <summary>
    /// Destroys and forgets a tracked object; unknown ids are ignored.
    /// </summary>
    public void DestroyObject(zenvodor.app.unit.UnitID uid)
    {
        if(mObjectSet.ContainsKey(uid))
        {
            GameObject.Destroy(mObjectSet[uid]);
            mObjectSet.Remove(uid);
        }
    }

    /// <summary>
    /// Builds a robot with id, online flag, group 1, hole index and facing 1. It goes into both
    /// mPlayerSet and mActorSet, and OnResLoaded runs only when the model was ready.
    /// </summary>
    public Actor CreateRobot(Game.UnitCacheInfo info, Quaternion rote, bool bHasAI)
    {
        string prefabName = GetPrefabName(info);
        bool synLoaded = false;
        GameObject robotGO = CreateGameObjectForActorType(info, prefabName, info.PosBorn, rote, ref synLoaded, "Robot");
        if(robotGO == null)
        {
            return null;
        }
        Robot robot = robotGO.GetComponent<Robot>();
        if(null == robot)
        {
            robot = robotGO.AddComponent<Robot>();
        }
        robot.UID = info.UnitID;
        robot.IsCreaterOnline = info.is_creater_online;

        robot.InitActorData(info);
        robot.SetGroup(Actor.EActorGroup.EAG_Group1);
        robot.SetTag("Robot");
        robot.HoleIndex = info.HoleIndex;
        robot.TurnDir(1);
                
        if(bHasAI)
        {
            robot.ActiveAI(true);
        }

        uint modeltype = info.AOIPlayer.loricae_idx;
        uint weapontype = info.AOIPlayer.weapon_idx;
        // With a non-zero model or weapon index the robot stays hidden until the matching avatar
        // event fires; with both zero the avatar controller is initialised directly.
        if(modeltype != 0 || weapontype != 0)
        {
            robot.Visible = false;
            if(modeltype != 0)
            {
                robot.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }

            if(weapontype != 0)
            {
                robot.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
        }
        else
        {
            robot.AvatarCtrl.Init();
        }
        robot.AvatarCtrl.SwitchModel(modeltype);
        robot.AvatarCtrl.SwitchWeapon(weapontype);
        this.mPlayerSet.Add(robot.UID, robot);
        this.mActorSet.Add(robot.UID, robot);

        if(synLoaded)
        {
            robot.OnResLoaded();
        }

        mGame.Log("Create Robot, UID:" + robot.UID.obj_idx);
        return robot;
    }

    /// <summary>
    /// One-shot handler: it shows the actor and unsubscribes itself. Since each event makes the
    /// actor visible, a robot with both model and weapon appears after whichever of the two
    /// finishes first.
    /// </summary>
    private void OnActorModelLoaded(CEventBaseArgs kArgs)
    {
        CEventActorArgs vArgs = kArgs as CEventActorArgs;
        Actor vAct = vArgs.Act;

        if (vAct != null)
        {
            if (vAct.gameObject != null)
            {
                vAct.Visible = true;
            }
            vAct.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
        }
    }
    
    private void OnActorWeaponLoaded(CEventBaseArgs kArgs)
    { 
        CEventActorArgs vArgs = kArgs as CEventActorArgs;
        Actor vAct = vArgs.Act;
        if (vAct != null)
        {
            if (vAct.gameObject != null)
            {
                vAct.Visible = true;
            }
            vAct.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
        }
    }
    
    /// <summary>
    /// Loads from Resources under "core/prefabs/" and instantiates at the given position and
    /// rotation; the overload below keeps the prefab's own transform.
    /// </summary>
    public GameObject CreateObject(string prefabName, Vector3 pos, Quaternion rot)
    {
        UnityEngine.Object pfobject = Resources.Load("core/prefabs/" + prefabName);
        GameObject gobject = (GameObject)UnityEngine.GameObject.Instantiate(pfobject, pos, rot);
        return gobject;
    }

    public GameObject CreateObject(string prefabName)
    {
        UnityEngine.Object pfobject = Resources.Load("core/prefabs/" + prefabName);
        GameObject gobject = (GameObject)UnityEngine.GameObject.Instantiate(pfobject);
        return gobject;
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the frame; unparenting first removes a GameObject
    /// from its parent's children right away.
    /// </summary>
    public static void DestroyObjImmediate(UnityEngine.Object obj)
    {
        if(obj != null)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.transform.parent = null;
            }
            UnityEngine.Object.Destroy(obj);
            obj = null;
        }
    }

    void OnApplicationQuit()
    {
        mGame.Quit();
    }

    void Start()
    {
        // Runs after every Awake, so the status manager starts once Main is fully set up.
        mUIPSM.Init();
    }

    void Update()
    {
        // Editor mode skips all per-frame work, including exit handling, joystick sync, the music
        // fade and effect updates.
        if(mGame.IsEditorMode())
        {
            return;
        }

        if(mPendingExit)
        {
            mGame.Quit();
            return;
        }

        if(mGame.Joystick != null)
        {
            mJoyStickInstance = mGame.Joystick;
            UseSimJoyStick = true;
        }
        else
        {
            mJoyStickInstance = null;
            UseSimJoyStick = false;
        }

        // Moves the music volume 0.03 per frame toward MusicVolume and snaps when closer than one
        // step. Example: from 0 to 0.5, sixteen steps reach 0.48 and the seventeenth snaps to 0.5.
        AudioSource aus = mCoreObject.GetComponent<AudioSource>();
        if(aus != null)
        {
            if(aus.volume != ly.GlobalSettings.GetInstance().MusicVolume)
            {
                float diff = ly.GlobalSettings.GetInstance().MusicVolume - aus.volume;
                float step = diff > 0 ? 0.03f : -0.03f;
                if(Mathf.Abs(diff) < Mathf.Abs(step))
                {
                    aus.volume = ly.GlobalSettings.GetInstance().MusicVolume;
                }
                else
                {
                    aus.volume += step;
                }
            }
        }

        // EffectManager is not a component, so it is updated from here once per frame.
        ly.EffectManager.GetInstance().Update();
    }

    /// <summary>
    /// Fails without changes unless playersData has one entry per tracked player. Each player with
    /// data gets its hole index from Pos, a grounded position from posList (Vector2 y is world z),
    /// its camp group and a facing from dirList, where 0 means -1 and a null list means -1. It is
    /// added to the status UI, and in net mode it receives battle attributes when setAttribute is
    /// set.
    /// </summary>
    public bool SetPlayerByConfig(List<Vector2> posList, List<byte> dirList, Dictionary<zenvodor.app.unit.UnitID, zenvodor.app.unit.PlayerAttr> playersData, bool setAttribute)
    {
        int pCount = this.PlayerSet.Count;
        if(pCount != playersData.Count)
        {
            return false;
        }

        LocalPlayer localPlayer = this.mGame.GetLocalPlayer() as LocalPlayer;
        zenvodor.app.unit.PlayerAttr playerData = null;
        if(localPlayer != null && playersData.TryGetValue(localPlayer.UID, out playerData))
        {
            localPlayer.SetGroup((Actor.EActorGroup)playerData.Camp);
        }

        int index;
        foreach(Actor a in this.PlayerSet.Values)
        {
            if(playersData.TryGetValue(a.UID, out playerData))
            {
                a.HoleIndex = playerData.Pos;
                index = a.HoleIndex;

                // An index beyond either list is logged and replaced by 0; a short dirList
                // therefore also moves the player to the first position.
                if(index >= posList.Count)
                {
                    index = 0;
                    Debug.LogError("SetPlayerByConfig: Get PlayerData's PosIndex Error.");
                }

                if(dirList != null && index >= dirList.Count)
                {
                    index = 0;
                    Debug.LogError("SetPlayerByConfig: Get PlayerData's DirIndex Error.");
                }

                a.Stop();
                a.transform.position = GetPosition(posList[index].x, posList[index].y);
                byte groupId = playerData.Camp;
                a.SetGroup((Actor.EActorGroup)groupId);
                if(dirList == null)
                {
                    a.TurnDir((sbyte)-1);
                }
                else
                {
                    a.TurnDir((sbyte)(dirList[index] == 0 ? -1 : 1));
                }
                
                mUIPSM.Add(a);
                
                if(mGame.IsNetMode())
                {
                    if(setAttribute)
                    {
                        a.SetActorAttribute(playerData.battle_attr);
                    }
                }
            }
        }

        // The local player's mana is reset to 100 in both current and original attributes, and its
        // pet is placed again next to the new position.
        if(localPlayer != null)
        {
            localPlayer.ActorAttributeOriginal.mp = 100;
            localPlayer.ActorAttribute.mp = 100;
            var pet = localPlayer.MainPet;
            if(pet != null)
            {
                pet.InitPosDir();
            }
        }
        return true;
    }

    /// <summary>
    /// Repositions players by their existing HoleIndex only; groups, attributes and the status UI
    /// are left unchanged.
    /// </summary>
    public void SetPlayerPosByConfig(List<Vector2> posList, List<byte> dirList)
    {
        int index;
        foreach(Actor a in this.PlayerSet.Values)
        {
            index = a.HoleIndex;
            if(index >= posList.Count)
            {
                index = 0;
                Debug.LogError("SetPlayerByConfig: Get PlayerData's PosIndex Error.");
            }

            if(dirList != null && index >= dirList.Count)
            {
                index = 0;
                Debug.LogError("SetPlayerByConfig: Get PlayerData's DirIndex Error.");
            }

            a.Stop();
            a.transform.position = GetPosition(posList[index].x, posList[index].y);
            if(dirList == null)
            {
                a.TurnDir((sbyte)-1);
            }
            else
            {
                a.TurnDir((sbyte)(dirList[index] == 0 ? -1 : 1));
            }
        }
        LocalPlayer localPlayer = ly.Game.GetInstance().GetLocalPlayer() as LocalPlayer;
        if (localPlayer != null)
        {
            var pet = localPlayer.MainPet;
            if (pet != null)
            {
                pet.InitPosDir();
            }
        }
    }

    public bool SetPlayerByConfig(List<Vector2> posList, Dictionary<zenvodor.app.unit.UnitID, zenvodor.app.unit.PlayerAttr> playersData)
    {
        return this.SetPlayerByConfig(posList, null, playersData, true);
    }

    public bool SetPlayerByConfig(List<Vector2> posList, Dictionary<zenvodor.app.unit.UnitID, zenvodor.app.unit.PlayerAttr> playersData, bool setAttribute)
    {
        return this.SetPlayerByConfig(posList, null, playersData, setAttribute);
    }

    /// <summary>
    /// Has no effect inside an instance. Hiding affects every actor except the local player,
    /// monsters included; showing is handed to CullManager.Sort instead of making everyone visible.
    /// </summary>
    public void SetRemotePlayersVisible(bool visible)
    {
        if(!mGame.IsInInstance())
        {
            if(!visible)
            {
                foreach(KeyValuePair<zenvodor.app.unit.UnitID, Actor> kvp in mActorSet)
                {
                    if(!kvp.Key.Equals(mGame.LocalPlayerID))
                    {
                        kvp.Value.ActorVisible(visible);
                    }
                }
            }
            else
            {
                CullManager.GetInstance().Sort();
            }
        }        
    }

    /// <summary>
    /// Core outlives this object, so its music source is disabled here; the next Main's Awake
    /// enables it again according to Mute.
    /// </summary>
    void OnDestroy()
    {
        if(mCoreObject != null)
        {
            AudioSource aus = mCoreObject.GetComponent<AudioSource>();
            if(aus != null)
            {
                aus.enabled = false;
            }
        }
    }

    void OnGUI()
    {
        // Draws the game version in a 90 by 22 pixel label in the top-right corner every GUI pass.
        GUI.Label(new Rect(Screen.width - 90, 0, 90f, 22f), Game.GetInstance().Version);
    }

    /// <summary>
    /// Empties every prefab cache held here; called from DestroyScene before assets are unloaded.
    /// </summary>
    private void ClearAllCacheObjects()
    {
        mActorPrefabHash.Clear();
        mActorPrefabNameCountDict.Clear();
        mActorHashCodePrefabNameDict.Clear();

        mkPetPrefabs.Clear();
        mkWeaponAndEquipment.Clear();
    }

    /// <summary>
    /// Pet prefabs keyed by the name the asset loader reports, filled by InitPet.
    /// </summary>
    Dictionary<string, UnityEngine.Object> mkPetPrefabs = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Weapon and equipment prefabs keyed by bundle path; adding again under a path replaces the
    /// stored prefab.
    /// </summary>
    Dictionary<string, UnityEngine.Object> mkWeaponAndEquipment = new Dictionary<string, UnityEngine.Object>();

    public void AddWeaponOrEquipment(string strBundlePath, UnityEngine.Object kPrefab)
    {
        mkWeaponAndEquipment[strBundlePath] = kPrefab;
    }

    /// <summary>
    /// Returns null for a path that has not been added.
    /// </summary>
    public UnityEngine.Object GetWeaponOrEquipmen(string strBundlePath)
    {
        UnityEngine.Object vPrefab = null;
        if (mkWeaponAndEquipment.TryGetValue(strBundlePath, out vPrefab))
        {
            return vPrefab;
        }

        return null;
    }

    public bool RemoveWeaponOrEquipment(string strBundlePath)
    {
        return mkWeaponAndEquipment.Remove(strBundlePath);
    }

    /// <summary>
    /// Reacts only when the root of the entering collider carries a LocalPlayer or a Robot and the
    /// portal holds PortalArgs. A transfer event fires when there is no portal data or when the
    /// local actor's level is at least the limit (level 30 with limit 30 passes); otherwise a
    /// message is shown. The local actor's level is used even when a robot enters.
    /// </summary>
    public static void OnPortalTrigger(PortalColliderComponent kCaller, UnityEngine.Collider other)
    {
        if (other != null)
        {
            Transform vTransform = other.transform.root;
            Actor vActor = vTransform.GetComponent<Actor>();
            if (vActor is LocalPlayer || vActor is Robot)
            {
                ly.PortalArgs vArgs = kCaller.mkArgs as ly.PortalArgs;
                if (vArgs == null)
                {
                    return;
                }
                ly.DBMap.PortalData vPortalData = vArgs.PortalData;

                if(DBActor.LocalActorInfo == null)
                {
                    Debug.LogError("DBActor.LocalActorInfo == null");
                    return;
                }

                if (vPortalData == null || DBActor.LocalActorInfo.level >= vPortalData.level_limit)
                {
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TRANSFER, new CEventTransferArgs(vArgs.Type, kCaller.TargetID, vPortalData, vActor));
                }
                else
                {
                    string vStr = string.Format("角色等级未达到{0}级，暂时不能进入", vPortalData.level_limit);
                    UINotifyMessageManager.GetInstance().ShowMessage(vStr);
                }
            }
        }
    }

    /// <summary>
    /// While cloning, effects on the local player's EffectOptionComponent are hidden and their
    /// earlier state is restored afterwards, so a local player must exist. The clone's text meshes
    /// are cleared and its Actor component destroyed, leaving a bare model.
    /// </summary>
    public static GameObject CopyActorModel(GameObject kObject)
    {
        var effOption = ly.Game.GetInstance().GetLocalPlayer().GetComponent<EffectOptionComponent>();
        bool old = false;
        if (effOption != null)
        {
            old = effOption.IsShowAllEffects;
            effOption.ShowAllEffects(false);
        }
        GameObject go = GameObject.Instantiate(kObject) as GameObject;
        Actor act = go.GetComponent<Actor>();
        act.ClearTextMesh();
        UnityEngine.Object.Destroy(act);

        if (effOption != null)
        {
            effOption.ShowAllEffects(old);
        }
        return go;
    }

    #region UC接口

    /// <summary>
    /// GameQuitUC and GameQuit360 both log the string they receive and quit the game.
    /// </summary>
    public void GameQuitUC(string str)
    {
        Debug.Log("GameQuitUC In Main.cs" + str);
        mGame.Quit();
    }

    #endregion

    #region 360接口

    public void GameQuit360(string str)
    {
        Debug.Log("GameQuit360 In Main.cs" + str);
        mGame.Quit();
    }

    #endregion

    /// <summary>
    /// Carries the placeholder and the final asset name from CreateObject_ to _ActorAssetLoaded.
    /// </summary>
    private class CreateInfo
    {
        public string prefabName;
        public GameObject go;
    }

    /// <summary>
    /// Carries the pet's asset path and owner id from CreatePet to the load callback.
    /// </summary>
    private class CreatePetInfo
    {
        public string prefabName;
        public zenvodor.app.unit.UnitID mkOnwer;

        public CreatePetInfo(string strPrefab, zenvodor.app.unit.UnitID kOwner)
        {
            prefabName = strPrefab;
            mkOnwer = kOwner;
        }
    }
}
