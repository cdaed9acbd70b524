/*
 * Shows the winners of a cross-server war, up to three, as 3D characters, each with a worship
 * button and a server label. InitEvent subscribes HandleServerData to the winner-list notify, and
 * UnInitEvent removes the same handler, so the two calls must stay paired. For each winner,
 * HandleServerData builds a cache entry at a fixed slot position and passes it to PlacePlayer.
 * PlacePlayer starts an asynchronous asset load. _ActorAssetLoaded then creates the actor,
 * replacing any earlier actor in that slot. The actor stays hidden until its weapon or model
 * switch event fires. A worship click sends a request for that slot's area.
 */
using System;
using ly;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly.ui
{
    public class UICrossWorshipWindow : UIBaseWindow
    {

        UIButton mBtnClose;

        /// <summary>
        /// Slot-indexed from 0 to 2; the same index picks the label, the position in mHoles and the
        /// actor in mPlayers.
        /// </summary>
        UIButton[] mBtnWorship;

        UILabel[] mLabelServer;

        UITexture mTextureNoData;

        /// <summary>
        /// Fixed world positions for the three slots, 1.55 apart on x; one is copied into each
        /// winner's PosBorn.
        /// </summary>
        UnityEngine.Vector3[] mHoles;

        /// <summary>
        /// Holds the current actor per slot, so a later load for the same slot can destroy the
        /// earlier one.
        /// </summary>
        UnityEngine.GameObject[] mPlayers;


        /// <summary>
        /// Every array has length 3, which matches the loops in InitUI and ResetUI and the cap in
        /// HandleServerData.
        /// </summary>
        public UICrossWorshipWindow()
        {
            mBtnWorship = new UIButton[3];
            mLabelServer = new UILabel[3];
            mHoles = new UnityEngine.Vector3[] { new UnityEngine.Vector3(-1.55f, 0f, -6.1f), new UnityEngine.Vector3(0f, 0f, -6.1f), new UnityEngine.Vector3(1.55f, 0f, -6.1f) };
            mPlayers = new UnityEngine.GameObject[3];

            mPrefabName = "UICrossWorshipWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();

            UnityEngine.GameObject obj = null;
            // Children must be named ButtonWorship0..2 and LabelServer0..2; the loop index is
            // appended to the base name.
            for (int i = 0; i < 3; ++i)
            {
                obj = FindChild("ButtonWorship" + i.ToString());
                mBtnWorship[i] = obj.GetComponent<UIButton>();

                obj = FindChild("LabelServer" + i.ToString());
                mLabelServer[i] = obj.GetComponent<UILabel>();
            }

            obj = FindChild("ButtonClose");
            mBtnClose = obj.GetComponent<UIButton>();

            obj = FindChild("TextureNoData");
            mTextureNoData = obj.GetComponent<UITexture>();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            mBtnWorship[0].mOnClickBtn += OnClickWorship0;
            mBtnWorship[1].mOnClickBtn += OnClickWorship1;
            mBtnWorship[2].mOnClickBtn += OnClickWorship2;
            mBtnClose.mOnClickBtn += OnClickExit;
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CROSS_WAR_AREA_WINNER_LIST, HandleServerData);
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mBtnWorship[0].mOnClickBtn -= OnClickWorship0;
            mBtnWorship[1].mOnClickBtn -= OnClickWorship1;
            mBtnWorship[2].mOnClickBtn -= OnClickWorship2;
            mBtnClose.mOnClickBtn -= OnClickExit;
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_CROSS_WAR_AREA_WINNER_LIST, HandleServerData);
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            // Hides the no-data texture and all worship buttons until data arrives;
            // HandleServerData shows only the slots it fills.
            mTextureNoData.gameObject.SetActive(false);
            for (int i = 0; i < 3; ++i)
            {
                mBtnWorship[i].gameObject.SetActive(false);
            }
        }

        void OnClickExit()
        {
            // The close button stops CrossServerIntegration rather than hiding this window itself.
            CrossServerIntegration.GetInstance().Stop();
        }

        void OnClickWorship0()
        {
            OnClickWorship(0);
        }

        void OnClickWorship1()
        {
            OnClickWorship(1);
        }

        void OnClickWorship2()
        {
            OnClickWorship(2);
        }

        void OnClickWorship(int index)
        {
            ReqCrossWarWorshipWinner req = new ReqCrossWarWorshipWinner();

            // Areas are numbered from 1 in the request, so button 0 sends area 1 and button 2
            // sends area 3.
            req.area_idx = (byte)(index + 1);

            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        void PlacePlayer(Game.UnitCacheInfo info, int index)
        {
            string szPrefabName = Game.GetInstance().MainInterface.GetPrefabName(info);
            // With an empty prefab name nothing is loaded, and whatever actor the slot already
            // holds stays in place.
            if (szPrefabName == "")
            {
                return;
            }
            szPrefabName = szPrefabName + ".prefab";
            // _ActorAssetLoaded reads the info from position 1 and the slot index from position 2
            // of this array, so the order must be kept.
            object[] userData = new object[]
            {
                szPrefabName,
                info,
                index
            };
            Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(szPrefabName, _ActorAssetLoaded, null, userData);
        }

        void _ActorAssetLoaded(string name, UnityEngine.AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            object[] array = userData as object[];
            Game.UnitCacheInfo info = array[1] as Game.UnitCacheInfo;
            uint loricae_idx = info.AOIPlayer.loricae_idx;
            uint weapon_idx = info.AOIPlayer.weapon_idx;
            int index = (int)array[2];

            UnityEngine.Object resource = obj;
            if (resource == null)
            {
                return;
            }
            // Destroying the slot's earlier actor keeps repeated notifies from stacking characters
            // in one place.
            UnityEngine.GameObject prev_obj = mPlayers[index];
            if (prev_obj != null)
            {
                UnityEngine.Object.Destroy(prev_obj);
            }
            // Spawns at the slot position with a fixed yaw of 145.8 degrees.
            UnityEngine.GameObject actor_obj = UnityEngine.Object.Instantiate(resource, info.PosBorn, UnityEngine.Quaternion.Euler(0f, 145.8f, 0f)) as UnityEngine.GameObject;
            mPlayers[index] = actor_obj;

            Actor act = actor_obj.AddComponent<Actor>();
            act.Freeze(2);   //  冻结
            act.InitActorData(info, false);
            act.ShadowEnable = false;
            act.AvatarCtrl = new AvatarCtrl(act);
            act.AvatarCtrl.SwitchModel(loricae_idx);
            act.AvatarCtrl.SwitchWeapon(weapon_idx);
            // Only one event is awaited: a nonzero weapon index wins over the model index, so the
            // model event is only subscribed when there is no weapon. With neither index set, the
            // avatar is initialised and "wait2" plays at once.
            if (weapon_idx != 0u)
            {
                act.Visible = false;
                act.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
            else if (loricae_idx != 0u)
            {
                act.Visible = false;
                act.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
            else
            {
                act.AvatarCtrl.Init();
                const string waitAnimationName = "wait2";
                UnityEngine.AnimationState waitAnim = act.animation[waitAnimationName];
                // A missing "wait2" clip throws, and the message holds the object and animation
                // names.
                if (waitAnim.clip == null)
                {
                    throw new UnityEngine.MissingReferenceException(string.Format("gameObject[{0}] animation[{1}]", act.gameObject.name, waitAnimationName));
                }
                act.AnimationCtrl.PlayAnimation(waitAnim);
            }
        }

        /// <summary>
        /// Makes the actor visible and starts "wait2" once its model switch completes, then
        /// unsubscribes so the handler runs once per actor. If the actor's gameObject is gone, it
        /// skips the display but still unsubscribes.
        /// </summary>
        void OnActorModelLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs actArgs = kArgs as CEventActorArgs;
            Actor act = actArgs.Act;
            if (act != null)
            {
                if (act.gameObject != null)
                {
                    act.Visible = true;
                    const string waitAnimationName = "wait2";
                    UnityEngine.AnimationState waitAnim = act.animation[waitAnimationName];
                    if (waitAnim.clip == null)
                    {
                        throw new UnityEngine.MissingReferenceException(string.Format("gameObject[{0}] animation[{1}]", act.gameObject.name, waitAnimationName));
                    }
                    act.AnimationCtrl.PlayAnimation(waitAnim);
                }
                act.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
        }

        /// <summary>
        /// Same as OnActorModelLoaded, but for the weapon switch that _ActorAssetLoaded waits for
        /// when a weapon index is set.
        /// </summary>
        void OnActorWeaponLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs actArgs = kArgs as CEventActorArgs;
            Actor act = actArgs.Act;
            if (act != null)
            {
                if (act.gameObject != null)
                {
                    act.Visible = true;
                    const string waitAnimationName = "wait2";
                    UnityEngine.AnimationState waitAnim = act.animation[waitAnimationName];
                    if (waitAnim.clip == null)
                    {
                        throw new UnityEngine.MissingReferenceException(string.Format("gameObject[{0}] animation[{1}]", act.gameObject.name, waitAnimationName));
                    }
                    act.AnimationCtrl.PlayAnimation(waitAnim);
                }
                act.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
        }

        void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray byteArray = new Net.ByteArray(data);

            if (protocol == kMSGIDX_NOTIFY_CROSS_WAR_AREA_WINNER_LIST)
            {
                NotifyCrossWarWinnerList msg = new NotifyCrossWarWinnerList();

                msg.FromBin(byteArray);

                // A count of zero shows the no-data texture; otherwise only the buttons for the
                // filled slots are turned on.
                if (msg.count == 0)
                {
                    mTextureNoData.gameObject.SetActive(true);
                }
                else
                {
                    // Never more than three slots, even if count is larger; winner i always lands
                    // in slot i at position mHoles[i].
                    for (int i = 0; i < msg.count && i < 3; ++i)
                    {
                        zenvodor.app.cross_war.WinnerInfo info = msg.winner_infos[i];

                        Game.UnitCacheInfo actor_info = new Game.UnitCacheInfo();
                        actor_info.AOIPlayer = new UnitEnterAOI._Player();
                        actor_info.PosBorn = mHoles[i];
                        actor_info.AOIPlayer.type_idx = info.type_idx;
                        // The character name arrives as UTF-8 and is converted before being stored
                        // in the cache entry.
                        actor_info.AOIPlayer.name = TextEncode.Convert.Utf82Unicode(info.char_name);
                        actor_info.AOIPlayer.loricae_idx = info.loricae_idx;
                        actor_info.AOIPlayer.weapon_idx = info.weapon_idx;
                        PlacePlayer(actor_info, i);

                        mBtnWorship[i].gameObject.SetActive(true);

                        string server = "苹果";
                        // The server id is char_idx divided by 1000000 in integer arithmetic:
                        // 12345678 gives 12, so the label reads the fixed prefix followed by "12".
                        uint serverId = info.char_idx / 1000000u;
                        server = server + serverId;
                        mLabelServer[i].text = server;
                    }
                }
            }
        }
    }
}
