// Stand-in of the game server's PvP matchmaking family (see Server.cs): the queue of each PvP mode
// (1v1, 2v2, 3v3) and the group leave that takes a player out of a queue or a hall room. Not the real
// server's rules: a queued player waits until enough others are queued, and this stand-in starts no match.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.protocol;

namespace GameServer
{
	public static class Arena
	{
		static readonly ConditionalWeakTable<Store, List<Character>[]> sQueues = new ConditionalWeakTable<Store, List<Character>[]>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_PVP_GROUP_JOIN, OnJoin);
			server.On(c2ss.kMSGIDX_REQ_GROUP_LEAVE, OnLeave);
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
