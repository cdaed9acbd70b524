// Stand-in of the game server's PvP matchmaking family (see Server.cs): the queue of each PvP mode
// (1v1, 2v2, 3v3), the group leave that takes a player out of a queue or a hall room, the arena
// ladder's rivals, the loot boxes that battles left a character and the rule of each scene entered.
// Not the real server's rules: a queued player waits until enough others are queued (a full queue
// is a match, see Pvp.cs), and this stand-in starts no arena battle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Net;
using zenvodor.app.scene;
using zenvodor.protocol;

namespace GameServer
{
	public static class Arena
	{
		static readonly ConditionalWeakTable<Store, List<Character>[]> sQueues = new ConditionalWeakTable<Store, List<Character>[]>();
		static readonly ConditionalWeakTable<Character, Dictionary<byte, ss2c.ReqLotteryBoxUpdate>> sBoxes = new ConditionalWeakTable<Character, Dictionary<byte, ss2c.ReqLotteryBoxUpdate>>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_PVP_GROUP_JOIN, OnJoin);
			server.On(c2ss.kMSGIDX_REQ_GROUP_LEAVE, OnLeave);
			server.On(c2ss.kMSGIDX_REQ_ARENA_CHAR_LIST, OnLadder);
			server.On(c2ss.kMSGIDX_REQ_OPEN_BOX, OnOpenBox);
		}

		// The rule of a scene as EnterScene names it: an instance's type in the game's instance table
		// (instance.xml); for a map or a fake scene IRT_MONSTER_INVASION, a rule that is no instance's, which the
		// client loads as a map (taking the loading screen down) and plays as IRT_GENERAL (Game.ProcessEnterScene).
		public static byte RuleOf(uint scene)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", "instance.xml"));
			XmlNode n = doc.SelectSingleNode(string.Format("/instances/instance[@ID='{0}']/@type", scene));
			return n != null ? byte.Parse(n.Value) : (byte)InstanceRuleType.IRT_MONSTER_INVASION;
		}

		// The queues of the server that holds store, by pvp_type (0 is 1v1).
		public static List<Character>[] Queues(Store store)
		{
			return sQueues.GetValue(store, s => new[] { new List<Character>(), new List<Character>(), new List<Character>() });
		}

		static void OnJoin(Session s, ByteArray bin)
		{
			c2ss.ReqPVPGroupJoin req = new c2ss.ReqPVPGroupJoin();
			req.FromBin(bin);
			bin.Get_(out req.pvp_type);
			List<Character>[] queues = Queues(s.Server.Store);
			if (s.Character == null || req.pvp_type >= queues.Length || System.Array.Exists(queues, q => q.Contains(s.Character)))
				return;
			queues[req.pvp_type].Add(s.Character);
			// a full queue is a match: its first half against its second
			List<Character> q = queues[req.pvp_type];
			int size = req.pvp_type + 1;
			if (q.Count >= 2 * size && Pvp.Begin(s, InstanceRuleType.IRT_CHALLENGE, q.GetRange(0, size), q.GetRange(size, size)) != null)
				q.RemoveRange(0, 2 * size);
		}

		// CharacterArenaInfo: five rivals of the ladder, which ranks the server's characters in the order
		// they were made; the first five others are shown, an empty record fills a slot without one.
		static void OnLadder(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			List<Character> ladder = new List<Character>();
			foreach (Account a in s.Server.Store.Accounts)
				ladder.AddRange(a.Characters);
			ladder.Sort((x, y) => x.Id.CompareTo(y.Id));
			List<Character> rivals = ladder.FindAll(c => c != s.Character);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_CHARACTER_ARENA_INFO);
			for (int i = 0; i < 5; i++)
			{
				Character c = i < rivals.Count ? rivals[i] : null;
				rep.Put(false);
				rep.Put(c != null ? c.Id : 0u);
				rep.Put(c != null ? c.TypeId : 0u);
				rep.Put(c != null ? c.Name : "", 25);
				rep.Put(c != null ? c.Level : (short)0);
				rep.Put(c != null ? (uint)(ladder.IndexOf(c) + 1) : 0u);
				rep.Put(0);
			}
			s.Send(rep.GetData());
		}

		// The loot boxes that the character's battles left it, by loot type (status 1: to be opened).
		public static Dictionary<byte, ss2c.ReqLotteryBoxUpdate> BoxesOf(Character c)
		{
			return sBoxes.GetValue(c, x => new Dictionary<byte, ss2c.ReqLotteryBoxUpdate>());
		}

		public static void SendBoxes(Session s)
		{
			foreach (ss2c.ReqLotteryBoxUpdate box in BoxesOf(s.Character).Values)
				SendBox(s, box);
		}

		// A box to be opened gives the star stones and silver that it holds, then reads as opened.
		static void OnOpenBox(Session s, ByteArray bin)
		{
			c2ss.ReqOpenBox req = new c2ss.ReqOpenBox();
			req.FromBin(bin);
			bin.Get_(out req.loot_type);
			ss2c.ReqLotteryBoxUpdate box;
			if (s.Character == null || !BoxesOf(s.Character).TryGetValue(req.loot_type, out box) || box.status != 1)
				return;
			Team.StarStonesOf(s.Character).Value += box.star_stone;
			Items.Of(s.Character).Silver += box.silver;
			Team.SendStarStones(s);
			Items.SendMoney(s);
			box.status = 2;
			SendBox(s, box);
			BoxesOf(s.Character).Remove(req.loot_type);
		}

		// ReqLotteryBoxUpdate as the client reads it, without reward items.
		static void SendBox(Session s, ss2c.ReqLotteryBoxUpdate box)
		{
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_ARENA_LOTTERYBOX_UPDATE);
			rep.Put(box.loot_type);
			rep.Put(box.status);
			foreach (int v in new[] { box.stuff, box.honor, box.honor_point, box.star_stone, box.silver, box.team_exp })
				rep.Put(v);
			rep.Put(box.have_second_send_loot);
			rep.Put((byte)0);
			s.Send(rep.GetData());
		}

		// Out of any queue, and out of the hall room the player sits in.
		static void OnLeave(Session s, ByteArray bin)
		{
			foreach (List<Character> q in Queues(s.Server.Store))
				q.Remove(s.Character);
			Hall.Leave(s);
		}
	}
}
