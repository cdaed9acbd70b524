/*
 * Runs the play phase of the game's state machine as two child states: loading a level and playing
 * in it. Enter requests the load-level transition and subscribes to level-up, portal, share,
 * activity and battle-entry events; Exit removes every one of these. The loading child polls the
 * async scene load until it is done, then moves to the in-play child and, in net mode, tells the
 * server the character is loaded. The in-play child picks the main UI, spawns the player when
 * offline and offers a resource download. Each frame it then spawns portals once the camera exists
 * and pumps client events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quabeto;
using ly.ui;
using Net;

namespace ly
{
    public class PlayingMapState : fsm.Machine.State
    {
        /// <summary>
        /// Guards portal spawning to once per entry into in-play; StateEnter_InPlay resets it and
        /// StateUpdate_InPlay sets it after CreatePortal.
        /// </summary>
        bool mCreatePortal = false;
        /// <summary>
        /// Looked up lazily by OnShare and kept once found.
        /// </summary>
        UIMainmapWindow mMainWnd = null;
        /// <summary>
        /// Share window, found or created once by OnShare and reused afterwards.
        /// </summary>
        UIBaseWindow mShareWnd = null;
        /// <summary>
        /// True from the download-OK click until OnAllFilesDownload runs; while set,
        /// StateUpdate_InPlay refreshes the download progress every frame.
        /// </summary>
        bool mbUpdateDownload = false;

        public PlayingMapState(fsm.Machine machine): base((uint)ECoreStates.ECS_Play, machine)
        {
            Init();
        }

        /// <summary>
        /// Loading leaves only on EST_LoadScene, while in-play returns to loading on either
        /// EST_LoadLevel or EST_Login, so a new level or a re-login restarts the load polling.
        /// </summary>
        void Init()
        {
            fsm.Machine.State loadlevel = new fsm.Machine.State((uint)ECoreStates.ECS_Play_Loadlevel, mMachine, this);
            fsm.Machine.State inplay = new fsm.Machine.State((uint)ECoreStates.ECS_Play_InPlay, mMachine, this);
            loadlevel.SetEnterFunction(StateEnter_Loadlevel);
            loadlevel.SetUpdateFunction(StateUpdate_Loadlevel);
            inplay.SetEnterFunction(StateEnter_InPlay);
            inplay.SetUpdateFunction(StateUpdate_InPlay);

            loadlevel.AddTransition((uint)EStateTransition.EST_LoadScene, inplay);

            inplay.AddTransition((uint)EStateTransition.EST_LoadLevel, loadlevel);
            inplay.AddTransition((uint)EStateTransition.EST_Login, loadlevel);

            // Makes loading the child of this state, so play starts in the load-polling phase.
            SetChild(loadlevel);
        }

        public override void Enter()
        {
            base.Enter();
            // Requests the load-level transition; the in-play child maps it back to loading.
            mMachine.React((uint)EStateTransition.EST_LoadLevel);

            // Paired with the -= in Exit, so repeated Enter/Exit cycles do not stack the level-up
            // handler.
            DBActor.GetInstance().OnLevelUpCallback += OnCharacterLevelup;

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRANSFER, OnEnterPortal);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_SHARE_TRIGGER, OnShare);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTER_ACTIVITY, OnEnterActivity);
    
			Game.GetInstance().SubscribeNetNotify(GFPKG.SC_ENTER_BATTLE, HandleServerData);
        }

        public override void Exit()
        {
            // Each subscription made in Enter must be removed here, or its handler keeps firing
            // after the play state is left.
            base.Exit();

            DBActor.GetInstance().OnLevelUpCallback -= OnCharacterLevelup;
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRANSFER, OnEnterPortal);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_SHARE_TRIGGER, OnShare);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ENTER_ACTIVITY, OnEnterActivity);
   
			Game.GetInstance().UnsubscribeNetNotify(GFPKG.SC_ENTER_BATTLE, HandleServerData);
        }

        public override void Update()
        {
            base.Update();
        }

        void StateEnter_Loadlevel(fsm.Machine.State s)
        {

        }

        /// <summary>
        /// Runs every frame; a null async operation means no load has started yet, so it keeps
        /// waiting.
        /// </summary>
        void StateUpdate_Loadlevel(fsm.Machine.State s)
        {
            if (null == Game.GetInstance().GetLoadAsyncOp())
                return;

            if (Game.GetInstance().GetLoadAsyncOp().isDone)
            {
                // Leaving the loading child here means the loaded packet below is sent once per
                // load and not on every later frame.
                mMachine.React((uint)EStateTransition.EST_LoadScene);
                Game.GetInstance().CreateMouseClickEffect();

                if (Game.GetInstance().IsNetMode())
                {
                    // Packet is a ushort opcode followed by two int fields, both zero.
                    ByteArray kByteArray = new ByteArray();
                    kByteArray.Put((ushort)GFPKG.CS_CHARACTER_LOADED);
                    kByteArray.Put((int)0);
                    kByteArray.Put((int)0);

                    NetClient.GetInstance().SendData(kByteArray.GetData());
                }
            }
        }

        void StateEnter_InPlay(fsm.Machine.State s)
        {
            // Defend scenes get their own main window; every other scene type uses the main map
            // window.
            if (Game.GetInstance().CurSceneTypeID == IDSeg.SceneUID_Defend) 
            {
                UIManager.GetInstance().SwitchUI("UIDefendMainWindow");
            }
            else
            {
                UIManager.GetInstance().SwitchUI("UIMainmapWindow");
            }
            
            // Cleared so the new scene gets its portals spawned by StateUpdate_InPlay.
            mCreatePortal = false;

            //如果不是网络模式，创建一个玩家
            if (!Game.GetInstance().IsNetMode())
            {
                // Queues a create entry for the local player at a fixed spawn point;
                // UpdateUnitCache in StateUpdate_InPlay consumes the queue.
                Game.UnitCacheInfo kUnitCache = new Game.UnitCacheInfo();
                kUnitCache.UnitID = Game.GetInstance().LocalPlayerID;
                kUnitCache.CacheType = Game.UnitCacheInfo.EType.ET_Create;
                kUnitCache.PosBorn = new Vector3(5.0f, 2.0f, 3.0f);
                kUnitCache.IsMoving = false;
                kUnitCache.UnitID.type = 0;
                kUnitCache.AOIPlayer.type_idx = 0;

                Game.GetInstance().PushUnitCacheData(kUnitCache);
            }

            // Runs the level check on entry, so a player already at the threshold is prompted
            // without waiting for a level-up.
            OnCharacterLevelup();
        }

        //点击确定下载回调函数
        void OnClickDownloadOK(System.Object kObject)
        {
            // Starts downloading the wait list that OnCharacterLevelup filled; OnAllFilesDownload
            // is called when it finishes.
            mbUpdateDownload = true;
            AssetManager.GetInstance().ClearDownloadInfos();
            GameInitState.DownloadWaitList(OnAllFilesDownload);
        }
           
        //点击取消返回登录界面回调函数
        void OnClickDownloadCancle(System.Object kObject)
        {
            Game.GetInstance().Relogin();
        }

        /// <summary>
        /// Prompts only in package mode, at level 25 or higher, with bundles not yet at target
        /// version 2. At level 24 nothing happens; at level 25 with older bundles the diff list is
        /// built and the dialog shown. A missing Main or AssetManager returns silently.
        /// </summary>
        void OnCharacterLevelup()
        {
            uint iTargetPkgVer = 2;
            BundleFilesManager kBundleMgr = BundleFilesManager.GetInstance();

            if (Game.GetInstance().IsUsePackage() 
                && DBActor.LocalActorInfo.level >= 25 
                    && !kBundleMgr.IsBundleFilesNewVersion(iTargetPkgVer))
            {
                Main kMain = Game.GetInstance().MainInterface;

                if (kMain == null)
                {
                    return;
                }

                AssetManager kAssetMgr = kMain.GetAssetManager();
                if (kAssetMgr == null)
                {
                    return;
                }

                List<ResourceFileInfo> kDiffFiles = kAssetMgr.GetDifferentFiles();

                //清空待下载的文件列表
                GameInitState.mkWaitForDownloadFiles.Clear();
                kBundleMgr.GetDiffFileList(iTargetPkgVer, GameInitState.mkWaitForDownloadFiles, kDiffFiles);

                // The total byte count of the wait list goes into the dialog message.
                long lDowloadSize = AssetManager.GetFilesByteCount(GameInitState.mkWaitForDownloadFiles);
                UIManager.GetInstance().ShowNoticeDlg(AssetManager.GetUpdateMsg(lDowloadSize),
                        OnClickDownloadOK, OnClickDownloadCancle);
            }
        }

        void OnAllFilesDownload(string lastAsset, object userData)
        {
            // With no main interface it returns before clearing the download flag or updating
            // versions.
            Main kMain = Game.GetInstance().MainInterface;

            if (kMain == null)
            {
                return;
            }

            mbUpdateDownload = false;
            // Records the bundle versions after the download; the progress display stops because
            // the flag was cleared just above.
            BundleFilesManager.GetInstance().UpdateAllBundleVersionInfo();

            UIManager kUIMgr = UIManager.GetInstance();
            if (kUIMgr.UIMain != null)
            {
                kUIMgr.UIMain.ShowLoadingBK(false);
            }
        }

        void StateUpdate_InPlay(fsm.Machine.State s)
        {
            if (mbUpdateDownload)
            {
                GameInitState.ShowDownloadInfo();
            }

            // Unit cache processing and portal spawning both wait until the main interface has a
            // CameraControl.
            CameraControl kCamera = Game.GetInstance().MainInterface.GetComponent<CameraControl>();
            if (kCamera != null
                )
            {
                Game.GetInstance().UpdateUnitCache(false);

                if (!mCreatePortal)
                {
                    CreatePortal(Game.GetInstance().CurSceneTypeID);
                    mCreatePortal = true;
                }
            }

             // The client event queue is pumped every frame, whether or not the camera is ready.
             ClientEventMgr.GetInstance().UpdateMsgPump();
        }

        /// <summary>
        /// Gets the city for the map id; an unknown id spawns no portals. Each portal's prefab
        /// depends on is_go_instance. Its data x,y become world x,z at ground height 0. A portal
        /// whose prefab or collider component is missing is skipped.
        /// </summary>
        void CreatePortal(uint map_id)
        {
            DBMap kDBMap = DBManager.GetInstance().GetDB<DBMap>();
            DBMap.City kCity = kDBMap.GetCity(map_id);

            if (kCity == null)
            {
                return;
            }

            List<DBMap.PortalData> kPortals = kCity.mPortals;
            foreach (DBMap.PortalData data in kPortals)
            {
                string prefab;
                if (data.is_go_instance)
                {
                    prefab = "PortalPVE";
                }
                else
                {
                    prefab = "PortaToMap";
                }
                GameObject portalGo = Game.GetInstance().MainInterface.CreateObject(prefab);
                if (portalGo == null)
                {
                    continue;
                }
                portalGo.transform.position = new Vector3(data.x, 0.0f, data.y);

                PortalColliderComponent portalColl = portalGo.GetComponent<PortalColliderComponent>();
                if (portalColl == null)
                {
                    continue;
                }
                PortalArgs portalArgs = new PortalArgs();
                // Args are attached before being filled in, but the collider holds the same
                // object, so the assignments below still reach it.
                portalColl.mkArgs = portalArgs;
                if (data.is_go_instance)
                {
                    portalArgs.Type = PortalType.PT_EnterInstance;
                    // Instance portals carry target 0; change-map portals carry the destination
                    // city_type_idx.
                    portalColl.TargetID = 0;
                }
                else
                {
                    portalArgs.Type = PortalType.PT_ChangeMap;
                    portalColl.TargetID = data.city_type_idx;
                }
                portalArgs.PortalData = data;
                portalColl.mkTriggerCB = Main.OnPortalTrigger;
            }
        }

        //进入传送门回调函数
        void OnEnterPortal(CEventBaseArgs args)
        {
            CEventTransferArgs kArgs = (CEventTransferArgs)args;
            if (!(kArgs.TargetActor is LocalPlayer))
            {
                return;
            }
            LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (kLocalPlayer != null)
            {
                kLocalPlayer.MoveCtrl.TryWalkAlongStop();
            }

            if (kArgs.Type == PortalType.PT_EnterInstance)
            {
                if (NpcManager.GetInstance().PlayerHasMoved)
                {
                    UIMainmapWindow kInstanceMapWnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                    if (kInstanceMapWnd != null)
                    {
                        kInstanceMapWnd.OnShowInstanceMapWnd(kArgs.Portal);
                    }
                }
                else
                {
                    DBMap kDBMap = DBManager.GetInstance().GetDB<DBMap>();
                    DBMap.City kCity = kDBMap.GetCity(Game.GetInstance().CurSceneTypeID);
                    if (kCity != null)
                    {
                        DBMap.PortalData kPortal = kCity.GetInstancePortal();
                        if (kPortal != null)
                        {

                            Actor kPlayer = Game.GetInstance().GetLocalPlayer();
                            if (kPlayer != null)
                            {
                                Vector3 kTargetPos;
                                // The near point's x,y map onto the ground plane's x,z.
                                kTargetPos.x = kPortal.near_x;
                                kTargetPos.y = 0.0f;
                                kTargetPos.z = kPortal.near_y;
                                kPlayer.MoveCtrl.TryRunTo(kTargetPos);
                            }
                        }
                    }
                }
            }
            else if (kArgs.Type == PortalType.PT_ChangeMap)
            {
                Game.GetInstance().SwitchMap(kArgs.TargetID, kArgs.Portal);
            }
        }

        //打开分享界面
        void OnShare(CEventBaseArgs args)
        {
            // Does nothing on platforms without sharing.
            if (Game.GetInstance().IsNoSharePlatform())
            {
                return;
            }

            // Cached after the first successful lookup; if the window does not exist yet, the
            // lookup is retried on the next share event.
            if (mMainWnd == null)
            {
                mMainWnd = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            }

            if (mMainWnd != null)
            {
                if (mShareWnd == null)
                {
                    UIBaseWindow kWindow = UIManager.GetInstance().GetWindow("UIShareWindow");
                    if (kWindow == null)
                    {
                        kWindow = UIManager.GetInstance().CreateWindow("UIShareWindow");
                    }

                    mShareWnd = kWindow;
                }

                // Shows the window only when it is hidden, so repeated triggers do not show it
                // again.
                if (mShareWnd != null && !mShareWnd.IsShow)
                {
                    mShareWnd.Show();
                }
            }
        }

        void OnEnterActivity(CEventBaseArgs args)
        {
            // The as cast gives null for another args type instead of throwing.
            CEventUintArgs kArgs = args as CEventUintArgs;
        }

        void HandleServerData(ushort protocol, byte[] data)
        {
            // Wraps the raw SC_ENTER_BATTLE payload in a ByteArray.
            ByteArray kByteArray = new ByteArray(data);
        }
    }
    
}
