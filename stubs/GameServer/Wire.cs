// Stand-in server's writers (see Server.cs) for the replies whose protocol classes only read: each
// writes the fields in the order that the class's FromBin reads them.
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Wire
	{
		// A reply that begins with its message id; its fields are put after it.
		public static ByteArray Header(ushort id)
		{
			ByteArray bin = new ByteArray();
			bin.Put(new PackBaseSTC(id).ToBin());
			return bin;
		}

		public static byte[] ToBin(ss2c.RepCharacterInfo msg)
		{
			ByteArray bin = new ByteArray();
			bin.Put(((PackBaseSTC)msg).ToBin());
			bin.Put(msg.last_login_ip);
			ActorInfo a = msg.character_info;
			bin.Put(((CharacterBase)a).ToBin());
			bin.Put(a.loc.ToBin());
			bin.Put(a.vocation_type);
			bin.Put(a.level);
			foreach (int v in new int[] { a.exp, a.exp_offline, a.gold, a.bind_gold, a.silver })
				bin.Put(v);
			bin.Put(a.vp);
			bin.Put(a.vp_buy_times);
			bin.Put(a.lucly_raffle_times);
			bin.Put(a.high_raffle_times);
			bin.Put(a.honor);
			bin.Put(a.vip_level);
			bin.Put(a.total_charge_gold);
			bin.Put(a.account_charge_flag);
			bin.Put(a.stuff);
			bin.Put(a.star_stone);
			bin.Put(a.money_tree_times);
			foreach (int v in new int[] { a.power_value, a.strength, a.intelligence, a.stunt, a.hp, a.hp_max, a.mp, a.mp_max,
				a.critical, a.tenacity, a.block, a.brokenarmour, a.dodge, a.hit, a.physics_attack, a.physics_defence,
				a.magic_attack, a.magic_defence, a.stunt_attack, a.stunt_defence })
				bin.Put(v);
			foreach (byte v in new byte[] { a.tach_can_refresh_times, a.tach_can_finish_times, a.gvg_1v1_challenge_times,
				a.gvg_2v2_challenge_times, a.gvg_3v3_challenge_times, a.gve_reward_times })
				bin.Put(v);
			bin.Put(a.rank);
			bin.Put(a.continue_win);
			bin.Put(a.win_count);
			bin.Put(a.battle_count);
			bin.Put(a.challenge_times);
			bin.Put(a.pay_challenge_times);
			bin.Put(a.flags);
			bin.Put(a.first_login_flag);
			bin.Put(a.account_age);
			bin.Put(a.bin_client_settings.ToBin());
			return bin.GetData();
		}

		// A player unit (the layout that UnitEnterAOI reads for players).
		public static byte[] ToBin(ss2c.UnitEnterAOI msg)
		{
			ByteArray bin = new ByteArray();
			bin.Put(((PackBaseSTC)msg).ToBin());
			bin.Put(msg.unit_idx.ToBin());
			bin.Put(msg.pos.ToBin());
			bin.Put(msg.dir);
			ss2c.UnitEnterAOI._Player p = msg.player;
			bin.Put(p.type_idx);
			bin.Put(p.name, CharacterBase.LIMIT_NAME_STR_LENGTH + 1);
			bin.Put(p.hp);
			bin.Put(p.hp_max);
			bin.Put(p.level);
			bin.Put(p.vip_level);
			bin.Put(p.weapon_idx);
			bin.Put(p.loricae_idx);
			bin.Put(p.clothing_idx);
			bin.Put(p.weapon_face_level);
			foreach (uint t in p.titles)
				bin.Put(t);
			bin.Put(p.pet_avatar_idx);
			foreach (uint b in p.team_bagdes)
				bin.Put(b);
			bin.Put(msg.is_moving);
			bin.Put(msg.startTime);
			bin.Put(msg.dst_pos.ToBin());
			return bin.GetData();
		}
	}
}
