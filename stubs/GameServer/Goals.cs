// Stand-in of the game server's goal family (see Server.cs): each goal of goal_template.csv, its
// progress and its reward. Not the real server's rules: the stand-in counts only what it holds, the
// character's level for a goal of data type 1 (others stay at 0); a goal is done once its count
// reaches require_process, and its reward can then be drawn once: money (type 1: 9 gold, 10 bound
// gold, 11 silver) or an item into the bag (type 2).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.protocol;

namespace GameServer
{
	public static class Goals
	{
		const uint kLevelGoal = 1;
		const byte kDone = 1, kCanDraw = 1, kDrawn = 2;

		// The goals whose reward each character drew.
		static readonly ConditionalWeakTable<Character, HashSet<uint>> sDrawn = new ConditionalWeakTable<Character, HashSet<uint>>();

		public static HashSet<uint> Drawn(Character c)
		{
			return sDrawn.GetValue(c, x => new HashSet<uint>());
		}

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_DRAW_GOAL_REWARD, OnDraw);
		}

		// Once the character is in the world, and when its level changes (Level.cs): every goal's state (NotifyGoalInfoList).
		public static void OnEnterScene(Session s)
		{
			csv.Table goals = Items.Table("goal_template");
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_GOAL_INFO_LIST);
			bin.Put((ushort)goals.Count);
			for (int row = 0; row < goals.Count; row++)
				PutGoal(bin, s.Character, goals, uint.Parse(goals.Select(row, "goal_idx")));
			s.Send(bin.GetData());
		}

		static uint Number(csv.Table goals, uint goal, string column)
		{
			uint n;
			uint.TryParse(goals.Select(goal.ToString(), column), out n);
			return n;
		}

		static bool Done(Character c, csv.Table goals, uint goal)
		{
			return Number(goals, goal, "goal_data_type") == kLevelGoal && c.Level >= Number(goals, goal, "require_process");
		}

		// GoalObjectInfo as the client reads it: id, count, done, reward state.
		static void PutGoal(ByteArray bin, Character c, csv.Table goals, uint goal)
		{
			bool done = Done(c, goals, goal);
			bin.Put(goal);
			bin.Put(Number(goals, goal, "goal_data_type") == kLevelGoal ? (uint)c.Level : 0u);
			bin.Put(done ? kDone : (byte)0);
			bin.Put(Drawn(c).Contains(goal) ? kDrawn : done ? kCanDraw : (byte)0);
		}

		static void OnDraw(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			new PackBaseCTS().FromBin(bin);
			uint goal;
			bin.Get_(out goal);
			csv.Table goals = Items.Table("goal_template");
			if (goals.Select(goal.ToString(), "goal_idx") == "" || !Done(s.Character, goals, goal) || !Drawn(s.Character).Add(goal))
				return;
			Goods g = Items.Of(s.Character);
			for (int i = 0; i < 4; i++)
			{
				uint type = Number(goals, goal, "item_type_" + i), idx = Number(goals, goal, "item_idx_" + i), amount = Number(goals, goal, "amount_value_" + i);
				if (type == 2)
					Items.Give(s, idx, (ushort)amount);
				else if (type == 1 && idx == 9)
					g.Gold += (int)amount;
				else if (type == 1 && idx == 10)
					g.BindGold += (int)amount;
				else if (type == 1 && idx == 11)
					g.Silver += (int)amount;
			}
			Items.SendMoney(s);
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_NOTIFY_GOAL_INFO_UPDATE);
			PutGoal(reply, s.Character, goals, goal);
			s.Send(reply.GetData());
		}
	}
}
