// Stand-in of the game server's city family (see Server.cs): each character's city, its level, its
// incomes waiting to be drawn and the building of each of its ten slots (ids of building_template.csv,
// Index*10000 + Class*100 + Star). Not the real server's rules: a city starts at level 1 with one
// income waiting, an empty slot is built as the building asked for, a built one becomes its
// next_building_idx, each paying the new building's silver; incomes do not grow with time here.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Polis
	{
		public class City
		{
			public uint Level = 1;
			public byte Incomes = 1;
			public readonly SortedDictionary<uint, uint> Buildings = new SortedDictionary<uint, uint>();   // slot -> building
		}

		static readonly ConditionalWeakTable<Character, City> sCities = new ConditionalWeakTable<Character, City>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_POLIS_INFO, OnInfo);
			server.On(c2ss.kMSGIDX_REQ_LEVELUP_BUILDING, OnLevelup);
			server.On(c2ss.kMSGIDX_REQ_DRAW_POLIS_INCOME, OnDraw);
		}

		public static City Of(Character c)
		{
			return sCities.GetOrCreateValue(c);
		}

		static void OnInfo(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			City city = Of(s.Character);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_POLIS_INFO);
			rep.Put(city.Level);
			rep.Put(city.Incomes);
			rep.Put((byte)city.Buildings.Count);
			foreach (uint b in city.Buildings.Values)
				rep.Put(b);
			s.Send(rep.GetData());
		}

		static void OnLevelup(Session s, ByteArray bin)
		{
			c2ss.ReqLevelupBuilding req = new c2ss.ReqLevelupBuilding();
			req.FromBin(bin);
			bin.Get_(out req.type_idx);
			if (s.Character == null)
				return;
			City city = Of(s.Character);
			csv.Table buildings = Items.Table("building_template");
			uint slot = req.type_idx / 10000, old, next;
			if (!city.Buildings.TryGetValue(slot, out old))
				next = old = req.type_idx;
			else if (old != req.type_idx || !uint.TryParse(buildings.Select(old.ToString(), "next_building_idx"), out next))
				return;
			int silver;
			Goods g = Items.Of(s.Character);
			if (!int.TryParse(buildings.Select(next.ToString(), "required_silver"), out silver) || next == 0 || silver > g.Silver)
				return;
			g.Silver -= silver;
			city.Buildings[slot] = next;
			Items.SendMoney(s);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_BUILDING_LEVELUP);
			rep.Put(old);
			rep.Put(next);
			rep.Put(city.Level);
			s.Send(rep.GetData());
		}

		// The waiting incomes are drawn: the silver of the city's package of gift_package_template.csv (10001 up to
		// level 30, one more for each 30 levels above, as PolisManager.DrawIncome names it) once for each.
		static void OnDraw(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			City city = Of(s.Character);
			csv.Table gifts = Items.Table("gift_package_template");
			string package = ((city.Level - 1) / 30 + 10001).ToString();
			Goods g = Items.Of(s.Character);
			for (int i = 0; i < 8; i++)
			{
				int amount;
				if (gifts.Select(package, "gift_item_type_" + i) == "1" && gifts.Select(package, "gift_item_idx_" + i) == ((int)UnitModType.UMT_silver).ToString()
					&& int.TryParse(gifts.Select(package, "amount_value_" + i), out amount))
					g.Silver += amount * city.Incomes;
			}
			city.Incomes = 0;
			Items.SendMoney(s);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_DRAW_POLIS_INCOME);
			rep.Put(city.Incomes);
			s.Send(rep.GetData());
		}
	}
}
