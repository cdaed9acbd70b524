/*
 * Decodes server-to-client packets for camp war, item results, tarot, cross-server war, rooms, pet
 * buying, shop purchase limits, teams and team battles. Most nested classes extend PackBaseSTC and
 * override FromBin, which first lets the base read its part and then reads its own fields from the
 * same ByteArray in sequence, so the order of Get_ and FromBin calls is the wire layout.
 * Variable-length lists read a count and then that many elements, each built fresh and filled by
 * its own FromBin. Some lists size their array from the count, while others preallocate a fixed
 * capacity in the constructor and clamp the count to it. Message indexes are set either through a
 * base constructor argument or by assigning header directly.
 */
using System;
using Net;
using zenvodor.app.unit;
using zenvodor.app.team;
using zenvodor.app;

namespace zenvodor.protocol
{
    public partial class ss2c
    {
        public partial class NotifyCampWarCureBlood : PackBaseSTC
        {
        }
        public partial class NotifyCampWarState : PackBaseSTC
        {
            public byte	camp_war_state;//勢力戦状態
            public uint	state_second_remain;//状態終了まで時間（※５カ国の復活時間カウントを代用）
			/// <summary>
			/// Reads one byte then one uint after the base part; swapping the two reads would
			/// misread both values.
			/// </summary>
			public override void FromBin( ByteArray bin )
			{
                // The base part is read before any field of this class; every FromBin in this file
                // keeps that same order.
                base.FromBin(bin);
				bin.Get_( out camp_war_state );
				bin.Get_( out state_second_remain );
			}
        }
        public partial class NotifyItemCompoundResult : PackBaseSTC
        {
            public byte	compound_result;//道具合成の結果
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out compound_result );
			}
        }
        public partial class NotifyStrengthenResult : PackBaseSTC
        {
            public byte	strengthen_result;//強化結果
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out strengthen_result );
			}
        }
		#region タロット運命占い
        public partial class NotifyItemTarotAward : PackBaseSTC
        {
            public byte	card_index;//カードIndex
            public TarotInfo	tarot_info;//タロット情報
            public bool	is_success;//成功したかどうか
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				// card_index comes first, then the nested TarotInfo, then is_success, so
				// TarotInfo.FromBin must consume exactly its own bytes for is_success to be read
				// from the right place.
				bin.Get_( out card_index );
				// A new TarotInfo replaces any earlier one on each decode instead of being
				// refilled in place.
				tarot_info = new TarotInfo();
				tarot_info.FromBin( bin );
				bin.Get_( out is_success );
			}

        }
        public partial class NotifyTarotResetResult : PackBaseSTC
        {
            public byte	card_index;//Index
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out card_index );
			}
        }

		public partial class NotifyTarotInfo : PackBaseSTC
		{
			/// <summary>
			/// Created once with the packet object and refilled in place by FromBin, unlike
			/// NotifyItemTarotAward.tarot_info, which is replaced on every decode.
			/// </summary>
			public CharacterTarot tarot_info = new CharacterTarot();//タロット
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				tarot_info.FromBin(bin);
			}
		}
		#endregion
		#region お金の木
		public partial class NotifyMoneyTreeResult : PackBaseSTC
        {
            /// <summary>
            /// Kept private; callers see only the Success flag derived from it.
            /// </summary>
            private byte	reslut;//お金の木の結果
            /// <summary>
            /// Only a raw value of 0 counts as success; for example 0 gives true, while 1 or 255
            /// give false.
            /// </summary>
            public bool Success { get { return reslut == 0; } }
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out reslut );
			}
        }
		#endregion

		#region 平民進階
		public partial class NotifyLevelUpInfo : PackBaseSTC
		{
			/// <summary>
			/// Allocated with the packet and filled in place, so FromBin relies on it being
			/// non-null.
			/// </summary>
			public UnitID	unitID = new UnitID();
			public short level;//レベル
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				// The unit id precedes the level on the wire.
				unitID.FromBin(bin);
				bin.Get_(out level);
			}
		}

		#endregion

		#region 跨服戦index4
		public partial class NotifyCrossWarWinnerList : PackBaseSTC
        {
            public uint	cross_war_No;//勝利者名簿
            public ushort	count;//対象数
            public app.cross_war.WinnerInfo[]	winner_infos = null;
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out cross_war_No );
				// count is a ushort, so the list holds at most 65535 winners.
				bin.Get_( out count );
				// The array is sized exactly from count; a count of 0 yields an empty array and no
				// element reads.
				winner_infos = new app.cross_war.WinnerInfo[count];
				for( int i = 0; i < count; i++ )
				{
					// Each element is a new WinnerInfo filled by its own FromBin, which must
					// consume exactly one entry so the next one starts at the right place.
					winner_infos[i] = new app.cross_war.WinnerInfo();
					winner_infos[i].FromBin( bin );
				}
			}
        }
        public partial class NotifyCrossWarScoreInfoUpdate : PackBaseSTC
        {
            public byte	area_idx;//現在エリア index
            public byte	camp_idx;//現在勢力 index
            public uint	score;//獲得得点
            public uint	encourage;//応援点
            public uint	challenge_times;
            public uint	buy_challenge_times;
            public uint	rank;//中ランク
            public uint	guess_silver;//予想中銀貨額
            public byte	guess_camp;//予想中側 勢力 index
            public byte	box_status;//個人報修bag状態 (1:クリックしない 2:不可選択状態 3:選択可能状態 4:指定の形象がある状態)
            public uint	camp_a_total_score;//ランキングデータ AreaIdx 0 AリーグA陣営の総獲得点
            public uint	camp_b_total_score;//ランキングデータ AreaIdx 0 AリーグB陣営の総獲得点
			/// <summary>
			/// Reads all twelve fields in declaration order: two byte indexes, six uints, two more
			/// bytes, then the two camp totals.
			/// </summary>
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out area_idx );
				bin.Get_( out camp_idx );
				bin.Get_( out score );
				bin.Get_( out encourage );
				bin.Get_( out challenge_times );
				bin.Get_( out buy_challenge_times );
				bin.Get_( out rank );
				bin.Get_( out guess_silver );
				bin.Get_( out guess_camp );
				bin.Get_( out box_status );
				bin.Get_( out camp_a_total_score );
				bin.Get_( out camp_b_total_score );
			}
        }
        public partial class NotifyHallTime : PackBaseSTC
        {
            public uint	second;//秒
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out second );
			}
        }
        public partial class NotifyCrossWarRoomPlayerList : PackBaseSTC
        {
            public ushort	count;
            public app.cross_war.RoomPlayerInfo[]	players;
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out count );
				// Sized from count with no upper clamp; for example count 3 reads three
				// RoomPlayerInfo entries one after another.
				players = new app.cross_war.RoomPlayerInfo[count];
				for( int i = 0;i < count;i++ )
				{
					// Each entry is built in a local and stored only after its FromBin returns.
					app.cross_war.RoomPlayerInfo buf = new app.cross_war.RoomPlayerInfo();
					buf.FromBin( bin );
					players[i] = buf;
				}
			}
        }
        public partial class NotifyCrossWarGuessList : PackBaseSTC
        {
            public uint	camp_a_score;//AリーグAプレイヤーの予想スコアの合計
            public uint	camp_b_score;//AリーグBプレイヤーの予想スコアの合計
            public ushort	count;
            public app.cross_war.GuessInfo[]	players;
			/// <summary>
			/// The two camp totals come before count, so the list length is read third.
			/// </summary>
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out camp_a_score );
				bin.Get_( out camp_b_score );
				bin.Get_( out count );
				players = new app.cross_war.GuessInfo[count];
				for( int i = 0; i < count; i++ )
				{
					players[i] = new app.cross_war.GuessInfo();
					players[i].FromBin( bin );
				}
			}
        }
        public partial class NotifyCrossWarStateChange : PackBaseSTC
        {
            /// <summary>
            /// Passes this packet's message index to the base constructor, so each new instance
            /// carries it without a separate assignment.
            /// </summary>
            public NotifyCrossWarStateChange():base(kMSGIDX_NOTIFY_CROSS_WAR_STATE_CHANGE){}
            public byte	cross_war_state;//変化後の状態
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out cross_war_state );
			}
        }

        public partial class NotifyCrossWarStrongPlayerListBase : PackBaseSTC
        {
            /// <summary>
            /// NotifyCrossWarStrongPlayerList declares no constructor of its own, so its implicit
            /// one calls this and inherits the same message index.
            /// </summary>
            public NotifyCrossWarStrongPlayerListBase() : base(kMSGIDX_NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST) { }
        }

		public partial class NotifyCrossWarStrongPlayerList : NotifyCrossWarStrongPlayerListBase
		{
			/// <summary>
			/// Private and used only to size strongInfos; callers read the length from the array
			/// instead.
			/// </summary>
			private ushort count;
			public app.cross_war.StrongInfo[] strongInfos;

			/// <summary>
			/// base.FromBin here runs the PackBaseSTC read through the intermediate class before
			/// the count is read.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out count);
				strongInfos = new app.cross_war.StrongInfo[count];
				for (int i = 0; i < count; i++)
				{
					strongInfos[i] = new app.cross_war.StrongInfo();
					strongInfos[i].FromBin(bin);
				}
			}
		}

		public partial class CrossWarMatchResultInfo
		{
			public uint char_idx;//キャラIdx
			/// <summary>
			/// A raw byte flag rather than a bool; the value is stored exactly as received.
			/// </summary>
			public byte is_win;//勝利かどうか
			/// <summary>
			/// Has no base part and no message index; it is read only as an element inside
			/// NotifyCrossWarMatchResult.
			/// </summary>
			public void FromBin(ByteArray bin)
			{
				bin.Get_(out char_idx);
				bin.Get_(out is_win);
			}
		}

		public partial class NotifyCrossWarMatchResult : PackBaseSTC
		{
			public NotifyCrossWarMatchResult() : base(KMSGIDX_NOTIFY_CROSS_WAR_MATCH_RESULT){ }

			/// <summary>
			/// A byte count, so one packet carries at most 255 results.
			/// </summary>
			public byte count;
			public CrossWarMatchResultInfo[] result;

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out count);
				// count 0 gives an empty array; otherwise each entry is a char_idx uint followed
				// by an is_win byte.
				result = new CrossWarMatchResultInfo[count];
				for (int i = 0; i < count; i++)
				{
					result[i] = new CrossWarMatchResultInfo();
					result[i].FromBin(bin);
				}
			}
		}

		public partial class NotifyCrossWarGuessInfos : PackBaseSTC
		{
			public NotifyCrossWarGuessInfos() : base(KMSGIDX_NOTIFY_CROSS_WAR_GUESS_INFOS) { }

			public byte count;
			public uint[] result;

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out count);
				// Sized from a byte count, so at most 255 values.
				result = new uint[count];
				for (int i = 0; i < count; i++)
				{
					// Reads each uint straight into its array slot through out, with no wrapper
					// object.
					bin.Get_(out result[i]);
				}
			}
		}

		#endregion//跨服戦

		#region 跨服戦2

		public partial class NotifyRoomTime : PackBaseSTC
		{
			public NotifyRoomTime() : base(KMSGIDX_NOTIFY_ROOM_TIME) { }
			/// <summary>
			/// A single uint read after the base part.
			/// </summary>
			public uint second;

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out second);
			}
		}

		public partial class UpdateRoomStatus : PackBaseSTC
		{
			public UpdateRoomStatus() : base(KMSGIDX_UPDATE_ROOM_STATUS) { }
			/// <summary>
			/// A single status byte read after the base part.
			/// </summary>
			public byte status;

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out status);
			}
		}

		public partial class RepCrossWarPlayerDetailInfo : PackBaseSTC
		{
			public RepCrossWarPlayerDetailInfo() : base(KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO) { }
			public int strength;//体力
			public int intelligence;//智力
			public int stunt;//筆技
			public int hp;//最大HP
			public int physics_attack;//物攻
			public int physics_defence;//物防
			public int magic_attack;//魔攻
			public int magic_defence;//魔防
			public int stunt_attack;//技攻
			public int stunt_defence;//技防

			/// <summary>
			/// Reads the ten int stats in declaration order, from strength to stunt_defence.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out strength);
				bin.Get_(out intelligence);
				bin.Get_(out stunt);
				bin.Get_(out hp);
				bin.Get_(out physics_attack);
				bin.Get_(out physics_defence);
				bin.Get_(out magic_attack);
				bin.Get_(out magic_defence);
				bin.Get_(out stunt_attack);
				bin.Get_(out stunt_defence);
			}
		}

		public partial class NotifyCrossWarAutoJoinRoom : PackBaseSTC
		{
			private NotifyCrossWarAutoJoinRoom() : base(KMSGIDX_NOTIFY_AUTO_JOIN_ROOM) { }

			/// <summary>
			/// Reads nothing beyond the base part; the message itself carries the information.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
			}
		}
		#endregion

		#region ペット購入
		public partial class NotifyBuyPetInfo : PackBaseSTC
		{
			public uint avatar_idx;
			public uint lucky_value;
			public uint buy_pet_count;

			/// <summary>
			/// Three uints in declaration order: avatar_idx, lucky_value, buy_pet_count.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out avatar_idx);
				bin.Get_(out lucky_value);
				bin.Get_(out buy_pet_count);
			}
		}
		#endregion

		#region クイック買付
		public partial class NotifyShopLimitList : PackBaseSTC
        {
            /// <summary>
            /// After decoding, holds the number of filled entries in elem, not necessarily the
            /// number the server sent.
            /// </summary>
            public uint	count;//対象数
            public app.shop.LimitItemInfo[]	elem;
			public override void FromBin( ByteArray bin )
			{
                base.FromBin(bin);
				bin.Get_( out count );
				// A count above capacity is cut to elem.Length; for example, if the capacity were
				// 20 and the server sent 25, only 20 entries would be read and count would read
				// 20.
				if( count > elem.Length )
				{
					count = (uint)elem.Length;
				}
				// Entries at or past count are not touched by this decode.
				for( int i = 0;i < count;i++ )
				{
					elem[i] = new app.shop.LimitItemInfo();
					elem[i].FromBin( bin );
				}
			}
			/// <summary>
			/// Allocates the fixed-capacity array that FromBin depends on, both for the clamp and
			/// for storage.
			/// </summary>
			public NotifyShopLimitList()
			{
				// Capacity is ShopDef.MAX_SHOP_LIMIT_ITEM_COUNT, allocated once per packet object.
				elem = new app.shop.LimitItemInfo[app.shop.ShopDef.MAX_SHOP_LIMIT_ITEM_COUNT];
			}
        }

		public partial class UpdateShopLimitInfo : PackBaseSTC
		{
			/// <summary>
			/// Created in the constructor and filled in place, so FromBin relies on it being
			/// non-null.
			/// </summary>
			public app.shop.LimitItemInfo limit_item_info;
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				limit_item_info.FromBin(bin);
			}
			public UpdateShopLimitInfo()
			{
				limit_item_info = new app.shop.LimitItemInfo();
			}
		}
		#endregion

		#region チーム
		public partial class RepTeamList : PackBaseSTC
		{
			/// <summary>
			/// After decoding, the number of filled slots in elem, clamped to the array's capacity.
			/// </summary>
			public ushort amount;
			public RepTeamListElem[] elem;

			public RepTeamList()
			{
				// Fixed capacity of 32, and the message index is assigned to header here rather
				// than passed to a base constructor.
				elem = new RepTeamListElem[32];
				header = kMSGIDX_REP_TEAM_LIST;
			}

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out amount);
				// A larger amount is cut to capacity; for example 40 becomes 32 and only 32
				// elements are read.
				if (amount > elem.Length)
				{
					amount = (ushort)elem.Length;
				}
				for (ushort i = 0; i < amount; i++)
				{
					// Each slot gets a new RepTeamListElem before it is filled.
					elem[(int)i] = new RepTeamListElem();
					elem[(int)i].FromBin(bin);
				}
			}
		}


		public partial class RepTeamMemberList : PackBaseSTC
		{
			public ushort amount;
			public TeamMemberInfoForClient[] elem;

			public RepTeamMemberList()
			{
				// Fixed capacity of 16 member entries.
				elem = new TeamMemberInfoForClient[16];
				header = kMSGIDX_REP_TEAM_MEMBER_LIST;
			}

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out amount);
				// For example, an amount of 20 becomes 16, so at most 16 members are decoded.
				if (amount > elem.Length)
				{
					amount = (ushort)elem.Length;
				}
				for (ushort i = 0; i < amount; i++)
				{
					elem[(int)i] = new TeamMemberInfoForClient();
					elem[(int)i].FromBin(bin);
				}
			}
		}

		public partial class RepTeamApplyMemberList : PackBaseSTC
		{
			public ushort amount;
			public MemberBaseInfo[] elem;

			public RepTeamApplyMemberList()
			{
				// Fixed capacity of 16 applicant entries, the same limit as the member list.
				elem = new MemberBaseInfo[16];
				header = kMSGIDX_REP_TEAM_APPLY_MEMBER_LIST;
			}

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out amount);
				// Applies the same clamp as RepTeamMemberList: any amount above 16 reads only 16
				// entries.
				if (amount > elem.Length)
				{
					amount = (ushort)elem.Length;
				}
				for (ushort i = 0; i < amount; i++)
				{
					elem[(int)i] = new MemberBaseInfo();
					elem[(int)i].FromBin(bin);
				}
			}
		}


		public partial class NotifyCharTeamData : PackBaseSTC
		{
			public TeamInformation team_info;
			public TeamMemberInfoForClient my_info;

			/// <summary>
			/// Both nested objects are created here and refilled in place on every decode.
			/// </summary>
			public NotifyCharTeamData()
			{
				team_info = new TeamInformation();
				my_info = new TeamMemberInfoForClient();
				header = kMSGIDX_NOTIFY_CHAR_TEAM_DATA;
			}

			/// <summary>
			/// The team information is read first, then the receiving character's own member entry,
			/// so their order is fixed by this method.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				team_info.FromBin(bin);
				my_info.FromBin(bin);
			}
		}

		public partial class NotifyCharBadgeInfo : PackBaseSTC
		{
			public byte dst_index;
			public uint badge_item_idx;

			public NotifyCharBadgeInfo()
			{
				header = kMSGIDX_NOTIFY_CHAR_BADGE_INFO;
			}
			/// <summary>
			/// One byte for dst_index followed by one uint badge item index.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out dst_index);
				bin.Get_(out badge_item_idx);
			}
		}

		public partial class NotifyTeamUpdateMemberInfo : PackBaseSTC
		{
			public uint char_idx;//キャラID
			public uint honor_point;//今季ホーム点
			public uint star_level;//拡張レベル
			public uint light_rate;//増幅率

			public NotifyTeamUpdateMemberInfo()
			{
				header = kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER_INFO;
			}

			/// <summary>
			/// Four uints read in declaration order, starting with the character id.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out char_idx);
				bin.Get_(out honor_point);
				bin.Get_(out star_level);
				bin.Get_(out light_rate);
			}
		}
		#endregion

		#region チーム戦
		public partial class NotifyTeamBattleMemberList : PackBaseSTC
		{
			public byte team_battle_type;//チーム戦の種類
			public uint master_idx;//隊長キャラ番号
			public byte member_count;//隊員数
			/// <summary>
			/// Fixed capacity of 3; only the first member_count slots are filled on a decode.
			/// </summary>
			public MemberBaseInfo[] battle_member_infos;//隊員リスト(NOCの時は空)

			public NotifyTeamBattleMemberList()
			{
				battle_member_infos = new MemberBaseInfo[3];
				header = kMSGIDX_NOTIFY_TEAM_BATTLE_MEMBER_LIST;
			}

			/// <summary>
			/// Reads type, master index and count before the member entries, so the count is always
			/// known before the loop.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out team_battle_type);
				bin.Get_(out master_idx);
				bin.Get_(out member_count);
				// A count above 3 is cut to 3; for example a count of 5 reads three MemberBaseInfo
				// entries.
				if (member_count > battle_member_infos.Length)
				{
					member_count = (byte)battle_member_infos.Length;
				}
				for (uint i = 0; i < member_count; i++)
				{
					battle_member_infos[i] = new MemberBaseInfo();
					battle_member_infos[i].FromBin(bin);
				}
			}
		}

		public partial class NotifyTeamUpdateBattleMember : PackBaseSTC
		{
			public byte team_battle_type;//チーム戦の種類
			public MemberBaseInfo battle_member_info;//追加・更新した隊員リスト

			public NotifyTeamUpdateBattleMember()
			{
				battle_member_info = new MemberBaseInfo();
				header = kMSGIDX_NOTIFY_TEAM_UPDATE_BATTLE_MEMBER;
			}

			/// <summary>
			/// The type byte comes before the single member entry, which is refilled in place.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out team_battle_type);
				battle_member_info.FromBin(bin);
			}
		}

		public partial class NotifyTeamUpdateBattleMaster : PackBaseSTC
		{
			public byte team_battle_type;//チーム戦の種類
			public uint master_idx;//隊長キャラ番号

			public NotifyTeamUpdateBattleMaster()
			{
				header = kMSGIDX_NOTIFY_TEAM_UPDATE_BATTLE_MASTER;
			}

			/// <summary>
			/// Reads the battle type, then the new master's character number.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out team_battle_type);
				bin.Get_(out master_idx);
			}
		}

		public partial class NotifyTeamDeleteBattleMember : PackBaseSTC
		{
			public byte team_battle_type;//チーム戦の種類
			public uint char_idx;//隊員キャラ番号

			public NotifyTeamDeleteBattleMember()
			{
				header = kMSGIDX_NOTIFY_TEAM_DELETE_BATTLE_MEMBER;
			}

			/// <summary>
			/// Reads the battle type, then the character number of the member being removed.
			/// </summary>
			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out team_battle_type);
				bin.Get_(out char_idx);
			}
		}

		public partial class NotifyTeamSequenceProcessList : PackBaseSTC
		{
			public byte instance_count;//チーム戦クリア数量
			public TeamInstanceProcess[] instance_info;

			public NotifyTeamSequenceProcessList()
			{
				// Fixed capacity of 6 entries, with the message index assigned to header.
				instance_info = new TeamInstanceProcess[6];
				header = kMSGIDX_NOTIFY_TEAM_SEQUENCE_PROCESS_LIST;
			}

			public override void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out instance_count);
				// A count above 6 is cut to 6; a byte loop index is enough because the count never
				// exceeds the capacity after this check.
				if (instance_count > instance_info.Length)
				{
					instance_count = (byte)instance_info.Length;
				}
				for (byte i = 0; i < instance_count; i++)
				{
					instance_info[(int)i] = new TeamInstanceProcess();
					instance_info[(int)i].FromBin(bin);
				}
			}
		}

		public partial class NotifyTeamUpdateSequenceInfo : PackBaseSTC
		{
			public TeamInstanceProcess process_info;
		}
		#endregion

	}
}
