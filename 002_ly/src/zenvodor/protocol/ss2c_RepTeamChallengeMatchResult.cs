/*
 * Decodes team challenge replies: the match result with its member list, remaining challenge
 * counts, cooldown time and rank. Each constructor sets the header, and each FromBin reads the
 * base fields and then its own fields in order.
 */
using UnityEngine;
using Net;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.app.team;

namespace zenvodor.protocol
{
	public partial class ss2c
	{
		public class RepTeamChallengeMatchResult : PackBaseSTC
		{
			public ulong team_idx;
			public string team_name;
			public byte rank_num;
			public ushort member_count;
			public MemberBaseInfo[] battle_member_infos;
			
			public RepTeamChallengeMatchResult()
			{
				team_name = "";
				
				battle_member_infos = new MemberBaseInfo[3];
				header = (ushort)E_PROTOCOL_BASE.RepTeamChallengeMatchResult;
			}
			
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out team_idx);
				team_name = bin.GetStringData(19);
				bin.Get_(out rank_num);
				bin.Get_(out member_count);
				// The array starts with 3 slots and only grows. If fewer members arrive than on an
				// earlier decode, the trailing slots keep the old entries. For example, a decode
				// of 3 members followed by one of 1 leaves slots 1 and 2 from the first decode, so
				// readers should stop at member_count.
				if (member_count > battle_member_infos.Length)
				{
					battle_member_infos = new MemberBaseInfo[member_count];
				}
				for(ushort i = 0 ; i < member_count ; ++i )
				{
					battle_member_infos[i] = new MemberBaseInfo();
					battle_member_infos[i].FromBin(bin);
				}
			}
		}
		
		
		public class NotifyTeamUpdateChallengeTime : PackBaseSTC
		{
			public byte left_challenge_time;
			public byte left_challenge_buy_time;
			
			public NotifyTeamUpdateChallengeTime()
			{
				header = (ushort)E_PROTOCOL_BASE.NotifyTeamUpdateChallengeTime;
			}
			
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out left_challenge_time);
				bin.Get_(out left_challenge_buy_time);
			}
		}
		
		public class NotifyTeamUpdateChallengeCd : PackBaseSTC
		{
			public uint challenge_cd_remain_time;
			
			public NotifyTeamUpdateChallengeCd()
			{
				header = (ushort)E_PROTOCOL_BASE.NotifyTeamUpdateChallengeCd;
			}
			
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out challenge_cd_remain_time);
			}
		}
		
		public class NotifyTeamUpdateChallengeRank : PackBaseSTC
		{
			public uint rank_no;
			
			public NotifyTeamUpdateChallengeRank()
			{
				header = (ushort)E_PROTOCOL_BASE.NotifyTeamUpdateChallengeRank;
			}
			
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out rank_no);
			}
		}
		
	}

}
