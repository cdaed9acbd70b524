/*
 * Shows the pre-match screen of a cross-server elimination room: the two team members' names, 3D
 * models of both players placed to line up with UI anchors, and a countdown label. Showing the
 * window (ResetUI) disables the game camera controller, loads the models asynchronously through
 * the asset manager into fixed slots, and starts the countdown through OnRoomStateUpdate. Hiding
 * it re-enables the camera and destroys the models and the timer. The countdown timer is shared by
 * the room-state handler and the server room-time notification, and each destroys the running
 * timer before replacing it. Closing sends a leave-room request and returns to the room list
 * window.
 */
using UnityEngine;
using System;
using TextEncode;
using Net;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using zenvodor.app.item;
using zenvodor.app.cross_war;

namespace ly.ui
{
    public class UICrossEliminateReadyWindow : UIBaseWindow
    {
        public delegate void deleOnCountdownUpdate(float upatetime);
        UIImageButton mCloseBtn;
        UILabel mCountdownLabel;
        UILabel mPlayer0Name;
        UILabel mPlayer1Name;
        Timer mCountdownTime;
        /// <summary>
        /// Spawned models indexed by slot: 0 is the local player and 1 is the other team member;
        /// both are destroyed on every reset and hide.
        /// </summary>
        GameObject[] playerObjs = new GameObject[2];
        Transform mLeftPos;
        Transform mRightPos;
        /// <summary>
        /// Spawn positions per slot; ResetUI replaces these initial values with positions derived
        /// from the LeftPos and RightPos anchors.
        /// </summary>
        Vector3[] mHolesPos = new Vector3[] { new Vector3(-2.3f, 0f, -5.5f), new Vector3(2f, 0f, -5.5f) };
        /// <summary>
        /// Euler rotations per slot: slot 0 turns +90 degrees about Y and slot 1 turns -90, so the
        /// two models face opposite directions along X, toward each other.
        /// </summary>
        Vector3[] mHolesDir = new Vector3[] { new Vector3(0, 90, 0), new Vector3(0, -90, 0) };
        /// <summary>
        /// Team read from the manager on each reset; its player0 and player1 are matched against
        /// the local player id to decide which slot shows whom.
        /// </summary>
        CrossEliminateManager.FightTeam mCurTeam;
        /// <summary>
        /// 倒计时回调
        /// </summary>
        public static deleOnCountdownUpdate OnCountdownUpdateCallback;
        public UICrossEliminateReadyWindow()
        {
            mPrefabName = "UICrossEliminateReadyWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();
            mCloseBtn = FindChild("CloseBtn").GetComponent<UIImageButton>();
            mCountdownLabel = FindChild("CountdownLabel").GetComponent<UILabel>();
            mLeftPos = FindChild("LeftPos").transform;
            mRightPos = FindChild("RightPos").transform;
            mPlayer0Name = FindChild("Player0Name").GetComponent<UILabel>();
            mPlayer1Name = FindChild("Player1Name").GetComponent<UILabel>();
            // The timer is created only later, by the room-state or room-time handlers.
            mCountdownTime = null;
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
            if (mCountdownTime != null)
            {
                mCountdownTime.Destroy();
                mCountdownTime = null;
            }
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mCloseBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickCloseBtn);
            // Room-time notifications from the server restart the countdown; see HanderServerData.
            Game.GetInstance().SubscribeNetNotify((ushort)KMessageID.KMSGIDX_NOTIFY_ROOM_TIME, HanderServerData);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_ROOMSTATE_CHANGE, OnRoomStateUpdate);
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_ROOMSTATE_CHANGE, OnRoomStateUpdate);
            Game.GetInstance().UnsubscribeNetNotify((ushort)KMessageID.KMSGIDX_NOTIFY_ROOM_TIME, HanderServerData);
            mCloseBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            mCurTeam = CrossEliminateManager.GetInstance().LocalPlayerTeam;
            // Without team data the window stays shown with no names, models or countdown, and the
            // camera controller stays enabled.
            if (mCurTeam == null)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("当前队伍信息为空");
                return;
            }
            //队伍信息设置
            if (Game.GetInstance().LocalPlayerID.obj_idx == mCurTeam.player0.char_idx)
            {
                // The left label always shows the local player and the right label shows the other
                // member, or ??? when that member's char_idx is 0. If the local id matches neither
                // member, both labels keep their previous text.
                mPlayer0Name.text = TextEncode.Convert.Utf82Unicode(mCurTeam.player0.char_name);
                if (mCurTeam.player1.char_idx != 0)
                    mPlayer1Name.text = TextEncode.Convert.Utf82Unicode(mCurTeam.player1.char_name);
                else
                    mPlayer1Name.text = "???";
            }
            else if (Game.GetInstance().LocalPlayerID.obj_idx == mCurTeam.player1.char_idx)
            {
                mPlayer0Name.text = TextEncode.Convert.Utf82Unicode(mCurTeam.player1.char_name);
                if (mCurTeam.player0.char_idx != 0)
                    mPlayer1Name.text = TextEncode.Convert.Utf82Unicode(mCurTeam.player0.char_name);
                else
                    mPlayer1Name.text = "???";
            }
            //获取UI上玩家显示的位置
            mHolesPos[0] = GetAutofitPos(mLeftPos, 2.2f);
            mHolesPos[1] = GetAutofitPos(mRightPos, 2.2f);

            // The camera controller stays disabled while this window is shown; HideUI turns it
            // back on.
            CameraControl kCamCtrl = Game.GetInstance().MainInterface.GetCameraControl();
            if (kCamCtrl != null)
                kCamCtrl.enabled = false;
            mCountdownLabel.text = "00:00";
            // Models from a previous showing are destroyed first, so reloading does not leave
            // duplicates in the slots.
            for (int i = 0; i < playerObjs.GetLength(0); i++)
            {
                Main.DestroyObjImmediate(playerObjs[i]);
            }
            //加载人物动作
            string pre_name = Game.GetInstance().MainInterface.GetPrefabName(Game.GetInstance().LocalPlayerTypeID);
            pre_name += ".prefab";
            string bundle_name = AssetManager.GetBundleName(pre_name);
            // User data read by _OnAcotorLoaded: slot index, armor id, weapon id and bundle name.
            // Slot 0 passes zero ids because the local player's equipment is read from the item
            // manager when the model arrives.
            object[] user0 = { 0, 0, 0, bundle_name };
            Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(pre_name, _OnAcotorLoaded, null, user0);
            StrongInfo TeamEnemy = null;
            // The other member is whichever of player0 and player1 is not the local player; a
            // char_idx of 0 means that slot is empty and no model is loaded.
            if (mCurTeam.player0.char_idx != Game.GetInstance().LocalPlayerID.obj_idx)
                TeamEnemy = mCurTeam.player0;
            else
                TeamEnemy = mCurTeam.player1;
            if (TeamEnemy != null && TeamEnemy.char_idx != 0)
            {
                string enemy_pre_name = Game.GetInstance().MainInterface.GetPrefabName(TeamEnemy.type_idx);
                enemy_pre_name += ".prefab";
                string enemy_bundle_name = AssetManager.GetBundleName(enemy_pre_name);
                object[] user1 = { 1, TeamEnemy.loricae_idx, TeamEnemy.weapon_idx, enemy_bundle_name };
                Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(enemy_pre_name, _OnAcotorLoaded, null, user1);
            }
            // Run once now so the countdown reflects the current room state without waiting for a
            // state-change event.
            OnRoomStateUpdate(null);
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();
            CameraControl kCamCtrl = Game.GetInstance().MainInterface.GetCameraControl();
            if (kCamCtrl != null)
                kCamCtrl.enabled = true;
            for (int i = 0; i < playerObjs.GetLength(0); i++)
            {
                Main.DestroyObjImmediate(playerObjs[i]);
            }
            if (mCountdownTime != null)
            {
                mCountdownTime.Destroy();
                mCountdownTime = null;
            }
        }
        //显示装备
        private void _OnAcotorLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, System.Object userData)
        {
            // For bundle loads the bundle's main asset is used; otherwise the loaded object is
            // used directly.
            UnityEngine.Object model;
            object[] param = userData as object[];
            if (bundle != null)
                model = bundle.mainAsset;
            else
                model = obj;
            int i = (int)param[0];
            // The slot index selects both position and rotation. Slot 1 also has its X scale
            // negated, mirroring the model.
            GameObject plsyerObj = (GameObject)UnityEngine.Object.Instantiate(model, mHolesPos[i], Quaternion.Euler(mHolesDir[i]));
            if (i == 0)
            {
                Vector3 obj_scale0 = plsyerObj.transform.localScale;
                obj_scale0.x *= 1;
                plsyerObj.transform.localScale = obj_scale0;
            }
            else
            {
                Vector3 obj_scale0 = plsyerObj.transform.localScale;
                obj_scale0.x *= -1;
                plsyerObj.transform.localScale = obj_scale0;
            }
            playerObjs[i] = plsyerObj;

            Actor kActor = plsyerObj.AddComponent<Actor>();
            kActor.Freeze(2);
            kActor.ShadowEnable = false;
            kActor.AvatarCtrl = new ly.AvatarCtrl(kActor);
            uint armor_id = 0;
            uint weapon_id = 0;
            if (i == 0)
            {
                ItemObjectInfo[] equips_items = ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
                if (equips_items != null && equips_items.Length > 0)
                {
                    // The equipment group is indexed by equipment subtype, so armor and weapon are
                    // read at fixed positions; an empty entry leaves that id at 0.
                    ItemObjectInfo kItem = equips_items[(int)eEquipSubType.EST_Armor];
                    if (kItem != null)
                        armor_id = kItem.type_idx;
                    kItem = equips_items[(int)eEquipSubType.EST_Weapon];
                    if (kItem != null)
                        weapon_id = kItem.type_idx;
                }
                kActor.AvatarCtrl.SwitchModel(armor_id);
                kActor.AvatarCtrl.SwitchWeapon(weapon_id);
            }
            else
            {
                armor_id = (uint)param[1];
                weapon_id = (uint)param[2];
                kActor.AvatarCtrl.SwitchModel(armor_id);
                kActor.AvatarCtrl.SwitchWeapon(weapon_id);
            }
            kActor.Play("wait");
            // When there is equipment to apply, the actor stays hidden until a switch-finished
            // event fires. Each handler shows the actor and unsubscribes itself, so with both
            // armor and weapon the actor becomes visible on whichever finishes first. With no
            // equipment, AvatarCtrl.Init is called instead.
            if (armor_id != 0 || weapon_id != 0)
            {
                kActor.Visible = false;
                if (armor_id != 0)
                    kActor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
                if (weapon_id != 0)
                    kActor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
            else
                kActor.AvatarCtrl.Init();
        }

        /// <summary>
        /// 根据UI的位置获取角色的显示位置
        /// </summary>
        /// <param name="uiTrans"></param>
        /// <param name="actorHeight"></param>
        /// <returns></returns>
        private Vector3 GetAutofitPos(Transform uiTrans, float actorHeight)
        {
            // Projects the anchor's bottom and top edges (its world height is lossyScale.y) to
            // screen space and measures that span in world units at depth 1 in front of the game
            // camera. It then picks the depth at which the span equals actorHeight. Under
            // perspective projection the world span grows linearly with depth, so depth =
            // actorHeight / span. For example, a span of 0.44 at depth 1 with a height of 2.2
            // gives depth 5. The returned point is the bottom edge's screen position at that
            // depth.
            Camera kUICam = UIManager.GetInstance().UIMain.MainCam;
            Vector3 kWordPos = uiTrans.position;
            kWordPos.y -= uiTrans.lossyScale.y / 2.0f;
            Vector3 kScreenPos0 = kUICam.WorldToScreenPoint(kWordPos);
            kWordPos.y += uiTrans.lossyScale.y;
            Vector3 kScreenPos1 = kUICam.WorldToScreenPoint(kWordPos);
            Camera GameCam = Game.GetInstance().MainInterface.GetCamera();
            // Depth 1 is only a reference plane for measuring; the computed depth replaces it
            // before the final conversion.
            kScreenPos0.z = kScreenPos1.z = 1.0f;
            Vector3 kWorldPos0 = GameCam.ScreenToWorldPoint(kScreenPos1);
            Vector3 kWorldPos1 = GameCam.ScreenToWorldPoint(kScreenPos0);
            float distance = Vector3.Distance(kWorldPos0, kWorldPos1);
            float distance_one = actorHeight / distance;
            //得到游戏界面与UI界面对应的位置
            kScreenPos0.z = distance_one;
            Vector3 kResultWorldPos = GameCam.ScreenToWorldPoint(kScreenPos0);
            return kResultWorldPos;
        }

        /// <summary>
        /// 设置倒计时数据
        /// </summary>
        /// <param name="remainTime"></param>
        public void SetCountdownTime(float remainTime)
        {
            // Uses the same formatting as the timer callback, so callers can set the label
            // directly.
            mCountdownLabel.text = Timer.GetFMTTime2(remainTime);
        }

        private void OnCountdownUpdate(float remainTime)
        {
            mCountdownLabel.text = Timer.GetFMTTime2(remainTime);
        }

        private void OnClickCloseBtn()
        {
            // Hides first, which stops the timer and removes the models in HideUI. It then asks
            // the server to leave the room and shows the room list, creating that window if it
            // does not exist yet.
            Hide();
            zenvodor.protocol.c2ss.ReqCrossWarLeaveRoom kMsgCrossQueue = new zenvodor.protocol.c2ss.ReqCrossWarLeaveRoom();
            NetClient.GetInstance().SendData(kMsgCrossQueue.ToBin());
            UIBaseWindow window = UIManager.GetInstance().GetWindow("UICrossEliminateListWindow");
            if (window == null)
                window = UIManager.GetInstance().CreateWindow("UICrossEliminateListWindow");
            if (window != null)
                window.Show();
        }

        private void OnActorModelLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs kEventArgs = kArgs as CEventActorArgs;
            // Both models share this handler; the event's actor identifies which one finished.
            Actor kActor = kEventArgs.Act;
            if (kActor != null)
            {
                if (kActor.gameObject != null)
                    kActor.Visible = true;
                kActor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
        }

        private void OnActorWeaponLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs kEventArgs = kArgs as CEventActorArgs;
            Actor kActor = kEventArgs.Act;
            if (kActor != null)
            {
                if (kActor.gameObject != null)
                    kActor.Visible = true;
                kActor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
        }
        private void OnRoomStateUpdate(CEventBaseArgs data)
        {
            // Ignored while hidden, so state changes before the window opens do not start a timer.
            if (IsShow == false)
                return;
            // Only the empty-room state starts a countdown here; the prepare and fight states
            // leave the current timer as it is.
            byte state = CrossEliminateManager.GetInstance().RoomState;
            if (state == (byte)CrossEliminateManager.KroomState.KROOM_STATE_NULL)
            {
                if (mCountdownTime != null)
                {
                    mCountdownTime.Destroy();
                    mCountdownTime = null;
                }
                UICrossEliminateListWindow window = (UICrossEliminateListWindow)UIManager.GetInstance().GetWindow("UICrossEliminateListWindow");
                // The countdown starts from the room list window's remaining hall time, or from 0
                // if that window does not exist.
                float remainTime = window == null ? 0 : window.RemainHallTime;
                mCountdownTime = new Timer((int)remainTime, false, 1000.0f, new Timer.DetalCallback(OnCountdownUpdate));
            }
            else if (state == (byte)CrossEliminateManager.KroomState.KROOM_STATE_PREPARE)
            {
            }
            else if (state == (byte)CrossEliminateManager.KroomState.KROOM_STATE_FIGHT)
            {
            }
        }
        private void HanderServerData(ushort protocol, byte[] data)
        {
            ByteArray bin = new ByteArray(data);

            switch (protocol)
            {
                case (ushort)KMessageID.KMSGIDX_NOTIFY_ROOM_TIME:
                    {
                        NotifyRoomTime kMsg = new NotifyRoomTime();
                        kMsg.FromBin(bin);
                        Game.GetInstance().Log(">>>KMSGIDX_NOTIFY_ROOM_TIME " + kMsg.second);
                        if (mCountdownTime != null)
                        {
                            mCountdownTime.Destroy();
                            mCountdownTime = null;
                        }
                        // The server sends seconds, and the timer is started with that value times
                        // 1000, ticking every 1000 and calling OnCountdownUpdate to refresh the
                        // label. For example, 30 seconds gives 30000.
                        mCountdownTime = new Timer((int)kMsg.second * 1000, false, 1000.0f, new Timer.DetalCallback(OnCountdownUpdate));
                        // Records on the manager that a room time has arrived from the server.
                        CrossEliminateManager.GetInstance().mHavenReRoomTime = true;
                    }
                    break;
            }
        }
    }
}
