/*
 * Caches camp war data pushed by the server on the client and hands it to the UI through optional
 * delegate callbacks. RegisterAllMessage points eight notify message IDs at HandleServerData.
 * HandleServerData wraps each payload in a ByteArray and routes it to a Process method. That
 * method decodes the protocol struct, updates the matching cache (camp member dictionaries,
 * top-three win ranking, battle report lines, own camp info, combat flag, activity state), then
 * invokes its callback if one is set. Getters hand out the stored collections themselves, so
 * callers see later updates. The static Send methods serialize a request and pass it to NetClient.
 */
using System.Collections;
using System.Collections.Generic;

using Net;
using zenvodor.protocol;
using zenvodor.app.activity;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly
{
    public class CampWarManager
    {
		/// <summary>
		/// Created on the first GetInstance call and reused afterwards; the constructor is private,
		/// so this is the only way to get a manager.
		/// </summary>
		private static CampWarManager instance = null;
		/// <summary>
		/// Replaced by a new object on every state notification; camp_war_state is the index used
		/// with StateNames.
		/// </summary>
		public class CampWarStateInfo
		{
			public byte camp_war_state = 0;
			public uint state_second_remain = 0;
		}

		public delegate void deleOnNotifyCampWarInfo();
		public delegate void deleOnNotifyCampWarPlayerList(Dictionary<uint, CampWarReportCampInfo> members);
		public delegate void deleOnNotifyCampWarPlayerLeave(uint id);
		public delegate void deleOnNotifyCampWarVoid();
		public delegate void deleOnNotifyCampWarCombatState(byte state);
		public delegate void deleOnNotifyCampWarBattleReport(string content);
		public deleOnNotifyCampWarInfo OnNotifyCampWarInfoCallback;
		public deleOnNotifyCampWarPlayerList OnNotifyCampWarPlayerListCallback;
		public deleOnNotifyCampWarPlayerLeave OnNotifyCampWarPlayerLeaveCallback;
		public deleOnNotifyCampWarVoid OnNotifyCampWarWinRankCallback;
		public deleOnNotifyCampWarCombatState OnNotifyCampWarCombatStateCallback;
		public deleOnNotifyCampWarBattleReport OnNotifyCampWarBattleReportCallback;
        public deleOnNotifyCampWarVoid OnNotifyCampWarStateInfoCallback;

        /// <summary>
        /// mGroups holds these same two dictionary objects under the attacker and defender keys.
        /// ClearMemeberList therefore also empties the groups, and replacing either field with a
        /// new dictionary would leave mGroups on the old one.
        /// </summary>
        Dictionary<uint, CampWarReportCampInfo> mMemberList1 = new Dictionary<uint,CampWarReportCampInfo>();
        Dictionary<uint, CampWarReportCampInfo> mMemberList2 = new Dictionary<uint,CampWarReportCampInfo>();
        Dictionary<byte, Dictionary<uint, CampWarReportCampInfo>> mGroups = new Dictionary<byte, Dictionary<uint, CampWarReportCampInfo>>();

        List<string> mBattleReport = new List<string>();
        /// <summary>
        /// Slot i holds the entry of rank i+1; a slot keeps its entry until a later ranking message
        /// overwrites it or Clear resets it.
        /// </summary>
        CampWarContinueWinInfoForClient[] mWinRank = new CampWarContinueWinInfoForClient[3];

		CampWarPlayerActivityInfo myCampWarInfo = null;

		/// <summary>
		/// Last combat flag from a COMBAT_STAT notify, read by GetAutoJoinState; it is 1 until the
		/// first notify arrives.
		/// </summary>
		byte stat = 1;
		CampWarStateInfo mCampWarStateInfo = null;

		public class GuildCompare : IComparer<CampWarContinueWinInfoForClient>
		{
			/// <summary>
			/// Orders entries by ascending rank and sorts null entries after non-null ones.
			/// </summary>
			public int Compare(CampWarContinueWinInfoForClient x, CampWarContinueWinInfoForClient y)
			{
				if (x == null)
					return 1;

				if (y == null)
					return -1;

				if (x.rank < y.rank)
					return -1;
				else if (x.rank > y.rank)
					return 1;
				else
					return -1;
			}
		}

		private CampWarManager()
		{
            // Only these two camp bytes are keys of mGroups, so GetGroupMemberList returns null
            // for any other value.
            mGroups.Add((byte)CampType.CAMP_TYPE_ATTACKER, mMemberList1);
            mGroups.Add((byte)CampType.CAMP_TYPE_DEFENSER, mMemberList2);
		}

		public static CampWarManager GetInstance()
		{
			if (instance == null)
			{
                instance = new CampWarManager();
			}

			return instance;
		}

		#region 提供给UI界面的
        /// <summary>
        /// Resets members, ranking slots and reports, but leaves myCampWarInfo, stat and the
        /// activity state as they were.
        /// </summary>
        public void Clear()
        {
            ClearMemeberList();
            this.mWinRank[0] = null;
            this.mWinRank[1] = null;
            this.mWinRank[2] = null;

            this.mBattleReport.Clear();
        }

        public void ClearMemeberList()
        {
            this.mMemberList1.Clear();
            this.mMemberList2.Clear();
        }

        public CampWarPlayerActivityInfo GetMyCampInfo()
        {
            return myCampWarInfo;
        }

        // 获取自动参战开关配置
        public byte GetAutoJoinState()
        {
            return stat;
        }

        public Dictionary<uint, CampWarReportCampInfo> GetGroupMemberList(byte g)
        {
            return mGroups.ContainsKey(g) ? mGroups[g] : null;
        }

        public CampWarReportCampInfo GetMemberInfo(uint id)
        {
            // Checks each camp dictionary in turn and returns the first match, or null when no
            // camp holds the id.
            CampWarReportCampInfo info;
            foreach (var g in mGroups.Keys)
            {
                if (mGroups[g].ContainsKey(id))
                {
                    info = mGroups[g][id];
                    return info;
                }
            }
            return null;
        }

        // 获取战报
        public List<string> GetBattleReports()
        {
            return this.mBattleReport;
        }

        public CampWarContinueWinInfoForClient[] GetWinRank()
        {
            return this.mWinRank;
        }

		public CampWarStateInfo GetCampWarStateInfo()
		{
			return mCampWarStateInfo;
		}

		/// <summary>
		/// Indexed by the state byte: 0, 1 and 2 pick the three phase labels, and GetStateName
		/// returns an empty string for 3 or more.
		/// </summary>
		private string[] StateNames = {"战斗即将开始", "战斗进行中", "活动已结束"};
		public string GetStateName(byte state)
		{
			if (state >= StateNames.Length)
				return "";

			return StateNames[state];
		}
		#endregion

		#region 服务器通讯
		public static void SendReqCampWarJoinOrLeaveCombat(byte join)
		{
			zenvodor.protocol.c2ss.ReqCampWarJoinOrLeaveCombat msg = new zenvodor.protocol.c2ss.ReqCampWarJoinOrLeaveCombat();
			// Local stat is not changed here; it only changes when a COMBAT_STAT notify is
			// handled.
			msg.req = join;
			NetClient.GetInstance().SendData(msg.ToBin());
		}

		public static void SendReqCampWarCureBlood(byte percent)
		{
			zenvodor.protocol.c2ss.ReqCampWarCureBlood msg = new zenvodor.protocol.c2ss.ReqCampWarCureBlood();
			msg.percent= percent;
			NetClient.GetInstance().SendData(msg.ToBin());
		}

        public uint GetCureCost(int times)
        {
            // Indexed by zero-based count: times 0 gives 200, 1 gives 500 and 2 gives 800, while 3
            // or more gives 0.
            if (times >= this.CureCost.Length)
                return 0;

            return this.CureCost[times];
        }

        private uint[] CureCost = {200, 500, 800};
		#endregion

		#region 服务器消息
		public void RegisterAllMessage()
		{
			// 通知帮战基本信息
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_INFO, HandleServerData);

			// 通知阵营中的玩家
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_PLAYER_JOIN_CAMP, HandleServerData);

			// 角色离开阵营
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_PLAYER_LEAVE_CAMP, HandleServerData);

			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_CONTINUE_WIN_RANKING, HandleServerData);

			// 角色参战/下线
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_COMBAT_STAT, HandleServerData);

			// 战报
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_REPORT, HandleServerData);

			// 角色回血
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_CURE_BLOOD, HandleServerData);

			// 活动状态
			Game.GetInstance().SubscribeNetNotify((ushort)E2Client.MSG_NOTIFY_CAMP_WAR_STATE, HandleServerData);
		}

		protected void HandleServerData(ushort protocol, byte[] data)
		{
			// Protocol IDs not matched by the switch below are read into this wrapper and then
			// ignored.
			ByteArray ba = new ByteArray(data);

			switch (protocol)
			{
				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_INFO:			// 通知帮战基本信息
					ProcessNotifyCampWarInfo(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_PLAYER_JOIN_CAMP:		// 通知阵营中的玩家
					ProcessNotifyCampWarPlayerJoinCamp(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_PLAYER_LEAVE_CAMP:		// 角色离开阵营
					ProcessNotifyCampWarPlayerLeaveCamp(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_CONTINUE_WIN_RANKING:
					ProcessNotifyCampWarContinueWinRanking(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_COMBAT_STAT:		// 角色参战/下线
					ProcessNotifyCampWarCombatStat(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_REPORT:			// 战报
					ProcessNotifyCampWarReport(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_CURE_BLOOD:		// 角色回血
					ProcessNotifyCure(ba);
					break;

				case (ushort)E2Client.MSG_NOTIFY_CAMP_WAR_STATE:		// 活动状态
					ProcessNotifyCampWarState(ba);
					break;
			}
		}

		protected void ProcessNotifyCampWarInfo(ByteArray bin)
		{
			NotifyCampWarInfo info = new NotifyCampWarInfo();
			info.FromBin(bin);

			// Replaces the cached own info as a whole; later cure notifications patch only its hp.
			myCampWarInfo = info.camp_info;

			if (OnNotifyCampWarInfoCallback != null)
				OnNotifyCampWarInfoCallback();
		}

		protected void ProcessNotifyCampWarPlayerJoinCamp(ByteArray bin)
		{
			NotifyCampWarPlayerJoinCampList info = new NotifyCampWarPlayerJoinCampList();
			info.FromBin(bin);

			// Collects only this message's entries, so the callback receives just the new or
			// changed players while mGroups keeps everyone.
			Dictionary<uint, CampWarReportCampInfo> members = new Dictionary<uint, CampWarReportCampInfo>();

			for (ushort i = 0; i < info.amount; ++i)
			{
                // Adds an unknown char_id or overwrites the existing entry in that camp; camp_type
                // must be one of the two keys registered in the constructor.
                if (!mGroups[info.elems[i].camp_type].ContainsKey(info.elems[i].char_id))
                {
                    mGroups[info.elems[i].camp_type].Add(info.elems[i].char_id, info.elems[i]);
                }
                else
                {
                    mGroups[info.elems[i].camp_type][info.elems[i].char_id] = info.elems[i];
                }

				members.Add(info.elems[i].char_id, info.elems[i]);
			}

			if (OnNotifyCampWarPlayerListCallback != null)
				OnNotifyCampWarPlayerListCallback(members);
		}

		protected void ProcessNotifyCampWarPlayerLeaveCamp(ByteArray bin)
		{
			NotifyCampWarPlayerLeaveCamp info = new NotifyCampWarPlayerLeaveCamp();
			info.FromBin(bin);

            // Removes the id from every camp; Remove on a missing key does nothing.
            foreach (var g in mGroups.Keys)
            {
                mGroups[g].Remove(info.char_id);
            }

			if (OnNotifyCampWarPlayerLeaveCallback != null)
				OnNotifyCampWarPlayerLeaveCallback(info.char_id);
		}


        protected void ProcessNotifyCampWarContinueWinRanking(ByteArray bin)
        {
            NotifyCampWarContinueWinRanking info = new NotifyCampWarContinueWinRanking();
            info.FromBin(bin);

            for (ushort i = 0; i < info.amount; ++i)
            {
                // Ranks outside 1..3 are logged and skipped. A valid rank such as 2 goes to slot
                // 1, and slots not named in the message keep their old entries.
                if (info.elems[i].rank < 1 || info.elems[i].rank > 3)
                {
                    Game.GetInstance().MainInterface.GetDebugUI().PushLog(string.Format("error rank {0} name {1} id {2}", info.elems[i].rank, info.elems[i].name, info.elems[i].char_id));
                    continue;
                }
                mWinRank[info.elems[i].rank - 1] = info.elems[i];
            }

            if (OnNotifyCampWarWinRankCallback != null)
                OnNotifyCampWarWinRankCallback();
        }

		protected void ProcessNotifyCampWarCombatStat(ByteArray bin)
		{
			NotifyCampWarCombatStat info = new NotifyCampWarCombatStat();
			info.FromBin(bin);
			// Stored before the callback runs, so a handler calling GetAutoJoinState already sees
			// the new value.
			stat = info.stat;

			if (OnNotifyCampWarCombatStateCallback != null)
				OnNotifyCampWarCombatStateCallback(info.stat);
		}

		protected void ProcessNotifyCampWarReport(ByteArray bin)
		{
			NotifyCampWarBattleReport info = new NotifyCampWarBattleReport();
			info.FromBin(bin);

			// Stays empty when the local player is neither winner nor loser; such a report is
			// neither stored nor announced.
			string report = "";
			if (info.winner != null && info.winner.char_id == DBActor.LocalActorInfo.obj_id)
			{
				string szCon = "";
				// Example: a loser_win_count of 3 yields a prefix about ending a 3-win streak, and
				// a continue_win of 1 selects the shorter format. A loser char_id of 0 changes the
				// verb and omits the opponent's name.
				if (info.win_info.loser_win_count > 1)
				{
					szCon = string.Format("终结对手[FFFF00]{0}[-]连胜，", info.win_info.loser_win_count);
				}
				if (info.win_info.continue_win > 1)
				{
					report = string.Format("{0}{1}，取得[FFFF00]{2}[-]连胜，{3}你获得[FFFF00]{4}[-]银币",
					                       (info.loser.char_id != 0) ? "你战胜了" : "你胜利了",
					                       (info.loser.char_id != 0) ? "[[FF0000]" + info.loser.name + "[-]]" : "",
					                       info.win_info.continue_win, szCon, info.win_info.silver);
				}
				else
				{
					report = string.Format("{0}{1}，{2}你获得[FFFF00]{3}[-]银币",
					                       (info.loser.char_id != 0) ? "你战胜了" : "你胜利了",
					                       (info.loser.char_id != 0) ? "[[FF0000]" + info.loser.name + "[-]]" : "" ,szCon, info.win_info.silver);
				}
			}
			else if (info.loser != null && info.loser.char_id == DBActor.LocalActorInfo.obj_id)
			{
				if (info.win_info.loser_win_count > 1)
				{
					report = string.Format("[[FF0000]{0}[-]]战胜了你，[FFFF00]{1}[-]连胜被终结，你获得[FFFF00]{2}[-]银币",
					                       info.winner.name, info.win_info.loser_win_count, info.win_info.silver);
				}
				else
				{
					report = string.Format("[[FF0000]{0}[-]]战胜了你，你获得[FFFF00]{1}[-]银币",
					                       info.winner.name, info.win_info.silver);
				}
			}

			if (report != "")
			{
				// Only non-empty reports are appended, and the list keeps growing until Clear.
				mBattleReport.Add(report);

				if (OnNotifyCampWarBattleReportCallback != null)
					OnNotifyCampWarBattleReportCallback(report);
			}
		}

		protected void ProcessNotifyCure(ByteArray bin)
		{
			NotifyCampWarCureBlood info = new NotifyCampWarCureBlood();
			info.FromBin(bin);
			// The hp is patched only if own info has already arrived, but the info callback fires
			// either way so the UI refreshes.
			if (myCampWarInfo != null)
			{
				myCampWarInfo.member_info.char_hp = info.char_hp;
			}

			if (OnNotifyCampWarInfoCallback != null)
				OnNotifyCampWarInfoCallback();
		}

        protected void ProcessNotifyCampWarState(ByteArray bin)
        {
            NotifyCampWarState info = new NotifyCampWarState();
            info.FromBin(bin);

            // A fresh object each time, so a reference obtained earlier from GetCampWarStateInfo
            // keeps the previous values.
            mCampWarStateInfo = new CampWarStateInfo();
            mCampWarStateInfo.camp_war_state = info.camp_war_state;
            mCampWarStateInfo.state_second_remain = info.state_second_remain;
            
            if (OnNotifyCampWarStateInfoCallback != null)
                OnNotifyCampWarStateInfoCallback();
        }
		#endregion
    }
}
