/*
 * Runs one networked match scene as a child state machine with four steps: wait for the level to
 * load, wait for player resources and skill effects, play, and show the result. Server messages
 * reach HandleServerData, which Enter subscribes and Exit removes. The game-start and
 * scene-unit-list messages fill mPlayersData, rebuild remote players as robots and start loading
 * skill effects, and the load callback sets mPlayerInfoReady. StateUpdate_LoadRes polls that flag
 * and the actors' load state, then either starts a ready countdown that sends the scene-loaded
 * request or, after a unit-list entry, reacts at once. The game-end message stores the result,
 * shows the reward window and moves the machine to Complete, while the main-AI and
 * controller-change messages decide which machine runs the robots' AI.
 */
using UnityEngine;
using Quabeto;
using System.Collections.Generic;
using Net;
using fsm;
using zenvodor.app.unit;
using ly.ui;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly
{
    /// <summary>
    /// The fields at the end of the class carry state between the network handlers, which run when
    /// a message arrives, and the child-state update functions, which poll that state each frame.
    /// </summary>
    public class PlayingGVGState : Machine.State
    {
        #region Init

        /// <summary>
        /// Both constructors build the same child states. The second one nests this state under an
        /// owner state.
        /// </summary>
        public PlayingGVGState( uint id, Machine machine )
            : base( id, machine )
        {
            Init( );
        }
        public PlayingGVGState( uint id, Machine machine, Machine.State owner )
            : base( id, machine, owner )
        {
            Init( );
        }

        /// <summary>
        /// Builds the child chain Init -(PE_LevelLoaded)-&gt; LoadRes -(PE_ResLoaded)-&gt; InPlay
        /// -(eComplete)-&gt; Complete. PE_Abort from LoadRes, InPlay or Complete returns to Init.
        /// </summary>
        private void Init()
        {
            // Child state ids come from PlayingState, while most transition keys come from
            // PStateEvent. The InPlay-to-Complete transition is the exception and is keyed by the
            // PlayingState.eComplete id.
            Machine.State stateInit = new Machine.State( (uint)PlayingState.eInit, mMachine, this );
            Machine.State stateLoadRes = new Machine.State( (uint)PlayingState.eLoadRes, mMachine, this );
            Machine.State stateInPlay = new Machine.State( (uint)PlayingState.eInPlaying, mMachine, this );
            Machine.State stateComplete = new Machine.State( (uint)PlayingState.eComplete, mMachine, this );

            stateInit.SetEnterFunction( StateEnter_Loadlevel );
            stateInit.SetUpdateFunction( StateUpdate_Loadlevel );

            stateLoadRes.SetEnterFunction( StateEnter_LoadRes );
            stateLoadRes.SetUpdateFunction( StateUpdate_LoadRes );
            stateLoadRes.SetExitFunction( StateExit_LoadRes );

            stateInPlay.SetEnterFunction( StateEnter_InPlay );
            stateInPlay.SetUpdateFunction( StateUpdate_InPlay );
            stateInPlay.SetExitFunction( StateExit_InPlay );

            stateComplete.SetEnterFunction( StateEnter_Complete );
            stateComplete.SetUpdateFunction( StateUpdate_Complete );
            stateComplete.SetExitFunction( StateExit_Complete );

            stateInit.AddTransition( (uint)PStateEvent.PE_LevelLoaded, stateLoadRes );
            stateLoadRes.AddTransition( (uint)PStateEvent.PE_ResLoaded, stateInPlay );
            stateLoadRes.AddTransition( (uint)PStateEvent.PE_Abort, stateInit );
            // HandleServerData reacts with this same eComplete id when the game ends, so the
            // game-end message is what leaves InPlay.
            stateInPlay.AddTransition( (uint)PlayingState.eComplete, stateComplete );
            stateInPlay.AddTransition( (uint)PStateEvent.PE_Abort, stateInit );
            stateComplete.AddTransition( (uint)PStateEvent.PE_Abort, stateInit );

            // Enter uses this reference to send the machine back to Init on every later entry.
            this.mInitChildState = stateInit;
            SetChild( stateInit );

            InitVar();
        }

        /// <summary>
        /// Resets the per-match flags. mResInited is reset in StateEnter_LoadRes instead, and the
        /// air walls are kept until LoadRes replaces them.
        /// </summary>
        private void InitVar()
        {
            mPlayerInfoReady = false;
            mPlayersData = null;
            mIsMainMachine = false;
            mIsCenterEnter = false;
            mReadyDelayTime = null;
            mfSendLoadedTime = 0;
        }

        /// <summary>
        /// Called from Exit. It destroys the countdown timer and clears every effect and effect
        /// emitter in EffectManager. mPlayerInfoReady and mfSendLoadedTime are left alone here;
        /// InitVar clears them on the next Enter.
        /// </summary>
        protected virtual void ReleaseVar()
        {
            mPlayersData = null;
            if( null != mReadyDelayTime )
            {
                mReadyDelayTime.Destroy();
                mReadyDelayTime = null;
            }
            mIsMainMachine = false;
            mIsCenterEnter = false;
            EffectManager.GetInstance().ClearAllEffect();
            EffectManager.GetInstance().ClearAllEffectEmitter();
        }

        #endregion

        #region State Handler

        /// <summary>
        /// Refreshes the game's unit cache after the base update, but only while the main interface
        /// has a camera control.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if( Game.GetInstance().MainInterface.GetCameraControl() != null )
            {
                Game.GetInstance().UpdateUnitCache( false );
            }
        }

        /// <summary>
        /// Points the child back at Init before base.Enter, so a repeated entry does not resume at
        /// the step where the last match stopped.
        /// </summary>
        public override void Enter( )
        {
            if( mInitChildState != null )
            {
                SetChild( mInitChildState );
            }
            else
            {
                Debug.LogError( "PlayingGVGState's child state is null." );
            }
            base.Enter( );
            // Clears the per-match flags after the base entry and before any server message can
            // arrive through the subscriptions below.
            this.InitVar();

            // The loading background stays up until OnAllOptionEffectLoaded hides it.
            UIManager.GetInstance().UIMain.ShowLoadingBK( true );
            // One handler serves all six server messages and switches on the protocol id. Each
            // subscription here has a matching unsubscription in Exit.
            Game.GetInstance().SubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GVG_GAME_START, HandleServerData );
            Game.GetInstance().SubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST, HandleServerData );
            Game.GetInstance().SubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE, HandleServerData );
            Game.GetInstance().SubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GVG_GAME_SCENE_LOADED, HandleServerData );
            Game.GetInstance().SubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI, HandleServerData );
            Game.GetInstance().SubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GAME_END, HandleServerData );
            ClientEventMgr.GetInstance().SubscribeClientEvent( ClientEvent.CE_LEAVEAOI, OnLeaveAOI );
        }

        /// <summary>
        /// Unsubscribes the same handlers that Enter added, so messages arriving after the match
        /// cannot touch released fields.
        /// </summary>
        public override void Exit( )
        {
            base.Exit();
            this.ReleaseVar();

            ClientEventMgr.GetInstance().UnsubscribeClientEvent( ClientEvent.CE_LEAVEAOI, OnLeaveAOI );
            Game.GetInstance().UnsubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GVG_GAME_START, HandleServerData );
            Game.GetInstance().UnsubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST, HandleServerData );
            Game.GetInstance().UnsubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE, HandleServerData );
            Game.GetInstance().UnsubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GVG_GAME_SCENE_LOADED, HandleServerData );
            Game.GetInstance().UnsubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI, HandleServerData );
            Game.GetInstance().UnsubscribeNetNotify( (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GAME_END, HandleServerData );   

            // Uses the input reference count to balance the EnableInput calls. A positive count N
            // calls EnableInput(true) N times; a negative count, for example -2, calls
            // EnableInput(false) twice; zero calls nothing.
            int nInput = Game.GetInstance().GetInputRef( );
            for( int i = 0 ; i < nInput ; ++i )
            {
                Game.GetInstance().EnableInput( true );
            }
            for( ; nInput < 0 ; ++nInput )
            {
                Game.GetInstance().EnableInput( false );
            }
        }
        #endregion

        #region State Loadlevel
        /// <summary>
        /// Finishes any instance window still open from an earlier round before the level starts
        /// loading.
        /// </summary>
        private void StateEnter_Loadlevel( Machine.State s )
        {
            UIInstanceWindow win = (UIInstanceWindow)UIManager.GetInstance().GetWindow( "UIInstanceWindow" );
            if( null != win )
            {
                win.Finish();
            }
        }

        private void StateUpdate_Loadlevel( Machine.State s )
        {
            // There is nothing to poll until the game has started an async level load.
            if( Game.GetInstance().GetLoadAsyncOp() == null )
                return;
            if( Game.GetInstance().GetLoadAsyncOp().isDone == true )
            {
                // Moves the child to LoadRes first. The same update then sends the
                // resources-loaded notice and switches the UI.
                mMachine.React( (uint)PStateEvent.PE_LevelLoaded );

                // Only a net game mode sends the notice; a game without the GM_Net bit skips
                // straight to the UI switch.
                if( ( Game.GetInstance().GameMode & Game.EGameMode.GM_Net ) == Game.EGameMode.GM_Net )
                {
                    // The message is the message id followed by two zero values.
                    ByteArray ba = new ByteArray();
                    ba.Put( (ushort)MsgIDClient2CenterServer.kMSGIDX_SCENE_RES_LOADED );
                    ba.Put( 0 );
                    ba.Put( 0 );
                    NetClient.GetInstance().SendData( ba.GetData() );
                    Game.GetInstance().Log( "<<<kMSGIDX_SCENE_RES_LOADED" );
                }

                UIManager.GetInstance().SwitchUI( "UIInstanceWindow" );
            }
        }
        #endregion

        #region State LoadRes
        /// <summary>
        /// Disables input for the whole loading step; StateExit_LoadRes enables it again. The
        /// method also places two collision planes on the AirWall layer at the instance's
        /// horizontal edges.
        /// </summary>
        private void StateEnter_LoadRes( Machine.State s )
        {
            mResInited = false;
            Game.GetInstance().EnableInput( false );

            // 增加空气墙
            Rect instanceRange = Game.GetInstance().CurInstanceRange;
            // The walls use the x extent of CurInstanceRange. The plane named left sits at xMax
            // rotated 90 degrees about Z, and the plane named right sits at xMin rotated 270
            // degrees.
            float CommonRight = instanceRange.xMax;
            float CommonLeft = instanceRange.xMin;

            Vector3 pos4 = new Vector3( CommonRight, 4, 1 ); ;
            Vector3 pos5 = new Vector3( CommonLeft, 4, 1 );

            Quaternion quat4 = Quaternion.Euler( 0, 0, 90 );
            Quaternion quat5 = Quaternion.Euler( 0, 0, 270 );


            //删除墙
            if( mLeftPlane != null )
            {
                // Planes from an earlier pass, for example after PE_Abort returns to Init and
                // LoadRes runs again, are destroyed first so that walls do not pile up.
                Main.DestroyObjImmediate( mLeftPlane );
            }
            if( mRightPlane != null )
            {
                Main.DestroyObjImmediate( mRightPlane );
            }

            mLeftPlane = Game.GetInstance().MainInterface.CreateObject( "CollidePlane", pos4, quat4 );

            mLeftPlane.layer = LayerMask.NameToLayer( "AirWall" );
            mRightPlane = Game.GetInstance().MainInterface.CreateObject( "CollidePlane", pos5, quat5 );
            mRightPlane.layer = LayerMask.NameToLayer( "AirWall" );
        }

        /// <summary>
        /// Polled each frame. It finishes the loading step only after all checks below pass, then
        /// sets mResInited so the finishing work runs once per entry.
        /// </summary>
        private void StateUpdate_LoadRes( Machine.State s )
        {
            if( mResInited == true )
                return;

            // This flag goes true only when OnSkillEffectLoaded fires, which needs a game-start or
            // unit-list message and its skill effect load to finish first.
            if( mPlayerInfoReady == false )
            {
                return;
            }

            Main main = Game.GetInstance().MainInterface;
            LocalPlayer me = Game.GetInstance().GetLocalPlayer() as LocalPlayer;

            // Both the local player's own resources and every actor effect must be loaded before
            // the other actors are checked.
            if( ( false == me.IsResLoaded ) || ( false == Game.GetInstance().IsAllActorEffectLoaded() ) )
            {
                return;
            }

            if( main != null )
            {
                // Actors in the local player's group are not checked; one unloaded actor from any
                // other group keeps the step waiting.
                foreach( Actor actor in main.ActorSet.Values )
                {
                    if( ( actor.Group != me.Group ) && ( actor.IsResLoaded == false ) )
                    {
                        return;
                    }
                }
            }

            // Called directly with null arguments once every condition holds, not as a loader
            // callback.
            OnAllOptionEffectLoaded( null, null );
            mResInited = true;
        }

        /// <summary>
        /// Ends the loading screen, places the players and then advances the match. It also raises
        /// the low-signal mark when the loaded request was sent a while ago.
        /// </summary>
        private void OnAllOptionEffectLoaded( string strLastFile, object kArgs )
        {
            UIMain win = UIManager.GetInstance().UIMain;
            if( win != null )
                win.ShowLoadingBK( false );

            UIManager.GetInstance().SwitchUI( "UIInstanceWindow" );

            DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
            uint instanceTypeId = Game.GetInstance().CurSceneTypeID;
            // With arena config for the current scene type, players are placed from its position
            // and direction data using mPlayersData.
            DBInstance.ArenaInstance arenaData = dbInstance.GetArenaInstance( instanceTypeId );
            if( arenaData != null )
            {
                UIPlayerStatusManager unitStatus = Game.GetInstance().MainInterface.ActorStatus;

                Game.GetInstance().MainInterface.SetPlayerByConfig( arenaData.mPos, arenaData.mDir, mPlayersData, true );
            }

            // A match entered through the unit-list message reacts with eInPlaying straight away.
            // Otherwise the ready countdown runs and sends the scene-loaded request.
            if( false == mIsCenterEnter )
            {
                ReadyCountdown();
            }
            else
            {
                mMachine.React( (uint)PlayingState.eInPlaying );
            }

            // A zero mfSendLoadedTime means no request has been sent yet. Example: the request was
            // sent at time 10.0 and this runs at 15.0, so the gap is 5.0, which is above 4.5, and
            // the instance window shows low signal.
            if( 0 < mfSendLoadedTime
                && 4.5f < Mathf.Abs( Time.time - mfSendLoadedTime ) )
            {
                UIInstanceWindow InsWin = (UIInstanceWindow)UIManager.GetInstance().GetWindow( "UIInstanceWindow" );
                if( null != InsWin )
                {
                    InsWin.SetLowSignle( true );
                }
            }
        }

        /// <summary>
        /// Gives back the input that StateEnter_LoadRes disabled.
        /// </summary>
        private void StateExit_LoadRes( Machine.State s )
        {
            Game.GetInstance().EnableInput( true );
            // Destroying the countdown here means that leaving LoadRes before the timer ends sends
            // no scene-loaded request.
            if( mReadyDelayTime != null )
            {
                mReadyDelayTime.Destroy();
                mReadyDelayTime = null;
            }
        }
        #endregion

        #region State InPlaying- -
        /// <summary>
        /// InPlay does no work of its own. It is left through the game-end message (eComplete) or
        /// PE_Abort.
        /// </summary>
        private void StateEnter_InPlay( Machine.State s )
        {
        }

        private void StateUpdate_InPlay( Machine.State s )
        {
        }

        private void StateExit_InPlay( Machine.State s )
        {
        }
        #endregion

        #region State Complete- -
        /// <summary>
        /// Stops the local player and locks input while the result is shown.
        /// </summary>
        private void StateEnter_Complete( Machine.State s )
        {
            Actor me = Game.GetInstance().GetLocalPlayer();
            me.Stop();
            Game.GetInstance().EnableInput( false );
        }

        private void StateUpdate_Complete( Machine.State s )
        {
        }

        /// <summary>
        /// Hides the reward window that the game-end handler opened and gives input back.
        /// </summary>
        private void StateExit_Complete( Machine.State s )
        {
            UIBaseWindow win = UIManager.GetInstance().GetWindow( "UIArenaRewardWindow" );
            if( null != win )
            {
                win.Hide();
            }

            Game.GetInstance().EnableInput( true );
        }
        #endregion

        #region ServerCommandHandle        
        /// <summary>
        /// Handles the scene-unit-list message. It marks the entry as center-entered so LoadRes
        /// skips the countdown, rebuilds the player table from the list and starts loading skill
        /// effects.
        /// </summary>
        private void OnSceneUnitInfoList( RepNotifySceneUnitInfoListBase msg )
        {
            mIsCenterEnter = true;

            // The table is replaced here, before the null checks below. An early return therefore
            // leaves it empty rather than holding the previous match's data.
            mPlayersData = new Dictionary<UnitID, PlayerAttr>();

            // The local player's id type is set to Role in the game, on its own actor, and on any
            // PlayerSet or ActorSet entry with the same obj_idx.
            Game.GetInstance().LocalPlayerID.type = (byte)PlayerType.Role;
            Game.GetInstance().GetLocalPlayer().mUintID.type = (byte)PlayerType.Role;

            foreach( Actor player in Game.GetInstance().MainInterface.PlayerSet.Values )
            {
                if( player.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx )
                {
                    player.mUintID.type = (byte)PlayerType.Role;
                }
            }

            foreach( Actor actor in Game.GetInstance().MainInterface.ActorSet.Values )
            {
                if( actor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx )
                {
                    actor.mUintID.type = (byte)PlayerType.Role;
                }
            }

            // index advances with the foreach, so msg.players[index] is always the current attr.
            int index = 0;
            foreach( PlayerAttr attr in msg.players )
            {
                Game.GetInstance().Log( ">>>kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST" + attr.UID.type.ToString() + attr.UID.obj_idx.ToString() );

                if( attr.UID.type == (byte)PlayerType.Role && attr.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx )
                {
                    // Builds a key with the remote player's obj_idx and serial_idx but the Local
                    // type, to find locally created copies of that player.
                    UnitID uid = new UnitID();
                    uid.obj_idx = attr.UID.obj_idx;
                    uid.serial_idx = msg.players[ index ].UID.serial_idx;
                    uid.type = (byte)PlayerType.Local;

                    Actor prePlayer = null;
                    if( Game.GetInstance().MainInterface.PlayerSet.TryGetValue( uid, out prePlayer ) == true )
                    {
                        // Such a copy is destroyed in PlayerSet and again in ActorSet. If the key
                        // is in both sets, DestroyActor runs twice with it.
                        Game.GetInstance().MainInterface.DestroyActor( uid );
                    }

                    Actor preRobot = null;
                    if( Game.GetInstance().MainInterface.ActorSet.TryGetValue( uid, out preRobot ) == true )
                    {
                        Game.GetInstance().MainInterface.DestroyActor( uid );
                    }
                }

                index++;
            }

            // These checks come after the loops above, which already used the game and its main
            // interface.
            Game instance = Game.GetInstance();
            if( null == instance )
            {
                return;
            }

            Main main = instance.MainInterface;
            if( main == null )
                return;

            DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
            uint instanceTypeId = instance.CurSceneTypeID;
            DBInstance.ArenaInstance arenaData = dbInstance.GetArenaInstance( instanceTypeId );

            // initialize the player data
            if( null != arenaData )
            {
                // init unit status
                UIPlayerStatusManager unitStatus = Game.GetInstance().MainInterface.ActorStatus;
                // The status list is re-initialised here, and then only remote Role players are
                // added. The local player and non-Role units are not added in this method.
                unitStatus.Init();

                foreach( PlayerAttr player in msg.players )
                {
                    // add the remote player
                    if( player.UID.type == (byte)PlayerType.Role && player.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx )
                    {
                        // An existing robot for the UID is reused; otherwise one is built from the
                        // player attributes and arena config.
                        Robot robot = instance.MainInterface.GetPlayerOrRobot( player.UID ) as Robot;
                        if( null == robot )
                        {
                            robot = PlayingInstanceState.InitRobotByPlayerAttr( player, arenaData );
                        }

                        // This path uses the game-wide IsMainMachine. The main machine runs the
                        // robot with local AI; every other client treats it as remote with AI off.
                        if( instance.IsMainMachine )
                        {
                            robot.SwitchType( Robot.RobotType.RT_GVELocal );
                            robot.ActiveAI( true );
                        }
                        else
                        {
                            robot.SwitchType( Robot.RobotType.RT_Remote );
                            robot.ActiveAI( false );
                        }
                        unitStatus.Add( robot );
                    }
                }
            }

            // Dictionary.Add throws ArgumentException if the list holds the same UID twice. Every
            // listed player, local included, gets its camp set.
            for( int i = 0 ; i < msg.players.Length ; ++i )
            {
                mPlayersData.Add( msg.players[ i ].UID, msg.players[ i ] );
                Game.GetInstance().MainInterface.SetPlayerCamp( msg.players[ i ].UID, msg.players[ i ].Camp );
            }
            // Stays false until the skill effect load below reports back through
            // OnSkillEffectLoaded.
            mPlayerInfoReady = false;

            PlayingInstanceState.LoadPlayerSkillEffects( msg.players, OnSkillEffectLoaded, null );
        }
        /// <summary>
        /// Reassigns control of a robot when its controller changes, but only on the main machine.
        /// </summary>
        private void OnGameSceneSystemChange( RepNotifySystemControlerChange rep )
        {
            // A change about the local player's own unit is ignored.
            if( rep.unit_idx.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx )
            {
                return;
            }
            Game.GetInstance().Log( ">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE" + rep.unit_idx.type.ToString() + rep.unit_idx.obj_idx.ToString() );

            Game instance = Game.GetInstance();
            {
                // Only units that resolve to a Robot are switched.
                Robot robot = instance.MainInterface.GetPlayerOrRobot( rep.unit_idx ) as Robot;
                if( robot != null )
                {
                    if( instance.IsMainMachine )
                    {
                        Game.GetInstance().Log( ">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE" + rep.controler_idx.ToString() );
                        Game.GetInstance().Log( ">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE" + rep.is_controler_online.ToString() );

                        // robot's owner exist
                        if( rep.controler_idx != 0 )
                        {
                            // On the main machine, an online controller makes the robot remote
                            // with AI off. An offline controller makes it local with AI on, and no
                            // controller (zero) makes it remote.
                            if( 0 != rep.is_controler_online )
                            {
                                robot.SwitchType( Robot.RobotType.RT_Remote );
                                robot.ActiveAI( false );
                            }
                            else
                            {
                                robot.SwitchType( Robot.RobotType.RT_GVELocal );
                                robot.ActiveAI( true );
                            }
                        }
                        //robot don't have owner
                        else if( rep.controler_idx == 0 )
                        {
                            robot.SwitchType( Robot.RobotType.RT_Remote );
                            robot.ActiveAI( false );
                        }
                    }
                }

                {
                    // The global AI switch is turned on whenever the message is not about the
                    // local unit, whether or not a robot was found.
                    AI.SAllEnable = true;
                }
            }
        }

        /// <summary>
        /// Wraps the payload in a ByteArray and parses it by protocol id. Protocol ids not listed
        /// in the switch are ignored.
        /// </summary>
        private void HandleServerData( ushort protocol, byte[] data )
        {
            ByteArray ba = new ByteArray( data );

            switch( protocol )
            {
                case (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GVG_GAME_START:
                    {
                        Game.GetInstance().Log( ">>>kMSGIDX_REP_GVG_GAME_START" );
                        // The GVG game-start payload is read with the RepPVEGameStart layout.
                        RepPVEGameStart rep = new RepPVEGameStart();
                        rep.FromBin( ba );
                        OnGameStart( rep );
                    }
                    break;
                case (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST:
                    {
                        var rep = new RepNotifySceneUnitInfoListBase();
                        rep.FromBin( ba );
                        OnSceneUnitInfoList( rep );
                        Game.GetInstance().Log( ">>>kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST" );
                    }
                    break;
                case (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI:
                    {
                        var rep = new RepPVEGameSceneMainAI();
                        rep.FromBin( ba );
                        OnGameSceneMainAI( rep );
                    }
                    break;
                case (ushort)MsgIDCenterServer2Client.kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE:
                    {
                        var rep = new RepNotifySystemControlerChange();
                        rep.FromBin( ba );
                        OnGameSceneSystemChange( rep );
                        Game.GetInstance().Log( ">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE" );
                    }
                    break;

                case (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GVG_GAME_SCENE_LOADED:
                    {
                        // The payload of this message is not read; its arrival alone starts the
                        // match.
                        OnInstanceStart();
                    }
                    break;
                case (ushort)MsgIDCenterServer2Client.kMSGIDX_REP_GAME_END:
                    {
                        Game.GetInstance().Log( ">>>kMSGIDX_REP_GAME_END" );
                        // Stores the result for later screens and resets LastInstanceID to zero
                        // before showing victory effects.
                        RepGameEnd rep = new RepGameEnd();
                        rep.FromBin( ba );
                        DBActor actorDB = DBActor.GetInstance();
                        actorDB.LastBattleResult = rep;
                        actorDB.LastInstanceID = 0;

                        PlayingInstanceState.ShowEveryBoddyVictory( rep.result );

                        UIArenaRewardWindow win = (UIArenaRewardWindow)UIManager.GetInstance().GetWindow( "UIArenaRewardWindow" );
                        if( win == null )
                        {
                            // The reward window is created if it does not exist yet. If creation
                            // returns null, the result is not shown, but the machine still moves
                            // on.
                            win = (UIArenaRewardWindow)UIManager.GetInstance().CreateWindow( "UIArenaRewardWindow" );
                        }

                        if( win != null )
                        {
                            win.SetBattleResult( rep );
                            win.Show();
                        }

                        mMachine.React( (uint)PlayingState.eComplete );
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs when the server confirms the scene is loaded. It reacts with eInPlaying, tells the
        /// instance window to start, and clears the low-signal mark that OnAllOptionEffectLoaded
        /// may have set.
        /// </summary>
        protected virtual void OnInstanceStart()
        {
            Game.GetInstance().Log( ">>>kMSGIDX_REP_GVG_GAME_SCENE_LOADED" );

            mMachine.React( (uint)PlayingState.eInPlaying );

            UIInstanceWindow win = (UIInstanceWindow)UIManager.GetInstance().GetWindow( "UIInstanceWindow" );
            if( null != win )
            {
                win.Go();
            }

            UIInstanceWindow InsWin = (UIInstanceWindow)UIManager.GetInstance().GetWindow( "UIInstanceWindow" );
            if( null != InsWin )
            {
                InsWin.SetLowSignle( false );
            }
        }

        /// <summary>
        /// Does the same rebuild as OnSceneUnitInfoList but leaves mIsCenterEnter false, so LoadRes
        /// will run the ready countdown.
        /// </summary>
        protected virtual void OnGameStart( RepPVEGameStart msg )
        {
            Game instance = Game.GetInstance();
            if( null == instance )
            {
                return;
            }
            Main main = instance.MainInterface;
            if( main == null )
                return;

            Game.GetInstance().LocalPlayerID.type = (byte)PlayerType.Role;
            Game.GetInstance().GetLocalPlayer().mUintID.type = (byte)PlayerType.Role;

            foreach( Actor player in Game.GetInstance().MainInterface.PlayerSet.Values )
            {
                if( player.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx )
                {
                    player.mUintID.type = (byte)PlayerType.Role;
                }
            }

            foreach( Actor actor in Game.GetInstance().MainInterface.ActorSet.Values )
            {
                if( actor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx )
                {
                    actor.mUintID.type = (byte)PlayerType.Role;
                }
            }

            // Same duplicate removal as the unit-list handler. A remote Role player's Local-typed
            // copy is destroyed.
            int index = 0;
            foreach( PlayerAttr attr in msg.players )
            {
                if( attr.UID.type == (byte)PlayerType.Role && attr.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx )
                {
                    UnitID uid = new UnitID();
                    uid.obj_idx = attr.UID.obj_idx;
                    uid.serial_idx = msg.players[ index ].UID.serial_idx;
                    uid.type = (byte)PlayerType.Local;

                    Actor prePlayer = null;
                    if( Game.GetInstance().MainInterface.PlayerSet.TryGetValue( uid, out prePlayer ) == true )
                    {
                        Game.GetInstance().MainInterface.DestroyActor( uid );
                    }

                    Actor preRobot = null;
                    if( Game.GetInstance().MainInterface.ActorSet.TryGetValue( uid, out preRobot ) == true )
                    {
                        Game.GetInstance().MainInterface.DestroyActor( uid );
                    }
                }

                index++;
            }

            DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
            uint instanceTypeId = instance.CurSceneTypeID;
            DBInstance.ArenaInstance arenaData = dbInstance.GetArenaInstance( instanceTypeId );

            // initialize the player data
            if( null != arenaData )
            {
                // init unit status
                UIPlayerStatusManager unitStatus = Game.GetInstance().MainInterface.ActorStatus;
                unitStatus.Init();

                foreach( PlayerAttr player in msg.players )
                {
                    // add the remote player
                    if( player.UID.type == (byte)PlayerType.Role && player.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx )
                    {
                        Robot robot = instance.MainInterface.GetPlayerOrRobot( player.UID ) as Robot;
                        if( null == robot )
                        {
                            robot = PlayingInstanceState.InitRobotByPlayerAttr( player, arenaData );
                        }

                        // Unlike the unit-list handler, this uses this state's own mIsMainMachine
                        // and also requires IsCreaterOnline to be zero before running local AI.
                        if( mIsMainMachine && 0 == robot.IsCreaterOnline )
                        {
                            robot.SwitchType( Robot.RobotType.RT_GVELocal );
                            robot.ActiveAI( true );
                        }
                        else
                        {
                            robot.SwitchType( Robot.RobotType.RT_Remote );
                            robot.ActiveAI( false );
                        }
                        unitStatus.Add( robot );
                    }
                }
            }

            // Here the table is created only after the null checks, so an early return keeps the
            // previous table.
            mPlayersData = new Dictionary<UnitID, PlayerAttr>();
            for( int i = 0 ; i < msg.players.Length ; ++i )
            {
                mPlayersData.Add( msg.players[ i ].UID, msg.players[ i ] );
                Game.GetInstance().MainInterface.SetPlayerCamp( msg.players[ i ].UID, msg.players[ i ].Camp );
            }
            // The skill effect callback turns this back on, and StateUpdate_LoadRes waits for it.
            mPlayerInfoReady = false;

            PlayingInstanceState.LoadPlayerSkillEffects( msg.players, OnSkillEffectLoaded, null );
        }

        /// <summary>
        /// Decides whether this client is the main machine: it is when the message names the local
        /// player's unit.
        /// </summary>
        private void OnGameSceneMainAI( RepPVEGameSceneMainAI rep )
        {
            bool bIsMainMachine;
            if( rep.unit_idx.obj_idx == Game.GetInstance().MainInterface.GetLocalPlayer().UID.obj_idx )
            {
                bIsMainMachine = true;
                Game.GetInstance().Log( ">>>kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI MainMachine" );
            }
            else
            {
                bIsMainMachine = false;
                Game.GetInstance().Log( ">>>kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI RemoteMachine" );
            }

            // The game-wide flag is always written, even when this state's own copy is unchanged.
            Game.GetInstance().IsMainMachine = bIsMainMachine;

            // Robots are switched only when the role changes. Because InitVar starts the copy at
            // false, a first message naming another unit switches nothing.
            if( mIsMainMachine != bIsMainMachine )
            {
                mIsMainMachine = bIsMainMachine;

                foreach( Actor player in Game.GetInstance().MainInterface.PlayerSet.Values )
                {
                    // Example: the message names the local player, so the flag goes from false to
                    // true. Robots in PlayerSet with IsCreaterOnline 0 then get local AI, and all
                    // others become remote.
                    if( player is Robot )
                    {
                        Robot robot = player as Robot;
                        if( mIsMainMachine && 0 == robot.IsCreaterOnline )
                        {
                            robot.SwitchType( Robot.RobotType.RT_GVELocal );
                            robot.ActiveAI( true );
                        }
                        else
                        {
                            robot.SwitchType( Robot.RobotType.RT_Remote );
                            robot.ActiveAI( false );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the player info as ready once the skill effect load finishes, which unblocks
        /// StateUpdate_LoadRes.
        /// </summary>
        private void OnSkillEffectLoaded( string strName, object kArgs )
        {
            mPlayerInfoReady = true;
        }

        /// <summary>
        /// Shows the ready state on the instance window and starts a timer whose callback sends the
        /// scene-loaded request.
        /// </summary>
        void ReadyCountdown()
        {
            UIInstanceWindow win = (UIInstanceWindow)UIManager.GetInstance().GetWindow( "UIInstanceWindow" );
            if( null != win )
            {
                win.Ready();
            }

            // A timer left from an earlier call is destroyed first, so only one countdown can
            // drive the request.
            if( null != mReadyDelayTime )
            {
                mReadyDelayTime.Destroy();
                mReadyDelayTime = null;
            }

            // The timer is kept in mReadyDelayTime so that StateExit_LoadRes, ReleaseVar or the
            // next call can destroy it.
            mReadyDelayTime = new Timer( 2500, false, 1000f,
                OnReadyTimeUpdate );
        }

        /// <summary>
        /// Waits while any time remains. At zero or below it sends the scene-loaded request and
        /// records the send time that the low-signal check measures against.
        /// </summary>
        public void OnReadyTimeUpdate( float remainTime )
        {
            if( 0 < remainTime )
            {
                return;
            }
            else
            {
                ReqPVEGameSceneLoaded req = new ReqPVEGameSceneLoaded();
                NetClient.GetInstance().SendData( req.ToBin() );
                mfSendLoadedTime = Time.time;
                Game.GetInstance().Log( "<<<ReqGVGGameSceneLoaded" );
            }
        }

        /// <summary>
        /// Receives the CE_LEAVEAOI events subscribed in Enter; the body takes no action.
        /// </summary>
        public void OnLeaveAOI( CEventBaseArgs arg )
        {
        }
        #endregion

        #region class variables
        /// <summary>
        /// The Init child set by Init. Enter restores it so each entry starts from the level load.
        /// </summary>
        private Machine.State mInitChildState;
        /// <summary>
        /// Every player from the latest game-start or unit-list message, keyed by UID.
        /// OnAllOptionEffectLoaded uses it to place players.
        /// </summary>
        protected Dictionary<UnitID, PlayerAttr> mPlayersData;
        /// <summary>
        /// Set once the loading step has finished, so StateUpdate_LoadRes does that work only once
        /// per entry.
        /// </summary>
        private bool mResInited;
        /// <summary>
        /// True only after the skill effects for the latest player list have loaded.
        /// </summary>
        private bool mPlayerInfoReady;
        /// <summary>
        /// The countdown before the scene-loaded request. It is destroyed on LoadRes exit, in
        /// ReleaseVar, or when the countdown restarts.
        /// </summary>
        private Timer mReadyDelayTime;
        /// <summary>
        /// This state's copy of the main-machine role. It starts false each entry and changes only
        /// in OnGameSceneMainAI.
        /// </summary>
        private bool mIsMainMachine;
        /// <summary>
        /// True when the match was entered through the unit-list message; it makes LoadRes skip the
        /// countdown.
        /// </summary>
        private bool mIsCenterEnter;
        /// <summary>
        /// Time.time when the scene-loaded request was sent; zero until then.
        /// </summary>
        private float mfSendLoadedTime;

        /// <summary>
        /// Air-wall planes created in StateEnter_LoadRes and replaced on every entry to LoadRes.
        /// </summary>
        private GameObject mLeftPlane;
        private GameObject mRightPlane;
        #endregion
    }
}
