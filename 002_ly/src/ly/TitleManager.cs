/*
 * A lazily created singleton keeps, per character obj_idx, the title ids the client knows. It
 * fills them from server add and delete notifications and from client AOI enter and leave events.
 * Each change is copied onto the matching actor's overhead titles and then reported through
 * optional callbacks. RegisterAllMessage must run before any of this happens, and a flag turns
 * repeated register or unregister calls into no-ops. Title effect assets are cached by effect
 * name: the first request starts a load, later requests queue, and OnAssetLoaded creates one
 * instance per queued callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.title;
using zenvodor.app.unit;

// 称号管理器
namespace ly
{
    public class TitleManager
    {
        public delegate void deleOnNotifyAddTitle(UnitID char_id, uint title_id);
        public delegate void deleOnNotifyDelTitle(UnitID char_id, uint title_id);

        /// <summary>
        /// Called after a title is added to mItems and to the actor, even when no actor was found;
        /// Clear resets it to null.
        /// </summary>
        public deleOnNotifyAddTitle OnNotifyAddTitleCallback = null;
        public deleOnNotifyDelTitle OnNotifyDelTitleCallback = null;

        public delegate void deleOnEnterAOI(UnitID char_id);
        public delegate void deleOnLeaveAOI(UnitID char_id);

        /// <summary>
        /// Called on every AOI entry that carries a UnitEnterAOI payload, for any unit type, after
        /// player titles are refreshed.
        /// </summary>
        public deleOnEnterAOI OnEnterAOICallback = null;
        public deleOnLeaveAOI OnLeaveAOICallback = null;

        private static TitleManager instance = null;

        private DBTitle mDB;
        /// <summary>
        /// Maps a character's obj_idx to its title ids; an entry appears on AOI entry or on the
        /// first add notice, and is removed on AOI leave.
        /// </summary>
        private Dictionary<uint, List<uint>> mItems;

        //特效相关
        public delegate void deleOnTitleEffectLoaded(TitleTypeInfo info, GameObject obj);
        public class TitleEffectInfo
        {
            public TitleTypeInfo info;
            public deleOnTitleEffectLoaded callback;
        }

        /// <summary>
        /// Loaded effect asset per effect name, used as the template for every Instantiate.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> mEffects;
        /// <summary>
        /// Presence of a name means a load was started (false) or finished (true); presence alone
        /// stops a second load.
        /// </summary>
        private Dictionary<string, bool> mEffectsReq;
        /// <summary>
        /// Requests waiting for an effect, keyed by name; the list also holds the request that
        /// started the load.
        /// </summary>
        private Dictionary<string, List<TitleEffectInfo>> mWaitings;

        private TitleManager()
        {
            mItems = new System.Collections.Generic.Dictionary<uint, List<uint>>();
            mEffects = new Dictionary<string, UnityEngine.Object>();
            mEffectsReq = new Dictionary<string, bool>();
            mWaitings = new Dictionary<string, List<TitleEffectInfo>>();

            // The DB is fetched once here, so if GetDB returns null, GetTitleTypeInfo returns null
            // for the life of the singleton.
            mDB = DBManager.GetInstance().GetDB<DBTitle>();
        }

        public static TitleManager GetInstance()
        {
            if (instance == null)
                instance = new TitleManager();

            return instance;
        }

        /// <summary>
        /// Detaches all four callbacks and forgets titles, cached effects and request flags; net
        /// and client event subscriptions stay, so call UnRegisterAllMessage separately to stop
        /// handlers from running.
        /// </summary>
        public void Clear()
        {
            OnNotifyAddTitleCallback = null;
            OnNotifyDelTitleCallback = null;
            OnEnterAOICallback = null;
            OnLeaveAOICallback = null;

            foreach (uint v in mItems.Keys)
            {
                // Each list is emptied before the dictionary is cleared, so a caller still holding
                // a list from GetTitles sees it empty.
                mItems[v].Clear();
            }
            mItems.Clear();

            mEffectsReq.Clear();
            mEffects.Clear();
        }

        // 通过称号ID获取称号类别信息
        public TitleTypeInfo GetTitleTypeInfo(uint id)
        {
            if (mDB != null)
                return mDB.GetTitleTypeInfo(id);

            return null;
        }

        // 获取角色称号列表
        public List<uint> GetTitles(uint id)
        {
            // Returns the stored list itself, so later notifications change what the caller holds;
            // null when the character has no entry.
            if (mItems.ContainsKey(id) == true)
            {
                return mItems[id];
            }

            return null;
        }

        public byte HasTitles(uint id)
        {
            // An entry that exists but is empty gives 0, the same as no entry.
            if (mItems.ContainsKey(id) == true && mItems[id].Count > 0)
            {
                return 1;
            }
            return 0;
        }

        private bool mbRegisterAllMessage = false;

        // 	注册所有监听消息
        public void RegisterAllMessage()
        {
            if (mbRegisterAllMessage == true) return;
            mbRegisterAllMessage = true;

            Game.GetInstance().SubscribeNetNotify((ushort)Protocol.NOTIFY_ADD_TITLE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)Protocol.NOTIFY_DEL_TITLE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)Protocol.NTF_VIP_LEVEL_CHANGED, HandleServerData);

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTERAOI, ProcessEnterAOI);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LEAVEAOI, ProcessLeaveAOI);

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, OnSwitchScene);
        }

        // 取消所有监听
        public void UnRegisterAllMessage()
        {
            if (mbRegisterAllMessage == false) return;
            mbRegisterAllMessage = false;

            Game.GetInstance().UnsubscribeNetNotify((ushort)Protocol.NOTIFY_ADD_TITLE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)Protocol.NOTIFY_DEL_TITLE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)Protocol.NTF_VIP_LEVEL_CHANGED, HandleServerData);

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ENTERAOI, ProcessEnterAOI);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LEAVEAOI, ProcessLeaveAOI);

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, OnSwitchScene);
        }


        // 消息处理
        public void HandleServerData(ushort protocol, byte[] data)
        {
            // Each handler parses its message from this wrapper with FromBin; protocols not listed
            // here are ignored.
            Net.ByteArray bin = new Net.ByteArray(data);

            switch (protocol)
            {
                case (ushort)Protocol.NOTIFY_ADD_TITLE:
                    ProcessNotifyAddTitle(bin);
                    break;
                case (ushort)Protocol.NOTIFY_DEL_TITLE:
                    ProcessNotifyDelTitle(bin);
                    break;
                case (ushort)Protocol.NTF_VIP_LEVEL_CHANGED:
                    ProcessNotifyVipLevelChanged(bin);
                    break;
            }
        }

        public void ProcessNotifyVipLevelChanged(Net.ByteArray bin)
        {
            zenvodor.protocol.ss2c.NotifyVipLevelChanged Protocol = new zenvodor.protocol.ss2c.NotifyVipLevelChanged();
            Protocol.FromBin(bin);

            // Actors are looked up with type AT_MAINPLAYER and serial_idx 0, using char_idx as
            // obj_idx; the add and delete handlers build the key the same way.
            UnitID char_id = new UnitID();
            char_id.obj_idx = Protocol.char_idx;
            char_id.type = (byte)Actor.ActorType.AT_MAINPLAYER;
            char_id.serial_idx = 0;

            // A VIP change whose char_idx equals the local actor's type_id is dropped; nothing
            // about VIP is stored in mItems.
            if (Protocol.char_idx == DBActor.LocalActorInfo.type_id)
            {
				return;
            }
            Actor ac = Game.GetInstance().MainInterface.GetActor(char_id);
            if (null != ac)
            {
                ac.SetVipIcon(Protocol.vip_level);
            }

        }


        // 处理增加称号
        public void ProcessNotifyAddTitle(Net.ByteArray bin)
        {
            zenvodor.protocol.ss2c.NotifyAddTitle Protocol = new zenvodor.protocol.ss2c.NotifyAddTitle();
            Protocol.FromBin(bin);

            // Duplicates are not checked: for char 7 with no entry, adding title 3 gives [3], and
            // a second identical notice gives [3, 3].
            if (mItems.ContainsKey(Protocol.char_idx))
            {
                mItems[Protocol.char_idx].Add(Protocol.title_idx);
            }
            else
            {
                mItems.Add(Protocol.char_idx, new List<uint>());
                mItems[Protocol.char_idx].Add(Protocol.title_idx);
            }

			UnitID char_id = new UnitID();
			char_id.obj_idx = Protocol.char_idx;
			char_id.type = (byte)Actor.ActorType.AT_MAINPLAYER;
			char_id.serial_idx = 0;

			// 更新头顶的称号
			Actor ac = Game.GetInstance().MainInterface.GetActor(char_id);
			if (null != ac)
			{
				ac.AddTitle(Protocol.title_idx);
			}

			if (OnNotifyAddTitleCallback != null)
			{
				OnNotifyAddTitleCallback(char_id, Protocol.title_idx);
			}
		}


        // 处理删除称号
        public void ProcessNotifyDelTitle(Net.ByteArray bin)
        {
            zenvodor.protocol.ss2c.NotifyDeleteTitle Protocol = new zenvodor.protocol.ss2c.NotifyDeleteTitle();
            Protocol.FromBin(bin);

            // 角色需要删除的称号
            if (mItems.ContainsKey(Protocol.char_idx))
            {
                mItems[Protocol.char_idx].Remove(Protocol.title_idx);
            }

			UnitID char_id = new UnitID();
			char_id.obj_idx = Protocol.char_idx;
			char_id.type = (byte)Actor.ActorType.AT_MAINPLAYER;
			char_id.serial_idx = 0;

			// 更新头顶的称号
			var ac = Game.GetInstance().MainInterface.GetActor(char_id);
			if (null != ac)
			{
				ac.DelTitle(Protocol.title_idx);
			}

			if (OnNotifyDelTitleCallback != null)
			{
				OnNotifyDelTitleCallback(char_id, Protocol.title_idx);
			}
		}

        // 角色进入AOI
        public void ProcessEnterAOI(CEventBaseArgs arg)
        {
            // The enter payload is read from arg.arg, unlike the leave handler, which casts the
            // event argument itself.
            var args = arg.arg as zenvodor.protocol.ss2c.UnitEnterAOI;
            if (null == args)
                return;

            // For a player, the stored list is replaced rather than merged: titles [5, 0, 9] leave
            // [5, 9], since zero entries are skipped.
            if (args.unit_idx.type == (ushort)Actor.ActorType.AT_MAINPLAYER)  // 玩家
            {
                // 替换称号
                if (mItems.ContainsKey(args.unit_idx.obj_idx))
                {
                    mItems[args.unit_idx.obj_idx].Clear();
                }
                else
                {
                    mItems.Add(args.unit_idx.obj_idx, new List<uint>());
                }

                foreach (var v in args.player.titles)
                {
                    if (v != 0)
                    {
                        mItems[args.unit_idx.obj_idx].Add(v);
                    }
                }
            }

            if (OnEnterAOICallback != null)
            {
                OnEnterAOICallback(args.unit_idx);
            }
        }

        // 角色离开AOI
        public void ProcessLeaveAOI(CEventBaseArgs arg)
        {
            // Non-CEventObjectArgs events return before the callback is reached.
            CEventObjectArgs args = arg as CEventObjectArgs;
            if (null == args)
                return;

            UnitID unit_idx = args.UID;

            // After removal GetTitles returns null and HasTitles returns 0 for this character
            // until it enters AOI again.
            if (mItems.ContainsKey(unit_idx.obj_idx))
            {
                mItems[unit_idx.obj_idx].Clear();
                mItems.Remove(unit_idx.obj_idx);
            }

            if (OnLeaveAOICallback != null)
            {
                OnLeaveAOICallback(unit_idx);
            }
        }

        // 切换场景事件处理
        void OnSwitchScene(CEventBaseArgs kArgs)
        {
            // Cached templates and request flags are dropped so the next GetTitleEffect for any
            // name loads again; waiting queues in mWaitings are left as they are.
            mEffects.Clear();
            mEffectsReq.Clear();
        }

        //////////////////////////////////////////////////////////////////
        //称号特效加载

        //获取称号特效

        public void GetTitleEffect(TitleTypeInfo info, deleOnTitleEffectLoaded callback)
        {
            // On a cache hit the instance is created and the callback invoked synchronously;
            // info.effect is used as a dictionary key, so it must not be null.
            if (mEffects.ContainsKey(info.effect) && null != mEffects[info.effect])
            {
                GameObject obj = GameObject.Instantiate(mEffects[info.effect]) as GameObject;
                if (null != callback)
                {
                    callback(info, obj);
                }
            }
            else
            {
                TitleEffectInfo e_info = new TitleEffectInfo();
                e_info.info = info;
                e_info.callback = callback;

                //加载特效
                if (!mEffectsReq.ContainsKey(info.effect))
                {
                    mEffectsReq.Add(info.effect, false);
                    Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(info.effect, OnAssetLoaded, null, e_info);
                }

                //处理排队
                if (!mWaitings.ContainsKey(info.effect))
                {
                    mWaitings[info.effect] = new List<TitleEffectInfo>();
                }
                mWaitings[info.effect].Add(e_info);
            }
        }

        protected void OnAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            TitleEffectInfo e_info = userData as TitleEffectInfo;
            if(null == e_info)
				return;

            UnityEngine.Object objAsset = obj;
            // When a bundle is returned, its mainAsset takes precedence over obj.
            if (null != bundle)
            {
                objAsset = bundle.mainAsset;
            }

            // With no asset, nothing is cached and no queued callback is invoked.
            if (null == objAsset)
			{
				Debug.LogError(string.Format("title effect {0} don't exist", name));
				return;
			}

            // The cache key is the request's effect name, not the name passed by the loader.
            if (!mEffects.ContainsKey(e_info.info.effect))
                mEffects.Add(e_info.info.effect, objAsset);

            if (mEffectsReq.ContainsKey(e_info.info.effect))
                mEffectsReq[e_info.info.effect] = true;


            if (mWaitings.ContainsKey(e_info.info.effect))
            {
                if (null != mWaitings[e_info.info.effect])
                {
                    // Every queued request with a callback gets its own instance: three waiting
                    // requests mean three Instantiate calls from one template.
                    foreach (var v in mWaitings[e_info.info.effect])
                    {
                        if (null != v.callback)
                        {

                            GameObject gameObj = GameObject.Instantiate(objAsset) as GameObject;
                            v.callback(v.info, gameObj);
                        }
                    }
                }
                // The queue is emptied and removed, so a later load of the same name starts a
                // fresh list.
                mWaitings[e_info.info.effect].Clear();
                mWaitings.Remove(e_info.info.effect);
            }
        }
    }
}
