/*
 * Holds the client-side guild war state in one process-wide object. That state covers fief info
 * keyed by id, two camps with their bid info, member tables and life counts, the local player's
 * battle data, and a bounded set of battle reports. InitInstance must run before GetInstance,
 * which otherwise returns null. The constructor subscribes to the enter-game client event, so
 * ClearData runs each time a game is entered. Listeners are notified through FireEvent, which maps
 * EGuildWarEvent values onto the event controller. Camp member tables are cleared separately
 * through ClearCampMembers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using zenvodor.app.activity;
using Net;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
namespace ly
{
    public class GuildWarManager
    {
        #region Instance

        private static GuildWarManager mkInstance;

        public static void InitInstance()
        {
            // Each call replaces the instance, and the new constructor adds its own enter-game
            // subscription.
            mkInstance = new GuildWarManager();
        }

        public static GuildWarManager GetInstance()
        {
            return mkInstance;
        }

        private GuildWarManager()
        {
            mkFiefOjbectInfos = new Dictionary<uint, FiefObjectInfo>();
            mkMyGuildBidupInfo = new GuildBidupInfoForClient();
            // Slots 0 and 1 address the two camps. mkCampsMembers and mkCampsLifeCount use the
            // same two slots.
            mkGuildWarCamps = new GuildBidupInfoForClient[2];
            mkCampsMembers = new Dictionary<uint, GuildWarCharCampInfo>[2];
            mkCampsLifeCount = new uint[2];
            mkTopInfo = new GuildWarTopWinCharInfo();
            mkMyBattleInfo = new GuildWarCharBattleInfo();
            // The initial capacity matches SReportCount, the cap that GetFreeReportData enforces.
            mkAllReportData = new Queue<GuildWarReportData>(SReportCount);
            mkEventCtrl = new EventCtrlForBindEx<EGuildWarEvent>();
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTER_GAME, OnActorEnterGame);

            for (int i = 0; i < mkCampsMembers.Length; i++)
            {
                mkCampsMembers[i] = new Dictionary<uint, GuildWarCharCampInfo>();
            }

            for (int i = 0; i < mkCampsLifeCount.Length; i++)
            {
                mkCampsLifeCount[i] = 0;
            }

            for(int i=0; i<mkGuildWarCamps.Length; i++)
            {
                mkGuildWarCamps[i] = new GuildBidupInfoForClient();
            }

            Game.GetInstance();
        }
        #endregion

        /// <summary>
        /// Upper bound on retained battle reports. Once this many exist, each further request
        /// recycles the oldest one.
        /// </summary>
        public const int SReportCount = 10;

        /// <summary>
        /// FireEvent sends the ordinal as a uint, so EGWE_GuildListChange is 0 and
        /// EGWE_MyBattleFlagUpdate is 15. Inserting or reordering members changes the ids that
        /// listeners receive.
        /// </summary>
        public enum EGuildWarEvent
        {
            EGWE_GuildListChange,
            EGWE_BidUpList,
            EGWE_CharGildBidUp,
            EGWE_GuildBidUpResult,
            EGWE_DomainStateChange,
            EGWE_UpdateFieldReward,
            EGWE_BattleMemberList,
            EGWE_BattleMemberAddOrModify,
            EGWE_BattleMemberLeave,
            EGWE_GuildLifeCountUpdate,
            EGWE_TopInfoUpdate,
            EGWE_MyBattleInfoUpdate,
            EGWE_AbetCountUpdate,
            EGWE_MyAbetResult,
            EGWE_BattleReportUpdate,
            EGWE_MyBattleFlagUpdate,
        }

        public struct GuildListChangedParam
        {
            public int miIndex;
            public FiefObjectInfo mkFiefObjectInfo;
        }


        public void RegisterAllMsg()
        {
            Game kGame = Game.GetInstance();
        }

        public void UnregisterAllMsg()
        {
            Game kGame = Game.GetInstance();
        }

        /// <summary>
        /// Resets fief, report, top-win and own bid data. It leaves camp members, camp bid entries,
        /// life counts and the battle flag untouched.
        /// </summary>
        public void ClearData()
        {
            mkFiefOjbectInfos.Clear();
            muiActiveFiefIdx = 0;
            mkAllReportData.Clear();
            mkTopInfo.Reset();
            mkMyGuildBidupInfo.Reset();
        }

        public void OnGuildWarExit()
        {
            mbtMyBattleFlag = 0;
        }

        public void ClearCampMembers()
        {
            foreach (var items in mkCampsMembers)
            {
                items.Clear();
            }
        }

        void OnActorEnterGame(CEventBaseArgs kArgs)
        {
            ClearData();
        }

        public uint ActiveFiefIdx { get { return muiActiveFiefIdx; } }

        public void FireEvent(EGuildWarEvent eEvent, object kArgs)
        {
            mkEventCtrl.FireEvent((uint)eEvent, kArgs);
        }

        public FiefObjectInfo GetFiefObjectInfoByID(uint uiID)
        {
            FiefObjectInfo kInfo = null;
            // Returns null for an unknown id instead of throwing.
            if (mkFiefOjbectInfos.TryGetValue(uiID, out kInfo))
            {
                return kInfo;
            }
            return null;
        }

        public Dictionary<uint, GuildWarCharCampInfo> GetCampMembers(int iIndex)
        {
            // iIndex must be 0 or 1. Any other value throws IndexOutOfRangeException.
            return mkCampsMembers[iIndex];
        }

        public int GetCampsCount()
        {
            return mkGuildWarCamps.Length;
        }

        public GuildBidupInfoForClient GetCampInfo(int iIndex)
        {
            // An index at or past the camp count returns null. A negative index still throws.
            if (iIndex < mkGuildWarCamps.Length)
            {
                return mkGuildWarCamps[iIndex];
            }
            return null;
        }


        public GuildWarCharCampInfo MyInfo { get { return mkMyInfo; } }

        public uint MyAbetFief { get { return muiMyAbetFief; } }

        public ulong MyAbetGuildIdx { get { return mulMyAbetGuildIdx; } }

        public byte MyBattleFlag { get { return mbtMyBattleFlag; } }

        public bool HasFieldReward { get { return mbHasFieldReward; } }

        /// <summary>
        /// Keeps a ring of reused report objects. While fewer than SReportCount exist, a new one is
        /// appended. At the cap, the oldest is moved from head to tail and handed back with its
        /// previous contents, so callers must overwrite every field. Example: with reports A
        /// through J queued, the call returns A and the order becomes B through J, then A.
        /// </summary>
        public GuildWarReportData GetFreeReportData()
        {
            GuildWarReportData kData = null;
            if (mkAllReportData.Count < SReportCount)
            {
                kData = new GuildWarReportData();
                mkAllReportData.Enqueue(kData);
            }
            else
            {
                kData = mkAllReportData.Dequeue();
                mkAllReportData.Enqueue(kData);
            }
            return kData;
        }

        public GuildWarReportData[] GetAllReportData()
        {
            // Returns a new array in queue order, oldest first. Its elements are the same objects
            // that GetFreeReportData keeps reusing.
            return mkAllReportData.ToArray();
        }

        public static uint SLastSelectID = 0;
        public void SendRemove(uint uiID)
        {
            ReqGuildWarLeaveCombat msg = new ReqGuildWarLeaveCombat();
            // The message carries the static SLastSelectID as fief_idx. Callers must set
            // SLastSelectID before sending.
            msg.fief_idx = SLastSelectID;
            NetClient.GetInstance().SendData(msg.ToBin());
        }


        #region PrivateValue
        private Dictionary<uint, FiefObjectInfo> mkFiefOjbectInfos;
        private uint muiActiveFiefIdx;

        private GuildWarCharCampInfo mkMyInfo;
        private uint muiMyAbetFief;
        private ulong mulMyAbetGuildIdx;
        private byte mbtMyBattleFlag;
        public bool mbHasFieldReward;
        public GuildBidupInfoForClient mkMyGuildBidupInfo;
        public GuildBidupInfoForClient[] mkGuildWarCamps;
        public Dictionary<uint, GuildWarCharCampInfo>[] mkCampsMembers;
        public uint[] mkCampsLifeCount;
        public GuildWarTopWinCharInfo mkTopInfo;
        public GuildWarCharBattleInfo mkMyBattleInfo;
        private Queue<GuildWarReportData> mkAllReportData;

        public EventCtrlForBindEx<EGuildWarEvent> mkEventCtrl;
        #endregion
    }
}
