// Stand-in of the game server's godhood family (see Server.cs): a character's five gods, its pray zone, its
// godhood bag and equip slots, chips and rage, and the requests of the godhood windows (pray, pick up, summon,
// equip, unequip, move, combine, sell, lock, foster with chips). Not the real server's rules: a prayer costs
// the god's pray_cost of god_template.csv in silver and gives a godhood of godhood_template.csv whose
// godhood_type is the god's drop_idx; the next god wakes at the god's rate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.godhood;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public class Godhood
	{
		public uint Type;
		public uint Serial;
		public uint Exp;
		public byte Locked;
	}

	// What a character holds of godhood, kept beside the Store's character.
	public class Gods
	{
		public readonly byte[] Active = { 1, 0, 0, 0, 0 };
		public readonly List<uint> PrayZone = new List<uint>();
		public readonly Godhood[] Bag = new Godhood[GodhoodDef.MAX_GODHOOD_STORAGE_SLOT_TOTALSIZE];
		public readonly Godhood[] Player = new Godhood[GodhoodDef.MAX_GODHOOD_EQUIP_SLOT_TOTALSIZE];
		public readonly Godhood[] Pet = new Godhood[GodhoodDef.MAX_GODHOOD_EQUIP_SLOT_TOTALSIZE];
		public byte BagSlots = 8, PlayerSlots = 2, PetSlots = 2;
		public uint Chips;
		public ushort Xp;
		public uint NextSerial = 1;

		public Godhood[] Group(byte group)
		{
			return group == (byte)EGodhoodStorageType.EGODHOODSTORAGE_BAG ? Bag
				: group == (byte)EGodhoodStorageType.EGODHOODSTORAGE_PLAYER ? Player
				: group == (byte)EGodhoodStorageType.EGODHOODSTORAGE_PET ? Pet : null;
		}

		public int FreeSlot()
		{
			return Array.FindIndex(Bag, 0, BagSlots, g => g == null);
		}
	}

	public static class Godhoods
	{
		const byte kBag = (byte)EGodhoodStorageType.EGODHOODSTORAGE_BAG;
		const uint kChip = 189999; // the godhood type that is a chip (UIGodhoodWindow.ChipID)
		static readonly ConditionalWeakTable<Character, Gods> sGods = new ConditionalWeakTable<Character, Gods>();
		static readonly Random sRandom = new Random();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_GOD_STATUS_LIST, (s, bin) => { if (Read(s, bin) != null) SendGodStatus(s); });
			server.On(c2ss.kMSGIDX_REQ_PRAY_ZONE_GODHOOD_LIST, (s, bin) => { if (Read(s, bin) != null) SendPrayZone(s); });
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_INFO, OnQuery);
			server.On(c2ss.kMSGIDX_REQ_PARY_GODHOOD, OnPray);
			server.On(c2ss.kMSGIDX_REQ_PICKUP_GODHOOD, OnPickup);
			server.On(c2ss.kMSGIDX_REQ_PICKUP_ALL_GODHOOD, OnPickupAll);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_SUMMON, OnSummon);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_EQUIP, OnEquip);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_UNEQUIP, OnUnEquip);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_MOVE, OnMove);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_AMALGAMATE, OnAmalgamate);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_ALL_AMALGAMATE, OnAllAmalgamate);
			server.On(c2ss.kMSGIDX_REQ_GODHOOD_SELL, OnSell);
			server.On(c2ss.kMSGIDX_REQ_LOCK_GODHOOD, OnLock);
			server.On(c2ss.kMSGIDX_REQ_CHIP_FOSTER_GODHOOD, OnFoster);
		}

		public static Gods Of(Character c)
		{
			return sGods.GetValue(c, _ => new Gods());
		}

		// Once the character is in the world: its slot counts, chips, rage and total experience.
		public static void OnEnterScene(Session s)
		{
			Gods g = Of(s.Character);
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CHAR_GODHOOD_BASE_INFO);
			bin.Put(g.PlayerSlots);
			bin.Put(g.PetSlots);
			bin.Put(g.BagSlots);
			bin.Put(g.Chips);
			bin.Put(g.Xp);
			bin.Put(TotalExp(g));
			s.Send(bin.GetData());
		}

		// The experience of the worn godhoods.
		static uint TotalExp(Gods g)
		{
			return (uint)g.Player.Concat(g.Pet).Where(h => h != null).Sum(h => h.Exp);
		}

		static Gods Read(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return null;
			new PackBaseCTS().FromBin(bin);
			return Of(s.Character);
		}

		static void SendGodStatus(Session s)
		{
			Gods g = Of(s.Character);
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_GOD_STATUS_LIST);
			for (int i = 0; i < g.Active.Length; i++)
			{
				bin.Put((byte)(i + 1)); // god_template's type_idx
				bin.Put(g.Active[i]);
			}
			s.Send(bin.GetData());
		}

		static void SendPrayZone(Session s)
		{
			Gods g = Of(s.Character);
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_PRAY_ZONE_GODHOODS_LIST);
			bin.Put((byte)g.PrayZone.Count);
			foreach (uint type in g.PrayZone)
				bin.Put(type);
			s.Send(bin.GetData());
		}

		// The godhoods of a group at those indexes (all filled ones when none are named).
		static void SendSlots(Session s, byte group, params int[] indexes)
		{
			Godhood[] slots = Of(s.Character).Group(group);
			if (indexes.Length == 0)
				indexes = Enumerable.Range(0, slots.Length).Where(i => slots[i] != null).ToArray();
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_REP_QUERY_GODHOOD_INFO);
			bin.Put(group);
			bin.Put((ushort)indexes.Length);
			foreach (int i in indexes)
			{
				bin.Put((byte)i);
				bin.Put(slots[i].Type);
				bin.Put(new UnitID(0, s.Character.Id, slots[i].Serial).ToBin());
				bin.Put(slots[i].Exp);
				bin.Put(slots[i].Locked);
			}
			s.Send(bin.GetData());
		}

		static void SendByte(Session s, ushort id, params byte[] values)
		{
			ByteArray bin = Wire.Header(id);
			foreach (byte b in values)
				bin.Put(b);
			s.Send(bin.GetData());
		}

		static void SendChips(Session s)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_UPDATE_GODHOOD_CHIP);
			bin.Put(Of(s.Character).Chips);
			s.Send(bin.GetData());
		}

		static void SendTotalExp(Session s)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_UPDATE_GODHOOD_TOTAL_EXP);
			bin.Put(TotalExp(Of(s.Character)));
			s.Send(bin.GetData());
		}

		static void OnQuery(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte group;
			bin.Get_(out group);
			if (g != null && g.Group(group) != null)
				SendSlots(s, group);
		}

		static void SetActive(Session s, int god, byte active)
		{
			Of(s.Character).Active[god] = active;
			SendByte(s, ss2c.kMSGIDX_NOTIFY_UPDATE_GOD_STATUS, (byte)god, active);
		}

		// A prayer to an awake god: its cost in silver, a godhood of its drop into the pray zone, its vp as rage.
		static void OnPray(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte god;
			bin.Get_(out god);
			csv.Table gods = Items.Table("god_template");
			string key = (god + 1).ToString();
			if (g == null || god >= g.Active.Length || g.Active[god] == 0 || !gods.RecordExist(key)
				|| g.PrayZone.Count >= GodhoodDef.MAX_GODHOOD_PRAY_ZONE_TOTALSIZE)
				return;
			Goods goods = Items.Of(s.Character);
			int cost = int.Parse(gods.Select(key, "pray_cost"));
			csv.Table godhoods = Items.Table("godhood_template");
			List<uint> drop = new List<uint>();
			for (int row = 0; row < godhoods.Count; row++)
			{
				if (godhoods.Select(row, "godhood_type") == gods.Select(key, "drop_idx"))
					drop.Add(uint.Parse(godhoods.Select(row, "type_idx")));
			}
			if (cost > goods.Silver || drop.Count == 0)
				return;
			goods.Silver -= cost;
			Items.SendMoney(s);
			uint type = drop[sRandom.Next(drop.Count)];
			g.PrayZone.Add(type);
			ByteArray prayed = Wire.Header(ss2c.kMSGIDX_NOTIFY_PRAY_GODHOOD);
			prayed.Put(type);
			s.Send(prayed.GetData());
			g.Xp = (ushort)Math.Min(GodhoodDef.MAX_GODHOOD_VP_VAULE, g.Xp + int.Parse(gods.Select(key, "vp")));
			ByteArray xp = Wire.Header(ss2c.kMSGIDX_NOTIFY_UPDATE_GODHOOD_XP);
			xp.Put(g.Xp);
			s.Send(xp.GetData());
			if (god > 0)
				SetActive(s, god, 0);
			if (god + 1 < g.Active.Length && g.Active[god + 1] == 0 && sRandom.Next(100) < int.Parse(gods.Select(key, "rate")))
				SetActive(s, god + 1, 1);
		}

		// A godhood of the pray zone into the first free bag slot; a chip adds to the chips.
		static bool Pickup(Session s, int index)
		{
			Gods g = Of(s.Character);
			int slot = g.FreeSlot();
			uint type = g.PrayZone[index];
			if (type != kChip && slot < 0)
				return false;
			g.PrayZone.RemoveAt(index);
			SendByte(s, ss2c.kMSGIDX_NOTIFY_REMOVE_PRAY_GODHOOD, (byte)index);
			if (type == kChip)
			{
				g.Chips++;
				SendChips(s);
				return true;
			}
			g.Bag[slot] = new Godhood { Type = type, Serial = g.NextSerial++ };
			SendSlots(s, kBag, slot);
			return true;
		}

		static void OnPickup(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte index;
			bin.Get_(out index);
			if (g != null && index < g.PrayZone.Count)
				Pickup(s, index);
		}

		static void OnPickupAll(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			while (g != null && g.PrayZone.Count > 0 && Pickup(s, 0))
			{
			}
		}

		// The summon god woken for GODHOOD_SUMMON_COST gold, bound gold first.
		static void OnSummon(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			const int god = 3; // UIGodhoodWindow.SummonIndex
			if (g == null || g.Active[god] != 0)
				return;
			Goods goods = Items.Of(s.Character);
			int fromBound = Math.Min(goods.BindGold, GodhoodDef.GODHOOD_SUMMON_COST);
			if (GodhoodDef.GODHOOD_SUMMON_COST - fromBound > goods.Gold)
				return;
			goods.BindGold -= fromBound;
			goods.Gold -= GodhoodDef.GODHOOD_SUMMON_COST - fromBound;
			Items.SendMoney(s);
			SetActive(s, god, 1);
		}

		// Moves a godhood between two slots, or swaps it with what lies there, within the unlocked slots.
		static void Move(Session s, byte srcGroup, byte src, byte dstGroup, byte dst)
		{
			Gods g = Of(s.Character);
			Godhood[] from = g.Group(srcGroup), to = g.Group(dstGroup);
			byte open = dstGroup == kBag ? g.BagSlots : dstGroup == (byte)EGodhoodStorageType.EGODHOODSTORAGE_PLAYER ? g.PlayerSlots : g.PetSlots;
			if (from == null || to == null || src >= from.Length || dst >= open || from[src] == null)
				return;
			Godhood there = to[dst];
			to[dst] = from[src];
			from[src] = there;
			SendByte(s, ss2c.kMSGIDX_NOTIFY_MOVE_GODHOOD, srcGroup, src, dstGroup, dst);
			if (srcGroup != kBag || dstGroup != kBag)
				SendTotalExp(s);
		}

		static void OnEquip(Session s, ByteArray bin)
		{
			byte group, dst, src;
			if (Read(s, bin) == null)
				return;
			bin.Get_(out group);
			bin.Get_(out dst);
			bin.Get_(out src);
			if (group != kBag)
				Move(s, kBag, src, group, dst);
		}

		static void OnUnEquip(Session s, ByteArray bin)
		{
			byte group, src, dst;
			if (Read(s, bin) == null)
				return;
			bin.Get_(out group);
			bin.Get_(out src);
			bin.Get_(out dst);
			Move(s, group, src, kBag, dst);
		}

		static void OnMove(Session s, ByteArray bin)
		{
			byte src, dst;
			if (Read(s, bin) == null)
				return;
			bin.Get_(out src);
			bin.Get_(out dst);
			Move(s, kBag, src, kBag, dst);
		}

		static byte Quality(Godhood h)
		{
			byte q;
			byte.TryParse(Items.Table("godhood_template").Select(h.Type.ToString(), "quality"), out q);
			return q;
		}

		// One godhood takes in another (not a locked one): its base experience and what it had gathered.
		static void Absorb(Session s, byte group, int index, byte fromGroup, int from)
		{
			Gods g = Of(s.Character);
			Godhood eaten = g.Group(fromGroup)[from];
			uint exp;
			uint.TryParse(Items.Table("godhood_template").Select(eaten.Type.ToString(), "base_exp"), out exp);
			g.Group(group)[index].Exp += exp + eaten.Exp;
			g.Group(fromGroup)[from] = null;
			SendByte(s, ss2c.kMSGIDX_NOTIFY_DELETE_GODHOOD, fromGroup, (byte)from);
			SendSlots(s, group, index);
		}

		// Of the two, the one of higher quality keeps on (the second when even), as the bag window shows it.
		static void OnAmalgamate(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte srcGroup, src, dstGroup, dst;
			bin.Get_(out srcGroup);
			bin.Get_(out src);
			bin.Get_(out dstGroup);
			bin.Get_(out dst);
			Godhood[] a = g != null ? g.Group(srcGroup) : null, b = g != null ? g.Group(dstGroup) : null;
			if (a == null || b == null || src >= a.Length || dst >= b.Length || a[src] == null || b[dst] == null || a[src] == b[dst])
				return;
			bool srcKeeps = Quality(a[src]) > Quality(b[dst]);
			if ((srcKeeps ? b[dst] : a[src]).Locked != 0)
				return;
			if (srcKeeps)
				Absorb(s, srcGroup, src, dstGroup, dst);
			else
				Absorb(s, dstGroup, dst, srcGroup, src);
			SendTotalExp(s);
		}

		// The first bag godhood of the highest quality takes in every other unlocked one of the bag.
		static void OnAllAmalgamate(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			if (g == null)
				return;
			int keeper = -1;
			for (int i = 0; i < g.Bag.Length; i++)
			{
				if (g.Bag[i] != null && (keeper < 0 || Quality(g.Bag[i]) > Quality(g.Bag[keeper])))
					keeper = i;
			}
			for (int i = 0; keeper >= 0 && i < g.Bag.Length; i++)
			{
				if (i != keeper && g.Bag[i] != null && g.Bag[i].Locked == 0)
					Absorb(s, kBag, keeper, kBag, i);
			}
		}

		// A bag godhood that is not locked is sold (the godhood table names no price).
		static void OnSell(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte index;
			bin.Get_(out index);
			if (g == null || index >= g.Bag.Length || g.Bag[index] == null || g.Bag[index].Locked != 0)
				return;
			g.Bag[index] = null;
			SendByte(s, ss2c.kMSGIDX_NOTIFY_DELETE_GODHOOD, kBag, index);
		}

		static void OnLock(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte index, locked;
			bin.Get_(out index);
			bin.Get_(out locked);
			if (g == null || index >= g.Bag.Length || g.Bag[index] == null)
				return;
			g.Bag[index].Locked = locked;
			SendSlots(s, kBag, index);
		}

		// Chips turned into experience, PER_CHIP_FOSTER_EXP each.
		static void OnFoster(Session s, ByteArray bin)
		{
			Gods g = Read(s, bin);
			byte group, index;
			uint chips;
			bin.Get_(out group);
			bin.Get_(out index);
			bin.Get_(out chips);
			Godhood[] slots = g != null ? g.Group(group) : null;
			if (slots == null || index >= slots.Length || slots[index] == null || chips == 0 || chips > g.Chips)
				return;
			g.Chips -= chips;
			slots[index].Exp += chips * GodhoodDef.PER_CHIP_FOSTER_EXP;
			SendChips(s);
			SendSlots(s, group, index);
			SendTotalExp(s);
		}
	}
}
