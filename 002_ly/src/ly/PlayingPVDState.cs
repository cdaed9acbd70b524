/*
 * Runs one PVD arena round as a state of the fsm machine, with four child states: load level, load
 * resources, in play and complete. Enter resets the child to load level, reads the robot unit info
 * and player data from UIArenaMgr, and subscribes to the server opcodes and client events. Once
 * the async scene load is done, LoadRes builds air walls and the robot. It then waits for the
 * server's game-start data and the loaded effects, places both actors and starts a ready timer
 * whose request brings the server reply that enters InPlay. The game-end message stores the
 * result, shows victory and rewards and moves to Complete, while an exit event makes Update signal
 * the game's top-level FSM.
 */
using System;
using System.Collections.Generic;
using fsm;
using Quabeto;
using zenvodor.app.unit;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using ly.ui;
using UnityEngine;

namespace ly
{
	//PVD状态基类
	public class PlayingPVDState : Machine.State
	{
		/// <summary>
		/// Enter resets the child to this state each time, so every round starts at load level.
		/// </summary>
		protected Machine.State mInitChildState = null;	//PVD初始状态是加载关卡资源
		/// <summary>
		/// Entries are matched to actors by UID.obj_idx; entry 0's pet_avatar_idx also picks the
		/// robot's pet.
		/// </summary>
		protected PlayerAttr[] mPlayersData = null;
		/// <summary>
		/// Slot 0 holds the local player once its resources are ready, and slot 1 holds the robot;
		/// InitVar allocates both slots.
		/// </summary>
		protected global::Actor[] playerList = null;
		/// <summary>
		/// Used to create the robot; LoadRes throws if it is null, so UIArenaMgr must supply it
		/// before Enter.
		/// </summary>
		protected Game.UnitCacheInfo mSelectUnitInfo;	//选中角色 加入战场信息
		/// <summary>
		/// Set false on entering LoadRes and true after the one-time setup, so StateUpdate_LoadRes
		/// runs that setup only once per entry.
		/// </summary>
		protected bool mResInited;
        /// <summary>
        /// Set by OnExitInstance and turned into ExitInstanceYes by Update after the child states
        /// have updated.
        /// </summary>
        protected bool mExitInstance;		//是否要退出副本
		/// <summary>
		/// OnGameStart clears it and OnAllEffectLoaded sets it, so LoadRes cannot finish until the
		/// server's players' skill effects are loaded.
		/// </summary>
		public bool mbIsPlayerInfoReady = false;

		/// <summary>
		/// Ready countdown timer; every place that replaces or drops it destroys it first, so at
		/// most one is alive.
		/// </summary>
		private Timer mReadyDelayTime;

		/// <summary>
		/// Collision planes on the AirWall layer at the two x edges of the instance range, rebuilt
		/// on each LoadRes entry.
		/// </summary>
		private GameObject mLeftPlane = null;
		private GameObject mRightPlane = null;

		public PlayingPVDState( uint id , fsm.Machine machine ) : base (id, machine)
		{
			Init();
		}

		public PlayingPVDState( uint id , fsm.Machine machine , Machine.State owner ) : base (id, machine , owner)
		{
			Init();
		}

		protected void Init()
		{
			// Child state ids come from InstanceState, and the handlers below are bound per state.
			Machine.State lLoadSceneState 	= new Machine.State((uint)InstanceState.Loadlevel, mMachine, this);
			Machine.State lLoadResState 	= new Machine.State((uint)InstanceState.LoadRes, mMachine, this);
			Machine.State lInPlayState 		= new Machine.State((uint)InstanceState.InPlay, mMachine, this);
			Machine.State lCompleteState 	= new Machine.State((uint)InstanceState.Complete, mMachine, this);

			lLoadSceneState.SetEnterFunction(this.StateEnter_Loadlevel);
			lLoadSceneState.SetUpdateFunction(this.StateUpdate_Loadlevel);
			
			lLoadResState.SetEnterFunction(this.StateEnter_LoadRes);
			lLoadResState.SetUpdateFunction(this.StateUpdate_LoadRes);
			lLoadResState.SetExitFunction(this.StateExit_LoadRes);

			lInPlayState.SetEnterFunction(this.StateEnter_InPlay);
			lInPlayState.SetUpdateFunction(this.StateUpdate_InPlay);
			lInPlayState.SetExitFunction(this.StateExit_InPlay);

			lCompleteState.SetEnterFunction(this.StateEnter_Complete);
			lCompleteState.SetUpdateFunction(this.StateUpdate_Complete);
			lCompleteState.SetExitFunction(this.StateExit_Complete);

			// Back returns to load level from every other child, so a round can restart without
			// leaving this state.
			lLoadSceneState.AddTransition((uint)Machine.Event.PlayLoadRes, lLoadResState);
			lLoadResState.AddTransition((uint)Machine.Event.InPlay, lInPlayState);
			lLoadResState.AddTransition((uint)Machine.Event.Back, lLoadSceneState);
			// This transition is keyed by InstanceState.Complete, not a Machine.Event, and the
			// game-end handler reacts with that same value.
			lInPlayState.AddTransition((uint)InstanceState.Complete, lCompleteState);
			lInPlayState.AddTransition((uint)Machine.Event.Back, lLoadSceneState);
			lCompleteState.AddTransition((uint)Machine.Event.Back, lLoadSceneState);

			mInitChildState = lLoadSceneState;
			SetChild(lLoadSceneState);

			// Resets the exit flag, makes a fresh two-slot playerList and listens for robot
			// deaths.
			InitVar();
		}

		protected void InitVar()
		{
            mExitInstance = false;

			playerList 				= new global::Actor[2];
			mReadyDelayTime			= null;

            //Robot死亡
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ROBOTRDEAD, OnRobotDead);
		}

        /// <summary>
        /// Looks up the dead unit by the event's UID through Main and releases its effects; nothing
        /// happens when Main is null.
        /// </summary>
        private void OnRobotDead(CEventBaseArgs kArgs)
        {
            CEventObjectArgs kObjArgs = kArgs as CEventObjectArgs;
            Game kGame = Game.GetInstance();

            global::Main kMain = kGame.MainInterface;
            if (kMain != null)
            {
                ReleaseRobotEffects(kMain.GetPlayerOrRobot(kObjArgs.UID));
            }
        }

        /// <summary>
        /// Releases animation effects only when the actor's TypeIdx differs from the local
        /// player's; a null actor or missing local player leaves it untouched.
        /// </summary>
        private void ReleaseRobotEffects(global::Actor kActor)
        {
            if (kActor == null)
            {
                return;
            }

            Game kGame = Game.GetInstance();
            global::Actor kPlayerActor = kGame.GetLocalPlayer();

            if (kPlayerActor != null && kActor.TypeIdx != kPlayerActor.TypeIdx)
            {	//对于机器人来说要释放所有的动作特效
                kActor.ReleaseAllAnimationEffects();
            }
        }

        /// <summary>
        /// Undoes InitVar and Enter's setup: clears the round data, stops robot-death events,
        /// uninits the status UI, kills the timer, clears all effects and unloads unused assets.
        /// </summary>
        protected void ReleaseVar()
        {
            mSelectUnitInfo         = null;
            mExitInstance           = false;
			mPlayersData			= null;

            //Robot死亡
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ROBOTRDEAD, OnRobotDead);
            UIPlayerStatusManager kStatus = Game.GetInstance().MainInterface.ActorStatus;
			playerList 				= null;
            kStatus.UnInit();

			if( mReadyDelayTime != null ) {
				mReadyDelayTime.Destroy();
				mReadyDelayTime = null;
			}

			EffectManager.GetInstance().ClearAllEffect();
            EffectManager.GetInstance().ClearAllEffectEmitter();
			Resources.UnloadUnusedAssets();
		}

		// FSM functions
		public override void Update()
		{
			base.Update();

			if (mExitInstance)
			{
				// Reacts on the game's top-level FSM rather than mMachine, since leaving the
				// instance exits this whole state.
				Game.GetInstance().GetFSM().React((uint)Machine.Event.ExitInstanceYes);
			}
		}

		public override void Enter()
		{
			// The child must be reset before base.Enter so the base enter runs on the load level
			// state.
			if (mInitChildState != null) {
				SetChild(mInitChildState);
			} else {
				Debug.LogError("PlayingPVDState's child state is null.");
			}

			base.Enter();

			InitVar();

			// Both values are read from the arena UI manager at each entry; LoadRes needs them.
			mSelectUnitInfo = UIArenaMgr.GetInstance().mRobotUnitInfo;
			mPlayersData	= UIArenaMgr.GetInstance().ArenaPlayersData;

			ui.UIManager.GetInstance().UIMain.ShowLoadingBK(true);

			// All three opcodes go to HandleServerData, which dispatches by opcode.
			Game.GetInstance().SubscribeNetNotify((ushort)OPCODE_SC.ENTER_PVD_GAME_SCENE_LOADED,HandleServerData);	//资源加载完毕 进入游戏
			Game.GetInstance().SubscribeNetNotify((ushort)OPCODE_SC.ENTER_PVD_GAME_START,		HandleServerData);	//始加载关卡资源
			Game.GetInstance().SubscribeNetNotify((ushort)OPCODE_SC.ENTER_GAME_END,				HandleServerData);	//PVD结束
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);     //退出副本
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PLAYERDEAD, OnPlayerDead);         //角色死亡
        }

        public override void Exit()
        {
            base.Exit();
            ReleaseVar();

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);     //退出副本
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PLAYERDEAD, OnPlayerDead);           //角色死亡
            Game.GetInstance().UnsubscribeNetNotify((ushort)OPCODE_SC.ENTER_PVD_GAME_SCENE_LOADED,HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)OPCODE_SC.ENTER_GAME_END,			HandleServerData);

            // Brings the input count back to zero: a count of 3 gives three EnableInput(true)
            // calls, -2 gives two EnableInput(false) calls, 0 gives none.
            int inputRef = Game.GetInstance().GetInputRef();
            for (int i = 0; i < inputRef; ++i)
            {
				Game.GetInstance().EnableInput( true );
            }
            for (; inputRef < 0; ++inputRef)
            {
				Game.GetInstance().EnableInput( false );
            }
        }

		/// <summary>
		/// Finishes any instance window left over from a previous round.
		/// </summary>
		private void StateEnter_Loadlevel(Machine.State s)
		{
			UIInstanceWindow kUI = (UIInstanceWindow)UIManager.GetInstance().GetWindow("UIInstanceWindow");
			if( kUI != null ) {
				kUI.Finish();
			}
		}
		
		private void StateUpdate_Loadlevel(Machine.State s)
		{

            // With no async load in progress there is nothing to wait for yet.
            if (null == Game.GetInstance().GetLoadAsyncOp())
            {
                return;
            }


			if (true == Game.GetInstance().GetLoadAsyncOp().isDone)       //场景加载完毕 且已显示
			{
                // Moves on to LoadRes only while EliminateProcess is 0; otherwise it retries on
                // the next update.
                if (CrossEliminateManager.GetInstance().EliminateProcess == 0)
                {
                    mMachine.React((uint)Machine.Event.PlayLoadRes);
                }

				// In net mode during a scene switch it tells the server the scene is loaded: the
				// opcode followed by two zero ints.
				if (Game.GetInstance().IsSwitchingScene && ((Game.GetInstance().GameMode & Game.EGameMode.GM_Net) == Game.EGameMode.GM_Net)) {
					Net.ByteArray kData = new Net.ByteArray();
					kData.Put((ushort)OPCODE_CS.SCENE_RES_LOADED);
					kData.Put((int)0);
					kData.Put((int)0);
				 	
					Net.NetClient.GetInstance().SendData( kData.GetData() );
					Game.GetInstance().Log("<<<kMSGIDX_SCENE_RES_LOADED");
				}
			}
		}
        
        /// <summary>
        /// Disables input for the loading phase; StateExit_LoadRes enables it again.
        /// </summary>
        private void StateEnter_LoadRes(Machine.State s)
		{
			mResInited = false;

			Game kGame = Game.GetInstance();
			kGame.EnableInput( false );

			if(kGame == null)
			{
				return;
			}

			
			Rect kRange = kGame.CurInstanceRange;
			float fMaxX = kRange.xMax;
			float fMinX = kRange.xMin;
			// Left plane at xMax and right plane at xMin, both at y 4 and z 1, turned 90 and 270
			// degrees about z.
			Vector3 kLeftPos	= new Vector3( fMaxX, 4, 1 );
			Vector3 kRightPos	= new Vector3( fMinX, 4, 1 );

			Quaternion kLeftRotation	= Quaternion.Euler(0, 0, 90);
			Quaternion kRightRotation	= Quaternion.Euler(0, 0, 270);
			

			// Old planes from an earlier round are destroyed first so walls do not pile up.
			if (mLeftPlane != null)
			{
				global::Main.DestroyObjImmediate(mLeftPlane);
			}
			if (mRightPlane != null)
			{
				global::Main.DestroyObjImmediate(mRightPlane);
			}
			
			global::Main kMain = kGame.MainInterface;
			if(kMain == null){
				throw new MissingReferenceException("Main的引用丢失");
			}

            if (mSelectUnitInfo == null)
            {
                throw new MissingReferenceException("mSelectUnitInfo 的引用丢失 : typeIs : " + GetType());
            }
			mLeftPlane   = Game.GetInstance().MainInterface.CreateObject("CollidePlane", kLeftPos, kLeftRotation);
			mLeftPlane.layer = LayerMask.NameToLayer("AirWall");
				
			mRightPlane   = Game.GetInstance().MainInterface.CreateObject("CollidePlane", kRightPos, kRightRotation);
			mRightPlane.layer = LayerMask.NameToLayer("AirWall");
			
			// Born position is zeroed here; the real spot is set later from the arena data.
			mSelectUnitInfo.PosBorn = Vector3.zero;

			// 先创建Robot.			
			global::Actor kRobot = (global::Actor)Game.GetInstance().MainInterface.CreateRobot(mSelectUnitInfo, Quaternion.identity, false);

			if(kRobot == null)
			{
				return;
			}

			// Requires mPlayersData to hold at least one entry.
			PetManager.GetInstance().InitActorPet( kRobot, mPlayersData[0].pet_avatar_idx );

			playerList[1]  = kRobot;
        }

		/// <summary>
		/// Polled every frame and returns early until every readiness condition holds at once.
		/// </summary>
		private void StateUpdate_LoadRes(Machine.State s)
		{
			//管理副本整体方面逻辑
			if (mResInited)
			{
				return;
			}

			if (mPlayersData == null) {
				return;
			}

			LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
			global::Actor kRobot 	 = (global::Actor)playerList[1];
			
			// Needs the server's effect flag, a local player and robot with resources loaded, and
			// all actor effects loaded.
			if(mbIsPlayerInfoReady == false || kLocalPlayer == null || !kLocalPlayer.IsResLoaded || kRobot == null || !kRobot.IsResLoaded || !Game.GetInstance().IsAllActorEffectLoaded())
			{
				return;
			}

            // Starts the robot's model and weapon switch before the actors are placed.
            OnRobotLoaded();

			playerList[0] = kLocalPlayer;


			// Relive then Stop resets the local player before the round begins.
			kLocalPlayer.Relive();
			kLocalPlayer.Stop();

            kLocalPlayer._setActorTextName();
			if( kLocalPlayer != null ) {
				CameraControl c = Game.GetInstance().MainInterface.GetCameraControl();
				if( c != null ) {
                    c.Target = kLocalPlayer.transform;
                }
			}
			

            // Called directly with null arguments; it ignores them.
            OnAllOptionEffectLoaded(null, null);

			mResInited = true;
		}

        /// <summary>
        /// Hides the loading background, opens the instance window, places actors from the arena
        /// data and starts the ready countdown.
        /// </summary>
        private void OnAllOptionEffectLoaded(string strLastFile, System.Object kArgs)
        {
            UIMain kHUD = (UIMain)UIManager.GetInstance().UIMain;
			if(kHUD != null)
			{
				kHUD.ShowLoadingBK(false);
			}

			UIManager.GetInstance().SwitchUI("UIInstanceWindow");

			DBInstance kInsDB = DBManager.GetInstance().GetDB<DBInstance>();
			uint lSceneTypeId = (uint)Game.GetInstance().CurSceneTypeID;

			// Looked up by the current scene type id; with no arena entry the actors are not
			// placed or added to the status UI.
			DBInstance.ArenaInstance kArenaIns = kInsDB.GetArenaInstance(lSceneTypeId);

			if (kArenaIns != null)
			{
				// 排名
				UIPlayerStatusManager kManager = Game.GetInstance().MainInterface.ActorStatus;
				kManager.Init();
				List<Vector2> kBornsPos = kArenaIns.mPos;
				for (int i = 0; i < playerList.Length; ++i)
				{
                    global::Actor kActor = playerList[i];
					// Each actor is matched to the player entry with the same obj_idx, and both
					// slots must be filled, which the caller ensures.
					for (int j = 0; j < mPlayersData.GetLength(0); ++j)
					{
						if (kActor.UID.obj_idx == mPlayersData[j].UID.obj_idx)
						{
                            PlayerAttr kPlayer = mPlayersData[j];
							// The entry's Pos indexes both lists, so Pos 1 gets mPos[1] as its
							// born point and mDir[1] as its direction.
							PlayingInstanceState.InitActorInstanceInfo(kActor, kPlayer, kBornsPos[(int)kPlayer.Pos], kArenaIns.mDir[(int)kPlayer.Pos]);
							kManager.Add(kActor);
						}
					}
				}
			}

			playerList[1]._setActorTextName();

            LocalPlayer player = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (null != player && null != player.MainPet)
            {
                player.MainPet.InitPosDir();
            }

			ReadyCountdown();
		}

		/// <summary>
		/// Re-enables input and drops the timer, so a pending countdown cannot send its request
		/// after LoadRes is left.
		/// </summary>
		private void StateExit_LoadRes(Machine.State s)
		{
			Game.GetInstance().EnableInput( true );

			if( mReadyDelayTime != null )	{
				mReadyDelayTime.Destroy();
				mReadyDelayTime = null;
			}
		}

		private void StateEnter_InPlay(Machine.State s)
		{
			// The robot's AI starts only when play begins, so it stays idle during the countdown.
			Robot kRobot = (Robot)playerList[1];
			if(kRobot != null)
			{
				kRobot.ActiveAI(true);
			}
		}

		private void StateUpdate_InPlay(Machine.State s)
		{
		}

		private void StateExit_InPlay(Machine.State s)
		{
		}

		/// <summary>
		/// Stops the local player and blocks input while results show; StateExit_Complete hides the
		/// reward window and enables input again.
		/// </summary>
		private void StateEnter_Complete(Machine.State s)
		{
            global::Actor kLocalPlayer = Game.GetInstance().GetLocalPlayer();
            kLocalPlayer.Stop();

			Game.GetInstance().EnableInput( false );
		}
		

		private void StateUpdate_Complete(Machine.State s)
		{
		}

		private void StateExit_Complete(Machine.State s)
		{
			UIBaseWindow kWindow = UIManager.GetInstance().GetWindow( "UIArenaRewardWindow" );
			if( kWindow != null ) {
				kWindow.Hide();
			}

			Game.GetInstance().EnableInput( true );
		}

		/// <summary>
		/// Wraps the payload in a ByteArray and dispatches by opcode; other opcodes are ignored.
		/// </summary>
		private void HandleServerData(ushort protocol, byte[] data)
		{
			Net.ByteArray kData = new Net.ByteArray(data);
			
			switch ((OPCODE_SC) protocol)
			{
            case OPCODE_SC.ENTER_PVD_GAME_START:
                {
                    Game.GetInstance().Log(">>>kMSGIDX_REP_PVD_GAME_START");
                    // The PVD start payload is decoded with the PVE game-start message type.
                    RepPVEGameStart rep = new RepPVEGameStart();
                    rep.FromBin(kData);
                    OnGameStart(rep);
                    break;
                }
			case OPCODE_SC.ENTER_PVD_GAME_SCENE_LOADED:
				{
					Game.GetInstance().Log(">>>kMSGIDX_REP_PVD_GAME_SCENE_LOADED");
					// Server confirmation of the ready request; moves LoadRes to InPlay.
					mMachine.React((uint)Machine.Event.InPlay);

					UIInstanceWindow kWindow = (UIInstanceWindow)UIManager.GetInstance().GetWindow("UIInstanceWindow");
					if( kWindow != null) {
						kWindow.Go();//进入游戏了,就可以启动副本时长计时了
                    }
				}
				break;
			case OPCODE_SC.ENTER_GAME_END:
				{
					Game.GetInstance().Log(">>>kMSGIDX_REP_GAME_END");
					
					RepGameEnd rep = new RepGameEnd();
					rep.FromBin(kData);
                    {   //GameEnd的排名信息到个人信息单例中
                        DBActor kDBAct = DBActor.GetInstance();
                        // LastInstanceID 0 marks the result as not coming from a stage instance.
                        kDBAct.LastBattleResult = rep;
                        kDBAct.LastInstanceID = 0;  //0表示不是副本 是荒野 世界boss 等位置活动，而不是管卡副本
                    }

                    //PVD结束,关闭战斗界面
                    UIInstanceWindow kWindow = null;
                    kWindow = (UIInstanceWindow)UIManager.GetInstance().GetWindow("UIInstanceWindow");
                    if (kWindow != null)
                    {
                        kWindow.Hide();
                    }

					// Decides which group plays the victory animation from the result byte.
					ShowEveryBoddyVictory( rep.result );

					UIArenaRewardWindow kRewardWin = (UIArenaRewardWindow)UIManager.GetInstance().GetWindow("UIArenaRewardWindow");
					if (kRewardWin == null)	{
						kRewardWin = (UIArenaRewardWindow)UIManager.GetInstance().CreateWindow("UIArenaRewardWindow");
					}

					if (kRewardWin != null)	{
						kRewardWin.SetBattleResult(rep);
						kRewardWin.Show();
					}
					
					// Matches only the transition added from InPlay to Complete.
					mMachine.React((uint)InstanceState.Complete);
					
				}
				break;
			default:
				break;
			}	
		}

		//接收游戏开始，游戏一方是开始倒计时，副本胜利一方加载结算场景
		protected virtual void OnGameStart(RepPVEGameStart msg)
		{
			// Throws when the message or its players are missing or the count is zero.
			if (msg == null || msg.players == null || msg.player_count == 0)
			{
				throw new Exception("PVD的GameStart没有玩家信息");
			}

			// 玩家系统类型ID
			Game.GetInstance().LocalPlayerID.type = (byte)OBJ_TYPE.OBJ_TYPE_PLAYER;
			Game.GetInstance().GetLocalPlayer().mUintID.type = (byte) OBJ_TYPE.OBJ_TYPE_PLAYER;

			//服务器设为nouse，但客户端用到了接收数据后做修正
            int i = 0;
            foreach (PlayerAttr attr in msg.players)
			{
                if (attr.creater_idx != 0)
                {
                    attr.UID.obj_idx = attr.creater_idx;
                    msg.players[i].UID.obj_idx = attr.creater_idx;
                }
                i++;
            }

			// Cleared before loading starts; OnAllEffectLoaded sets it when all players' skill
			// effects are in.
			mbIsPlayerInfoReady = false;
			
			PlayingInstanceState.LoadPlayerSkillEffects(msg.players, OnAllEffectLoaded, null);
		}

		public void OnAllEffectLoaded( string strName, System.Object kArgs )
		{
			mbIsPlayerInfoReady = true;
		}

		//身体在一起的角色都显示胜利或者失败动作，每个action是否播放胜利或者失败，消息已经发过来了
		protected void ShowEveryBoddyVictory( byte btWin )
		{
			// A nonzero btWin keeps the local player's group; 0 flips the low bit with ~g & 1, so
			// group 0 gives 1 and group 1 gives 0.
			LocalPlayer kPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
			if( kPlayer != null ) {
				Main mainIF = Game.GetInstance().MainInterface;
				global::Actor.EActorGroup tmpEGi = kPlayer.Group;
				if( btWin == 0 ) {
					tmpEGi = (global::Actor.EActorGroup)(~(int)tmpEGi & 1);
				}
				// Only actors in playerList are checked, and null slots are skipped.
				foreach( global::Actor act in playerList ) {
					if( act != null && act.Group == tmpEGi ) {
						act.ShowVictory();
					}
				}
			}
		}

		/// <summary>
		/// Shows the ready display and replaces any running timer with one that calls
		/// OnReadyTimeUpdate.
		/// </summary>
		private void ReadyCountdown()
		{
			UIInstanceWindow window = (UIInstanceWindow)UIManager.GetInstance().GetWindow("UIInstanceWindow");

			if (window != null)
			{
				window.Ready();
			}

			if( mReadyDelayTime != null ) {
				mReadyDelayTime.Destroy();
				mReadyDelayTime = null;
			}

			mReadyDelayTime = new Timer( 2500, false, 1000.0f, new Timer.DetalCallback( OnReadyTimeUpdate ) );
		}

		public void OnReadyTimeUpdate( float remainTime )
		{
			// Positive remaining time is ignored; at zero or below it sends the scene-loaded
			// request that leads to InPlay.
			if( remainTime > 0 ) {
				return;
			}

			ReqPVEGameSceneLoaded msg = new ReqPVEGameSceneLoaded();
			Net.NetClient.GetInstance().SendData( msg.ToBin() );
			Game.GetInstance().Log("<<<ReqPVDGameSceneLoaded");
		}

        /// <summary>
        /// Removes the robot from the status UI, releases its effects, destroys it and clears slot
        /// 1, then sets the flag that Update turns into the exit event.
        /// </summary>
        protected void OnExitInstance(CEventBaseArgs data)
        {
            UIPlayerStatusManager kStatus = Game.GetInstance().MainInterface.ActorStatus;

            if (playerList != null && playerList[1] != null) //只有机器人
            {
                global::Actor kRobot = playerList[1];
                kStatus.Del(kRobot);

                global::Main kMain = Game.GetInstance().MainInterface;
                if (kMain != null)
                {
                    ReleaseRobotEffects(kRobot);
                }

                Game.GetInstance().MainInterface.DestroyActor(kRobot.UID);
                playerList[1] = null;
            }

            kStatus.UnInit();

            mExitInstance = true;
        }

        public void OnPlayerDead(CEventBaseArgs arg)
        {
            CEventObjectArgs kArgs = (CEventObjectArgs)arg;
            UnitID kUID = kArgs.UID;
            //玩家死亡 不用备份不用回原来的地图
        }

        /// <summary>
        /// Finds the robot's player entry and applies its armour and weapon indices.
        /// </summary>
        private void OnRobotLoaded()
        {
            global::Actor kRobot = playerList[1];
            if (kRobot != null && mPlayersData != null)
            {
				for( int index=0; index < mPlayersData.GetLength(0); ++index) {
					if( kRobot.UID.obj_idx == mPlayersData[index].UID.obj_idx )	{
						uint lLoricaeIdx = mPlayersData[index].loricae_idx;
						uint lWeaponIdx = mPlayersData[index].weapon_idx;

						// The robot stays hidden while a nonzero model or weapon switch is
						// pending; the handlers below show it again.
						if (lLoricaeIdx != 0 || lWeaponIdx != 0)
						{
							kRobot.Visible = false;
						}

						if (lLoricaeIdx != 0)
						{
							kRobot.SubscribeActorEvent(global::Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
						}
						if (lWeaponIdx != 0)
						{
							kRobot.SubscribeActorEvent(global::Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
						}

						// With neither index set, the avatar controller is initialised directly
						// instead.
						if (lLoricaeIdx == 0 && lWeaponIdx == 0)
						{
							kRobot.AvatarCtrl.Init();
						}

						// Both switches run for every match, even with index 0.
						kRobot.AvatarCtrl.SwitchModel(lLoricaeIdx);
						kRobot.AvatarCtrl.SwitchWeapon(lWeaponIdx);
					}
				}
            }
        }

        /// <summary>
        /// One-shot handler: shows the actor if it still has a gameObject and unsubscribes; with
        /// both indices set, whichever switch finishes first makes the robot visible.
        /// </summary>
        private void OnActorModelLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs actorArg = kArgs as CEventActorArgs;

            global::Actor kActor = actorArg.Act;

            if (kActor != null)
            {
                if (kActor.gameObject != null)
                {
                    kActor.Visible = true;
                }

                kActor.UnsubscribeActorEvent(global::Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
        }

        /// <summary>
        /// Weapon counterpart of OnActorModelLoaded, with the same one-shot unsubscribe.
        /// </summary>
        private void OnActorWeaponLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs actorArg = kArgs as CEventActorArgs;

            global::Actor kActor = actorArg.Act;

            if (kActor != null)
            {
                if (kActor.gameObject != null)
                {
                    kActor.Visible = true;
                }

                kActor.UnsubscribeActorEvent(global::Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
        }
	}
}
