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

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_ADD_PET, OnAddPet);
		}

		// The character's pet, or null before it has one.
		public static PetInfoForClient Of(Character c)
		{
			PetInfoForClient pet;
			return sPets.TryGetValue(c, out pet) ? pet : null;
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
					pet.bin_inhesions.pet_inhesions[i] = new PetInhesion { mod_id = (byte)(4 + i) };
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

		static void SendBaseInfo(Session s, PetInfoForClient pet)
		{
			ByteArray bin = new ByteArray();
			bin.Put(new PackBaseSTC(ss2c.kMSGIDX_NOTIFY_PET_INFO).ToBin());
			bin.Put(pet.ToBin());
			s.Send(bin.GetData());
		}
	}
}
