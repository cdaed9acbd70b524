// Stand-in of the game server's room hall family (see Server.cs): the rooms of the team-challenge
// hall, each bound to the instance its creator picked, with up to four seats, and their start. Not the
// real server's rules: any instance asked for gets a room, and a room is joined while a seat is free.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.groupdef;
using zenvodor.protocol;

namespace GameServer
{
	public class HallRoom
	{
		public ushort Table;
		public uint Instance;
		public readonly Character[] Seats = new Character[4];
		public readonly byte[] Status = new byte[4];     // SlotStatus of each seat: 0 empty, sitting, or ready (gaming)
		public Character Leader;
	}

	public static class Hall
	{
		static readonly ConditionalWeakTable<Store, List<HallRoom>> sRooms = new ConditionalWeakTable<Store, List<HallRoom>>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_GVE_ROOM_GROUP_LIST, OnList);
			server.On(c2ss.kMSGIDX_REQ_GVE_GROUP_CREATE, OnCreate);
			server.On(c2ss.kMSGIDX_REQ_GVE_GROUP_JOIN, OnJoin);
			server.On(c2ss.kMSGIDX_REQ_GVE_GROUP_UPDATE_READY_STATUS, OnReady);
			server.On(c2ss.kMSGIDX_REQ_GROUP_START_GAME, OnStart);
		}

		// The rooms of the server that holds store.
		public static List<HallRoom> Of(Store store)
		{
			return sRooms.GetValue(store, s => new List<HallRoom>());
		}

		static int Count(HallRoom r)
		{
			return System.Array.FindAll(r.Seats, c => c != null).Length;
		}

		// RoomGVEGroupInfoForClient as the client reads it.
		static void PutRoom(ByteArray bin, HallRoom r)
		{
			bin.Put(r.Table);
			bin.Put(r.Instance);
			bin.Put((byte)Count(r));
			bin.Put((byte)r.Seats.Length);
		}

		static void OnList(Session s, ByteArray bin)
		{
			List<HallRoom> all = Of(s.Server.Store);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_ROOM_GVE_GROUP_LIST);
			rep.Put((ushort)all.Count);
			foreach (HallRoom r in all)
				PutRoom(rep, r);
			s.Send(rep.GetData());
		}

		// A room for the instance the client sent, the creator in its first seat, ready, and leading it; the creator
		// hears of the room (NotifyUpdateGVEGroup, whose instance the room window names).
		static void OnCreate(Session s, ByteArray bin)
		{
			if (s.Character == null || Mine(s) != null)
				return;
			c2ss.ReqGVEGroupCreate req = new c2ss.ReqGVEGroupCreate();
			req.FromBin(bin);
			bin.Get_(out req.bind_instance_scene_type_idx);
			List<HallRoom> all = Of(s.Server.Store);
			HallRoom r = new HallRoom { Instance = req.bind_instance_scene_type_idx, Leader = s.Character };
			while (all.Exists(x => x.Table == r.Table))
				r.Table++;
			r.Seats[0] = s.Character;
			r.Status[0] = SlotStatus.SS_GAMING;   // the leader has no ready button: UIRoomWindow's start wants no seat sitting unready
			all.Add(r);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_UPDATE_GVE_GROUP);
			PutRoom(rep, r);
			s.Send(rep.GetData());
			SendMembers(s, r);
		}

		// The joiner sits in the first free seat and gets the room; the others seated hear of the seat.
		static void OnJoin(Session s, ByteArray bin)
		{
			c2ss.ReqGVEGroupJoin req = new c2ss.ReqGVEGroupJoin();
			req.FromBin(bin);
			bin.Get_(out req.table_number);
			HallRoom r = Of(s.Server.Store).Find(x => x.Table == req.table_number);
			int seat = r == null ? -1 : System.Array.IndexOf(r.Seats, null);
			if (s.Character == null || Mine(s) != null || seat < 0)
				return;
			r.Seats[seat] = s.Character;
			r.Status[seat] = SlotStatus.SS_SITTING;
			SendMembers(s, r);
			SendSeat(s, r, (byte)seat, System.Array.FindAll(r.Seats, c => c != s.Character));
		}

		// A seated player is ready (or no longer): every seated player online hears of the seat's change.
		static void OnReady(Session s, ByteArray bin)
		{
			c2ss.ReqGVEGroupUpdateReadyStatus req = new c2ss.ReqGVEGroupUpdateReadyStatus();
			req.FromBin(bin);
			bin.Get_(out req.is_ready);
			HallRoom r = Mine(s);
			if (r == null)
				return;
			byte seat = (byte)System.Array.IndexOf(r.Seats, s.Character);
			r.Status[seat] = req.is_ready ? SlotStatus.SS_GAMING : SlotStatus.SS_SITTING;
			SendSeat(s, r, seat, r.Seats);
		}

		// NotifyGveGroupMemberUpdate: a seat's change, to those of them online.
		static void SendSeat(Session s, HallRoom r, byte seat, Character[] who)
		{
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_UPDATE);
			PutMember(rep, r, seat);
			Team.Tell(s, who, rep);
		}

		// The leader starts the room: every seated player online is taken into the room's instance, as a
		// transfer takes a character into an instance, and comes back where it was on the instance's exit. The
		// room is over: no client shows it afterwards (the hall's list is asked anew), so none hears of it.
		static void OnStart(Session s, ByteArray bin)
		{
			HallRoom r = Mine(s);
			if (r == null || r.Leader != s.Character)
				return;
			Of(s.Server.Store).Remove(r);
			foreach (Character c in r.Seats)
			{
				Session member = c == null ? null : Team.Playing(s, c);
				if (member != null)
					Team.Enter(member, r.Instance);
			}
		}

		// The seat is freed and the others seated hear of it (NotifyGveGroupMemberLeave; the room window closes without waiting
		// for it); the last one out closes the room.
		public static void Leave(Session s)
		{
			HallRoom r = Mine(s);
			if (r == null)
				return;
			int seat = System.Array.IndexOf(r.Seats, s.Character);
			r.Seats[seat] = null;
			r.Status[seat] = 0;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LEAVE);
			rep.Put(s.Character.Id);
			Team.Tell(s, r.Seats, rep);
			if (System.Array.TrueForAll(r.Seats, c => c == null))
				Of(s.Server.Store).Remove(r);
			else if (r.Leader == s.Character)
			{
				r.Leader = System.Array.Find(r.Seats, c => c != null);
				r.Status[System.Array.IndexOf(r.Seats, r.Leader)] = SlotStatus.SS_GAMING;
			}
		}

		static HallRoom Mine(Session s)
		{
			return Of(s.Server.Store).Find(r => System.Array.IndexOf(r.Seats, s.Character) >= 0);
		}

		// NotifyGveGroupMemberList: the room's table, its leader and its four seats (an empty seat reads as zeros).
		static void SendMembers(Session s, HallRoom r)
		{
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LIST);
			rep.Put(r.Table);
			rep.Put(r.Leader.Id);
			for (byte i = 0; i < r.Seats.Length; i++)
				PutMember(rep, r, i);
			s.Send(rep.GetData());
		}

		// MemberInfo of a seat as the client reads it.
		static void PutMember(ByteArray bin, HallRoom r, byte seat)
		{
			Character c = r.Seats[seat];
			bin.Put(c != null ? c.Id : 0u);
			bin.Put(c != null ? c.Name : "", 25);
			bin.Put(c != null ? c.TypeId : 0u);
			bin.Put(r.Status[seat]);
			bin.Put((ushort)(c != null ? c.Level : 0));
			bin.Put(seat);
			bin.Put((byte)0);
		}
	}
}
