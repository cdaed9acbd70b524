// Stand-in of the game server's pet family (see Server.cs): the character's pet and the requests of
// the pet windows. Not the real server's rules: a pet is given with the avatar that the client
// picked, at the star level that its template names.
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Pets
	{
		static readonly ConditionalWeakTable<Character, PetInfoForClient> sPets = new ConditionalWeakTable<Character, PetInfoForClient>();
		static readonly ConditionalWeakTable<PetInfoForClient, int[]> sFostered = new ConditionalWeakTable<PetInfoForClient, int[]>();
		static readonly System.Random sRandom = new System.Random();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_ADD_PET, OnAddPet);
			server.On(c2ss.kMSGIDX_REQ_FOSTER_PET, OnFoster);
			server.On(c2ss.kMSGIDX_REQ_FOSTER_MAKE_SURE, OnFosterMakeSure);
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
				pet.bin_feedinfos.feed_infos = new PetFeedObjectInfo[0];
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
			ByteArray rep = new ByteArray();
			rep.Put(new PackBaseSTC(ss2c.kMSGIDX_NOTIFY_FOSTER_DATA).ToBin());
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

		static void SendBaseInfo(Session s, PetInfoForClient pet)
		{
			ByteArray bin = new ByteArray();
			bin.Put(new PackBaseSTC(ss2c.kMSGIDX_NOTIFY_PET_INFO).ToBin());
			bin.Put(pet.ToBin());
			s.Send(bin.GetData());
		}
	}
}
