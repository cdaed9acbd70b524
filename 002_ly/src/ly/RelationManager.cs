/*
 * Keeps the client's friend list, keyed by object ID, in step with the server and lets the UI
 * react through four optional callbacks. RegisterAllMessage points four server messages at
 * HandlServerData, which decodes each one as a list, add, remove or update reply, edits the
 * dictionary and then calls the matching callback. Requests go out through NetClient: the list
 * request, adds after local checks, removals and auto-add. The object is a lazily created
 * singleton. Clear drops callbacks and friends but does not unsubscribe.
 */
using System.Collections.Generic;
using ly.ui;

namespace ly
{
    public class RelationManager
    {
        private static RelationManager instance = null;

        public delegate void deleRelationListCallback();

        /// <summary>
        /// Each callback is a single public delegate field, so assigning with = replaces any
        /// earlier subscriber, and Clear sets all four back to null.
        /// </summary>
        public deleRelationListCallback RelationListCallback;

        public delegate void deleRelationAddCallback(uint obj_id);

        public deleRelationAddCallback RelationAddCallback;

        public delegate void deleRelationRemoveCallback(uint obj_id);

        public deleRelationRemoveCallback RelationRemoveCallback;

        public delegate void deleRelationUpdateCallback(uint obj_id);

        public deleRelationUpdateCallback RelationUpdateCallback;

        Dictionary<uint, zenvodor.app.relation.RelationInfoForClient> mFriends = null;

        bool mbRegisterAllMessage = false;

        /// <summary>
        /// Static, and set only when a list reply is handled, so requests made before the first
        /// reply still go out. Clear resets it so that a later SendRequestRelationList sends again.
        /// </summary>
        static bool mbSendReqList = false;

        RelationManager()
        {
            mFriends = new Dictionary<uint, zenvodor.app.relation.RelationInfoForClient>();
        }

        public static RelationManager GetInstance()
        {
            if(instance == null)
            {
                instance = new RelationManager();
            }
            return instance;
        }

        /// <summary>
        /// Resets the callbacks, the friends and the list flag, but leaves the net subscriptions
        /// and mbRegisterAllMessage as they are.
        /// </summary>
        public void Clear()
        {
            RelationListCallback = null;
            RelationAddCallback = null;
            RelationRemoveCallback = null;
            RelationUpdateCallback = null;

            mbSendReqList = false;
            mFriends.Clear();
        }

        /// <summary>
        /// Returns 1 when the ID is a stored friend and 0 otherwise, as a byte rather than a bool.
        /// </summary>
        public byte IsFriend(uint obj_id)
        {
            if(mFriends.ContainsKey(obj_id))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The flag keeps HandlServerData from being subscribed twice. All four message IDs share
        /// that one handler, which branches on the protocol ID.
        /// </summary>
        public void RegisterAllMessage()
        {
            if(mbRegisterAllMessage)
            {
                return;
            }

            mbRegisterAllMessage = true;

            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_LIST, HandlServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_ADD, HandlServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_REMOVE, HandlServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_RELATION_UPDATE, HandlServerData);
        }

        public void UnRegisterAllMessage()
        {
            if(!mbRegisterAllMessage)
            {
                return;
            }

            mbRegisterAllMessage = false;

            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_LIST, HandlServerData);
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_ADD, HandlServerData);
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_REMOVE, HandlServerData);
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_RELATION_UPDATE, HandlServerData);
        }

        public void SendRequestRelationList()
        {
            if(mbSendReqList)
            {
                return;
            }

            zenvodor.protocol.c2ss.ReqRelationList req = new zenvodor.protocol.c2ss.ReqRelationList();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: empty name, missing local actor info,
        /// own name, 30 stored friends, then an existing name. Every failure except the missing
        /// actor info shows a notice.
        /// </summary>
        public bool SendAddFriendCheck(string name)
        {
            if(name.Length < 1)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("请您输入正确的好友名字!");
                return false;
            }

            zenvodor.app.unit.ActorInfo info = DBActor.LocalActorInfo;
            if(info == null)
            {
                return false;
            }
            if(name == info.name)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("不能添加自己为好友!");
                return false;
            }

            if (mFriends.Count >= 30)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("您的好友数量已经达到上限!");
                return false;
            }

            if (IsHavenThisFriend(name))
            {
                UINotifyMessageManager.GetInstance().ShowMessage("你们已经是好友了!");
                return false;
            }
            return true;
        }

        public void SendRelationAdd(string name,uint server_id, zenvodor.app.relation.RelatoinType type)
        {
            if(!SendAddFriendCheck(name))
            {
                return;
            }

            zenvodor.protocol.c2ss.ReqRelationAdd req = new zenvodor.protocol.c2ss.ReqRelationAdd();

            // Copies at most 25 UTF-8 bytes. For example, a name of nine three-byte characters is
            // 27 bytes, so only the first byte of the ninth character is copied.
            byte[] nameBytes = System.Text.Encoding.UTF8.GetBytes(name);
            for (int i = 0; i < nameBytes.Length && i < 25; i++)
            {
                req.name[i] = nameBytes[i];
            }

            req.server_id = server_id;
            // The relation type enum is sent as its ushort value.
            req.type = (ushort)type;

            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// Sends the removal without checking the local list; the dictionary changes only when the
        /// remove reply arrives.
        /// </summary>
        public void SendRelationRemove(uint obj_id)
        {
            zenvodor.protocol.c2ss.ReqRelationRemove req = new zenvodor.protocol.c2ss.ReqRelationRemove();
            req.obj_id = obj_id;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// No name is involved, so the 30-friend cap is the only check made locally.
        /// </summary>
        public void SendRelationAutoAdd()
        {
            if (mFriends.Count >= 30)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("您的好友数量已经达到上限!");
                return;
            }

            zenvodor.protocol.c2ss.ReqAutoAddFriend req = new zenvodor.protocol.c2ss.ReqAutoAddFriend();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        public zenvodor.app.relation.RelationInfoForClient GetRelationInfoByObjectID(uint id)
        {
            if(mFriends.ContainsKey(id))
            {
                return mFriends[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Scans every stored friend in turn, comparing names with ordinal string equality.
        /// </summary>
        public bool IsHavenThisFriend(string name)
        {
            foreach(zenvodor.app.relation.RelationInfoForClient info in mFriends.Values)
            {
                if(info.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later changes and any edits they
        /// make change the manager's own state.
        /// </summary>
        public Dictionary<uint, zenvodor.app.relation.RelationInfoForClient> GetAllRelations()
        {
            return mFriends;
        }

        /// <summary>
        /// Wraps the payload in a ByteArray and dispatches on the message ID; IDs other than the
        /// four subscribed ones are ignored.
        /// </summary>
        public void HandlServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray bin = new Net.ByteArray(data);

            switch (protocol)
            {
                case zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_LIST:
                    ProcessRelationList(bin);
                    break;
                case zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_ADD:
                    ProcessRelatonAdd(bin);
                    break;
                case zenvodor.protocol.ss2c.kMSGIDX_REP_RELATION_REMOVE:
                    ProcessRelationRemove(bin);
                    break;
                case zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_RELATION_UPDATE:
                    ProcessRelationUpdate(bin);
                    break;
            }
        }

        /// <summary>
        /// Marks the list as received before validating it, then merges the reply. Entries already
        /// stored are kept rather than replaced, and stored entries missing from the reply are not
        /// removed.
        /// </summary>
        public void ProcessRelationList(Net.ByteArray bin)
        {
            mbSendReqList = true;

            zenvodor.protocol.ss2c.RepRelationList proto = new zenvodor.protocol.ss2c.RepRelationList();
            proto.FromBin(bin);

            // An amount of 0 or above 32 is logged and dropped without calling the list callback,
            // even though mbSendReqList is already set.
            if(proto.amount == 0 || proto.amount > 32)
            {
                UnityEngine.Debug.LogError(string.Format("ProcessRelationList amout is out of range[{0}]", proto.amount));
                return;
            }

            for(ushort i = 0; i < proto.amount; i++)
            {
                zenvodor.app.relation.RelationInfoForClient info = proto.elems[i];
                if(info != null)
                {
                    if(!mFriends.ContainsKey(info.obj_id))
                    {
                        mFriends.Add(info.obj_id, info);
                    }
                }
            }

            if(RelationListCallback != null)
            {
                RelationListCallback();
            }
        }

        public void ProcessRelatonAdd(Net.ByteArray bin)
        {
            zenvodor.protocol.ss2c.RepRelationAdd proto = new zenvodor.protocol.ss2c.RepRelationAdd();
            proto.FromBin(bin);

            // A duplicate add reply leaves the stored entry untouched, but the add callback still
            // fires with the object ID.
            if(!mFriends.ContainsKey(proto.relation_info.obj_id))
            {
                mFriends.Add(proto.relation_info.obj_id, proto.relation_info);
            }

            if(RelationAddCallback != null)
            {
                RelationAddCallback(proto.relation_info.obj_id);
            }
        }

        public void ProcessRelationRemove(Net.ByteArray bin)
        {
            zenvodor.protocol.ss2c.RepRelationRemove proto = new zenvodor.protocol.ss2c.RepRelationRemove();
            proto.FromBin(bin);
            
            // Only relation_type 0 removes the entry, but the remove callback fires for every
            // type.
            if(proto.relation_type == 0)
            {
                if(mFriends.ContainsKey(proto.obj_id))
                {
                    mFriends.Remove(proto.obj_id);
                }
            }

            if(RelationRemoveCallback != null)
            {
                RelationRemoveCallback(proto.obj_id);
            }
        }

        public void ProcessRelationUpdate(Net.ByteArray bin)
        {
            zenvodor.protocol.ss2c.NotifyRelationUpdate proto = new zenvodor.protocol.ss2c.NotifyRelationUpdate();
            proto.FromBin(bin);

            // Edits level, vocation and online state in place on the stored object. The update
            // callback fires even for an ID that is not in the list.
            if (mFriends.ContainsKey(proto.obj_idx))
            {
                mFriends[proto.obj_idx].level = proto.level;
                mFriends[proto.obj_idx].vocation_type = proto.vocation_type;
                mFriends[proto.obj_idx].is_online = proto.is_online;
            }

            if(RelationUpdateCallback != null)
            {
                RelationUpdateCallback(proto.obj_idx);
            }
        }
    }
}
