/*
 * Runs the PVD cross-mode play state. On entry it sets the initial child state, runs _enter and
 * InitVar, resets the main camera, and subscribes to three server messages and two client events.
 * Exit removes the same subscriptions. Server replies then drive the state machine forward. A
 * game-start reply records the players, starts loading their skill effects and fires PlayLoadRes
 * for the first camp-1 player. A scene-loaded reply fires InPlay and starts the instance window. A
 * game-end reply stores the result, shows the reward window and fires Complete. Enter and Exit
 * must stay paired, because every subscription made here is removed with the same delegate in
 * Exit.
 */
using UnityEngine;
using System.Diagnostics;
using Net;
using Quabeto;
using ly.ui;

namespace ly
{
    public class PlayingPVDCrossState : PlayingPVDState
    {
        public PlayingPVDCrossState(uint id, fsm.Machine machine)
            : base(id, machine)
        {
            // Both overloads call Init only after the base constructor has run, so whatever Init
            // prepares exists before the first Enter.
            Init();
        }
        public PlayingPVDCrossState(uint id, fsm.Machine machine, fsm.Machine.State owner)
            : base(id, machine, owner)
        {
            Init();
        }

        public override void Enter()
        {
            // The child state is set ahead of _enter and InitVar. When no initial child is given,
            // an error is logged and entry still goes on.
            if (mInitChildState != null)
            {
                SetChild(mInitChildState);
            }
            else
            {
                //没有指定子状态，这是错的!!
                UnityEngine.Debug.LogError("PlayingPVDState's child state is null.");
            }
            _enter();
            InitVar();

            CameraControl camera = Game.GetInstance().MainInterface.GetCameraControl();
            // Target is cleared before ResetInitTrans is called. When no camera control is
            // returned, both steps are skipped.
            if (camera != null)
            {       
                camera.Target = null;
                camera.ResetInitTrans();
            }

            // All three net messages share one handler that switches on the protocol id. Adding a
            // message means subscribing it here and unsubscribing it in Exit with the same
            // delegate.
            Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_PVD_GAME_START, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_PVD_GAME_SCENE_LOADED, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_GAME_END, HandleServerData);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PLAYERDEAD, OnPlayerDead);
        }

        public override void Update()
        {
            _update();
        }

        public override void Exit()
        {
            _exit();
            ReleaseVar();
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PLAYERDEAD, OnPlayerDead);
            Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_PVD_GAME_START, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_PVD_GAME_SCENE_LOADED, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_GAME_END, HandleServerData);
            // The input reference count is read once and answered with that many calls. For 3,
            // EnableInput(true) is called three times; for -2, EnableInput(false) is called twice;
            // for 0, neither loop runs.
            int nRef = Game.GetInstance().GetInputRef();
			for(int i = 0;i < nRef;i++)
			{
				Game.GetInstance().EnableInput(true);
			}
			for(;nRef < 0;nRef++)
			{
				Game.GetInstance().EnableInput(false);
			}
        }


        void HandleServerData(ushort protocol, byte[] data)
        {
            // The buffer is built for every message, but only the game-start and game-end cases
            // decode it; the scene-loaded case ignores the payload.
            ByteArray buffer = new ByteArray(data);
            switch (protocol)
            {
                case (ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_PVD_GAME_START:
                    {
                        Game.GetInstance().Log(">>>kMSGIDX_REP_PVD_GAME_START");
                        // The PVD start reply is decoded with the PVE game-start message type.
                        zenvodor.protocol.ss2c.RepPVEGameStart msg = new zenvodor.protocol.ss2c.RepPVEGameStart();
                        msg.FromBin(buffer);
                        // The stored local player id and the local player's unit id get the same
                        // type value, and this happens before the player list is processed.
                        Game.GetInstance().LocalPlayerID.type = 4;
                        Game.GetInstance().GetLocalPlayer().mUintID.type = 4;
                        // count follows the position of attribute in msg.players, so the list
                        // entry is written along with the loop variable. A nonzero creater_idx
                        // replaces the UID's obj_idx; zero leaves it unchanged.
                        int count = 0;
                        foreach (zenvodor.app.unit.PlayerAttr attribute in msg.players)
                        {
                            if (attribute.creater_idx != 0)
                            {
                                attribute.UID.obj_idx = attribute.creater_idx;
                                msg.players[count].UID.obj_idx = attribute.creater_idx;
                            }
                            ++count;
                        }
                        mPlayersData = msg.players;
                        // The ready flag is cleared before effect loading begins, and
                        // OnAllEffectLoaded is passed as the completion callback.
                        mbIsPlayerInfoReady = false;
                        PlayingInstanceState.LoadPlayerSkillEffects(msg.players, OnAllEffectLoaded, null);

                        // Only the first camp-1 player becomes the selected unit and triggers
                        // the load of its resources (PlayLoadRes); with no camp-1 player, no transition fires.
                        foreach (zenvodor.app.unit.PlayerAttr attribute in mPlayersData)
                        {
                            if (attribute.Camp == 1)
                            {
                                Game.UnitCacheInfo info = new Game.UnitCacheInfo();
                                info.UnitID = attribute.UID;
                                info.AOIPlayer.name = attribute.Name;
                                info.AOIPlayer.type_idx = attribute.type_idx;
                                info.AOIPlayer.weapon_idx = attribute.weapon_idx;
                                info.AOIPlayer.loricae_idx = attribute.loricae_idx;
                                info.AOIPlayer.weapon_face_level = attribute.weapon_face_level;
                                info.AOIPlayer.pet_avatar_idx = attribute.pet_avatar_idx;
                                mSelectUnitInfo = info;
                                mMachine.React((uint)fsm.Machine.Event.PlayLoadRes);
                                break;
                            }
                        }
                        break;
                    }
                case (ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_PVD_GAME_SCENE_LOADED:
                    {
						Game.GetInstance().Log(">>>kMSGIDX_REP_PVD_GAME_SCENE_LOADED");
                        // InPlay is fired before the instance window is looked up. A missing
                        // window only skips Go.
                        mMachine.React((uint)fsm.Machine.Event.InPlay);
                        var pInstanceWindow = (UIInstanceWindow)UIManager.GetInstance().GetWindow("UIInstanceWindow");
                        if (pInstanceWindow != null)
                        {
                            pInstanceWindow.Go();
                        }
                    }
                    break;
                case (ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_GAME_END:
                    {
                        Game.GetInstance().Log(">>>kMSGIDX_REP_GAME_END");
                        zenvodor.protocol.ss2c.RepGameEnd msg = new zenvodor.protocol.ss2c.RepGameEnd();
                        msg.FromBin(buffer);
                        // The decoded result is kept on DBActor, and LastInstanceID is reset to 0,
                        // before any victory display or reward UI is shown.
                        DBActor actorDB = DBActor.GetInstance();
                        actorDB.LastBattleResult = msg;
                        actorDB.LastInstanceID = 0;

                        ShowEveryBoddyVictory(msg.result);

                        // An existing reward window is reused, otherwise one is created; if
                        // neither yields a window, the battle is still complete.
                        UIArenaRewardWindow reward_wnd = (UIArenaRewardWindow)UIManager.GetInstance().GetWindow("UIArenaRewardWindow");
                        if (reward_wnd == null)
                            reward_wnd = (UIArenaRewardWindow)UIManager.GetInstance().CreateWindow("UIArenaRewardWindow");
                        if (reward_wnd != null)
                        {
                            reward_wnd.SetBattleResult(msg);
                            reward_wnd.Show();
                        }
                        // Complete is fired whether or not a reward window was shown. This event
                        // value comes from InstanceState, not fsm.Machine.Event.
                        mMachine.React((uint)InstanceState.Complete);
                    }
                    break;
            }
        }
    }
}
