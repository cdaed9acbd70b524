/*
 * Client side of the monster invasion feature: it turns server notifications into unit create and
 * destroy requests and listener callbacks, and sends the battle request when the local player uses
 * an invasion portal. RegisterAllMessage routes three network message ids to HandlServerData,
 * which decodes the payload and dispatches to the matching Process method, and hooks the transfer
 * event to OnEnterPortal. Monsters are not built here directly; CreateMonster and DeleteMonster
 * queue entries through Game.PushUnitCacheData.
 */
using System.Collections.Generic;
using Net;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using zenvodor.app;
using zenvodor.app.unit;
using UnityEngine;
using static zenvodor.protocol.c2ss;

namespace ly
{
    // 异域入侵管理
    public class MonsterInvasionManager
    {
        /// <summary>
        /// Created on the first GetInstance call and kept in this static field afterwards.
        /// </summary>
        private static MonsterInvasionManager instance;

        public class MonsterData
        {
            public uint type_idx;
            public uint obj_idx;
            public Position pos;
            public GameObject obj;
        }

        /// <summary>
        /// Listeners set these delegates from outside; each Process method checks for null before
        /// calling, so leaving one unset is allowed.
        /// </summary>
        public delegate void deleNotifyMonsterInvasionStat(uint time);
        public delegate void deleNotifyMonsterInvasionAdd(MonsterData data);
        public delegate void deleNotifyMonsterInvasionRemove(uint index);

        public deleNotifyMonsterInvasionStat NotifyMonsterInvasionTimesCallback;
        public deleNotifyMonsterInvasionAdd NotifyMonsterInvasionAddCallback;
        public deleNotifyMonsterInvasionRemove NotifyMonsterInvasionRemoveCallback;
        private Dictionary<uint, MonsterData> mList;

        private MonsterInvasionManager()
        {
            mList = new Dictionary<uint, MonsterData>();
        }

        public static MonsterInvasionManager GetInstance()
        {
            if (instance == null)
            {
                instance = new MonsterInvasionManager();
            }
            return instance;
        }

        /// <summary>
        /// Uses no instance state: the request carries only the object index, serialized with ToBin
        /// and sent through the network client.
        /// </summary>
        public static void SendReqMonsterInvasionBattle(uint index)
        {
            ReqMonsterInvasionBattle msg = new ReqMonsterInvasionBattle();
            msg.obj_idx = index;
            Net.NetClient.GetInstance().SendData(msg.ToBin());
        }


        // 异域入侵部分
        protected void CreateMonster(MonsterData data)
        {
            // Server coordinates are scaled down by 100 and the server's y becomes world z, with
            // height left at 0; e.g. pos (1250, 340) gives (12.5, 0, 3.4).
            Vector3 pos = Vector3.zero;
            pos.x = data.pos.x / 100.0f;
            pos.z = data.pos.y / 100.0f;
            // The unit id is the invasion type, the server object index and serial 0;
            // DeleteMonster fills the same fields so its destroy entry names the same unit.
            UnitID id = new UnitID();
            id.type = (byte)EUnitType.UNITTYPE_INVASION;
            id.obj_idx = data.obj_idx;
            id.serial_idx = 0;
            Game.UnitCacheInfo cacheData = new Game.UnitCacheInfo();
            cacheData.UnitID = id;
            cacheData.PosBorn = pos;
            cacheData.CacheType = Game.UnitCacheInfo.EType.ET_Create;
            cacheData.AOIPlayer.type_idx = data.type_idx;
            Game.GetInstance().PushUnitCacheData(cacheData);
        }

        protected void DeleteMonster(uint obj_idx)
        {
            UnitID id = new UnitID();
            id.type = (byte)EUnitType.UNITTYPE_INVASION;
            id.obj_idx = obj_idx;
            id.serial_idx = 0;
            Game.UnitCacheInfo cacheData = new Game.UnitCacheInfo();
            cacheData.UnitID = id;
            cacheData.CacheType = Game.UnitCacheInfo.EType.ET_Destroy;
            Game.GetInstance().PushUnitCacheData(cacheData);
        }

        public void AddInvasion(Game.UnitCacheInfo info)
        {
        }

        public void RemoveInvasion(Game.UnitCacheInfo info)
        {
           
        }

        protected void OnEnterPortal(CEventBaseArgs args)
        {
            // The event arguments are cast with as; the handler acts only for the local player
            // entering a portal of the monster invasion type.
            CEventTransferArgs arg = args as CEventTransferArgs;

            if (arg.TargetActor is LocalPlayer && arg != null && PortalType.PT_MonsterInvasion == arg.Type)
            {
                // Entry is refused with an on-screen message when the portal's city_type_idx
                // exceeds the local actor's level.
                if(arg.Portal.city_type_idx > DBActor.LocalActorInfo.level)
                {
                    ly.ui.UINotifyMessageManager.GetInstance().ShowMessage("等级不足，目标过于危险");
                    return; 
                }

                // Free bag slots choose the path: 0, or 1 to 2, each show a confirmation dialog
                // that is handed OnSendMonsterInvasionBattle with TargetID as its parameter, while
                // 3 or more send at once. E.g. 2 free slots shows the nearly-full dialog.
                if (ItemManager.GetInstance().GetEmptyCountInBag() == 0)
                {
                    ly.ui.UIManager.GetInstance().ShowNoticeDlg("您的背包已满，将无法获得掉落道具，是否继续？", OnSendMonsterInvasionBattle, null, arg.TargetID);
                }
                else if (ItemManager.GetInstance().GetEmptyCountInBag() < 3)
                {
                    ly.ui.UIManager.GetInstance().ShowNoticeDlg("您的背包快满，可能无法获得掉落道具，是否继续？", OnSendMonsterInvasionBattle, null, arg.TargetID);
                }
                else
                {
                    SendReqMonsterInvasionBattle(arg.TargetID);
                }
                
            }
        }
        protected void OnSendMonsterInvasionBattle(object param)
        {
            // The unboxing cast only succeeds if the parameter is a boxed uint; any other boxed
            // type throws.
            uint index = (uint)param;
            SendReqMonsterInvasionBattle(index);
        }
        // 异域入侵部分End

        public void RegisterAllMessage()
        {
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MONSTER_INVASION_TIMES, HandlServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MONSTER_INVASION_ADD, HandlServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MONSTER_INVASION_REMOVE, HandlServerData);

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRANSFER, OnEnterPortal);
            }

        public void UnRigisterAllMessage()
        {
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_MONSTER_INVASION_TIMES, HandlServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_MONSTER_INVASION_ADD, HandlServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_MONSTER_INVASION_REMOVE, HandlServerData);

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRANSFER, OnEnterPortal);
        }

        protected void HandlServerData(ushort protocol,  byte[] data)
        {
            // The payload is wrapped once and handed to the decoder for its id; ids other than the
            // three registered ones fall through the switch without effect.
            ByteArray bin = new ByteArray(data);
            ushort u = protocol;
            switch (u)
            {
                case kMSGIDX_NOTIFY_MONSTER_INVASION_TIMES:
                    ProcessNotifyMonsterInvasionTimes(bin);
                    break;
                case kMSGIDX_NOTIFY_MONSTER_INVASION_ADD:
                    ProcessNotifyMonsterInvasionAdd(bin);
                    break;
                case kMSGIDX_NOTIFY_MONSTER_INVASION_REMOVE:
                    ProcessNotifyMonsterInvasionRemove(bin);
                    break;
            }
        }

        protected void ProcessNotifyMonsterInvasionTimes(ByteArray bin)
        {
            NotifyMonsterInvasionTimes msg = new NotifyMonsterInvasionTimes();
            msg.FromBin(bin);
            if (NotifyMonsterInvasionTimesCallback != null)
            {
                // The listener receives 10 minus the server's time value, e.g. a time of 3 is
                // reported as 7.
                NotifyMonsterInvasionTimesCallback(10 - msg.time);
            }
        }

        protected void ProcessNotifyMonsterInvasionAdd(ByteArray bin)
        {
            NotifyMonsterInvasionAdd msg = new NotifyMonsterInvasionAdd();
            msg.FromBin(bin);
            // Each of the first amount entries in elems becomes one MonsterData, is queued for
            // creation and is then reported to the listener, in that order; an amount of 0 does
            // nothing.
            for (ushort i = 0; i < msg.amount; i++)
            {
                MonsterData data = new MonsterData();
                data.type_idx = msg.elems[i].type_idx;
                data.obj_idx = msg.elems[i].obj_idx;
                data.pos = msg.elems[i].pos;
                CreateMonster(data);

                if (NotifyMonsterInvasionAddCallback != null)
                {
                    NotifyMonsterInvasionAddCallback(data);
                }
            }
        }

        protected void ProcessNotifyMonsterInvasionRemove(ByteArray bin)
        {
            NotifyMonsterInvasionRemove msg = new NotifyMonsterInvasionRemove();
            msg.FromBin(bin);
            // The destroy entry is queued before the listener hears of the removal, with the same
            // object index for both.
            DeleteMonster(msg.obj_idx);

            if (NotifyMonsterInvasionRemoveCallback != null)
            {
                NotifyMonsterInvasionRemoveCallback(msg.obj_idx);
            }
        }
    }
}
