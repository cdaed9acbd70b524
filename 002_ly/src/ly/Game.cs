/*
 * Ties the client together as one lazily created object. Init loads the config, registers the data
 * tables and managers, builds the game-state machine and subscribes network handlers; after that,
 * Update drives the machine, the managers, scene-load completion and the network client every
 * frame. Packets come in through OnDataReply and are dispatched by protocol id through
 * mNetHandlers, and HandleServerData itself handles login, the character list, scene entry and
 * units entering or leaving view. A scene change starts with a request (a ReqTransfer in net mode)
 * and goes through ProcessEnterScene, which picks the scene, starts SwitchScene and fires the FSM
 * event for the destination; Update finishes the switch once the async load reports done. Units
 * are built or removed either at once by ProcessAOI or in batches from the unit cache by
 * UpdateUnitCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;


using fsm;

using Net;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using zenvodor.protocol.c2fep;
using zenvodor.protocol.fep2c;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ls2c;
using static zenvodor.protocol.ws2c;
using zenvodor.app;
using zenvodor.app.scene;
using zenvodor.app.item;
using ly;
using ly.ui;
using cfg;

using Quabeto;

using Debug = UnityEngine.Debug;


namespace ly
{
	/// <summary>
	/// Also acts as the NetClient listener; Init assigns it as its very last step, so network
	/// callbacks only reach this object after every handler table, manager and the FSM exist.
	/// </summary>
	public class Game : Net.NetClient.IListener
    {
		//Server patch contorl 1000*1case +1*version
		private const uint GuildWarMpaIDx = 1007;
		/// <summary>
		/// CampWarMapIDx and GuildWarMpaIDx are scene type ids at or below 10000 that
		/// ProcessEnterScene routes to GE_SwitchFakeScene instead of GE_SwitchMap, like the other
		/// fake-scene ids it checks.
		/// </summary>
		private const uint CampWarMapIDx = 1006;
		/// <summary>
		/// Sent as the version field of ReqEncryptInfo in OnConnect and of every ReqLogin, so both
		/// handshake messages always carry the same value.
		/// </summary>
		public const uint SVersionForServer = 1000000002;
        public bool HavenSwitchAccount = false;

		/// <summary>
		/// Selects platform-specific behaviour: the login data format in _SendLoginRequest and in
		/// the errno 11 branch, the login_target_type sent to the server, and the Is...Platform
		/// checks near the end of the class.
		/// </summary>
		public Game.EPlatform Platform;

		// Net
        private bool mConnected = false;
        /// <summary>
        /// Set by ChangeRole after it raises GE_Disconnect; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool mReturnSelectRole = false;

        #region Member variables

        // game mode
        public EGameMode GameMode = EGameMode.GM_Editor;
        
        // scene type helper
        private uint mCurSceneTypeID = 0;
        /// <summary>
        /// Filled from CurSceneTypeID by EnterFakeScene and EnterFakeSceneForActivity, and read by
        /// ExitSceneForActivity to travel back to that city.
        /// </summary>
        public uint LastCityID = 0;


        /// <summary>
        /// Exposed through ControlMode; the constructor sets the same default again.
        /// </summary>
        private EControlMode mCtrlMode = EControlMode.EC_ALWAYSRUN_CANJUMP;
		private bool mShadowEnable = false;
        public bool UseSimJoyStick = false;

        // login
        public string ServerIP;
        public int ServerPort;
        public string Account;
        public string Password;
        /// <summary>
        /// Sent as server_realm_id in each ReqLogin; the constructor repeats this default.
        /// </summary>
        public uint ServerID = 50001;
		public uint AccountIdx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mAccountIdx; }
		}

        /// <summary>
        /// ServerToken and GameCheck feed the non-EP_None branch of the errno 11 login reply in
        /// HandleServerData; both start empty here and in the constructor.
        /// </summary>
        public string ServerToken = "";
        public string GameCheck = "";

		public bool Connected
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mConnected; }
		}

		public uint CurSceneTypeID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mCurSceneTypeID; }
		}

		public byte CurInstanceType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mCurInstanceType; }
		}

		/// <summary>
		/// Every platform branch returns the same name, so the result is the same for every
		/// Platform value.
		/// </summary>
		public string GameName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (Platform == Game.EPlatform.EP_IOS)
				{
					return "belravel_hdzr";
				}
				else if (Platform == Game.EPlatform.EP_PP)
				{
					return "belravel_hdzr";
				}
				else if (Platform == Game.EPlatform.EP_BELRAVEL_WEB)
				{
					return "belravel_hdzr";
				}
				else if (Platform == Game.EPlatform.EP_91_ANDROID)
				{
					return "belravel_hdzr";
				}
				else if (Platform == Game.EPlatform.EP_360 || IsYWPlatform())
				{
					return "belravel_hdzr";
				}
				else if (Platform == Game.EPlatform.EP_UC)
				{
					return "belravel_hdzr";
				}
				else
				{
					return "belravel_hdzr";
				}
			}
		}

        public string mReplayFileName = null;

        // playing map parameters
        public Main MainInterface = null;
        /// <summary>
        /// When true, Update hides the loading background once the scene load finishes. SwitchScene
        /// sets it on every switch, and ProcessEnterScene passes false for the listed rule types,
        /// so for those Update leaves the loading background showing.
        /// </summary>
        public bool AutoHideLoadingUI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mAutoHideLoadingUI; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mAutoHideLoadingUI = value; }
        }                
        /// <summary>
        /// Destination scene id of the latest SwitchMap, EnterFakeScene, SwitchInstance, SwitchPVP
        /// or SwitchTest call; in net mode it is copied into the ReqTransfer before the server
        /// answers.
        /// </summary>
        public uint PendingSceneID = 0;
        public ESceneType DestMapType = ESceneType.ST_Map;  

		/// <summary>
		/// True for the general, arena and cross-system-war rule types. It reads CurInstanceType,
		/// which ProcessEnterScene sets with monster invasion already folded into general, so
		/// monster invasion also counts here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsLocalInstance()
		{
			return CurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_GENERAL
				|| CurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_ARENA
				|| CurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CROSS_SYSTEM_WAR;
		}

		/// <summary>
		/// Looks the current scene id up first as a regular instance and then as an arena instance;
		/// when neither table has it, a 20000 by 20000 rectangle centred on the origin is returned.
		/// </summary>
		public Rect CurInstanceRange
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var inst = DBManager.GetInstance().GetDB<DBInstance>();
				DBInstance.BaseInstance val = inst.GetInstance(CurSceneTypeID);
				if (null == val) val = inst.GetArenaInstance(CurSceneTypeID);
				if (null != val)
					return val.mRange;
				else
					return Rect.MinMaxRect(-10000, -10000, 10000,10000);
			}
		}

        /// <summary>
        /// Taken from the character list reply (MSG_LS_REPCHARACTERLIST); it stays 0 until that
        /// reply arrives and is written into crash reports as AID.
        /// </summary>
        private uint mAccountIdx = 0;
        private byte mCurInstanceType = 0;
        private bool mIsMainMachine = false;
		private bool mFirstEnterGame = false;
        // (server/client) for instance.
		public bool IsMainMachine
		{
			// For a general instance this always reports true, whatever the stored flag holds; for
			// every other rule type it returns whatever was last assigned through the setter.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_GENERAL)
					return true;
				else
					return mIsMainMachine;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { mIsMainMachine = value; }
		}

		/// <summary>
		/// Checks the same seven rule types as IsArenaInstanceType, but against the stored byte;
		/// monster invasion never shows up here because ProcessEnterScene stores it as general.
		/// </summary>
		public bool IsInPVPOrGVG
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_ARENA
					|| mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CHALLENGE
					|| mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CROSS_WAR
					|| mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_GUILD_WAR
					|| mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CAMP_WAR
                    || mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CROSS_SYSTEM_WAR
                    || mCurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_TEAM_CHALLENGE)
                {
					return true;
				}
				else
					return false;
			}
		}

        // indicates if first time enter game
		public bool IsFirstEnterGame
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mFirstEnterGame; }
		}

		/// <summary>
		/// Delegates to ClientVersion on each call; used in startup logging and in the cversion
		/// field of SendCoreDump.
		/// </summary>
		public string Version
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ClientVersion.GetVerstionStr();
			}
		}

        //control type
		public EControlMode ControlMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mCtrlMode; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { mCtrlMode = value; }
		}


		public bool ShadowEnable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mShadowEnable; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { mShadowEnable = value; }
		}

        // reconnect to server
        public int MaxReconnectCount = 0;
        protected int mReConnectCount = 0;
        public float MaxReconnectWaitTime = 3.0f;
        protected float mReConnectWaitTime = 0.0f;
        protected bool mDisconnected = false;

        // server time
        public CooldownCtrl mServerCDCtrl = new CooldownCtrl();

        // Created/Destroy for all units
        protected LinkedList<UnitCacheInfo> mUnitCacheData = null;

        /// <summary>
        /// Assigned from outside through SetLoadAsyncOp; while mSwitchingScene is set, Update polls
        /// its isDone to finish a scene switch.
        /// </summary>
        protected AsyncOperation mLoadASyncOp = null;
        /// <summary>
        /// Only the IsSwitchingScene setter can raise it; Update lowers it once mLoadASyncOp is
        /// done, so both must be set for the completion step to run.
        /// </summary>
        protected bool mSwitchingScene = false;
        protected bool mAutoHideLoadingUI = true;

        /// <summary>
        /// Created by InitFSM during Init and null before that; IsInMainmap tolerates the null,
        /// while IsInInstance assumes Init has already run.
        /// </summary>
        protected fsm.Machine mGameStateMachine = null;

        // playing map info
        protected string mCurSceneName = null; // This is the name of Scene ( SC_VistoryHall, SC_YDNwild)
        /// <summary>
        /// Returns the scene name last passed to SwitchScene, or null before the first switch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurScene()
        {
            return mCurSceneName;
        }

        protected AssetBundle mLoadingBundle = null; // This is the scene bundle loaded previuos
        /// <summary>
        /// Filled by SwitchScene with the local player's body, equipment model and weapon prefabs,
        /// and cleared by Update once the scene load completes.
        /// </summary>
        protected List<string> mPreloadAssetList = new List<string>();
        public List<string> PreloadAssetList { [MethodImpl(MethodImplOptions.NoInlining)] get { return mPreloadAssetList; } }
        /// <summary>
        /// Reset to null by Update after each finished scene load, so a callback set here serves
        /// only one switch.
        /// </summary>
        public AssetManager.DownloadedCB OnLoadedSceneAsset = null;

        // game state
        protected bool mIsInited = false;
		/// <summary>
		/// Set only through SetLocalPlayer; used for SwitchScene preloading, for EnableInput and
		/// for the RID field of crash reports.
		/// </summary>
		protected Actor mLocalPlayer = null;
		protected zenvodor.app.unit.UnitID mLocalPlayerID;
		protected UInt32 mPlayerTypeID;

        protected bool mStopped = false;

        //input
        protected bool mbEnableInput = true;
        /// <summary>
        /// Count of outstanding EnableInput(false) calls; input is enabled while it is zero or
        /// below.
        /// </summary>
        protected int mInputRef = 0;

        //new player
        public bool mNewCharacterCreated = false;

        // data store.
        private RepCharacterList mRepCharacterList = null;
        /// <summary>
        /// Holds the last MSG_LS_REPCHARACTERLIST reply; null until the server sends one.
        /// </summary>
        public RepCharacterList CharacterList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mRepCharacterList; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetEnableInput()
        {
            return mbEnableInput;
        }

        // game config
        private Cfg mGameConfig = null;
        public Cfg GameConfig
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mGameConfig; }
        }

		private UIJoystick mJoystick = null;
		public UIJoystick Joystick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mJoystick; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { mJoystick = value; }
		}

        // net handler
        public delegate void DataReplyDelegate(UInt16 protocol, byte[] data);
        /// <summary>
        /// Maps a protocol id to its handlers in subscription order; null until Init creates it, so
        /// subscriptions made before that are dropped.
        /// </summary>
        protected Dictionary<UInt16, List<DataReplyDelegate>> mNetHandlers = null;

        // single instance
		static Game msInstance = null;
		/// <summary>
		/// Creates the single instance on the first call through the private constructor; the
		/// object is never replaced afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Game GetInstance()
		{
			if (msInstance == null)
			{
				msInstance = new Game();
			}
			return msInstance;
		}

        // instance test
        protected int mInstanceTestType = 0;

		public zenvodor.app.unit.UnitID LocalPlayerID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mLocalPlayerID; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { mLocalPlayerID = value; }
		}

        public UInt32 LocalPlayerTypeID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mPlayerTypeID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mPlayerTypeID = value; }
        }

        private zenvodor.protocol.ss2c.UnitEnterAOI._Player mLocalPlayerAOIInfo = null;
        public UnitEnterAOI._Player LocalPlayerAOIInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mLocalPlayerAOIInfo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mLocalPlayerAOIInfo = value; }
        }

        /// <summary>
        /// Read from the DBLoadFromBin key of the config in Init; true only when the value is
        /// exactly "1", and false when the key is missing.
        /// </summary>
        protected bool mbDBLoadFromBin = false;
        public bool DBLoadFromBin { [MethodImpl(MethodImplOptions.NoInlining)] get { return mbDBLoadFromBin; } }
        /// <summary>
        /// Server positions are integers on the horizontal plane, 100 server units per client unit
        /// (100/10000 = 0.01): the server y becomes client z, and the height is fixed at 2.
        /// Example: x = 12345, y = -500 gives (123.45, 2, -5).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        // position
        public static Vector3 Pos_S2C(Position pos)
        {
            float scale = 100.0f / 10000.0f;            
            Vector3 tpos = new Vector3(pos.x * scale, 2.0f, pos.y * scale);
            return tpos;
        }

        /// <summary>
        /// Inverse of Pos_S2C with the height dropped: client x and z are multiplied by 100 and
        /// truncated toward zero by the int cast. Example: (1.239, 0, -2.5) gives x = 123, y =
        /// -250, so a round trip can lose just under 0.01 per axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Position Pos_C2S(Vector3 pos)
        {
            return new Position(){x = (int)(pos.x * 100.0f), y = (int)(pos.z * 100.0f)};
        }

        /// <summary>
        /// Appends to the tail of the queue; Init creates the list, so calls made before Init throw
        /// on the null list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PushUnitCacheData(UnitCacheInfo data)
		{
			mUnitCacheData.AddLast(data);
		}

        /// <summary>
        /// True in any of the six instance-style play states; the test-instance state counts too,
        /// since InitFSM gives it the GS_Playing_Instance id. Unlike IsInMainmap, this does not
        /// check for a missing machine or state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInInstance()
        {
            uint stateID = GetInstance().GetFSM().GetCurState().GetID();
            return ((uint)EGameState.GS_Playing_Instance == stateID ||
                (uint)EGameState.GS_Playing_PVP == stateID ||
                (uint)EGameState.GS_Playing_PVD == stateID ||
                (uint)EGameState.GS_Playing_Test == stateID ||
                (uint)EGameState.GS_Playing_PVDCross == stateID ||
                (uint)EGameState.GS_Playing_GVD == stateID);
        }

        /// <summary>
        /// Arena-style rule types are challenge, arena, camp war, guild war, cross war, cross
        /// system war and team challenge; anything else, including general and sequence, gives
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsArenaInstanceType(InstanceRuleType eType)
        {
            bool ret = false;
            switch (eType)
            {
                case InstanceRuleType.IRT_CHALLENGE:
                case InstanceRuleType.IRT_ARENA:
                case InstanceRuleType.IRT_CAMP_WAR:
                case InstanceRuleType.IRT_GUILD_WAR:
                case InstanceRuleType.IRT_CROSS_WAR:
                case InstanceRuleType.IRT_CROSS_SYSTEM_WAR:
                case InstanceRuleType.IRT_TEAM_CHALLENGE:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// PvE-style rule types. This list shares no type with IsArenaInstanceType, so no type is
        /// true in both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInstanceType(InstanceRuleType eType)
        {
            bool ret = false;
            switch (eType)
            {
                case InstanceRuleType.IRT_GENERAL:
                case InstanceRuleType.IRT_SEQUENCE:
                case InstanceRuleType.IRT_MONSTER_INVASION:
                case InstanceRuleType.IRT_TEAM_SEQUENCE:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// True for any rule type in either list; IRT values in neither list give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInBattleInstance(InstanceRuleType eType)
        {
            return Game.IsInstanceType(eType) || Game.IsArenaInstanceType(eType);
        }


        /// <summary>
        /// Only the GS_Playing_Map state counts; before InitFSM runs, or with no current state, it
        /// answers false instead of throwing. ProcessAOI relies on this to create remote players
        /// only on the main map.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInMainmap()
        {
            if(GetInstance().GetFSM() == null || GetInstance().GetFSM().GetCurState() == null)
                return false;

			uint stateID = GetInstance().GetFSM().GetCurState().GetID();
            return ((uint)EGameState.GS_Playing_Map == stateID);
        }

        /// <summary>
        /// Removes and returns the oldest entry, so units are created and destroyed in the order
        /// they arrived; an empty queue gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnitCacheInfo PopUnitCacheData()
		{
			if (mUnitCacheData.Count == 0)
				return null;
			UnitCacheInfo data = mUnitCacheData.First.Value;
			mUnitCacheData.RemoveFirst();
			return data;
		}

        public bool IsSwitchingScene
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mSwitchingScene; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { mSwitchingScene = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AsyncOperation GetLoadAsyncOp()
        {
            return mLoadASyncOp;
        }

        /// <summary>
        /// Stores the async operation for Update to poll; passing null stops the completion step
        /// from running.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLoadAsyncOp( AsyncOperation op )
        {
            mLoadASyncOp = op;
        }

        /// <summary>
        /// Pushes the cached local actor info into the new actor and announces it with
        /// CE_ACTOR_BASEINFO_UPDATE; when either the actor or DBActor.LocalActorInfo is null, it
        /// only stores the reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLocalPlayer(Actor player)
        {
            mLocalPlayer = player;
            if (null != mLocalPlayer && null != DBActor.LocalActorInfo)
            {
                mLocalPlayer.SetActorAttribute(DBActor.LocalActorInfo);
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, new CEventActorArgs(mLocalPlayer));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Actor GetLocalPlayer()
        {
            return mLocalPlayer;
        }
        
        /// <summary>
        /// Splits Time.fixedTime into hours, minutes, seconds and milliseconds. Example: 3725.5 s
        /// gives hour 1, minute 62 - 60 = 2, second 3725 - 3600 - 120 = 5 and millisecond 500,
        /// printed as 01:02:05:500; hours past 99 simply print wider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GameTimeText()
        {
            int hour = (int)(Time.fixedTime / 3600);
            int minute = (int)(Time.fixedTime / 60) - hour * 60;
            int second = (int)Time.fixedTime - hour * 3600 - minute * 60;
            int millisecond = (int)(Time.fixedTime * 1000) - hour * 3600 * 1000 - minute * 60 * 1000 - second * 1000;
            return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", hour, minute, second, millisecond);
        }
        /// <summary>
        /// Puts GameTimeText in brackets in front of the message before sending it to the Unity
        /// log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(string text)
        {
            string t = "[" + this.GameTimeText() + "] " + text;
            Debug.Log(t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogWarning(string text)
        {
            string t = "[" + this.GameTimeText() + "] " + "[Warning!] " + text;
            Debug.LogWarning(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string text)
        {
            string t = "[" + this.GameTimeText() + "] " + "[Error!] " + text;
            Debug.LogError(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogException(Exception e)
        {
            string t = "[" + this.GameTimeText() + "] " + "[Exception!] " + e.Message;
            Debug.LogException(e);
        }

        /// <summary>
        /// Ignores calls made before Init, creates the per-protocol list on first use, and skips a
        /// delegate already in that list, so subscribing twice still calls it once per packet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SubscribeNetNotify(UInt16 protocol, DataReplyDelegate func)
        {
            if (mNetHandlers == null)
                return;
            List<DataReplyDelegate> list;
            if (!mNetHandlers.TryGetValue(protocol, out list))
            {
                list = new List<DataReplyDelegate>();
                mNetHandlers.Add(protocol, list);
            }
            if (!list.Contains(func))
                list.Add(func);
        }

        /// <summary>
        /// Removes one delegate from the protocol's list; an unknown protocol or delegate, or a
        /// call made before Init, leaves everything unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnsubscribeNetNotify(UInt16 protocol, DataReplyDelegate func)
        {
            if (mNetHandlers == null)
                return;
            List<DataReplyDelegate> list;
            if (mNetHandlers.TryGetValue(protocol, out list))
                list.Remove(func);
        }

        /// <summary>
        /// Only sets defaults; the network table, the unit cache, the FSM and the config are all
        /// built later by Init.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private Game()
		{
            GameMode = EGameMode.GM_Editor;
            ServerID = 50001;
            ServerToken = "";
            GameCheck = "";
            MaxReconnectWaitTime = 3.0f;

            mCtrlMode = EControlMode.EC_ALWAYSRUN_CANJUMP;

            // Server time
            mServerCDCtrl = new CooldownCtrl();
            mAutoHideLoadingUI = true;
            mPreloadAssetList = new List<string>();

            // input
            mbEnableInput = true;

            mStopped = false;
            mIsInited = false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInited()
        {
            return mIsInited;
        }

        /// <summary>
        /// Shuts down in a fixed order: the monitor thread, the saved settings, the network client
        /// in net mode, the server cooldowns, recorded input unless in replay or editor mode, then
        /// the platform SDK for platforms without their own exit UI, and finally the application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Quit()
        {
            MonitorInterface.KillMonitorThread();
            Debug.Log("Game Quit");
            GlobalSettings.GetInstance().Save();
            if (IsNetMode())
            {
                NetClient.GetInstance().Stop();
            }
            mServerCDCtrl.Destroy();
            if (!IsReplayMode() && !IsEditorMode())
            {
                GameInput.GetInstance().Save();
            }

			if(!GetInstance().IsExitUIPlatform())
			{
				PlatformSDKManager.GetInstance().QuitSDK();
			}

			Application.Quit();
        }

        /// <summary>
        /// Must run once before Update does anything, since Update returns early until mIsInited is
        /// set. The config, asset directories and DB manager come first; then the databases are
        /// registered, the managers initialised, the FSM built and the network handlers subscribed,
        /// and the NetClient listener is assigned last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            MonitorInterface.InitMonitorThread();

			// Plays the startup movie with its controls hidden.
			Handheld.PlayFullScreenMovie ("logo_anim.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);

            // Init delegate
            ComponentHelper.BindAudio = new ComponentHelper.delBindAudio(EffectManager.BindAudio);
            // Hands ComponentHelper the audio, hit-test, camera-shake and height callbacks it
            // calls back into.
            ComponentHelper.IsHit = new ComponentHelper.delIsHit(Maths.Util.IsHitHelp);
            ComponentHelper.ShakeCameraY = new ComponentHelper.delShakeCameraY(EffectManager.ShakeCameraY);

            ComponentHelper.GetHeight = new ComponentHelper.delGetHeight(Main.SGetHeight);

            // Asset loading and cache lookups are routed through the asset manager only when
            // AssetBundles are in use; otherwise these two delegates are not set here.
            if (IsUsePackage())
            {
                ComponentHelper.LoadAsset = new ComponentHelper.delLoadAsset(this.LoadDelegate);
                ComponentHelper.GetObjFromCache = new ComponentHelper.delGetObjFromCache(this.GetObjectFromCache);
            }
			// Keeps the screen awake and routes every Unity log entry through OnLog, which can
			// send crash reports and quit on exceptions.
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
			Application.RegisterLogCallback(OnLog);
			Log("Client version:" + Version);

			Log("Init Game, GameMode:" + GameMode);
			Log("Platform:" + Platform);

			// When the config asset is missing, Init logs an error and returns early, so mIsInited
			// stays false and Update never runs the game.
			TextAsset cfg = Resources.Load("core/config/cfg") as TextAsset;
			if (cfg == null)
			{
				Debug.LogError("请检查cfg文件是否存在");
				return;
			}

			byte[] buffer = cfg.bytes;

			mGameConfig = new Cfg(buffer);

			string sDeviceHash = PortalClient.GetDeviceHash();
			Debug.Log("Device hash : " + sDeviceHash);

			PortalClient.GetInstance().SendClientStatus(sDeviceHash, PortalClient.ClientStatus.SCS_EnterGame, (int)Game.GetInstance().Platform);


			string temp;
			// GetValue reports whether the key exists; only the text "1" turns binary loading on.
			mbDBLoadFromBin = mGameConfig.GetValue("DBLoadFromBin", out temp)?temp.Equals("1") : false;

			// The asset directories, the NetClient and GlobalSettings singletons and the DB
			// manager are created before any database is registered.
			AssetManager.InitDir();
            NetClient.GetInstance();
            GlobalSettings.GetInstance();

            // Init DB env.
            DBManager.InitInstance();
            DBManager dbMgr = DBManager.GetInstance();

            //  data base
            BundleFilesManager.InitInstance();

            // Each table is registered with a name and a data path. Some calls pass an explicit
            // key first, and later lookups use either the type (GetDB<T>) or that key.
            dbMgr.RegisterDB(new DBCommandList("CommandList", "/XML/CommandList.xml"));
            dbMgr.RegisterDB(new DBInstance("instance", "/XML/instance.xml"));
            dbMgr.RegisterDB(new DBActor("Actor", "/DB/Actor.csv"));
            dbMgr.RegisterDB(new DBItem("Item", "/DB/item_template.csv"));
            dbMgr.RegisterDB(new DBItemStrengthen("ItemStrengthen", "/DB/item_strengthen_template.csv"));
            dbMgr.RegisterDB(new DBItemCompound("ItemCompound", "/DB/item_compound_template.csv"));
            dbMgr.RegisterDB(new DBActorLevel("ActorLevel", "/DB/character_levelup.csv"));
            dbMgr.RegisterDB("server_string", new DBNotifyMessages("Notices", "/XML/globle_string.xml"));
            dbMgr.RegisterDB("client_string", new DBNotifyMessages("Notices", "/XML/client_string.xml"));
			dbMgr.RegisterDB(new DBEffect("Effect", "/DB/Effect.csv"));
			dbMgr.RegisterDB(new DBAuraSev("aura", "/DB/aura.csv"));
            dbMgr.RegisterDB(new DBBulletSev("bullet_template", "/DB/bullet_template.csv"));
            dbMgr.RegisterDB(new DBSpellSev("spell", "/DB/spell.csv"));
			dbMgr.RegisterDB(new DBSkillSev("skill", "/DB/skill.csv"));
            dbMgr.RegisterDB(new DBSkill("SkillInstance", "/XML/SkillInstance.xml"));
            dbMgr.RegisterDB(new DBComboAuraTemplate("combo_aura_template", "/DB/combo_aura_template.csv"));
            dbMgr.RegisterDB(new DBSkillWindow("SkillWindowInfo", "/XML/SkillWindowInfo.xml"));
            dbMgr.RegisterDB(new DBScene("scene", "/DB/scene.csv"));
            dbMgr.RegisterDB(new DBMapPath("map_path", "/DB/map_path.csv"));
			dbMgr.RegisterDB("DBCooldown", new DBCSV("cooldown", "/DB/cooldown.csv"));
			dbMgr.RegisterDB("DBVocation", new DBCSV("vocation", "/DB/vocation.csv"));
			// DBName2 and DBName3 reuse the name "name1" and differ only in their path; the three
			// sets are keyed DBName1 to DBName3 and split on CRLF.
			dbMgr.RegisterDB("DBName1", new DBStringSet("name1", "/DB/name1.bytes", "\r\n"));
            dbMgr.RegisterDB("DBName2", new DBStringSet("name1", "/DB/name2.bytes", "\r\n"));
            dbMgr.RegisterDB("DBName3", new DBStringSet("name1", "/DB/name3.bytes", "\r\n"));
            dbMgr.RegisterDB(new DBQuest("quest", "/DB/quest.csv"));
            dbMgr.RegisterDB(new DBMap("map", "/XML/map.xml"));
			dbMgr.RegisterDB(new DBPolis("Polis", "/DB/building_template.csv"));
			dbMgr.RegisterDB(new DBGod("god_template", "/DB/god_template.csv"));
			dbMgr.RegisterDB(new DBGodHood("godhood_template", "/DB/godhood_template.csv"));
			dbMgr.RegisterDB("DBMoneyTree", new DBCSV("vip_template", "/DB/vip_template.csv"));
			dbMgr.RegisterDB(new DBPetTemplate("pet_avatar_template", "/DB/pet_avatar_template.csv"));
            dbMgr.RegisterDB(new DBShop("shop", "/DB/shop.csv"));
            dbMgr.RegisterDB(new DBShopItem("shop_item", "/DB/shop_item.csv"));
            dbMgr.RegisterDB("DBTitle", new DBTitle("title_template", "/DB/title_template.csv"));
			dbMgr.RegisterDB("DBGiftPackage", new DBGiftPackage("gift_package_template", "/DB/gift_package_template.csv"));
			dbMgr.RegisterDB("DBGuildInfo", new DBGuildInfo("guild_info_template", "/DB/guild_info_template.csv"));
			dbMgr.RegisterDB("DBGuildSkill", new DBGuildSkill("guild_skill_template", "/DB/guild_skill_template.csv"));
			dbMgr.RegisterDB(new DBBattleStateEffect("battle_state_effect", "/DB/battle_state_effect.csv"));
            dbMgr.RegisterDB(new DBStory("story", "/DB/story.csv"));
			dbMgr.RegisterDB(new DBVersion("version", "/XML/version.xml"));
			dbMgr.RegisterDB(new DBGuide("guide", "/DB/guide.csv"));
			dbMgr.RegisterDB(new DBRaffle("raffle", "/DB/raffle.csv"));
			dbMgr.RegisterDB(new DBPay("DBPay", "/DB/charge_product_template.csv"));
			dbMgr.RegisterDB(new DBTarotInfo("tarot_template", "/DB/tarot_template.csv"));
			dbMgr.RegisterDB("DBActivity", new DBActivity("activity", "/DB/activity.csv"));
            dbMgr.RegisterDB("DBHelper", new DBHelper("helper", "/DB/helper.csv"));
			dbMgr.RegisterDB("DBHelperItem", new DBHelperItem("helper_item", "/DB/helper_item.csv"));
			dbMgr.RegisterDB("DBTips", new DBStringSet("tips", "/DB/tips.bytes", "\r\n"));
			dbMgr.RegisterDB("DBLevelNotice", new DBLevelNotice("notice", "/DB/notice.csv"));
			dbMgr.RegisterDB("DBDialog", new DBCSV("dialog", "/DB/dialog_content.csv"));
			dbMgr.RegisterDB("DBLoadingBK", new DBCSV("loading_bk", "/DB/loading_bk.csv"));
			dbMgr.RegisterDB("DBInstDialog", new DBCSV("inst_dialog", "/DB/inst_dialog.csv"));
			dbMgr.RegisterDB(new DBGuildWarTemplate("guild_war_template", "/DB/guild_war_template.csv"));
			dbMgr.RegisterDB("guild_activity", new DBCSV("guild_activity", "/DB/guild_activity.csv"));
			dbMgr.RegisterDB("open_shop", new DBCSV("open_shop", "/DB/open_shop.csv"));
			dbMgr.RegisterDB(new DBWindowGuide("WindowGuide", "/DB/WindowGuide.csv"));
			dbMgr.RegisterDB("DBTeamStar", new DBCSV("team_star_template", "/DB/team_star_template.csv"));
			dbMgr.RegisterDB(new DBPetFeed("pet_feed_template", "/DB/pet_feed_template.csv"));
			dbMgr.RegisterDB(new DBPetStarTemplate("pet_star_template", "/DB/pet_star_template.csv"));
			dbMgr.RegisterDB(new DBPetInhesion("pet_inhesions", "/DB/pet_inhesions.csv"));
			dbMgr.RegisterDB(new DBTeamInstance("team_instance", "/DB/team_instance.csv"));
			dbMgr.RegisterDB("DBTeamInfo", new DBCSV("team_info_template", "/DB/team_info_template.csv"));
			dbMgr.RegisterDB(new DBTeamFunction("team_function", "/DB/team_function.csv"));
			dbMgr.RegisterDB(new DBForbiddenKeyword("forbidden_key_word", "/DB/forbidden_key_word.csv"));
			dbMgr.RegisterDB(new DBTeamBadgeEffect("team_badge_effect", "/DB/team_badge_effect.csv"));
			dbMgr.RegisterDB(new DBTeamStarEffect("team_star_effect", "/DB/team_star_effect.csv"));
			dbMgr.RegisterDB(new DBMainWorldSceneDynmicloadBalancing("main_world_scene_dynmic_load_balancing", "/DB/main_world_scene_dynmic_load_balancing.csv"));
			dbMgr.RegisterDB(new DBStep("record_steps", "/DB/record_steps.csv"));
            dbMgr.RegisterDB(new DBGoalTemplate("goal_template", "/DB/goal_template.csv"));
            DBWindowActiveLevel.InitInstance();

            // From here IsInited reports true, even though the FSM, the handler table and the unit
            // cache are only created below.
            mIsInited = true;

			// Caps rendering at 30 frames per second.
			Application.targetFrameRate = 30;

			// Goes through the GraphicLevel setter, which reapplies scene detail, fog, shadows and
			// the Unity quality level from the saved setting.
			GraphicLevel = GlobalSettings.GetInstance().GraphicLevel;

            mLocalPlayerID = new zenvodor.app.unit.UnitID();

            // Must exist before the SubscribeNetNotify calls below, which are silently dropped
            // while it is null.
            mNetHandlers = new Dictionary<UInt16, List<DataReplyDelegate>>();

			mUnitCacheData = new LinkedList<UnitCacheInfo>();
            StepsRecorder.Instance.Init();

            EffectManager.InitInstance();
            ly.Maths.DBShake.Init();
            SkillManager.InitInstance();
            ShopManager.InitInstance();
			PetManager.InitInstance();
			CounterManager.InitAllCounter();
			TarotManager.InitInstance();
			GuildWarManager.InitInstance();
			FreeWarManager.InitInstance();

            // 注册物品消息
            ItemManager.GetInstance().RegisterAllMessage();

            LevelNoticeManager.GetInstance().RegisterAllMessage();

            WindowGuideManager.InitInstance();

            // 服务器端设置游戏配置加载
            PlayerSettingInSeverCfg.InitInstance();

            this.mServerCDCtrl.Local = false;

            // fsm
            fsm.Machine.State _initState = this.InitFSM();
            // Builds every state and transition, then starts the machine in the init state.
            mGameStateMachine.SetCurState(_initState);
            //net handlers

			this.SubscribeNetNotify(ReplyTypeDefine.MSG_SC_CONNECTED, HandleServerData);
			// Every core protocol goes to the single HandleServerData switch; the feature managers
			// below register their own protocols.
			this.SubscribeNetNotify(ReplyTypeDefine.MSG_LSC_LOGIN, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.ENTER_GAME, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.MSG_LS_REPCHARACTERLIST, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.CREATE_OR_RECONNECT, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.ENTER_SCNE, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.UNIT_ENTER_AOI, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.UNIT_LEAVE_AOI, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.REP_MONSTER_BIRTH_DATA, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.AVATAR_EQUIP_MODEL, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.REP_START_INSTANCE_HOOK, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.MSG_NOTIFY_ENCRYPTION_INFO, HandleServerData);
			this.SubscribeNetNotify(ReplyTypeDefine.MSG_CLIENTDB_HOTUPDATE, HandleServerData);
            
            AvatarCtrl.RegisterAllMessage();

            MoveCtrl.RegisterAllMessage();  // Move.

            AttackCtrl.RegisterAllMessage(); //Attack.

            BeattackedCtrl.RegisterAllMessage();

            SkillEffectCtrl.RegisterAllMessage();

            AuraCtrl.RegisterAllMessage();

			MailManager.GetInstance().RegisterAllMessage();

			(DBManager.GetInstance().GetDB<DBActor>()).RegisterAllMessage();

			RelationManager.GetInstance().RegisterAllMessage();

			PolisManager.GetInstance().RegisterAllMessage();

			GodhoodManager.GetInstance().RegisterAllMessage();

			TitleManager.GetInstance().RegisterAllMessage();

			GuildManager.GetInstance().RegisterAllMessages();

			RewardManager.GetInstance().RegisterAllMessage();

			MonsterInvasionManager.GetInstance().RegisterAllMessage();

			ActivityManager.GetInstance().RegisterAllMessage();

            UIShareWindow.CheckShare();

			CampWarManager.GetInstance().RegisterAllMessage();

			CullManager.GetInstance().RigisterAllMessage();

			TeamManager.GetInstance().RegisterAllMessage();

			UIGoalMgr.GetInstance().RegisterAllMessage();

            UIChatMgr.GetInstance().RegisterAllMessage();

            // Assigned last, so no network callback reaches Game before its handlers and the FSM
            // exist.
            NetClient.GetInstance().mListener = this;
		}

        /// <summary>
        /// Creates two managers that Update drives only once they exist. Update checks
        /// DropEntityManager for null before updating both, so calling this is what turns those
        /// updates on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitBehindGameInitExited()
        {
			SimpleCheckObjectManager.InitInstance();
            DropEntityManager.InitInstance();
        }

        /// <summary>
        /// Looks only in the asset manager's cache: it returns null when MainInterface is missing
        /// or the bundle for the resolved path is not already loaded, and it never starts a load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private UnityEngine.Object GetObjectFromCache(string strName)
        {
            Main ma = Game.GetInstance().MainInterface;
            if (null == ma)
                return null;

            string realPath = TnPathTools.GetRealPath(strName);
            AssetBundle bundle = ma.GetAssetManager().GetCached(realPath);
            if (null == bundle)
                return null;
            return bundle.Load(realPath);
        }

        /// <summary>
        /// Registers the resolved path as a cached dependency in the shared asset loader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAssetToAlwaysCache(string strName)
        {
            string realPath = TnPathTools.GetRealPath(strName);
            AssetManager.GetInstance().AssetLoader.AddDependCache(realPath);
        }

        /// <summary>
        /// Bridges ComponentHelper loads to the asset manager and drops the bundle argument from
        /// the asset manager's callback. Does nothing when MainInterface is not set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadDelegate(string strName, ComponentHelper.delOnObjectLoaded kLoadedCB, object kData)
		{
            // strRealname.StartsWith("Resources/"); substring 10
            Main ma = Game.GetInstance().MainInterface;
            if ( null== ma)
                return;

            // Names must be at least 10 characters long, or Substring throws. Example:
            // "Resources/fx/hit.prefab" loads "fx/hit.prefab".
            string realPath = strName.Substring(10, strName.Length - 10);
            ma.GetAssetManager().LoadAsset(realPath, delegate(string file, AssetBundle bundle, UnityEngine.Object obj, object data)
             {
                 kLoadedCB(file, obj, data);
             },
             kData);
		}

		// Debug log
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLog(string log, string stackTrace, LogType type)
		{
            // Errors are reported with System.Environment.StackTrace, and exceptions with the
            // trace Unity supplies; an exception then calls Quit and returns before reaching the
            // debug UI.
            switch (type)
            {
                case LogType.Error:
                    SendCoreDump(log, System.Environment.StackTrace, type);
                    break;
                case LogType.Exception:
                    SendCoreDump(log, stackTrace, type);
                    this.Quit();
                    return;
                default:
                    break;
            }

			// Other log types, and errors once reported, are mirrored to the debug UI when one
			// exists.
			DebugUI debugUI = MainInterface.GetDebugUI();
			if (debugUI != null)
			{
				debugUI.OnLog(log, stackTrace, type);
			}
		}
        /// <summary>
        /// Builds a text report with the account, role, version, memory, device and scene ids plus
        /// the log and its stack, then sends it as a NotifyCoreDumpMsg. RID is 0 when there is no
        /// local player.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendCoreDump(string log, string stackTrace, LogType type)
        {
            UInt32 rlyIndex = (UInt32)(mLocalPlayer != null ? mLocalPlayer.UID.obj_idx : 0);
            string c = string.Empty;
            c += "\r\n\n";
            // The factor is 1/1048576 and turns allocated bytes into megabytes; 52428800 bytes
            // prints 50.
            c += string.Format("--------Call Stack Begin:---cversion[{2}]------AID[{0}]---RID[{1}]---AllocMem[{3}MB]\r\n", mAccountIdx, rlyIndex, Version, (float)(Profiler.GetTotalAllocatedMemory()) * 0.000000953674316f);
            c += string.Format("SystemInfo : DeviceName[{0}] DeviceModel[{1}] OS[{2}]\r\n", SystemInfo.deviceName, SystemInfo.deviceModel, SystemInfo.operatingSystem);
            c += string.Format("InstanceInfo : Instance[{0}] Type[{1}] \r\n", CurSceneTypeID, CurInstanceType);

            c += string.Format("\r\n\tlog({0}):\r\n", type);
            c += log;
            c += "\r\n\tstack:\r\n";
            c += stackTrace;
            c += "\r\n---------Call Stack End---------------\r\n";

            NotifyCoreDumpMsg dumpLog = new NotifyCoreDumpMsg();
            byte[] coreStrArray = System.Text.Encoding.UTF8.GetBytes(c);
            // The UTF-8 bytes are cut to the message's fixed content buffer, so a long stack loses
            // its tail.
            dumpLog.len = (UInt16)(Mathf.Min(dumpLog.content.Length, coreStrArray.Length));
            Array.Copy(coreStrArray, 0, dumpLog.content, 0, dumpLog.len);
            NetClient.GetInstance().SendData(dumpLog.ToBin());
            // Pumps the network client right away instead of waiting for Game.Update, since OnLog
            // may quit as soon as this returns.
            NetClient.GetInstance().Update();
        }
		

		// AutoAjustGraphicLevel Code Here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int AutoAjustGraphicLevel()
		{
			// Scores each resource on a 0 to 10 scale and weights CPU 0.3, RAM 0.3 and VRAM 0.4.
			// CPU: 1 core gives 4, 2 cores give 6, more give 10, and a reported count of 0 leaves
			// 0.
			float total = 0.0f;

			float s1 = 0.0f;


			// ----------------------------------
			// CPU count scoring
			//  (0, 4) (1, 6) (2, 10)
			// ----------------------------------
			if (SystemInfo.processorCount == 1)
			{
				s1 = 4.0f;
			}
			else if(SystemInfo.processorCount == 2)
			{	
				s1 = 6.0f;
			}
			else if(SystemInfo.processorCount > 2)
			{	
				s1 = 10.0f;
			}


			// ----------------------------------
			// RAM size scoring             units:MB
			//  (0, 2) (512, 3)  (1024, 6) (1536,10)
			// ----------------------------------
			float s3 = 0.0f;
			// RAM in MB: up to 512 it rises linearly to 2; up to 1024 it is 3 + 3*ram/1024, so 768
			// gives 5.25; above that it is 6 + 4*min(ram/2048, 1), so 2048 or more gives 10.
			int ram = SystemInfo.systemMemorySize;
			if(ram <= 512)
			{
				s3 = 2.0f * ram / 512.0f;
			}
			else if(ram <= 1024)
			{
				s3 = 3.0f +  3.0f * ram / 1024.0f;
			}
			else
			{
				s3 = 6.0f +  4.0f * Mathf.Clamp01(ram/2048.0f);
			}

			// ----------------------------------
			// VRAM size scoring              units:MB
			//  (0, 2) (64, 3)  (256, 6) (512, 10)
			// ----------------------------------
			float s4 = 0.0f;
			// VRAM in MB: up to 64 it rises linearly to 2; up to 256 it is 3 + 3*vram/256, so 128
			// gives 4.5; above that it is 6 + 4*min(vram/512, 1), so 512 or more gives 10.
			int vram = SystemInfo.graphicsMemorySize;
			if(vram <= 64)
			{
				s4 = 2 * vram / 64.0f;
			}
			else if(vram <= 256)
			{
				s4 = 3.0f +  3.0f * vram / 256.0f;
			}
			else
			{
				s4 = 6.0f +  4.0f * Mathf.Clamp01(vram / 512.0f);
			}

			// Example: 4 cores, 768 MB RAM and 128 MB VRAM give 10*0.3 + 5.25*0.3 + 4.5*0.4 = 3 +
			// 1.575 + 1.8 = 6.375.
			total = s1 * 0.3f + s3 * 0.3f + s4 * 0.4f;

			Debug.Log("-----------------------------------------------------");
			Debug.Log("Your device performance score:" + (int)total);
			Debug.Log("CPU count:" + SystemInfo.processorCount +", get score:" + s1);
			Debug.Log("RAM:" + SystemInfo.systemMemorySize + ", get score:" + s3);
			Debug.Log("VRAM:" + SystemInfo.graphicsMemorySize + ", get score:" + s4);
			Debug.Log("-----------------------------------------------------");

			// A lower level means richer graphics: 9 and up gives 0, 5.5 and up gives 1, anything
			// less gives 2. The example above, at 6.375, gives 1.
			if (total >= 9.0f)
			{
				return 0;
			}
			else if (total >= 5.5f)
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}


        #endregion

		// reset the game
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
			// Task manager
			TaskManager.GetInstance().Reset();
			// Clears per-session state across the managers, the actor table, the server cooldowns
			// and the timers; the unit cache, the FSM and the network handlers are left as they
			// are.
			FreeWarManager.GetInstance().Reset();
			NpcManager.GetInstance().Reset();
            GuideManager.GetInstance().Reset();
            CrossEliminateManager.GetInstance().Reset();
			// UI manager
			UIManager.GetInstance().Reset();
            UIChatMgr.GetInstance().Reset();
			UIHallMgr.GetInstance().Reset();
			UIArenaMgr.GetInstance().Reset();

            // 物品归零
            ItemManager.GetInstance().Clear();

            // 清空帮派修改记录 
            GuildManager.GetInstance().Clear();

            // 清空自创角色
			GodhoodManager.GetInstance().Clear();

			// 清空建筑数据
			PolisManager.GetInstance().Clear();

            // 清空关系数据
            RelationManager.GetInstance().Clear();

			////////////////////////////////////
			// 去掉英雄雕像上的称号
			TitleManager.GetInstance().Clear();
			////////////////////////////////////

            // 清空邮件数据
            MailManager.GetInstance().Clear();

			// 重置奖励
			RewardManager.GetInstance().Clear();

			////////////////////////////////////
			// 清空阵营战数据
			CampWarManager.GetInstance().Clear();
			////////////////////////////////////

			// 活动
			ActivityManager.GetInstance().Clear();

			// 符文数据清除
			CullManager.GetInstance().Clear();

            ShopManager.GetInstance().Clear();

			// 组队缓存清理
			TeamManager.GetInstance().Clear();

			// Other DB
            DBActor actorDB = DBManager.GetInstance().GetDB<DBActor>();
            // The actor table is looked up by type and cleared only when it is registered.
            if (null != actorDB)
            {
				actorDB.Clear();
			}

            // Server CD
			mServerCDCtrl.ClearAllCD();

			// Timer
			TimerManager.GetInstance().Reset();

		}

		// StateMachine management
        /// <summary>
        /// 是否为网络模式
        /// </summary>
        /// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNetMode()
        {
            // Game modes are bit flags, and each Is...Mode test masks its own bit. Example:
            // GM_Release (7) holds the net, package and game bits, so IsNetMode and IsUsePackage
            // are true and IsEditorMode is false.
            return (GameMode & EGameMode.GM_Net) == (EGameMode.GM_Net);
        }

        /// <summary>
        /// 是否为Debug模式
        /// </summary>
        /// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDebugMode()
        {
            // GM_Debug is 0, so this is true exactly when the GM_Game bit is clear; the default
            // GM_Editor gives true and GM_Release gives false.
            return (GameMode & EGameMode.GM_Game) == (EGameMode.GM_Debug);
        }

        /// <summary>
        /// 是否使用AssetBundle来加载
        /// </summary>
        /// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsUsePackage()
		{
			return (GameMode & EGameMode.GM_UsePackage) == (EGameMode.GM_UsePackage);
		}

        /// <summary>
        /// 是否在Editor下调试
        /// </summary>
        /// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEditorMode()
        {
            return (GameMode & EGameMode.GM_Editor) == (EGameMode.GM_Editor);
        }

        /// <summary>
        /// 是否为回放
        /// </summary>
        /// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsReplayMode()
        {
            return (GameMode & EGameMode.GM_Replay) == (EGameMode.GM_Replay);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public fsm.Machine GetFSM()
        {
            return mGameStateMachine;
        }

        /// <summary>
        /// 初始化游戏状态切换
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private fsm.Machine.State InitFSM()
        {
            // Each AddTransition maps an EGameEvent id, cast to uint, to a target state.
            mGameStateMachine = new Machine();
            Machine.State stateInit = new GameInitState(mGameStateMachine);
            Machine.State stateInMap = new PlayingMapState( mGameStateMachine);
            Machine.State stateInInstance = new PlayingInstanceState( (uint)EGameState.GS_Playing_Instance, mGameStateMachine );
			Machine.State stateInGVG = new PlayingGVGState((uint)EGameState.GS_Playing_PVP, mGameStateMachine);
			Machine.State stateInGVD = new PlayingGVDState((uint)EGameState.GS_Playing_GVD, mGameStateMachine);
			Machine.State stateInPVD = new PlayingPVDState((uint)EGameState.GS_Playing_PVD, mGameStateMachine);
			Machine.State stateInPVDCross = new PlayingPVDCrossState((uint)EGameState.GS_Playing_PVDCross, mGameStateMachine);
			Machine.State stateInTest = new PlayingTestState( mGameStateMachine );
			// The test-instance state reuses GS_Playing_Instance as its id, so IsInInstance treats
			// it as an instance.
			Machine.State stateInTestInstance = new TestInstanceState((uint)EGameState.GS_Playing_Instance, mGameStateMachine);
			Machine.State stateInFakeScene = new PlayingFakeSceneState((uint)EGameState.GS_Playing_FakeScene, mGameStateMachine);
            Machine.State stateCrossServer = new CrossServerState(mGameStateMachine);

            // From init the machine can reach every playing state except cross-server and
            // PVD-cross.
            stateInit.AddTransition( (uint)EGameEvent.GE_SwitchMap,stateInMap);
            stateInit.AddTransition((uint)EGameEvent.GE_SwitchTest, stateInTest);
            stateInit.AddTransition((uint)EGameEvent.GE_SwitchInstance, stateInInstance);
            stateInit.AddTransition((uint)EGameEvent.GE_SwitchGVG, stateInGVG);
            stateInit.AddTransition((uint)EGameEvent.GE_SwitchGVD, stateInGVD);
            stateInit.AddTransition((uint)EGameEvent.GE_SwitchPVD, stateInPVD);
			stateInit.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);
			// Disconnect from init loops back to init itself.
			stateInit.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);


            stateInMap.AddTransition( (uint)EGameEvent.GE_SwitchMap,stateInMap);
            stateInMap.AddTransition( (uint)EGameEvent.GE_SwitchInstance,stateInInstance);
            stateInMap.AddTransition((uint)EGameEvent.GE_SwitchGVG, stateInGVG);
            stateInMap.AddTransition((uint)EGameEvent.GE_SwitchGVD, stateInGVD);
            stateInMap.AddTransition((uint)EGameEvent.GE_SwitchPVD, stateInPVD);
			stateInMap.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);
			stateInMap.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);
            // The map, GVG, PVD and PVD-cross states can reach the cross-server state; from there
            // GE_SwitchPVD leads to the PVD-cross state, not the normal PVD one.
            stateInMap.AddTransition((uint)EGameEvent.GE_SwitchCrossServerFakeScene, stateCrossServer);

            stateInInstance.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap);
			stateInInstance.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);
			stateInInstance.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);

			stateInGVG.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap);
			stateInGVG.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);
			stateInGVG.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);
            stateInGVG.AddTransition((uint)EGameEvent.GE_SwitchCrossServerFakeScene, stateCrossServer);

            stateInGVD.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap);
            stateInGVD.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);
			stateInGVD.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);

			stateInPVD.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap);
			stateInPVD.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);
			stateInPVD.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);
            stateInPVD.AddTransition((uint)EGameEvent.GE_SwitchCrossServerFakeScene, stateCrossServer);

			stateInFakeScene.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap);
			stateInFakeScene.AddTransition((uint)EGameEvent.GE_SwitchInstance, stateInInstance);
			stateInFakeScene.AddTransition((uint)EGameEvent.GE_SwitchPVD, stateInPVD);
			stateInFakeScene.AddTransition((uint)EGameEvent.GE_SwitchGVG, stateInGVG);
			stateInFakeScene.AddTransition((uint)EGameEvent.GE_SwitchGVD, stateInGVD);
			stateInFakeScene.AddTransition((uint)EGameEvent.GE_Disconnect, stateInit);

			// The two test states only register instance and map events among themselves and have
			// no disconnect transition back to init.
			stateInTestInstance.AddTransition((uint)EGameEvent.GE_SwitchInstance, stateInTestInstance);

			stateInTest.AddTransition((uint)EGameEvent.GE_SwitchInstance, stateInTestInstance);
			stateInTest.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInTest);

            stateCrossServer.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap);
            stateCrossServer.AddTransition((uint)EGameEvent.GE_SwitchGVG, stateInGVG);
            stateCrossServer.AddTransition((uint)EGameEvent.GE_SwitchPVD, stateInPVDCross);

            stateInPVDCross.AddTransition((uint)EGameEvent.GE_SwitchMap, stateInMap); 
            stateInPVDCross.AddTransition((uint)EGameEvent.GE_SwitchFakeScene, stateInFakeScene);
            stateInPVDCross.AddTransition((uint)EGameEvent.GE_SwitchCrossServerFakeScene, stateCrossServer);

			// Init sets this returned init state as the current state.
			Machine.State tempState = null;
            tempState = stateInit;

			return tempState;
		}

		/// <summary>
		/// Besides dropping the connection in net mode, it sets mStopped, after which Update does
		/// nothing; nothing in this class clears that flag again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Stop()
		{
			mConnected = false;
			mStopped = true;
			if (IsNetMode())
			{
				NetClient.GetInstance().Stop();
			}
		}

		/// <summary>
		/// Unlike Stop, it leaves mStopped alone, so Update keeps running.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void StopNetClient()
        {
            mConnected = false;
            if (IsNetMode())
                NetClient.GetInstance().Stop();
        }

		/// <summary>
		/// Reference-counted: each false adds one, each true takes one away, and input is on only
		/// while the count is zero or below. Example: false, false, true leaves 1 and input off;
		/// one more true gives 0 and turns input on. Unbalanced calls can push the count below
		/// zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableInput(bool b)
        {
            if (b == false)
            {
                mInputRef++;
            }
            else
            {
                mInputRef--;
            }

            if (mInputRef <= 0)
            {
                mbEnableInput = true;
            }
            else
            {
                mbEnableInput = false;
            }
            // Applies the result to the command system and to the local player's move control; on
            // disabling, a running or walking local player is stopped so it does not keep moving
            // without input.
            RockCommandSystem.GetInstance().Enable = mbEnableInput;

            LocalPlayer lp = GetLocalPlayer() as LocalPlayer;
            if (lp != null)
            {
                lp.MoveCtrl.mIsProcessInput = mbEnableInput;
                if (!mbEnableInput)
                {
					if (lp.IsRunning() || lp.IsWalking())
                    {
                        lp.Stop();
                    }
                }
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public int GetInputRef()
        {
            return mInputRef;
        }

		/// <summary>
		/// Does nothing before Init finishes or after Stop. The FSM updates first, then the
		/// managers, the server cooldowns, scene-switch completion, the timers and the Escape key,
		/// and finally the network client in net mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update()
		{
            if (!mIsInited || mStopped)
            {
                return;
            }

			mGameStateMachine.Update();
			NpcManager.GetInstance().Update();
			TaskManager.GetInstance().Update();
            GuideManager.GetInstance().Update();
			PetManager.GetInstance().Update();
			UIManager.GetInstance().Update();
			CounterManager.Update();

            // DropEntityManager exists only after InitBehindGameInitExited, and that same call
            // creates SimpleCheckObjectManager, so checking one guards both.
            if (DropEntityManager.GetInstance() != null)
            {
				SimpleCheckObjectManager.GetInstance().Update();
                DropEntityManager.GetInstance().Update();          
            }

            mServerCDCtrl.Update();

            //-===============----===============
            // Scene updater start for OnProcessPlayingMapState

            if (mSwitchingScene && mLoadASyncOp != null && mLoadASyncOp.isDone)
            {
                // Finishes a scene switch once the load op is done: the preload list and callback
                // are dropped, the loading background is hidden if that was asked for, the flag is
                // cleared and the scene graphics are reapplied.
                PreloadAssetList.Clear();
                OnLoadedSceneAsset = null;

                if (mAutoHideLoadingUI)
                {
                    UIManager.GetInstance().UIMain.ShowLoadingBK(false);
                }

                mSwitchingScene = false;

				SetSceneGL(GlobalSettings.GetInstance().GraphicLevel);

				// The scene bundle and its dependencies are then unloaded through the loader.
				TnAssetLoader.SRemoveBundleAndDepend(SceneLoader.GetScenePath());
			}

            // Scene updater end
            //-===============----===============

			TimerManager.GetInstance().Update();

			UIManager uiManager = UIManager.GetInstance();
			if (uiManager != null)
			{
				UIMain main = uiManager.UIMain;
				if (main != null)
				{
					// Escape does nothing while a background is shown. Platforms with their own
					// exit UI get the SDK quit; the others get a single quit-notice window, which
					// is not created again while one is open.
					if (Input.GetKeyDown(KeyCode.Escape))
					{
                        // if background is show,do nothing.
                        if (!main.BackgroundIsShow)
                        {
                            //判定是否需要强制退出
                            if (GetInstance().IsExitUIPlatform())
                            {
                                PlatformSDKManager.GetInstance().QuitSDK();
                            }
                            else
                            {
                                UIQuitNoticeWindow quitWindow = uiManager.GetWindow<UIQuitNoticeWindow>();
                                if (quitWindow == null)
                                {
                                    quitWindow = uiManager.CreateWindow<UIQuitNoticeWindow>();
                                    quitWindow.Show();
                                }
                            }
                        }
					}
				}
			}

			// Same flag test as IsNetMode.
			if ((GameMode & EGameMode.GM_Net) == (EGameMode.GM_Net))
			{
				NetClient.GetInstance().Update();
			}
		}

		/// <summary>
		/// Ids up to 10000 are cities, looked up in the map table under the key "dbmap". Larger ids
		/// are instances looked up in "dbinstance", using the arena table when the current rule
		/// type is arena-style, which is why ProcessEnterScene sets the rule type before asking.
		/// Any miss logs an error and falls back to SC_YDNwild.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSceneName(uint mapID)
        {
            if (mapID <= 10000)
            {
				DBMap mapDB = DBManager.GetInstance().GetDB("dbmap") as DBMap;
                if (mapDB != null)
                {             
                    DBMap.City city = mapDB.GetCity(mapID);
                    if (city != null)
                    {
                        return city.scene;
                    }
                }
            }
            else if (IsArenaInstanceType((InstanceRuleType)mCurInstanceType))
            {
                DBInstance instdb = DBManager.GetInstance().GetDB("dbinstance") as DBInstance;
                if ( instdb !=null )
                {
                    DBInstance.ArenaInstance r = instdb.GetArenaInstance(mapID);
                    if (r != null)
                        return r.mSceneName;
                }
            }
            else
            {
                DBInstance instdb = DBManager.GetInstance().GetDB("dbinstance") as DBInstance;
                if (instdb != null)
                {
                    DBInstance.Instance r = null;
                    if (true == instdb.Instances.TryGetValue(mapID, out r))
                        return r.mSceneName;
                }
            }
            Debug.LogError("No scene, use default. Map ID = " + mapID);
            return "SC_YDNwild";
        }
        
		/// <summary>
		/// In net mode only a transfer request is sent; the scene loads later, when the server's
		/// CREATE_OR_RECONNECT reply reaches ProcessEnterScene. Offline, the scene loads at once
		/// and the FSM gets GE_SwitchMap.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SwitchMap(uint mapID, DBMap.PortalData portalData)
        {
            PendingSceneID = mapID;
            DestMapType = ESceneType.ST_Map;

            if (IsNetMode())
            {
				ReqTransfer reqTransfer = new ReqTransfer();
				reqTransfer.dst_scene_type_idx = GetInstance().PendingSceneID;
				// Portal ids are cut to 16 bits for the request.
				reqTransfer.src_hole_idx = (UInt16)portalData.ID;
				reqTransfer.dst_hole_idx = (UInt16)portalData.goto_hole;
				NetClient.GetInstance().SendData(reqTransfer.ToBin());
            }
            else
            {
                string sceneName = GetSceneName(mapID);
                SwitchScene(sceneName);
                GetFSM().React((uint)EGameEvent.GE_SwitchMap);
            }
        }

		// Enter some temp scene
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnterFakeScene(uint mapID, string uiName)
		{
			// Remembers the current city so that ExitSceneForActivity can return to it, and names
			// the UI the fake scene should show. The transfer uses hole 0 at both ends.
			LastCityID = CurSceneTypeID;
			PendingSceneID = mapID;
			DestMapType = ESceneType.ST_Map;

			UIManager.GetInstance().FakeSceneUI = uiName;

            if (IsNetMode())
            {
				ReqTransfer reqTransfer = new ReqTransfer();
				reqTransfer.dst_scene_type_idx = mapID;
				reqTransfer.src_hole_idx = 0;
				reqTransfer.dst_hole_idx = 0;
				NetClient.GetInstance().SendData(reqTransfer.ToBin());
				// The wait screen stays up until the server moves the player.
				UIManager.GetInstance().UIMain.ShowWaitScreen(true);
			}
			else
			{
				string sceneName = GetSceneName(mapID);
				SwitchScene(sceneName);
				GetFSM().React((uint)EGameEvent.GE_SwitchFakeScene);
			}
		}

		/// <summary>
		/// The activity request goes through ActivityManager; PendingSceneID is left unchanged
		/// here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnterFakeSceneForActivity(zenvodor.app.activity.ActivityType eType, string uiName)
		{
			ActivityManager.GetInstance().RequestEnterActivity(eType);
			LastCityID = CurSceneTypeID;
			DestMapType = ESceneType.ST_Map;

			UIManager.GetInstance().FakeSceneUI = uiName;
		}

		/// <summary>
		/// Returns to LastCityID through that city's portal, using a new portal whose ID is 0 and
		/// whose goto_hole is the city portal's ID. When the city has no portal, no transfer is
		/// sent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExitSceneForActivity()
		{
			UIManager.GetInstance().UIMain.ShowWaitScreen(true);

			uint mapID = GetInstance().LastCityID;

			DBMap mapDB = DBManager.GetInstance().GetDB<DBMap>();
			DBMap.City city = mapDB.GetCity(mapID);
			DBMap.PortalData portalData = city.GetCityPortal();
			if (portalData != null)
			{
				DBMap.PortalData newPortalData = new DBMap.PortalData();
				newPortalData.ID = 0;
				newPortalData.goto_hole = portalData.ID;

				GetInstance().SwitchMap(mapID, newPortalData);
			}
		}


		/// <summary>
		/// Same flow as SwitchMap but without portal holes; offline it raises GE_SwitchInstance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SwitchInstance(uint instanceID)
        {
            PendingSceneID = instanceID;
            DestMapType = ESceneType.ST_Map;

            if (IsNetMode())
            {
				ReqTransfer reqTransfer = new ReqTransfer();
				reqTransfer.dst_scene_type_idx = GetInstance().PendingSceneID;
				NetClient.GetInstance().SendData(reqTransfer.ToBin());
            }
            else
            {
                string sceneName = GetSceneName(instanceID);
                SwitchScene(sceneName);
                GetFSM().React((uint)EGameEvent.GE_SwitchInstance);
            }
		}

		/// <summary>
		/// Offline it raises GE_SwitchGVG, which leads to the state whose id is GS_Playing_PVP.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SwitchPVP(uint instanceID)
		{
			PendingSceneID = instanceID;
			DestMapType = ESceneType.ST_Map;

			if (IsNetMode())
			{
				ReqTransfer reqTransfer = new ReqTransfer();
				reqTransfer.dst_scene_type_idx = GetInstance().PendingSceneID;
				NetClient.GetInstance().SendData(reqTransfer.ToBin());
			}
			else
			{
				string sceneName = GetSceneName(instanceID);
				SwitchScene(sceneName);
				GetFSM().React((uint)EGameEvent.GE_SwitchGVG);
			}
		}

        /// <summary>
        /// Always local: no transfer is sent, even in net mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwitchTest(uint instanceID)
        {
            PendingSceneID = instanceID;
            DestMapType = ESceneType.ST_Map;
            string sceneName = GetSceneName(instanceID);
            SwitchScene(sceneName);
            GetFSM().React((uint)EGameEvent.GE_SwitchTest);
        }

		/// <summary>
		/// This overload has the loading background hidden automatically when loading completes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SwitchScene(string name)
		{
			SwitchScene(name, true);
		}

		/// <summary>
		/// Records the target scene and switches to the MapLoading level; Update finishes the
		/// switch when the op supplied through SetLoadAsyncOp reports done.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SwitchScene(string name, bool autoHideLoadingUI)
        {
            mAutoHideLoadingUI = autoHideLoadingUI;
            mCurSceneName = name;
            Application.LoadLevel("MapLoading");

            // Preload local player.
            if (mLocalPlayer != null)
            {
                // Preloads are queued only when a local player already exists; otherwise the list
                // keeps whatever it held.
                PreloadAssetList.Clear();
                PreloadAssetList.Add(MainInterface.GetPrefabName(mLocalPlayer.TypeIdx) + ".prefab");
                PreloadAssetList.Add(AvatarCtrl.GetModelPrefab(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT) + ".prefab");
                PreloadAssetList.Add(AvatarCtrl.GetWeaponPrefab(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT) + ".prefab");
            }

            // Requires MainInterface and UIManager's main UI to be set, since both are used
            // without a null check.
            MainInterface.DestroyScene();

            UIManager.GetInstance().UIMain.ShowLoadingBK(true);
        }

		// ----------------------
		// Net relevant
		// ----------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnConnect()
		{
			// Resets the reconnect state and the login-failure flag, raises GE_Login and starts
			// the handshake; the server's MSG_SC_CONNECTED reply carries the key and triggers the
			// login request.
			Log("Connect server successed!");
            this.mbHasLoaginReq = false;
            if (null != MainInterface && null != MainInterface.GetDebugUI())
            {
                MainInterface.GetDebugUI().NotifyMsg = "";
            }

			mDisconnected = false;
            mReConnectCount = 0;
            mReConnectWaitTime = 0.0f;

            mGameStateMachine.React((uint)EGameEvent.GE_Login);

			// The signature bytes, SVersionForServer and the flag are fixed values.
			ReqEncryptInfo req = new ReqEncryptInfo();
			req.signiture[0] = Convert.ToByte('t');
			req.signiture[1] = Convert.ToByte('w');
			req.signiture[2] = Convert.ToByte('p');
			req.version = SVersionForServer;
            req.flag = 0xFFEFEF12;
			NetClient.GetInstance().SendData(req.ToBin());

			// Receive will be handled in HandleServerData
		}
		
		/// <summary>
		/// Stops the cross-server link when it is active, then the base client; the relogin dialog
		/// is skipped when a login failure has already shown its own notice.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDisconnect(int e)
		{
			Log("Disconnect to server! Error:" + e);
			if (NetClient.CrossToggle)
			{
				CrossServerIntegration.GetInstance().Stop();
			}
			NetClient.GetInstance().Stop();
			mConnected = false;
            
			if (!this.mbHasLoaginReq)
			{
				UIManager.GetInstance().ShowNoticeDlg(_OnClickRelogin, "网络已断开，请重新登录。", null);
			}
		}

		// Reconnect to server;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Relogin()
		{
			// Drops the connection and raises GE_Disconnect; the init, map, instance, GVG, GVD,
			// PVD and fake-scene states go back to init on that event.
			NetClient.GetInstance().Stop();
			mConnected = false;
			mGameStateMachine.React((uint)EGameEvent.GE_Disconnect);
		}

		/// <summary>
		/// Same as Relogin, then flags that the player wants to return to role selection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeRole()
		{
			NetClient.GetInstance().Stop();
			mConnected = false;
			mGameStateMachine.React((uint)EGameEvent.GE_Disconnect);
            mReturnSelectRole = true;
		}

		/// <summary>
		/// Dialog callback; it only raises GE_Disconnect and leaves the connection as it is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _OnClickRelogin(object userData)
		{
			mGameStateMachine.React((uint)EGameEvent.GE_Disconnect);
		}

        // 服务器速度验证.
        // 自动计算延时回包，排除回包的时间客户端可能刚好生成返回值
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ProcessSpeedHackCheck(ReqSpeedHackCheck reply, bool isBaseSocket)
		{
            // Answers the check after delay_time ms through a Timer; the request and the socket it
            // came from travel as user data to OnSpeedHackCheck.
            object[] userData = new object[] { reply, isBaseSocket };
			new Timer((int)reply.delay_time, false, (float)reply.delay_time, OnSpeedHackCheck, userData);
            UnityEngine.Debug.Log(string.Format("HackCheck recv SK:{0}, delay:{1}ms, CurTime:{2}", reply.check_sn, reply.delay_time, this.GameTimeText()));
		}

		/// <summary>
		/// Reads the protocol id from the first two bytes and calls each handler registered for it
		/// in subscription order; unknown ids are dropped. Must not run before Init, since
		/// mNetHandlers is null until then.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ProcessServerData(byte[] data)
		{
            UInt16 protocol = BitConverter.ToUInt16(data, 0);
            List<DataReplyDelegate> list;
            if (mNetHandlers.TryGetValue(protocol, out list))
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    DataReplyDelegate handler = list[i];
                    handler(protocol, data);
                }
            }
        }

		/// <summary>
		/// Entry point for every packet from the NetClient. When input recording is on, the raw
		/// packet is stored first, so recordings include the checks and the cross-server traffic
		/// too.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDataReply(byte[] data)
		{
            if (GameInput.GetInstance().Record)
			{
                GameInput.GetInstance().PushNetMsg(data);
			}
            UInt16 protocol = BitConverter.ToUInt16(data, 0);

			// 响应底层的速度哈希分配检验 
            if (protocol == ReplyTypeDefine.REP_SPEED_HACK_CHECK)
            {
                // The check is answered before the cross-server filter below, so it is still
                // handled on the base socket while cross-server mode is active.
                ByteArray msg = new ByteArray(data);
				ReqSpeedHackCheck reply = new ReqSpeedHackCheck();
                reply.FromBin(msg);
                this.ProcessSpeedHackCheck(reply, true);
                return;
            }

			// 跨服不处理非当前服数据 
			if (NetClient.CrossToggle)
				return;

			this.ProcessServerData(data);
		}

		/// <summary>
		/// Uses the stored ServerIP and ServerPort.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Login()
		{
			Login(ServerIP, ServerPort);
		}

		/// <summary>
		/// When already connected, it raises GE_Login and sends the login at once. When
		/// disconnected or fresh, it starts the socket and waits for MSG_SC_CONNECTED. A socket
		/// already in ES_Connected while Connected is false is only logged, and other states do
		/// nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Login(String ip, int port)
		{
			if (Connected)
			{
				mGameStateMachine.React((uint)EGameEvent.GE_Login);

				_SendLoginRequest();
			}
            else if (NetClient.GetInstance().NetState == NetClient.ENetState.ES_Disconnect
                    || NetClient.GetInstance().NetState == NetClient.ENetState.ES_None)
            {
                NetClient.GetInstance().Start(ip, port);
                Log("Begin to connect server, IP:" + ServerIP + " Port:" + ServerPort);
            }
            else if (NetClient.GetInstance().NetState == NetClient.ENetState.ES_Connected)
            {
                Log("Connection has been established");
            }
		}

		/// <summary>
		/// Fills the request with version, realm, platform and device fields. The data field holds
		/// the MD5 of Account when Platform is not EP_None and cross-server is off, and the raw
		/// account otherwise, null-terminated in both cases.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _SendLoginRequest()
		{
			// Send login request
			ReqLogin reqLogin = new ReqLogin();
			reqLogin.version = SVersionForServer;
            reqLogin.server_realm_id = ServerID;
			reqLogin.login_target_type = (UInt16)Platform;

            Debug.Log("Login serverId:" + ServerID);

            string strOSVer = "";
            GetDeviceAndOSVersion( out reqLogin.device_type, out strOSVer);
			reqLogin.OSVersion = strOSVer;
			reqLogin.DeviceMac = PortalClient.GetMacAddr();
			reqLogin.DeviceUuid = PortalClient.GetDeviceHash();
			reqLogin.DeviceModel = SystemInfo.deviceModel;
            string AccountMD5 = "";
            if (Platform != EPlatform.EP_None && !NetClient.CrossToggle)
            {
                Debug.Log("Login serverId xxxxx:" + this.Account);
                AccountMD5 = AssetManager.GetMD5(Account);
                Debug.Log("Login serverId Account:" + AccountMD5);
            }
            else
            {
                AccountMD5 = this.Account;
            }

            reqLogin.Data = AccountMD5 + '\0';

            NetClient.GetInstance().SendData(reqLogin.ToBin());
		}

		/// <summary>
		/// Asks the player to update data; confirming logs out of the platform SDK and logs in
		/// again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void ClientDBHotUpdate()
        {
            UIManager.GetInstance().ShowNoticeDlg("游戏需要更新0.5M资源，请更新资源后再进游戏？", ClientDBHotUpdateConfirm, null);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void ClientDBHotUpdateConfirm(object param)
        {
			PlatformSDKManager.GetInstance().DoLogout(true);
			Relogin();
        }
		
		// Delay process enter scene
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DelayProcessEnterScene(EnterScene msg, int timeDelay)
		{
			// 1 second of precision
			new Timer(timeDelay, false, 1000.0f, _DelayProcessEnterSceneCB, msg);
		}

		/// <summary>
		/// DelayProcessEnterScene starts a Timer holding the EnterScene message. Each tick with
		/// time left fires CE_SWITCHSCENE_DELAY_TICK for the UI, and the tick at or below zero
		/// enters the scene.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _DelayProcessEnterSceneCB(float remainTime, Timer timer)
		{
			if (remainTime <= 0)
			{
				ProcessEnterScene(timer.UserData as EnterScene);
				return;
			}

			// Processing UI here
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_SWITCHSCENE_DELAY_TICK, new CEventBaseArgs(remainTime));
		}

        /// <summary>
        /// Instantiates one effect from the loaded asset on first use; null until
        /// MouseClickAssetLoaded has stored the asset.
        /// </summary>
        public GameObject MouseClickEffect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (null != mMouseClickAsset)
                {
                    if (null == mMouseClickEffect)
                    {
                        mMouseClickEffect = UnityEngine.Object.Instantiate(mMouseClickAsset) as GameObject;
                        return mMouseClickEffect;
                    }
                    return mMouseClickEffect;
                }
                return null;
            }
        }

        /// <summary>
        /// The first call only starts loading; the effect is created on a later call, parked at
        /// (-100, -100, 0), or through the MouseClickEffect getter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateMouseClickEffect()
        {
            const string kMouseClick = "/base/Effects/mouse/Mouse_P.prefab"; 
            if (null == mMouseClickAsset)
            {
                AssetManager sm = Game.GetInstance().MainInterface.GetAssetManager();
                sm.LoadAssetAndDepend(kMouseClick, MouseClickAssetLoaded, null, null);
            }
            else
            {
                if (null == mMouseClickEffect)
                      mMouseClickEffect = UnityEngine.Object.Instantiate(mMouseClickAsset, new Vector3(-100, -100,0) , Quaternion.identity) as GameObject;
            }
        }

        /// <summary>
        /// Keeps the bundle reference after the loader has released its entry.
        /// </summary>
        public AssetBundle mkSaveMouseBundle = null;

        /// <summary>
        /// A failed load is logged and leaves the asset null, so the next CreateMouseClickEffect
        /// call starts loading again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void MouseClickAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            UnityEngine.Object ores = obj;
            if (null == ores)
            {
                Debug.LogError(string.Format("{0} Load failed.", name));
                return;
            }

            mMouseClickAsset = ores;
            mkSaveMouseBundle = bundle;
            AssetManager.GetInstance().AssetLoader.RemoveBundle(name, false);
        }

		/// <summary>
		/// Turns an enter-scene message into a scene switch and an FSM event. Pending unit cache
		/// entries are dropped first because they belong to the old scene.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessEnterScene(EnterScene msg)
        {
            mUnitCacheData.Clear();
			
			mCurSceneTypeID = msg.location.scene_type_idx;

			// 主城分流
			DBMainWorldSceneDynmicloadBalancing.Info dynSceneInfo = DBManager.GetInstance().GetDB<DBMainWorldSceneDynmicloadBalancing>().GetInfo(mCurSceneTypeID);
			// Main-city load balancing: a mapped scene id is replaced by its balancing set id, and
			// that id then selects the scene name.
			if (dynSceneInfo != null)
			{
				mCurSceneTypeID = dynSceneInfo.load_balancing_set_idx;
			}

            mCurInstanceType = msg.instance_rule_type;
            // Monster invasion is stored as general, so later checks such as IsMainMachine and
            // IsLocalInstance treat it as a general instance.
            if (mCurInstanceType == (byte)( zenvodor.app.scene.InstanceRuleType.IRT_MONSTER_INVASION ))
            {
                mCurInstanceType = (byte)zenvodor.app.scene.InstanceRuleType.IRT_GENERAL;
            }
            string sceneName = this.GetSceneName(mCurSceneTypeID);            
            // These rule types load with no cap on concurrent loads and keep the loading
            // background up after loading; all others load one at a time and hide it
            // automatically. The raw message type is used, so monster invasion takes the second
            // path.
            if (msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_GENERAL
                || msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_SEQUENCE
                || msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CHALLENGE
				|| msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_TEAM_SEQUENCE
				|| msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_TEAM_CHALLENGE
				|| msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_GUILD_WAR
				|| msg.instance_rule_type == (byte)zenvodor.app.scene.InstanceRuleType.IRT_CAMP_WAR)
            {
				TnAssetLoader.LoadingList.SMaxLoadingCount = -1;
				SwitchScene(sceneName, false);
            }
			else
			{
				TnAssetLoader.LoadingList.SMaxLoadingCount = 1;
				SwitchScene(sceneName);
			}

            // Put create info in cache.
            UnitCacheInfo info = new UnitCacheInfo();
            info.UnitID = mLocalPlayerID;
            info.CacheType = UnitCacheInfo.EType.ET_Create;
            info.PosBorn = Pos_S2C(msg.location.pos);
            info.IsMoving = false;
			
			// Uses the original id, not the balanced one; ids up to 10000 are cities or fake
			// scenes. The listed fake ids go to the fake-scene state, the two challenge fakes to
			// the cross-server state, and any other id to the map state.
			if (msg.location.scene_type_idx <= 10000)
			{
				if (msg.location.scene_type_idx == UIHallMgr.GetInstance().FakeSceneID
					|| msg.location.scene_type_idx == UIArenaMgr.GetInstance().FakeSceneID
					|| msg.location.scene_type_idx == CampWarMapIDx
					|| msg.location.scene_type_idx == GuildWarMpaIDx
					|| msg.location.scene_type_idx == (uint)ESceneFakeType.ESFT_TeamFake 
					|| msg.location.scene_type_idx == (uint)ESceneFakeType.ESFT_TeamFightingFake
					|| msg.location.scene_type_idx == (uint)ESceneFakeType.ESFT_ChatRoomFake)
				{
					GetFSM().React((uint)EGameEvent.GE_SwitchFakeScene);
				}
                else if(msg.location.scene_type_idx == (uint)ESceneFakeType.ESFT_ChallengeFake
                    || msg.location.scene_type_idx == (uint)ESceneFakeType.ESFT_ChallengeTeamFake)
                {
                    GetFSM().React((uint)EGameEvent.GE_SwitchCrossServerFakeScene);
                }
				else
				{
                    GetFSM().React((uint)EGameEvent.GE_SwitchMap);
				}

			}
			else
			{
				// Larger ids pick the event by rule type: arena goes to the fake-scene state, the
				// war types to GVG, cross system war to PVD, team challenge to GVD, and everything
				// else, monster invasion included, to the instance state.
				switch ((InstanceRuleType)mCurInstanceType)
				{
				case InstanceRuleType.IRT_ARENA:
						GetFSM().React((uint)EGameEvent.GE_SwitchFakeScene);
					break;
				case InstanceRuleType.IRT_CHALLENGE:
				case InstanceRuleType.IRT_CAMP_WAR:
				case InstanceRuleType.IRT_GUILD_WAR:
				case InstanceRuleType.IRT_CROSS_WAR:
					GetFSM().React((uint)EGameEvent.GE_SwitchGVG);
					break;
				case InstanceRuleType.IRT_CROSS_SYSTEM_WAR:
					GetFSM().React((uint)EGameEvent.GE_SwitchPVD);
					break;
                case InstanceRuleType.IRT_TEAM_CHALLENGE:
                    GetFSM().React((uint)EGameEvent.GE_SwitchGVD);
                    break;
                default:
					GetFSM().React((uint)EGameEvent.GE_SwitchInstance);
					break;
				}
			}			

			// Listeners receive the scene id after any load balancing.
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_SWITCHSCENE, new CEventBaseArgs(mCurSceneTypeID));
		}

        /// <summary>
        /// Always reports the "others" device class and "Unkown" as the OS, whatever the platform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDeviceAndOSVersion(out byte deviceType, out string  osVersion)
        {
            deviceType = (Byte)ReqLogin.EDevice.ED_others;
            osVersion = "Unkown";
        }

        // List of data reply.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleServerData(UInt16 protocol, byte[] data)
        {
            // Handles the protocols subscribed in Init; most cases read the leading protocol id
            // again and ignore the packet when it does not match.
            ByteArray bytes = new ByteArray(data);

            switch(protocol)
            {
                case ReplyTypeDefine.MSG_SC_CONNECTED:
                    {
                        UInt16 prot;
                        bytes.Get_(out prot);             

                        if (protocol == prot)
                        {
                            // Takes 32 bytes starting at offset 6 as the session key, then marks
                            // the connection ready and sends the login.
                            byte[] key = bytes.GetRange(6, 32);
                            NetClient.GetInstance().Encrypt.SetKey(key);
                            mConnected = true;
                            mGameStateMachine.React((uint)EGameEvent.GE_Login);

                            _SendLoginRequest();
                        }
                        break;
                    }
                // errno 11 asks for the second login step with credentials, 1 means success, and
                // any other value is a failure shown to the player.
                case ReplyTypeDefine.MSG_LSC_LOGIN:
                {							
                    UInt16 prot;
					int errno;
					bytes.Get_(out prot);
					bytes.Get_(out errno);
                    if (protocol == prot)
                    {
                        if (errno == 11)
                        {
                            Debug.Log("Login continue.");
                            // Send login request
                            byte[] newPassword=null;

                            if (!NetClient.CrossToggle)
                            {
                                // On EP_None the password's MD5 is written as 32 lowercase hex
                                // characters into a 33-byte buffer whose last byte stays zero as a
                                // terminator.
                                if(Platform == Game.EPlatform.EP_None)
                                {
                                    string strstr;
                                    int i = 0;
                                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                                    byte[] mem = new byte[16];
                                    byte[] srcMem = System.Text.Encoding.Default.GetBytes(Password.ToCharArray());
                                    byte[] des = md5.ComputeHash(srcMem);
                                    for (i = 0; i < 16 && i < des.Length; i++)
                                    {
                                        mem[i] = des[i];
                                    }

                                    newPassword = new byte[16 * 2 + 1];
                                    for (i = 0; i < 16; i++)
                                    {
                                        strstr = "{0:x2}";
                                        byte[] strOut = System.Text.Encoding.Default.GetBytes(string.Format(strstr,mem[i]).ToCharArray());
                                        Array.Copy(strOut, 0, newPassword, i * 2, 2);
                                    }
                                }
                                else
                                {
                                    // Other platforms concatenate the account MD5, ServerToken and
                                    // an MD5 over the account MD5, GameCheck and the device hash
                                    // into a zero-padded 96-byte buffer; the concatenation must
                                    // fit in 96 bytes, or Array.Copy throws.
                                    newPassword = new byte[16 * 6];
                                    string account_md5 = AssetManager.GetMD5(this.Account);
                                    Debug.Log("Login continue. account_md5:" + account_md5);
                                    string password_Md5 = AssetManager.GetMD5(account_md5 + this.GameCheck + PortalClient.GetDeviceHash());
                                    byte[] passwordContent = System.Text.Encoding.Default.GetBytes((account_md5 + this.ServerToken + password_Md5).ToCharArray());
                                    Array.Copy(passwordContent, newPassword, passwordContent.Length);
                                }
                            }

							// Send login request
							ReqLogin reqLogin = new ReqLogin();
							reqLogin.version = SVersionForServer;
                            reqLogin.server_realm_id = ServerID;
							reqLogin.login_target_type = (UInt16)Platform;
                            string strOSVer2 = "";
                            GetDeviceAndOSVersion( out reqLogin.device_type,out strOSVer2 );
							reqLogin.OSVersion = strOSVer2;
							reqLogin.DeviceMac = PortalClient.GetMacAddr();
							reqLogin.DeviceUuid = PortalClient.GetDeviceHash();
							reqLogin.DeviceModel = SystemInfo.deviceModel;
                            string strbufData = "";
                            // In cross-server mode the raw Password is sent null-terminated
                            // instead, and newPassword is never built.
                            if (NetClient.CrossToggle)
                            {
                                reqLogin.Data = Password + '\0';
                            }
                            else
                            {                                
                                // Each byte becomes one char, so the zero padding is sent as part
                                // of the data.
                                foreach (byte b in newPassword)
                                {
                                    char c = (char)b;
                                    strbufData += c;
                                }
                                reqLogin.Data = strbufData;
                                Debug.Log("Login continue. SendData length:" + strbufData.Length);
                            }

							NetClient.GetInstance().SendData(reqLogin.ToBin());

							return;
                        }
                        // On success a bare packet is sent: protocol id 3001 followed by two zero
                        // ints.
                        if (errno == 1)
                        {
                            Debug.Log("Login success.");
                            ByteArray pack = new ByteArray();
                            pack.Put( (ushort)3001 );
                            pack.Put(0);
                            pack.Put(0);
                            NetClient.GetInstance().SendData(pack.GetData());
                        }
						else
						{
							// Marking the failed attempt makes OnDisconnect skip its generic
							// relogin dialog, since a specific notice is already shown.
							this.mbHasLoaginReq = true;
							switch ((ELoginResult)errno)
                            {
                                case ELoginResult.E_FAILED_ALREADYLOGIN:
                                    UIManager.GetInstance().ShowNoticeDlg(_OnClickRelogin, "此账号已在别处登录!", null);
									break;
                                case ELoginResult.E_FAILED_INVALIDVERSION:
									UIManager.GetInstance().ShowNoticeDlg("请更新最新版本客户端!");
									break;
								default:
                                    UIManager.GetInstance().ShowNoticeDlg("登录失败!");
									break;
							}
						}
                    }
                    break;
                }
            // Stores the cross-server account and password from the message and starts the
            // cross-server connection.
            case ReplyTypeDefine.MSG_NOTIFY_ENCRYPTION_INFO:
                {
                    Debug.Log("Server reply, NotifyCrossServer.");

                    NotifyCrossServer msg = new NotifyCrossServer();
                    msg.FromBin(bytes);
                    CrossServerIntegration.GetInstance().mUser = msg.Accout;
                    CrossServerIntegration.GetInstance().mPassword = msg.Password;

                    Debug.Log("Cross Server Account:" + msg.Accout);
                    CrossServerIntegration.GetInstance().StartCrossServer();
                    break;
                }
            case ReplyTypeDefine.MSG_CLIENTDB_HOTUPDATE:
                {
                    ClientDBHotUpdate();
                    break;
                }
            // Records the account index and the list. With no characters, it marks a first entry
            // and opens the create screen; otherwise it opens the select screen.
            case ReplyTypeDefine.MSG_LS_REPCHARACTERLIST:
                {
                    RepCharacterList reply = new RepCharacterList();
                    reply.FromBin(bytes);
                    if (protocol != reply.header)
                        break;

                    mAccountIdx = reply.account_idx;
                    mRepCharacterList = reply;
                    string ui = "";
                    if (reply.count != 0)
                    {
                        ui = "UISelectActor";
                    }
					else
					{
						mFirstEnterGame = true;
						ui = "UICreateActor";
					}
                    UIManager uiManager = UIManager.GetInstance();
                    uiManager.SwitchUI(ui);
                    uiManager.HideNoticeDlg();
                    break;
                }
			// CE_ENTER_GAME fires before the packet is checked. Processing continues only when the
			// id matches and the creator-online flag is 1, and then a bare 4002 packet with two
			// zero ints is sent.
			case ReplyTypeDefine.ENTER_GAME:
				{
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ENTER_GAME, null); 
					
					UInt16 prot;
					int version;
					int status;
					bytes.Get_(out prot);
					bytes.Get_(out version);
					bytes.Get_(out status);
					if (protocol != prot )
						break;

                    int isCreaterOnline;
                    bytes.Get_(out isCreaterOnline);
                    if (1 != isCreaterOnline)
                        break;

					ByteArray pack = new ByteArray();
					pack.Put((ushort)4002);
					pack.Put(0);
					pack.Put(0);
					NetClient.GetInstance().SendData(pack.GetData());
				}
				break;
			// A character without NEWFLAG_HAVEN_PLAYER gets a bare 5001 packet and a transfer to
			// ESFT_YWFake1 instead of entering the reported scene; the flag is then set locally,
			// so the next reply enters normally.
			case ReplyTypeDefine.CREATE_OR_RECONNECT:
				{
					if ((DBActor.LocalActorInfo.flags & (UInt32)ActorMyFlags.NEWFLAG_HAVEN_PLAYER ) == 0)
					{
						ByteArray pack = new ByteArray();
						pack.Put((ushort)5001);
						pack.Put(0);
						pack.Put(0);
						NetClient.GetInstance().SendData(pack.GetData());

						ReqTransfer req=new ReqTransfer();
						req.dst_scene_type_idx = (UInt32)ESceneFakeType.ESFT_YWFake1;
						req.src_hole_idx = 0;
						req.dst_hole_idx = 0;
						NetClient.GetInstance().SendData(req.ToBin());

						DBActor.LocalActorInfo.flags |= (UInt32)ActorMyFlags.NEWFLAG_HAVEN_PLAYER;
                        break;
					}
                    // 场景转换
					EnterScene resultEnter = new EnterScene();
					resultEnter.FromBin(bytes);
                    // The cross war types wait 2000 ms before entering.
                    if (resultEnter.instance_rule_type == (byte)InstanceRuleType.IRT_CROSS_WAR || resultEnter.instance_rule_type == (byte)InstanceRuleType.IRT_CROSS_SYSTEM_WAR)
                    {
                        // 延时2秒进入，等待数据覆盖。
                        DelayProcessEnterScene(resultEnter, 2000);
                    }
                    else
                    {
                        ProcessEnterScene(resultEnter);
                    }
                    break;
				}
            // Copies the player or monster payload according to the unit type, converts positions
            // from server space and builds the unit at once through ProcessAOI rather than through
            // the cache.
            case ReplyTypeDefine.UNIT_ENTER_AOI:
                {
                    UnitEnterAOI reply = new UnitEnterAOI();
                    reply.FromBin(bytes);

                    UnitCacheInfo info = new UnitCacheInfo();
                    info.UnitID = reply.unit_idx;
					if (info.UnitID.type == (byte)zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER)
						info.AOIPlayer = reply.player;
					else if (info.UnitID.type == (byte)zenvodor.app.unit.EUnitType.UNITTYPE_MONSTER)
						info.AOIMonster = reply.monster;

                    info.CacheType = UnitCacheInfo.EType.ET_Create;
                    info.PosBorn = Pos_S2C(reply.pos);
                    info.IsMoving = reply.is_moving == 1;
                    info.PosWalkTo = Pos_S2C(reply.dst_pos);
                    info.dir = reply.dir;
                    this.ProcessAOI(info);
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ENTERAOI, new CEventBaseArgs(reply));
                    break;
                }
            case ReplyTypeDefine.UNIT_LEAVE_AOI:
                {
                    UnitLeaveAOI reply = new UnitLeaveAOI();
                    reply.FromBin(bytes);
                    UnitCacheInfo info = new UnitCacheInfo();
                    info.UnitID = reply.unit_idx;
                    info.CacheType = UnitCacheInfo.EType.ET_Destroy;

                    // In sequence instances a leaving unit is not destroyed: only the
                    // offline-player copy with the same indexes is marked offline. Other rule
                    // types destroy the unit and fire CE_LEAVEAOI.
                    if ((mCurInstanceType == (byte)InstanceRuleType.IRT_SEQUENCE) || (mCurInstanceType == (byte)InstanceRuleType.IRT_TEAM_SEQUENCE))
                    {
                        zenvodor.app.unit.UnitID uid = new zenvodor.app.unit.UnitID();
                        uid.obj_idx = info.UnitID.obj_idx;
                        uid.serial_idx = info.UnitID.serial_idx;
                        uid.type = (byte)zenvodor.app.unit.EUnitType.UNITTYPE_OFFLINEPLAYER;

                        Actor actor = MainInterface.GetActor(uid);
                        if (null != actor)
                        {
                            actor.IsCreaterOnline = 0;
                        }
                    }
                    else
                    {
                        this.ProcessAOI(info);
                        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_LEAVEAOI, new CEventObjectArgs(reply.unit_idx));
                    }
                    break;
                }
            // Opens the hook window only when none exists; an open window ignores the new data.
            case ReplyTypeDefine.REP_START_INSTANCE_HOOK:
                {
                    RepStartInstanceHook reply = new RepStartInstanceHook();
                    reply.FromBin(bytes);

                    string uiName = "UIInstanceHookWindow";

                    UIBaseWindow uiWin = UIManager.GetInstance().GetWindow(uiName);
                    if (uiWin == null)
                    {
                        uiWin = UIManager.GetInstance().CreateWindow(uiName);
                        UIInstanceHookWindow winInstHook = uiWin as UIInstanceHookWindow;
                        if (winInstHook != null)
                        {
                            winInstHook.InstanceID = reply.instance_type_idx;
                            winInstHook.HanderServerData(protocol, data);

                            uiWin.Show();
                        }
                    }
                    break;
                }
            // Monster spawns are built straight from the raw packet.
            case ReplyTypeDefine.REP_MONSTER_BIRTH_DATA:
                {
                    MainInterface.CreateMonsterFromNetdata(bytes);
                    break;
                }

			case ReplyTypeDefine.AVATAR_EQUIP_MODEL:
				{
					NotifyAvatarEquipChanged msg = new NotifyAvatarEquipChanged();
					msg.FromBin(bytes);

					// The message carries only the character index, so a player id is built with
					// type and serial 0; when it matches LocalPlayerID, the handler returns
					// without changing anything.
					zenvodor.app.unit.UnitID uid = new zenvodor.app.unit.UnitID();
					uid.type = 0;
					uid.serial_idx = 0;
					uid.obj_idx = msg.char_idx;

					// 该人物为自己
					if (uid.Equals((object)LocalPlayerID))
						return;

					Actor ac = MainInterface.GetActor(uid);
					if (ac == null)
						break;

					DBItem dbItem = DBManager.GetInstance().GetDB<DBItem>();
					if (dbItem == null)
					{
						Debug.LogError("No item database!");
						break;
					}

					ItemTypeInfo itemInfo = dbItem.GetItemInfoByID(msg.equip_type_idx);
					if (itemInfo == null)
						break;

					// 换装
					if (itemInfo.sub_type == 1)
					{
						// Item sub type 1 is a body model; change type 1 puts it on, and any other
						// value restores the default.
						if (msg.change_type == 1)
							ac.AvatarCtrl.SwitchModel(msg.equip_type_idx);
						else
							ac.AvatarCtrl.SwitchDefaultModel();
						break;
					}

					// 换武器
					if (itemInfo.sub_type == 0)
					{
						// Sub type 0 is a weapon and is handled the same way; other sub types
						// change nothing.
						if (msg.change_type == 1)
							ac.AvatarCtrl.SwitchWeapon(msg.equip_type_idx);
						else
							ac.AvatarCtrl.SwitchDefaultWeapon();
						break;
					}
				}
				break;
            default:
                break;
            }
        }

		// Speed Hack check
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSpeedHackCheck(float remainTime, Timer timer)
        {
            // Acts when the timer reaches zero and echoes the serial and the four parameters back
            // unchanged.
            if (remainTime <= 0.0f)
            {
                object[] args = (object[])timer.UserData;
                ReqSpeedHackCheck msg = (ReqSpeedHackCheck)args[0];
                bool easyNet = (bool)args[1];

                zenvodor.protocol.c2fep.RepSpeedHackCheck repMsg = new zenvodor.protocol.c2fep.RepSpeedHackCheck();
                repMsg.check_sn = msg.check_sn;
                repMsg.param0 = msg.param0;
                repMsg.param1 = msg.param1;
                repMsg.param2 = msg.param2;
                repMsg.param3 = msg.param3;

                // The isBaseSocket value passed to ProcessSpeedHackCheck decides whether the reply
                // goes over the base client or the cross-server client.
                if (easyNet)
                {
                    NetClient.GetBaseClient().SendData(repMsg.ToBin());
                }
                else
                {
                    NetClient.GetCrossClient().SendData(repMsg.ToBin());
                }
                UnityEngine.Debug.Log(string.Format("HackCheck send SK:{0}, CurTime:{1}", msg.check_sn, this.GameTimeText()));
            }
        }

		/// <summary>
		/// Builds or removes one unit at once. Only players, NPCs and invasion units are handled;
		/// other types return.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessAOI(UnitCacheInfo info)
        {
			if (info.UnitType != zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER
				&& info.UnitType != zenvodor.app.unit.EUnitType.UNITTYPE_NPC
				&& info.UnitType != zenvodor.app.unit.EUnitType.UNITTYPE_INVASION)
			{
				return;
			}
			Actor player = null;
			if (info.CacheType == UnitCacheInfo.EType.ET_Create)
			{
				// The born position is snapped to the ground height through
				// MainInterface.GetPosition, using x and z.
				info.PosBorn = MainInterface.GetPosition(info.PosBorn.x, info.PosBorn.z);
				
				if (info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER)
				{
					// The local player is created only once; later entries for it only turn and
					// move it.
					if (info.UnitID.Equals((object)mLocalPlayerID))
					{
						if (MainInterface.GetLocalPlayer() == null)
						{
							MainInterface.CreateLocalPlayer(info, Quaternion.identity);
							player = MainInterface.GetLocalPlayer();
                            player.TurnDir(info.dir);
							ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_LOCALPLAYER_CREATE, null);
						}
						else
						{
							player = MainInterface.GetLocalPlayer();
                            player.TurnDir(info.dir);
							MainInterface.GetLocalPlayer().transform.position = info.PosBorn;
						}
					}
					else
					{
						Actor findPlayer = null;
						// Remote players are created only when not already known and only on the
						// main map, and they run toward their target when moving; elsewhere, new
						// players are not created here.
						if (!GetInstance().MainInterface.PlayerSet.TryGetValue(info.UnitID, out findPlayer))
						{
                            if (IsInMainmap())
                            {
                                GameObject go = MainInterface.CreateRemotePlayer(info, Quaternion.identity);
                                if (info.IsMoving)
                                {
                                    player = go.GetComponent<Actor>();
                                    if (player != null)
                                    {
                                        player.MoveCtrl.TryRunTo(info.PosWalkTo);
                                    }
                                }
                                else
                                {
                                    player = go.GetComponent<Actor>();
                                    player.TurnDir(info.dir);
                                }
                                if (player != null)
                                {
                                    PetManager.GetInstance().InitActorPet(player, info.AOIPlayer.pet_avatar_idx);
                                }
                            }							
						}
					}
				}
				else if (info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_NPC)
				{
					MainInterface.CreateNpc(info, Quaternion.Euler(0, 270, 0));
				}
				else if (info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_INVASION)
				{
					MainInterface.CreateInvasion(info, Quaternion.identity);
				}
			}
			else if (info.CacheType == UnitCacheInfo.EType.ET_Destroy)
			{
                if (info.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_INVASION)
                {
                    MainInterface.DestroyObject(info.UnitID);
                }
				else
				{
					// In challenge and team challenge instances, player units are never destroyed
					// on leave, while NPCs still are.
					if (mCurInstanceType == (byte)InstanceRuleType.IRT_TEAM_CHALLENGE || mCurInstanceType == (byte)InstanceRuleType.IRT_CHALLENGE)
					{
						if (info.UnitID.type == (byte)zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER)
							return;
					}
					MainInterface.DestroyActor(info.UnitID);
				}
			}
			else
			{
				LogError("Error Cache data!");
			}
		}

		// Update units
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateUnitCache(bool doAll)
		{
			// Drains the unit cache, at most 15 entries per call unless doAll is set. Unlike
			// ProcessAOI, it creates remote players in any state, makes moving ones walk, and
			// reuses players that are already known for the height fix below.
			int dealCount = 0;
			while (mUnitCacheData.Count != 0)
			{
				// The limit is checked before each pop, so a call stops after 15 entries; entries
				// of unsupported types still count toward it.
				if (!doAll && dealCount >= 15) return;
				// Deal with one data
				UnitCacheInfo data = PopUnitCacheData();
				if (data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER
					|| data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_NPC
					|| data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_INVASION)
				{
					Actor player = null;
					if (data.CacheType == UnitCacheInfo.EType.ET_Create)
					{
						data.PosBorn = MainInterface.GetPosition(data.PosBorn.x, data.PosBorn.z);

						if (data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER)
						{
							// Players from the cache face direction -1 instead of the server
							// direction.
							if (data.UnitID.Equals((object)mLocalPlayerID))
							{
								if (MainInterface.GetLocalPlayer() == null)
								{
									MainInterface.CreateLocalPlayer(data, Quaternion.identity);
									player = MainInterface.GetLocalPlayer();
									MainInterface.GetLocalPlayer().TurnDir(-1);
									ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_LOCALPLAYER_CREATE, null);
								}
								else
								{
									player = MainInterface.GetLocalPlayer();
									MainInterface.GetLocalPlayer().transform.position = data.PosBorn;
								}
							}
							else
							{
								Actor findPlayer = null;
								if (!GetInstance().MainInterface.PlayerSet.TryGetValue(data.UnitID, out findPlayer))
								{
									GameObject go = MainInterface.CreateRemotePlayer(data, Quaternion.identity);
									if (data.IsMoving)
									{
										player = go.GetComponent<Actor>();
										if (player != null)
										{
											player.WalkTo(data.PosWalkTo);
										}
									}
									else
									{
										player = go.GetComponent<Actor>();
										player.TurnDir(-1);
									}
									if (player != null)
									{
										PetManager.GetInstance().InitActorPet(player as Player, data.AOIPlayer.pet_avatar_idx);
									}
								}
								else
								{
									player = findPlayer;
								}
							}
							// Raises the player by half its character height minus its centre y,
							// plus 0.0001, above the ground height. Example: ground 5, height 2,
							// centre y 1 gives y = 5 + 1 - 1 + 0.0001, so the move offset is
							// 0.0001.
							Vector3 pos = player.transform.localPosition;
							pos.y = data.PosBorn.y + player.MoveImplement.CharacterHeight * 0.5f - player.MoveImplement.CharacterCenter.y + 0.0001f;
							Vector3 offsetPos = new Vector3(0, pos.y - data.PosBorn.y, 0);
							player.MoveImplement.Move(offsetPos);
						}
						else if (data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_NPC)
						{
							MainInterface.CreateNpc(data, Quaternion.Euler(0, 270, 0));
						}
						else if (data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_INVASION)
						{
							MainInterface.CreateInvasion(data, Quaternion.identity);
						}
					}
					else if (data.CacheType == UnitCacheInfo.EType.ET_Destroy)
					{
						if (data.UnitType == zenvodor.app.unit.EUnitType.UNITTYPE_INVASION)
						{
							MainInterface.DestroyObject(data.UnitID);
						}
						else
						{
							MainInterface.DestroyActor(data.UnitID);
						}
					}
					else
					{
						LogError("Error Cache data!");
					}
				}
				dealCount++;
			}
		}

		/// <summary>
		/// Only root objects tagged player or monster (case-insensitive) that carry an Actor are
		/// changed: shaders are recovered below level 2, and shadows are turned on at every level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetGameObjectGL( GameObject go, int level )
        {
            if (go.tag.ToLower() != "player" && go.tag.ToLower() != "monster")
                return;

            Actor a = go.GetComponent<Actor>();
            if (a == null)
                return;

            if (level < 2)
            {
                a.RecoverShaders();
            }
            a.ShadowEnable = true;
        }

		/// <summary>
		/// Hides or shows the renderers of root objects that are not tagged player, not on the UI
		/// layer and have no collider anywhere beneath them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowScene( bool show )
        {
            UnityEngine.Object[] arrSceneObjs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
            foreach (GameObject go in arrSceneObjs)
            {
                if (go.transform.root == go.transform && go != null && go.tag.ToLower() != "player" && 
					go.layer != LayerMask.NameToLayer("UI") && go.GetComponentInChildren<Collider>() == null)
                {
                    Renderer[] rens = go.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in rens)
                        r.enabled = show;
                }
            }
        }

		/// <summary>
		/// Toggles the object named detail when one exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoShowDetail( bool bShow )
        {
            GameObject goDetail = GameObject.Find("detail");
            if (null != goDetail )
            {
                goDetail.SetActive(bShow);
            }
        }
        public static bool SShowDetail = true;

		/// <summary>
		/// Detail is shown below level 2, and fog only at level 0. With MainInterface set, the
		/// global ShadowEnable is turned off at every level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetSceneGL(int level)
		{
			DoShowDetail(level < 2);

            if (null != GetInstance().MainInterface)
            {
                RenderSettings.fog = level == 0;
                GetInstance().ShadowEnable = false;
            }
		}

		/// <summary>
		/// Higher graphics levels allow fewer actors on screen: level 0 gives 9, level 1 gives 6
		/// and anything else 3.
		/// </summary>
		public int MaxActorCountInScreen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int level = GlobalSettings.GetInstance().GraphicLevel;
				if (level == 0)
				{
					return 9;
				}
				else if (1 == level)
				{
					return 6;
				}
				else
				{
					return 3;
				}
			}
		}

        /// <summary>
        /// Setting it saves the level, applies scene detail, updates every shadow receiver and
        /// every root player or monster, then sets the Unity quality level and calls the change
        /// callback.
        /// </summary>
        public int GraphicLevel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { 
                return GlobalSettings.GetInstance().GraphicLevel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                GlobalSettings.GetInstance().GraphicLevel = value;
								

                SetSceneGL(value);

                UnityEngine.Object[] arrSceneObjs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
                foreach (GameObject go in arrSceneObjs)
                {
                    SimpleShadowRecv s = go.GetComponent<SimpleShadowRecv>();
                    if (s != null)
                    {
                        s.Enable = ShadowEnable;
                    }
					if (go.transform.root == go.transform && go != null)
					{
						if (go.tag.ToLower() == "player" || go.tag.ToLower() == "monster")
						{
							SetGameObjectGL(go, value);
						}
					}
                }

                // Quality runs the other way: level 0 selects quality 2, and level 2 selects
                // quality 0.
                QualitySettings.SetQualityLevel(2 - value);
                if (null != OnGraphicLevelChangeCallback)
                    OnGraphicLevelChangeCallback(value);
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandlePortal_CreateBillno(CEventBaseArgs arg)
		{
        }

		/// <summary>
		/// True when there is no main interface or actor set, or when every actor has its effects
		/// loaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsAllActorEffectLoaded()
		{
			if (MainInterface != null)
			{
				if (MainInterface.ActorSet != null)
				{
					foreach (Actor actor in MainInterface.ActorSet.Values)
					{
						if (!actor.mbIsEffectLoaded)
						{
							return false;
						}
					}
				}
			}

			return true;
		}
	
        /// <summary>
        /// One queued create or destroy request for a unit, filled from AOI messages and consumed
        /// by ProcessAOI or UpdateUnitCache.
        /// </summary>
        public class UnitCacheInfo
        {
            public enum EType
            {
                ET_Create = 0,
                ET_Destroy = 1,
            }

            public zenvodor.app.unit.UnitID UnitID = new zenvodor.app.unit.UnitID();

            /// <summary>
            /// Derived from the id's type byte on every read.
            /// </summary>
            public zenvodor.app.unit.EUnitType UnitType { [MethodImpl(MethodImplOptions.NoInlining)]get { return (zenvodor.app.unit.EUnitType)UnitID.type; } }

            public byte is_creater_online = 0;
            public zenvodor.protocol.ss2c.UnitEnterAOI._Player AOIPlayer = new UnitEnterAOI._Player();
            public zenvodor.protocol.ss2c.UnitEnterAOI._Monster AOIMonster = new UnitEnterAOI._Monster();
            public DBMap.NpcData ClientNpc = new DBMap.NpcData();

            public EType CacheType;

            public Vector3 PosBorn = new Vector3();
            public bool IsMoving = false;
            public Vector3 PosWalkTo = new Vector3();
            public byte HoleIndex;
            public sbyte dir = 0;
        };


        /// <summary>
        /// Bit flags; the named combinations below OR several bits together.
        /// </summary>
        public enum EGameMode
        {
            GM_Debug = 0, // Using Debugbuild
            GM_Game = 1, // Using GameBuild
            GM_Net = 2,  // Using Net.
            /// <summary>
            /// 使用AssetBundle加载数据
            /// </summary>
            GM_UsePackage = 4,   //Using UsePackage
                                 /// <summary>
                                 /// Editor 调试模式
                                 /// </summary>
            GM_Editor = 8,       //Using Editor
            GM_Replay = 16,       //Using Replay
            /// <summary>
            /// GM_UsePackageWithNet is 6, GM_UsePackageGame 5, GM_Release 7 and GM_ReleaseFull 3.
            /// </summary>
            GM_UsePackageWithNet = GM_UsePackage | GM_Net,
			
			//测试模式组合
			GM_UsePackageGame = GM_UsePackage | GM_Game,

			//发布模式组合		
			GM_Release = GM_UsePackage | GM_Game | GM_Net,
			GM_ReleaseFull = GM_Game | GM_Net,
        }

        /// <summary>
        /// The values are sent as login_target_type, so changing them changes what the server
        /// receives.
        /// </summary>
        public enum EPlatform
        {
            EP_None = 0,
            EP_IOS = 1,
            EP_PP = 2,
            EP_BELRAVEL_WEB = 3,
            EP_BELRAVEL_ANDROID = 4,
            EP_360 = 5,
            EP_91_ANDROID = 6,
            EP_MI = 7,
            EP_UC = 8,
            /// <summary>
            /// EP_PC is an alias with the same value as EP_None.
            /// </summary>
            EP_PC = EP_None,

            // KEEP BEG! android
			EP_BELRAVEL_Android_1 = 11,
			EP_BELRAVEL_Android_2,
			EP_BELRAVEL_Android_3,
			EP_BELRAVEL_Android_4,
			EP_BELRAVEL_Android_5,
			EP_BELRAVEL_Android_6,
			EP_BELRAVEL_Android_7,
			EP_BELRAVEL_Android_8,
			EP_BELRAVEL_Android_9,
			EP_BELRAVEL_Android_10,
			EP_BELRAVEL_Android_11,
			EP_BELRAVEL_Android_12,
			EP_BELRAVEL_Android_13,
			EP_BELRAVEL_Android_14,
			EP_BELRAVEL_Android_15,
			/// <summary>
			/// The numbered Android values run from 11 to 25, and this sentinel is 26; IsYWPlatform
			/// tests that range, so new numbered values belong before it.
			/// </summary>
			EP_BELRAVEL_Android_Max,
            // Keep END
        }

		/// <summary>
		/// True for EP_BELRAVEL_ANDROID or any numbered Android value from 11 to 25.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsYWPlatform()
		{
			return this.Platform == Game.EPlatform.EP_BELRAVEL_ANDROID || 
				(Platform >= Game.EPlatform.EP_BELRAVEL_Android_1 && Platform < Game.EPlatform.EP_BELRAVEL_Android_Max);
		}

        /// <summary>
        /// IsNoSharePlatform, IsDisableCustomServiceInfo and IsExitUIPlatform all test for EP_360
        /// or EP_UC.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNoSharePlatform()
        {
            return this.Platform == Game.EPlatform.EP_360 || this.Platform == Game.EPlatform.EP_UC;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsDisableCustomServiceInfo()
		{
			return this.Platform == Game.EPlatform.EP_360 ||
				   this.Platform == Game.EPlatform.EP_UC;
		}

		/// <summary>
		/// On these platforms the Escape handler in Update quits through the SDK, while Quit calls
		/// QuitSDK only for the other platforms.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExitUIPlatform()
		{
			return this.Platform == Game.EPlatform.EP_360 || 
				   this.Platform == Game.EPlatform.EP_UC;
		}

		/// <summary>
		/// True only on EP_IOS.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsNeedTmpKey()
		{
			return this.Platform == Game.EPlatform.EP_IOS;
		}

        /// <summary>
        /// fsm StateIDs
        /// </summary>
        public enum EGameState
        {
            /// <summary>
            /// State ids are the ordinal values, cast to uint for the FSM; IsInInstance and
            /// IsInMainmap compare against them, so reordering changes the ids.
            /// </summary>
            GS_Init,
            GS_Logining,
            GS_Loading_Map,
            GS_Loading_Instance,
			GS_Playing_Map,
            GS_Playing_Instance,
            GS_Playing_PVP,
            GS_Playing_PVD,
            GS_Playing_PVDCross,
			GS_Playing_GVD,
			GS_Playing_Test,
			GS_Playing_FakeScene,
            GS_Cross_Server,
			GS_WalkWait,
			GS_WalkingToNext,
			GS_InPlay,
			GS_InPause,
			GS_LoadingLevel,
			GS_LoadingRes,
            GS_ChangeRole,
			GS_LastMonsterDead,
			GS_PlayingVictory,
			GS_WaitServerVictory,
			GS_PlayingStoryVictory,
			GS_InstanceCompleted,
			GS_CenterEnterInPlay,
			GS_CenterEnterGoGoGo,
			GS_CenterEnterTranserNextLevel,
			GS_CheckingVersion,
			GS_CheckingLocalFilesVersion,
			GS_WaitForDecompressFiles,
			GS_WaitForDownload,
			GS_AssetUpdating,
			GS_UpdateClient,
			GS_LoadingDB,
			GS_LoginPlatform,
            GS_InitDone,
        }

        /// <summary>
        /// fsm events EventIDs
        /// </summary>
        public enum EGameEvent
        {
            /// <summary>
            /// Event ids are cast to uint for AddTransition and React, and their order sets the
            /// values.
            /// </summary>
            GE_Login,
            GE_Disconnect,
            GE_SwitchMap,
            GE_SwitchInstance,
            GE_SwitchGVG,
            GE_SwitchPVD,
            GE_SwitchPVDCross,
            GE_SwitchGVD,
			GE_SwitchTest,
			GE_SwitchFakeScene,
			GE_SwitchFakeSceneCross,
            GE_SwitchCrossServerFakeScene,
            GE_LoadComplete,
            GE_InstanceStart,
            GE_LevelLoaded,
            GE_StepTrigger,
            GE_LevelTrigger,
            GE_Step_Completed,
            GE_Step_WalkWait,
            GE_WalkWaitFinish,
			GE_LastMonsterDead,
			GE_PlayingVictory,
			GE_PlayingStoryVictory,
			GE_WaitServerVictory,
			GE_Instance_Completed,
			GE_Instance_Pause,
			GE_Instance_Resume,
			GE_Instance_Exit,
			GE_Round_Completed,
			GE_ClientInfoDownload,
			GE_NewVersion,
			GE_WaitForDecompressFiles,
			GE_DecompressedLocalFiles,
			GE_WaitForDownload,
			GE_VersionChecked,
			GE_AssetDownloaded,
			GE_DBLoaded,
			GE_LoginedPlatform,
            GE_Reset,
        }

        public enum ESceneType
        {
            /// <summary>
            /// Every switch method in this class sets DestMapType to ST_Map.
            /// </summary>
            ST_Map,
            ST_Instance        
        }

        /// <summary>
        /// The camp layers of the actors' be-attacked triggers are 28..31 (the camp masks of
        /// Skill.CaculateCamp): a trigger layer up to VERTIFY_LIMIT is in the first camp.
        /// </summary>
        public enum BaseLayer
        {
            VERTIFY_LIMIT = 29,
        }

        public enum EControlMode
        {
            /// <summary>
            /// 普通控制模式 (需要移动摇杆)
            /// </summary>
            EC_NORMAL,
            /// <summary>
            /// 自动向朝向前进不可跳模式
            /// </summary>
            EC_ALWAYSRUN_NOJUMP,
            /// <summary>
            /// 自动向朝向前进可跳转模式
            /// </summary>
            EC_ALWAYSRUN_CANJUMP,
        }
        /// <summary>
        /// Set when a login fails with a notice shown, and cleared by OnConnect; while it is set,
        /// OnDisconnect shows no relogin dialog.
        /// </summary>
        private bool mbHasLoaginReq = false;
        /// <summary>
        /// The loaded click-effect asset; mMouseClickEffect below holds its single instance.
        /// </summary>
        private UnityEngine.Object mMouseClickAsset = null;
        private GameObject mMouseClickEffect = null;

        /// <summary>
        /// Called by the GraphicLevel setter with the new level after all changes are applied.
        /// </summary>
        public delegate void deleOnGraphicLevelChange(int level);
        public deleOnGraphicLevelChange OnGraphicLevelChangeCallback = null; 
	}
}
