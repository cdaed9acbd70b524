// Stand-in of the game server's pet family (see Server.cs): the character's pet and the requests of
// the pet windows. Not the real server's rules: a pet is given with the avatar that the client
// picked, at the star level that its template names, with the first row of each food's attribute in
// pet_feed_template.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ly;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Pets
	{
		static readonly ConditionalWeakTable<Character, PetInfoForClient> sPets = new ConditionalWeakTable<Character, PetInfoForClient>();
		static readonly ConditionalWeakTable<PetInfoForClient, int[]> sFostered = new ConditionalWeakTable<PetInfoForClient, int[]>();
		static readonly ConditionalWeakTable<PetInfoForClient, StrongBox<System.DateTime>> sDigested = new ConditionalWeakTable<PetInfoForClient, StrongBox<System.DateTime>>();
		static readonly System.Random sRandom = new System.Random();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_ADD_PET, OnAddPet);
			server.On(c2ss.kMSGIDX_REQ_FOSTER_PET, OnFoster);
			server.On(c2ss.kMSGIDX_REQ_FOSTER_MAKE_SURE, OnFosterMakeSure);
			server.On(c2ss.kMSGIDX_REQ_CLEAR_PET_FEED_CD, OnClearFeedCd);
			server.On(c2ss.kMSGIDX_REQ_STAR_UP_PET, OnStarUp);
			server.On(c2ss.kMSGIDX_REQ_LEVELUP_PET_INHESION, OnLevelupInhesion);
			server.On(c2ss.kMSGIDX_REQ_PET_AVATARS_LIST, OnAvatarsList);
		}

		// The character's pet, or null before it has one.
		public static PetInfoForClient Of(Character c)
		{
			PetInfoForClient pet;
			return sPets.TryGetValue(c, out pet) ? pet : null;
		}

		// Once the character is in the world: its pet, when it has one.
		public static void OnEnterScene(Session s)
		{
			PetInfoForClient pet = Of(s.Character);
			if (pet != null)
				SendBaseInfo(s, pet);
		}

		// The first pet the character picks, or a new avatar for the one it has.
		static void OnAddPet(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqAddPet req = new c2ss.ReqAddPet();
			req.FromBin(bin);
			bin.Get_(out req.avatar_idx);
			PetInfoForClient pet = Of(s.Character);
			if (pet == null)
			{
				pet = new PetInfoForClient();
				pet.unit_idx = new UnitID((byte)COMMON_OBJ_TYPE.COT_PET, 0, s.Character.Id);
				pet.level = 1;
				pet.bin_inhesions = new PetInhesions();
				pet.bin_inhesions.pet_inhesions = new PetInhesion[PetInhesions.INHESIONS_INDEX_MAX_COUNT];
				for (int i = 0; i < PetInhesions.INHESIONS_INDEX_MAX_COUNT; i++)
					pet.bin_inhesions.pet_inhesions[i] = new PetInhesion { mod_id = (byte)(4 + i), star_level = 1 };
				pet.bin_feedinfos = new PetFeedInfos();
				csv.Table feeds = Items.Table("pet_feed_template");
				List<PetFeedObjectInfo> infos = new List<PetFeedObjectInfo>();
				for (int row = 0; row < feeds.Count; row++)
				{
					if (feeds.Select(row, "level") == "1" && PetManager.GetFoodItems(byte.Parse(feeds.Select(row, "attribute_mod_idx"))) != null)
						infos.Add(new PetFeedObjectInfo { type_idx = uint.Parse(feeds.Select(row, "type_idx")) });
				}
				pet.bin_feedinfos.feed_infos = infos.ToArray();
				pet.bin_feedinfos.feed_count = (byte)infos.Count;
				sPets.Add(s.Character, pet);
			}
			pet.type_idx = pet.avatar_idx = req.avatar_idx;
			csv.Table avatars = Items.Table("pet_avatar_template");
			for (int row = 0; row < avatars.Count; row++)
			{
				if (avatars.Select(row, "avatar_idx") == req.avatar_idx.ToString())
					pet.star_level = byte.Parse(avatars.Select(row, "star_level"));
			}
			SendBaseInfo(s, pet);
		}

		// The avatars that the character holds for its pet (the window of its looks): the pet's own, kept for good.
		static void OnAvatarsList(Session s, ByteArray bin)
		{
			PetInfoForClient pet = s.Character == null ? null : Of(s.Character);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_PET_AVATARS_LIST);
			rep.Put((ushort)(pet == null ? 0 : 1));
			if (pet != null)
				rep.Put(new PetAvatarObjectInfo { avatar_idx = pet.avatar_idx }.ToBin());
			s.Send(rep.GetData());
		}

		// A training of the six inner skills, paid as PetDef.foster_cost_value names (silver for the normal one,
		// bound gold for the others): each value is drawn between what it has and the cap of its star level,
		// and waits for the player to keep or drop it.
		static void OnFoster(Session s, ByteArray bin)
		{
			PetInfoForClient pet = s.Character == null ? null : Of(s.Character);
			c2ss.ReqFosterPet req = new c2ss.ReqFosterPet();
			req.FromBin(bin);
			bin.Get_(out req.foster_type);
			if (pet == null || req.foster_type > (byte)PetFosterType.Master)
				return;
			Goods g = Items.Of(s.Character);
			int cost = PetDef.foster_cost_value[req.foster_type];
			if (req.foster_type == (byte)PetFosterType.Nomarl ? g.Silver < cost : g.BindGold + g.Gold < cost)
				return;
			if (req.foster_type == (byte)PetFosterType.Nomarl)
				g.Silver -= cost;
			else
			{
				int bound = System.Math.Min(cost, g.BindGold);
				g.BindGold -= bound;
				g.Gold -= cost - bound;
			}
			Items.SendMoney(s);
			csv.Table stars = Items.Table("pet_star_template");
			int[] values = new int[PetInhesions.INHESIONS_INDEX_MAX_COUNT];
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_FOSTER_DATA);
			for (int i = 0; i < values.Length; i++)
			{
				PetInhesion inhesion = pet.bin_inhesions.pet_inhesions[i];
				int max = 0;
				for (int row = 0; row < stars.Count; row++)
				{
					if (stars.Select(row, "star_level") == inhesion.star_level.ToString())
						max = int.Parse(stars.Select(row, "max_value_" + (inhesion.mod_id - 4)));
				}
				values[i] = sRandom.Next(System.Math.Min(inhesion.mod_value, max), max + 1);
				rep.Put(values[i]);
			}
			sFostered.AddOrUpdate(pet, values);
			s.Send(rep.GetData());
		}

		// The trained values kept (1) or dropped (0).
		static void OnFosterMakeSure(Session s, ByteArray bin)
		{
			PetInfoForClient pet = s.Character == null ? null : Of(s.Character);
			c2ss.ReqFosterMakeSure req = new c2ss.ReqFosterMakeSure();
			req.FromBin(bin);
			bin.Get_(out req.foster_result);
			int[] values;
			if (pet == null || !sFostered.TryGetValue(pet, out values))
				return;
			sFostered.Remove(pet);
			if (req.foster_result != 1)
				return;
			for (int i = 0; i < values.Length; i++)
				pet.bin_inhesions.pet_inhesions[i].mod_value = values[i];
			SendBaseInfo(s, pet);
		}

		// Item use hands each item here first (Items.OnUse); false keeps a pet food in the bag while there is
		// no pet. A food of PetManager's lists adds its effect_parameter_0 of item_template to the feed exp
		// of its attribute (the next row of pet_feed_template once full) and to the pet's growth, and the
		// pet digests for the life time of cooldown.csv's row PetManager.PET_FEED_CD.
		public static bool Eats(Session s, uint type)
		{
			if (!PetManager.IsPetFoodItem(type))
				return true;
			PetInfoForClient pet = Of(s.Character);
			csv.Table feeds = Items.Table("pet_feed_template");
			PetFeedObjectInfo info = pet == null ? null : pet.bin_feedinfos.feed_infos.FirstOrDefault(f =>
				PetManager.GetFoodItems(byte.Parse(feeds.Select(f.type_idx.ToString(), "attribute_mod_idx"))).Contains(type));
			if (info == null)
				return false;
			uint value = uint.Parse(Items.Table("item_template").Select(type.ToString(), "effect_parameter_0"));
			uint require = uint.Parse(feeds.Select(info.type_idx.ToString(), "require_exp"));
			info.feed_exp += value;
			if (info.feed_exp >= require && feeds.RecordExist((info.type_idx + 1).ToString()))
			{
				info.feed_exp -= require;
				info.type_idx++;
			}
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_FEED_CHANGE);
			bin.Put(info.ToBin());
			s.Send(bin.GetData());
			pet.increment_value += value;
			SendModification(s, pet, UnitModType.UMT_increment_value, (int)pet.increment_value);
			Digest(s, pet, uint.Parse(Items.Table("cooldown").Select(PetManager.PET_FEED_CD.ToString(), "life_time")));
			return true;
		}

		// The digestion cleared for a gold a minute left (a part minute counts whole), as UIPetFeedWindow
		// asks: in bound gold when it covers the price, else in gold.
		static void OnClearFeedCd(Session s, ByteArray bin)
		{
			PetInfoForClient pet = s.Character == null ? null : Of(s.Character);
			StrongBox<System.DateTime> end;
			if (pet == null || !sDigested.TryGetValue(pet, out end))
				return;
			int cost = System.Math.Max(0, (int)System.Math.Ceiling((end.Value - System.DateTime.UtcNow).TotalMinutes));
			Goods g = Items.Of(s.Character);
			if (g.BindGold >= cost)
				g.BindGold -= cost;
			else if (g.Gold >= cost)
				g.Gold -= cost;
			else
				return;
			Items.SendMoney(s);
			Digest(s, pet, 0);
		}

		// The pet's digestion (the feed cooldown) set to run for ms from now.
		static void Digest(Session s, PetInfoForClient pet, uint ms)
		{
			sDigested.AddOrUpdate(pet, new StrongBox<System.DateTime>(System.DateTime.UtcNow.AddMilliseconds(ms)));
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CD_TIME_UPDATE);
			bin.Put((ushort)PetManager.PET_FEED_CD);
			bin.Put(ms);
			s.Send(bin.GetData());
		}

		// A star more for the stuff that the star level's row of pet_star_template names, once the growth
		// has reached its increment_max (what is over it stays); the stuff is then used up as an item use takes
		// it, so that the star-up window counts it against the new star's row.
		static void OnStarUp(Session s, ByteArray bin)
		{
			PetInfoForClient pet = s.Character == null ? null : Of(s.Character);
			csv.Table stars = Items.Table("pet_star_template");
			string row = pet == null ? "" : pet.star_level.ToString();
			if (!stars.RecordExist(row))
				return;
			int count = int.Parse(stars.Select(row, "item_count"));
			uint max = uint.Parse(stars.Select(row, "increment_max"));
			if (pet.increment_value < max || Held(s, stars, row) < count)
				return;
			pet.star_level++;
			pet.increment_value -= max;
			SendModification(s, pet, UnitModType.UMT_star_level, pet.star_level);
			SendModification(s, pet, UnitModType.UMT_increment_value, (int)pet.increment_value);
			UseUp(s, stars, row, count);
		}

		// An inner skill (its index among the six) a star more, while it is below the pet's star and its value at the
		// cap of its star, for the inhesion_item_count of the stuff that its star's row of pet_star_template names.
		static void OnLevelupInhesion(Session s, ByteArray bin)
		{
			PetInfoForClient pet = s.Character == null ? null : Of(s.Character);
			c2ss.ReqLevelupPetInhesion req = new c2ss.ReqLevelupPetInhesion();
			req.FromBin(bin);
			bin.Get_(out req.mod_idx);
			if (pet == null || req.mod_idx >= PetInhesions.INHESIONS_INDEX_MAX_COUNT)
				return;
			PetInhesion inhesion = pet.bin_inhesions.pet_inhesions[req.mod_idx];
			csv.Table stars = Items.Table("pet_star_template");
			string row = inhesion.star_level.ToString();
			int count = int.Parse(stars.Select(row, "inhesion_item_count"));
			if (inhesion.star_level >= pet.star_level || inhesion.mod_value < int.Parse(stars.Select(row, "max_value_" + req.mod_idx)) || Held(s, stars, row) < count)
				return;
			inhesion.star_level++;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_STAR_LEVEL_CHANGE);
			rep.Put(inhesion.ToBin());
			s.Send(rep.GetData());
			UseUp(s, stars, row, count);
		}

		// How much of a star's stuff (the item_idx of its row) the bag holds.
		static int Held(Session s, csv.Table stars, string row)
		{
			uint stuff = uint.Parse(stars.Select(row, "item_idx"));
			return Items.Of(s.Character).Bag.Where(it => it != null && it.Type == stuff).Sum(it => it.Amount);
		}

		// count of a star's stuff used up, as an item use takes it.
		static void UseUp(Session s, csv.Table stars, string row, int count)
		{
			uint stuff = uint.Parse(stars.Select(row, "item_idx"));
			Item[] bag = Items.Of(s.Character).Bag;
			for (int i = 0; count > 0; i++)
			{
				if (bag[i] == null || bag[i].Type != stuff)
					continue;
				c2ss.ReqItemUse use = new c2ss.ReqItemUse { index = (ushort)i, item_amount = (ushort)System.Math.Min(count, bag[i].Amount) };
				count -= use.item_amount;
				s.Server.Dispatch(s, use.ToBin());
			}
		}

		// NotifyCharModification of the pet: one change, as its type, its size and its value.
		static void SendModification(Session s, PetInfoForClient pet, UnitModType type, int value)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CHAR_MODIFICATION);
			bin.Put((ushort)(23 + 7));
			bin.Put(pet.unit_idx.ToBin());
			bin.Put((ushort)1);
			bin.Put((ushort)type);
			bin.Put((byte)4);
			bin.Put(value);
			s.Send(bin.GetData());
		}

		static void SendBaseInfo(Session s, PetInfoForClient pet)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_PET_INFO);
			bin.Put(pet.ToBin());
			s.Send(bin.GetData());
		}
	}
}
