/*
 * Decodes guild-war server notifications: bid-up rankings, the character's guild rank, fief state,
 * per-character battle info and match results. Each FromBin first reads the base packet fields and
 * then the class's own fields in a fixed order. Nested records come either from an object made in
 * the constructor, from one supplied by the caller, or from a fresh one made during the decode.
 */
using UnityEngine;
using Net;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.app.activity;

namespace zenvodor.protocol
{
	public partial class ss2c
	{
		public class NotifyGuildWarBidupRankingInfo : PackBaseSTC
		{
			public uint fief_idx;
			public byte is_bidup;
			public byte count;
			public GuildBidupInfoForClient[] update_items;

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				
				bin.Get_(out fief_idx);
				bin.Get_(out is_bidup);
				bin.Get_(out count);
                // count is a byte, so at most 255 entries are read. A new array is made on each
                // decode.
                update_items = new GuildBidupInfoForClient[(int)count];

				int i = 0;
				for(; i < count; i++)
				{
					GuildBidupInfoForClient tar = new GuildBidupInfoForClient();
					tar.FromBin(bin);
					update_items[i] = tar;
				}

			}
			public NotifyGuildWarBidupRankingInfo()
			{
			}
		}

		public class NotifyCharGuildWarRankInfo : PackBaseSTC
		{
			public uint fief_idx;
			public GuildBidupInfoForClient char_guild_bidup_info;
			
			/// <summary>
			/// FromBin fills the object passed in here, so the caller must supply a non-null
			/// instance.
			/// </summary>
			public NotifyCharGuildWarRankInfo(GuildBidupInfoForClient kTarget)
			{
				char_guild_bidup_info = kTarget;
			}
			
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out fief_idx);
				char_guild_bidup_info.FromBin(bin);
			}
		}

		public class NotifyGuildWarFiefInfo : PackBaseSTC
		{
			public uint fief_idx;
			public byte my_guild_fief;
			public ulong owner_guild_idx;
			public string owner_guild_name;
			public byte fief_stat;
			public int my_guild_process;
			public int top_invasion_guild_process;
			public string top_invasion_guild_name;
			public byte reward_flag;
			public NotifyGuildWarFiefInfo()
			{
			}
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				
				bin.Get_(out fief_idx);
				bin.Get_(out my_guild_fief);
				bin.Get_(out owner_guild_idx);
				// Both guild names are read with a length argument of 19. The read order must
				// follow the packet layout.
				owner_guild_name = bin.GetStringData(19);
				bin.Get_(out fief_stat);
				bin.Get_(out my_guild_process);
				bin.Get_(out top_invasion_guild_process);
				top_invasion_guild_name = bin.GetStringData(19);
				bin.Get_(out reward_flag);
			}
		}

		public class NotifyGuildWarBattleInfo : PackBaseSTC
		{
			public uint char_idx;
			public GuildWarCharBattleInfo char_battle_info;

			public NotifyGuildWarBattleInfo()
			{
                char_battle_info = new GuildWarCharBattleInfo();
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out char_idx);
				char_battle_info.FromBin(bin);
			}
		}

		public class NotifyGuildWarMatchResult : PackBaseSTC
		{
			public GuildWarMatchCharInfo player_match_info;
			public NotifyGuildWarMatchResult()
			{
			}
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				// A new instance is made on each decode, replacing any earlier one.
				player_match_info = new GuildWarMatchCharInfo();
				player_match_info.FromBin(bin);
			}
		}
	}
}
