/*
 * Keeps one shared client copy of the player's gift packages, keyed by type_idx, along with the
 * login day and flag value from the last full list. RegisterAllMessage routes three server
 * notifies to HandleServerData, which wraps the bytes in a ByteArray and sends them to a full-list
 * replace, an add that merges amounts, or a delete. Each handler updates mItems first, then fires
 * its own callback and then the shared change callback, so listeners read the new state. Two
 * static senders build draw and redeem requests and pass their bytes to NetClient without touching
 * the cache.
 */
using System.Collections.Generic;
using zenvodor.app.unit;
using zenvodor.app.item;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using Net;

namespace ly
{
    /// <summary>
    /// Client copy of the gift packages, keyed by type_idx, kept in step through notifies
    /// 19402-19404.
    /// </summary>
    public class RewardManager
    {
        public delegate void deleOnNotifyGiftPackageList();

        /// <summary>
        /// Fired after a full list has replaced mItems, before the shared change callback.
        /// </summary>
        public deleOnNotifyGiftPackageList OnNotifyGiftPackageListCallback;

        public delegate void deleOnNotifyAddDelGiftPackage(uint id);

        /// <summary>
        /// Receives the type_idx of the added package, whether it was new or merged into an
        /// existing entry.
        /// </summary>
        public deleOnNotifyAddDelGiftPackage OnNotifyAddGiftPackageCallback;

        public deleOnNotifyAddDelGiftPackage OnNotifyDelGiftPackageCallback;

        public delegate void deleOnNotifyGiftChange();

        /// <summary>
        /// Fired after every list, add and delete notify, always after the more specific callback.
        /// </summary>
        public deleOnNotifyGiftChange OnNotifyGiftChangeCallback;

        /// <summary>
        /// Public field, so outside code can read or change the cache directly; a key always equals
        /// its value's type_idx.
        /// </summary>
        public Dictionary<uint, GiftPackageInfo> mItems;

        private static RewardManager instance = null;

        /// <summary>
        /// Holds continue_online_days from the last list notify; stays 0 until one arrives.
        /// </summary>
        private byte mLoginDay;

        /// <summary>
        /// Holds the raw flags value from the last list notify and is returned by GetFlags.
        /// </summary>
        private uint mFlag;

        RewardManager()
        {
            mItems = new Dictionary<uint, GiftPackageInfo>();
        }

        /// <summary>
        /// The instance is created lazily on the first call.
        /// </summary>
        public static RewardManager GetInstance()
        {
            if(instance == null)
            {
                instance = new RewardManager();
            }
            return instance;
        }

        /// <summary>
        /// Only the packages are cleared; callbacks, login day and flags are kept.
        /// </summary>
        public void Clear()
        {
            mItems.Clear();
        }

        public bool HasReward()
        {
            // Counts entries, not amounts, so a stored package whose gift_amount is 0 still makes
            // this true.
            return !(mItems.Count == 0);
        }

        public GiftPackageInfo GetPackageInfo(uint id)
        {
            if(mItems.ContainsKey(id))
            {
                // Returns the stored object itself, so changes through it alter the cache.
                return mItems[id];
            }
            return null;
        }

        public uint GetFlags()
        {
            return mFlag;
        }

        public byte GetLoginDay()
        {
            return mLoginDay;
        }

        /// <summary>
        /// Needs no instance, and the cache is left unchanged until the server sends a notify.
        /// </summary>
        public static void SendReqDrawGiftPackage(uint id)
        {
            ReqDrawGiftPackage req = new ReqDrawGiftPackage();
            req.type_idx = id;
            NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// The code is sent as UTF-8 and cut to the length of req.redeem_code.
        /// </summary>
        public static void SendReqRedeemCode(string code)
        {
            ReqRedeemCode req = new ReqRedeemCode();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(code);
            // A code shorter than the field leaves the remaining bytes at the values the new
            // request starts with.
            for(int i = 0; i < bytes.Length && i < req.redeem_code.Length; i++)
            {
                req.redeem_code[i] = bytes[i];
            }
            NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// No guard flag here: calling it twice subscribes the handler twice.
        /// </summary>
        public void RegisterAllMessage()
        {
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GIFT_PACKAGE_LIST, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_ADD_GIFT_PACKAGE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_DELETE_GIFT_PACKAGE, HandleServerData);
        }

        public void UnRegisterAllMessage()
        {
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GIFT_PACKAGE_LIST, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_ADD_GIFT_PACKAGE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_DELETE_GIFT_PACKAGE, HandleServerData);
        }

        public void HandleServerData(ushort protocol, byte[] data)
        {
            // A new ByteArray is built for every message; for any protocol not listed below it is
            // left unused.
            ByteArray bin = new ByteArray(data);

            switch (protocol)
            {
                case kMSGIDX_NOTIFY_GIFT_PACKAGE_LIST:
                    ProcessNotifyGiftPackageList(bin);
                    break;
                case kMSGIDX_NOTIFY_ADD_GIFT_PACKAGE:
                    ProcessNotifyAddGiftPackage(bin);
                    break;
                case kMSGIDX_NOTIFY_DELETE_GIFT_PACKAGE:
                    ProcessNotifyDelGiftPackage(bin);
                    break;
            }
        }

        /// <summary>
        /// Login day and flags are overwritten, and the held packages are replaced by the list.
        /// </summary>
        protected void ProcessNotifyGiftPackageList(ByteArray bin)
        {
            NotifyGiftPackageList proto = new NotifyGiftPackageList();
            proto.FromBin(bin);

            // Both values are overwritten before the packages, so callbacks see them already
            // updated.
            mLoginDay = proto.continue_online_days;
            mFlag = proto.flags;

            // Clearing first means packages missing from the new list are dropped.
            mItems.Clear();
            for(int i = 0; i < proto.amount; i++)
            {
                // If one list repeats a type_idx, the first element is kept and later ones are
                // skipped.
                if (!mItems.ContainsKey(proto.elems[i].type_idx))
                {
                    mItems.Add(proto.elems[i].type_idx, proto.elems[i]);
                }
            }
            if (OnNotifyGiftPackageListCallback != null)
            {
                OnNotifyGiftPackageListCallback();
            }
            if(OnNotifyGiftChangeCallback != null)
            {
                OnNotifyGiftChangeCallback();
            }

            // Runs after both callbacks; its body is empty.
            UpdateBindAccountState();
        }

        public void UpdateBindAccountState()
        {
        }

        /// <summary>
        /// A package already held has its amount increased; a new one is stored as a fresh object.
        /// E.g. 2 held plus 3 added gives 5.
        /// </summary>
        protected void ProcessNotifyAddGiftPackage(ByteArray bin)
        {
            NotifyAddGiftPackage proto = new NotifyAddGiftPackage();
            proto.FromBin(bin);

            // A fresh object is built before the lookup but is stored only when the type_idx is
            // new.
            GiftPackageInfo info = new GiftPackageInfo();
            info.type_idx = proto.type_idx;
            info.gift_amount = proto.gift_amount;

            if(mItems.ContainsKey(info.type_idx))
            {
                // Merging adds into the stored object, so references taken earlier through
                // GetPackageInfo see the new total.
                mItems[info.type_idx].gift_amount += proto.gift_amount;
            }
            else
            {
                mItems.Add(info.type_idx, info);
            }

            if(OnNotifyAddGiftPackageCallback != null)
            {
                OnNotifyAddGiftPackageCallback(info.type_idx);
            }
            if(OnNotifyGiftChangeCallback != null)
            {
                OnNotifyGiftChangeCallback();
            }
        }

        /// <summary>
        /// The delete callbacks fire even when the id was not held.
        /// </summary>
        protected void ProcessNotifyDelGiftPackage(ByteArray bin)
        {
            NotifyDeleteGiftPackage proto = new NotifyDeleteGiftPackage();
            proto.FromBin(bin);

            // The whole entry is removed regardless of its gift_amount.
            if(mItems.ContainsKey(proto.type_idx))
            {
                mItems.Remove(proto.type_idx);
            }

            if(OnNotifyDelGiftPackageCallback != null)
            {
                OnNotifyDelGiftPackageCallback(proto.type_idx);
            }
            if(OnNotifyGiftChangeCallback != null)
            {
                OnNotifyGiftChangeCallback();
            }
        }
    }
}
