/*
 * Tracks cooldowns keyed by type id, each a CDInstance holding a life time and an elapsed time in
 * milliseconds. In local mode a started cooldown takes its life time from the DBCooldown table.
 * Once Local is set false, server messages start cooldowns and overwrite their remaining time
 * instead. Update must be called every frame to advance all instances and drop finished ones, and
 * each add, removal or server change is announced through mkEventCtrl.
 */
using static zenvodor.protocol.ss2c;
using Net;
using System.Collections.Generic;

namespace ly
{

    public class CooldownCtrl
    {
        /// <summary>
        /// One running cooldown; its remaining time is life_time minus time, both in milliseconds.
        /// </summary>
        public class CDInstance {
            public bool local = true;
            public uint type_idx;
            public uint life_time;
            public uint time; // 运行时间，即已经过去了多久

            /// <summary>
            /// Advances elapsed time by the frame's delta converted to milliseconds and truncated,
            /// e.g. 0.0166 s adds 16. Returns true once the life time is reached, clamping time so
            /// the remaining time reads 0 rather than wrapping below zero.
            /// </summary>
            public bool  Update()
            {
                time += (uint)(UnityEngine.Time.deltaTime * 1000);
                if( time >= life_time)
                {
                    time = life_time;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reads the life_time column of the row keyed by the type id. If the lookup finds
            /// nothing it logs and returns with life_time left at 0, so the cooldown ends on the
            /// next Update.
            /// </summary>
            public void  InitFromCSV(uint in_type_idx, DBCSV db)
            {
                type_idx = in_type_idx;
                string col = db.Table.Select(type_idx.ToString(), "life_time");
                if( col == "")
                {
                    Game.GetInstance().LogError("No cd type!:" + type_idx);
                    return;
                }
                life_time = uint.Parse(col);
            }
        };

        /// <summary>
        /// CDE_AddCD and CDE_RemoveCD carry the type id, CDE_UpdateByServer carries the CDInstance,
        /// and CDE_CDlist carries either null or the updated id.
        /// </summary>
        public enum CDEvent
        {
            CDE_CDlist,
            CDE_AddCD,
            CDE_RemoveCD,
            CDE_UpdateByServer
        }

        // Cooldown ids the client looks up itself, unique beside the server's CooldownSort ids (102..2000) and 1005.
        public enum CD_TYPE
        {
            CD_PET_FEED_TOOK_DOWN = (int)PetManager.PET_FEED_CD,    // the pet's digestion after a feed
        }

        // Client operations held in the server cooldown list for a life time the caller gives.
        public enum OperationType
        {
            OT_OrderItemBag = 3001,         // sorting the bag
        }

        /// <summary>
        /// Message ids subscribed when Local turns false and matched in HandleServerData.
        /// </summary>
        private const ushort S2C_REP_CD_TIME_LIST = 19271;
        private const ushort S2C_NOTIFY_UPDATE_CD_TIME = 19272;

        public EventCtrlForBindEx<CDEvent> mkEventCtrl;

        private bool mLocalCD;
        /// <summary>
        /// Setting it false subscribes HandleServerData to both cooldown messages; unsubscribing
        /// happens only in Destroy.
        /// </summary>
        public bool Local
        {
            get
            {
                return mLocalCD;
            }
            set
            {
                mLocalCD = value;

                if( mLocalCD == false)
                {
                    // 订阅网络消息
                    Game.GetInstance().SubscribeNetNotify(S2C_REP_CD_TIME_LIST, HandleServerData);
                    Game.GetInstance().SubscribeNetNotify(S2C_NOTIFY_UPDATE_CD_TIME, HandleServerData);
                }
            }
        }

        private Dictionary<uint, CDInstance> mCDInstances;      // 实例集. Key: Type of Cooldown
        private List<uint>  mDeadCDs;                           // 用来作为延迟删除

        public CooldownCtrl()
        {
            mkEventCtrl = new EventCtrlForBindEx<CDEvent>();
            mLocalCD = true;
            mCDInstances = new Dictionary<uint, CDInstance>();
            mDeadCDs = new List<uint>();
        }

        /// <summary>
        /// Unsubscribes only if Local is false at the time of the call, mirroring what the setter
        /// subscribed.
        /// </summary>
        public void  Destroy()
        {
            if( mLocalCD == false)
            {
                // 取消订阅网络消息
                Game.GetInstance().UnsubscribeNetNotify(S2C_REP_CD_TIME_LIST, HandleServerData);
                Game.GetInstance().UnsubscribeNetNotify(S2C_NOTIFY_UPDATE_CD_TIME, HandleServerData);
            }
        }

        // 当前冷却中返回true
        public bool StartCD(uint type_idx, uint life_time = uint.MaxValue)
        {
            // An existing cooldown is left untouched, so a second start neither restarts nor
            // extends it. The life_time argument is ignored in local mode; in server mode it
            // defaults to uint.MaxValue, so the cooldown effectively lasts until the server
            // updates it.
            CDInstance inst = null;
            bool bExist =  mCDInstances.TryGetValue(type_idx, out inst);

            if(bExist)  
                return true;

            inst = new CDInstance();

            inst.time = 0;
            inst.local = mLocalCD;

            if (inst.local)
            {
                DBCSV db = DBManager.GetInstance().GetDB("DBCooldown") as DBCSV;
                if (db == null)
                {
                    Game.GetInstance().LogError("Cooldown database not exsit!");
                    return false;
                }
                inst.InitFromCSV(type_idx, db);
            }
            else
            {
                inst.type_idx = type_idx;
                inst.life_time = life_time;
            }
            // Add cannot hit a duplicate key here because the lookup above returned early for an
            // existing id.
            mCDInstances.Add(type_idx, inst);

            mkEventCtrl.FireEvent(CDEvent.CDE_AddCD, type_idx);

            return false;
        }

        public void CancelCD(uint type_idx)
        {
            bool bRemove = mCDInstances.Remove(type_idx);

            if( bRemove)
            {
                mkEventCtrl.FireEvent(CDEvent.CDE_RemoveCD, type_idx);
            }
        }

        // 一般只用于客户端，服务器端没必要清一堆冷却
        public void  ClearAllCD()
        {
            if(mCDInstances.Count == 0)
                return;

            // Keys are copied first because CancelCD removes entries, which would break an
            // enumeration of the live dictionary.
            uint[] keys = new uint[mCDInstances.Count];
            mCDInstances.Keys.CopyTo(keys, 0);

            foreach (uint key in keys)
            {
                CancelCD(key);
            }
        }

        /// <summary>
        /// Applies a server remaining time: life_time is set to it and time restarts at 0, so
        /// GetCDRemainTime then returns exactly remain_time. An unknown id is started instead, and
        /// a remaining time of 0 cancels a running one.
        /// </summary>
        public void OnCDUpdate(uint type_idx, uint remain_time)
        {
            // 查看是否已开始
            CDInstance inst = null;
            bool bExist = mCDInstances.TryGetValue(type_idx, out inst);

            // The start goes through StartCD, so if Local is true the table life time is used in
            // place of remain_time.
            if ( bExist == false )
            // 第一次通知需求开始CD
            {
                StartCD(type_idx, remain_time);
                return;
            }

            bool bChange = inst.life_time != remain_time;

            inst.life_time = remain_time;
            inst.time = 0; // 重计算已提前流逝的时间

            // CD结束了
            if( remain_time == 0)
            {
                CancelCD(type_idx);
            }
            else
            {
                // Sending the same remaining time twice still resets the elapsed time but fires no
                // update event.
                if(bChange)
                     mkEventCtrl.FireEvent(CDEvent.CDE_UpdateByServer, inst);
            }
        }

        public bool IsInCD(uint type_idx)
        {
            return mCDInstances.ContainsKey(type_idx);
        }

        public CDInstance GetCDInstance(uint type_idx)
        {
            CDInstance inst = null;
            bool bExist = mCDInstances.TryGetValue(type_idx, out inst);

            if( bExist)
                return inst;

            return null;
        }

        // 返回ms
        public uint GetCDRemainTime(uint type_idx)
        {
            CDInstance inst = null;
            bool bExist = mCDInstances.TryGetValue(type_idx, out inst);

            // uint.MaxValue marks an id that is not cooling down.
            if( bExist == false)
                return uint.MaxValue;

            // Cannot underflow because CDInstance.Update clamps time to life_time.
            return (inst.life_time - inst.time);
        }

        public void  Update()
        {
            // 更新实例
            foreach( CDInstance var in mCDInstances.Values)
            {
                // Finished ids are collected rather than cancelled here, since removing from the
                // dictionary while enumerating its Values throws.
                if( var.Update() ) // 结束了
                {
                    mDeadCDs.Add(var.type_idx);
                }
            }

            // 一起取消
            if( mDeadCDs.Count > 0)
            {
                foreach(uint var in mDeadCDs)
                {
                    CancelCD(var);
                }
                mDeadCDs.Clear();
            }
        }

        private void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray bytes = new ByteArray(data);

            switch (protocol)
            {
                case S2C_REP_CD_TIME_LIST:
                    {
                        // Each listed cooldown is started with its remaining time; ids already
                        // running are skipped by StartCD, so the list does not refresh them.
                        RepCdTimeListBase rep = new RepCdTimeListBase();
                        rep.FromBin(bytes);
                        foreach (RepCdListElem var in rep.items)
                        {
                            StartCD(var.cd_sort, var.cd_remain_time);
                        }

                        mkEventCtrl.FireEvent(CDEvent.CDE_CDlist, null);
                    }

                    break;
                case S2C_NOTIFY_UPDATE_CD_TIME:
                    {
                        NotifyUpdateCdTime rep = new NotifyUpdateCdTime();
                        rep.FromBin(bytes);

                        OnCDUpdate(rep.cd_sort, rep.cd_remain_time);

                        // Fired after OnCDUpdate, even when that call has already fired its own
                        // add, remove or update event.
                        mkEventCtrl.FireEvent(CDEvent.CDE_CDlist, rep.cd_sort);
                    }
                    break;
            }
        }
    }
}
