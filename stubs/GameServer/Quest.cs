// Stand-in of the game server's quest family (see Server.cs): the quests of quest.csv that a character may accept,
// has accepted and has finished. A new character may accept the first quest of each chain (one that no quest names
// as its next) and the daily quests (type 3); an accepted quest is done at once when the table asks nothing to
// complete it, otherwise once its kills or instance clearings (counted in play, see Count) reach the table's values,
// or once a paid auto-finish is asked; a committed one is finished and its next quest may be accepted; an abandoned
// one may be accepted again; a refresh offers every daily not accepted again. At each scene entry the lists are
// sent, with the finished instances (both go to the client's quest manager). A commit gives the table's rewards (the
// exp through Level.cs), and the paid finish and the refresh take the gold that the quest window names. A daily is
// counted once when it is finished, by the paid finish or else at its commit, and the count sent (tach_can_finish_times);
// a daily is accepted only while fewer than ten are finished or accepted (kDailies).
// Not the real server's rules: no talks are counted.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.quest;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Quest
	{
		// What the stand-in holds of a character's quests: the acceptable ones, the accepted ones with their status
		// (1 accepted, 2 done) and the counts of their requirements, and the finished ones.
		public class Book
		{
			public readonly List<ushort> CanAccept = new List<ushort>();
			public readonly Dictionary<ushort, byte> Active = new Dictionary<ushort, byte>();
			public readonly Dictionary<ushort, short[]> Counts = new Dictionary<ushort, short[]>();
			public readonly List<ushort> Finished = new List<ushort>();
			public readonly HashSet<ushort> Paid = new HashSet<ushort>();   // dailies done by the paid finish, counted then
			public byte DailiesFinished;
			public bool Started;
		}

		const byte kAccepted = 1, kDone = 2;
		const int kDaily = 3;

		static readonly ConditionalWeakTable<Character, Book> sBooks = new ConditionalWeakTable<Character, Book>();

		public static Book Of(Character c)
		{
			Book book = sBooks.GetOrCreateValue(c);
			if (!book.Started)
			{
				book.Started = true;
				book.CanAccept.AddRange(Firsts());
			}
			return book;
		}

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_QUEST_ACCEPT, OnAccept);
			server.On(c2ss.kMSGIDX_REQ_QUEST_COMMIT, OnCommit);
			server.On(c2ss.kMSGIDX_REQ_QUEST_ABANDON, OnAbandon);
			server.On(c2ss.kMSGIDX_REQ_QUEST_TACH_REFRESH, OnRefresh);
			server.On(c2ss.kMSGIDX_REQ_QUEST_TACH_AUTO_FINISH, OnAutoFinish);
		}

		static csv.Table Table()
		{
			return Items.Table("quest");
		}

		static int Type(ushort quest)
		{
			return int.Parse(Table().Select(quest.ToString(), "quest_type"));
		}

		// The quests that start a chain, and the dailies.
		static List<ushort> Firsts()
		{
			csv.Table t = Table();
			HashSet<string> led = new HashSet<string>();
			for (int row = 0; row < t.Count; row++)
				led.Add(t.Select(row, "next_quest_idx"));
			List<ushort> firsts = new List<ushort>();
			for (int row = 0; row < t.Count; row++)
			{
				if (!led.Contains(t.Select(row, "type_idx")) || t.Select(row, "quest_type") == kDaily.ToString())
					firsts.Add(ushort.Parse(t.Select(row, "type_idx")));
			}
			return firsts;
		}

		// At each scene entry: the accepted quests, the acceptable ones, the finished ones, then the instances.
		public static void OnEnterScene(Session s)
		{
			Book book = Of(s.Character);
			ByteArray active = Wire.Header(ss2c.kMSGIDX_NOTIFY_ACTIVE_QUEST_LIST);
			active.Put((ushort)book.Active.Count);
			foreach (KeyValuePair<ushort, byte> q in book.Active)
			{
				active.Put(q.Key);
				active.Put(q.Value);
				PutCounts(active, book, q.Key);
			}
			s.Send(active.GetData());
			SendCanAccept(s, book.CanAccept, false);
			ByteArray finished = Wire.Header(ss2c.kMSGIDX_NOTIFY_FINISHED_QUEST_LIST);
			finished.Put((ushort)book.Finished.Count);
			foreach (ushort q in book.Finished)
				finished.Put(q);
			s.Send(finished.GetData());
			Instance.OnEnterScene(s);
		}

		static void SendCanAccept(Session s, List<ushort> quests, bool clean)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CAN_ACCEPT_QUEST_LIST);
			bin.Put((byte)(clean ? 1 : 0));
			bin.Put((ushort)quests.Count);
			foreach (ushort q in quests)
				bin.Put(q);
			s.Send(bin.GetData());
		}

		static void SendStatus(Session s, ushort quest, byte status)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_QUEST_UPDATED);
			bin.Put(quest);
			bin.Put(status);
			PutCounts(bin, Of(s.Character), quest);
			s.Send(bin.GetData());
		}

		// The four counts of a quest's requirements, as the quest lists and updates carry them.
		static void PutCounts(ByteArray bin, Book book, ushort quest)
		{
			short[] counts;
			book.Counts.TryGetValue(quest, out counts);
			for (int i = 0; i < 4; i++)
				bin.Put(counts != null ? counts[i] : (short)0);
		}

		// What a character did in play (Instance.cs): a monster of that type killed (requirement 1, in the quest's
		// instance) or an instance of that id cleared (requirement 4). Each accepted quest that asks for it counts it,
		// and is done once each of its requirements reaches the table's value.
		public static void Count(Session s, byte requirement, uint type)
		{
			csv.Table t = Table();
			Book book = Of(s.Character);
			foreach (ushort quest in new List<ushort>(book.Active.Keys))
			{
				string key = quest.ToString();
				if (book.Active[quest] != kAccepted || (requirement == QuestRequired.eReq_KillMonster
					&& t.Select(key, "instance_id") != s.Character.Scene.ToString()))
					continue;
				short[] counts = book.Counts[quest];
				bool counted = false, done = true;
				for (int i = 0; i < int.Parse(t.Select(key, "count_complete_required")); i++)
				{
					int value = int.Parse(t.Select(key, "complete_required_value_" + i));
					if (counts[i] < value && t.Select(key, "complete_required_req_idx_" + i) == requirement.ToString()
						&& t.Select(key, "complete_required_type_idx_" + i) == type.ToString())
					{
						counts[i]++;
						counted = true;
					}
					done &= counts[i] >= value;
				}
				if (!counted)
					continue;
				if (done)
					book.Active[quest] = kDone;
				SendStatus(s, quest, book.Active[quest]);
			}
		}

		static void SendRemove(Session s, ushort quest, byte reason)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_QUEST_REMOVE_QUEST);
			bin.Put(reason);
			bin.Put(quest);
			s.Send(bin.GetData());
		}

		// The quest id of a request that carries only one.
		static ushort Requested(Session s, ByteArray bin)
		{
			PackBaseCTS head = new PackBaseCTS(0);
			head.FromBin(bin);
			ushort quest;
			bin.Get_(out quest);
			return quest;
		}

		static void OnAccept(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			ushort quest = Requested(s, bin);
			Book book = Of(s.Character);
			if (!book.CanAccept.Contains(quest) || (Type(quest) == kDaily && book.DailiesFinished
				+ new List<ushort>(book.Active.Keys).FindAll(q => Type(q) == kDaily && !book.Paid.Contains(q)).Count >= kDailies))
			{
				ByteArray fail = Wire.Header(ss2c.kMSGIDX_REP_QUEST_ACCEPT_FAIL);
				fail.Put(quest);
				s.Send(fail.GetData());
				return;
			}
			book.CanAccept.Remove(quest);
			byte status = Table().Select(quest.ToString(), "count_complete_required") == "0" ? kDone : kAccepted;
			book.Active[quest] = status;
			book.Counts[quest] = new short[4];
			SendStatus(s, quest, status);
		}

		static void OnCommit(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			ushort quest = Requested(s, bin);
			Book book = Of(s.Character);
			byte status;
			if (!book.Active.TryGetValue(quest, out status) || status != kDone)
				return;
			book.Active.Remove(quest);
			book.Counts.Remove(quest);
			book.Finished.Add(quest);
			if (Type(quest) == kDaily && !book.Paid.Remove(quest))
				CountDaily(s, book);
			SendRemove(s, quest, 0);
			Level.AddExp(s, Reward(s, quest));
			ushort next = ushort.Parse(Table().Select(quest.ToString(), "next_quest_idx"));
			if (next != 0 && Table().RecordExist(next.ToString()))
			{
				book.CanAccept.Add(next);
				SendCanAccept(s, new List<ushort> { next }, false);
			}
		}

		// The rewards of a quest as the client's quest info names them (QuestRewardType): gold, bound gold and an item
		// (of the character's class when the table checks it; its second value the amount) by the first of the table's
		// four values, silver and exp as worked out from the four and the level: (a * level * level + b * level + c) * d.
		// All but the exp are given here; the exp is returned.
		static int Reward(Session s, ushort quest)
		{
			csv.Table t = Table();
			string key = quest.ToString();
			Goods g = Items.Of(s.Character);
			int level = s.Character.Level, exp = 0, count;
			int.TryParse(t.Select(key, "reward_count"), out count);
			for (int i = 0; i < count; i++)
			{
				string type = t.Select(key, "reward_" + i + "_type");
				float[] v = new float[4];
				for (int j = 0; j < 4; j++)
					float.TryParse(t.Select(key, "reward_" + i + "_value_" + j), out v[j]);
				int value = (int)((v[0] * level * level + v[1] * level + v[2]) * v[3]);
				if (type == "0")
					exp += value;
				else if (type == "1")
					g.Gold += (int)v[0];
				else if (type == "2")
					g.BindGold += (int)v[0];
				else if (type == "3")
					g.Silver += value;
				else if (type == "5" && v[0] != 0 && (t.Select(key, "reward_check_vocation") != "1"
					|| Items.Table("item_template").Select(((uint)v[0]).ToString(), "need_vacation") == s.Character.Vocation.ToString()))
					Items.Give(s, (uint)v[0], (ushort)System.Math.Max(1, v[1]));
			}
			Items.SendMoney(s);
			return exp;
		}

		static void OnAbandon(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			ushort quest = Requested(s, bin);
			Book book = Of(s.Character);
			if (!book.Active.Remove(quest))
				return;
			book.Counts.Remove(quest);
			book.CanAccept.Add(quest);
			SendStatus(s, quest, 0);
		}

		const int kFinishPrice = 20, kRefreshPrice = 10;   // the gold that the quest window asks
		const int kDailies = 10;   // the dailies finished or accepted at most: the quest window (UITaskWindow) shows 10 less the count

		// The paid auto-finish of an accepted daily: it is done.
		static void OnAutoFinish(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			ushort quest = Requested(s, bin);
			Book book = Of(s.Character);
			byte status;
			if (!book.Active.TryGetValue(quest, out status) || status != kAccepted || !Items.Pay(s, kFinishPrice))
				return;
			book.Active[quest] = kDone;
			book.Paid.Add(quest);
			CountDaily(s, book);
			SendStatus(s, quest, kDone);
		}

		// A finished daily: one more in the count sent as the character's tach_can_finish_times (sent before the quest's
		// update, on which the quest window shows 10 less the count).
		static void CountDaily(Session s, Book book)
		{
			Items.SendModification(s, new Dictionary<UnitModType, int> { { UnitModType.UMT_tach_can_finish_times, ++book.DailiesFinished } });
		}

		// A refresh: every daily that is not accepted is offered again, committed ones too (the client drops its
		// unaccepted ones first).
		static void OnRefresh(Session s, ByteArray bin)
		{
			if (s.Character == null || !Items.Pay(s, kRefreshPrice))
				return;
			Book book = Of(s.Character);
			foreach (ushort q in Firsts())
			{
				if (Type(q) == kDaily && !book.Active.ContainsKey(q) && !book.CanAccept.Contains(q))
					book.CanAccept.Add(q);
			}
			SendCanAccept(s, book.CanAccept.FindAll(q => Type(q) == kDaily), true);
		}
	}
}
