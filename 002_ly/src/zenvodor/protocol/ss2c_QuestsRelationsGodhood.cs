/*
 * Decodes server-to-client messages for PvP battle reports, quests, relations, rankings, another
 * player's equipment, city buildings, titles and godhood state. Each message's FromBin first lets
 * PackBaseSTC consume its own part, then pulls fields from the same ByteArray in a fixed order, so
 * the read order here is the wire layout. Nested element types read from that same buffer in turn,
 * which advances a single shared position. Variable lists either read a count and allocate that
 * many elements, or fill an array allocated in the constructor and stop at its capacity.
 * GetReportDesc turns one decoded PvP report into display text for the local player.
 */
using Net;

namespace zenvodor.protocol
{
	public partial class ss2c
	{
		public partial class RepNoticePVPReportListElem
		{
			/// <summary>
			/// Builds the report line from the local player's point of view, so the same record
			/// reads differently for challenger and defender. Text spans are wrapped in bracketed
			/// color tags closed by [-]. When localPlayerId equals neither src_obj_idx nor
			/// dst_obj_idx, the method returns the empty string.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string GetReportDesc(uint localPlayerId)
			{
				string result = "";
				string outcomeText;
				// Only the exact value 1 counts as a win. Any other byte, including 2 or 255,
				// takes the loss text.
				if (is_win == 1)
				{
					outcomeText = "[6bc812]胜利[-]";
				}
				else
				{
					outcomeText = "[f00000]失败[-]";
				}
				string rankText;
				// A smaller rank number is a better place. With src_rank 5 and dst_rank 8, the
				// second branch runs and the text says the rank dropped to 8. With src_rank 8 and
				// dst_rank 5, the else branch says it rose to 5.
				if (src_rank == dst_rank)
				{
					rankText = "排名不变!";
				}
				else if (src_rank < dst_rank)
				{
					rankText = $"排名下降到第{dst_rank}位!";
				}
				else
				{
					rankText = $"[6dcc13]排名上升到第{dst_rank}位![-]";
				}
				// The challenger is tested first. If one id matched both fields, the challenger
				// wording would win.
				if (localPlayerId == src_obj_idx)
				{
					result = $"[0191c9]你对[c8c800]{dst_name}[-]发起挑战,你{outcomeText}了!{rankText}[-]";
				}
				else if (localPlayerId == dst_obj_idx)
				{
					result = $"[0191c9][c8c800]{src_name}[-]对你发起挑战,你{outcomeText}了!{rankText}[-]";
				}
				return result;
			}
		}

		/// <summary>
		/// Full PvP report list. It is a ushort count followed by that many report records.
		/// </summary>
		public class RepNoticePVPReportList : RepNoticePVPReportListBase
		{
			private ushort count;

			public RepNoticePVPReportListElem[] reportList;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				// The base part must be consumed before count, or every later field would be read
				// from the wrong offset.
				base.FromBin(bin);
				bin.Get_(out count);
				// A fresh array is sized from the count on every decode. A count of 0 gives an
				// empty array, not null.
				reportList = new RepNoticePVPReportListElem[count];
				for (int i = 0; i < count; i++)
				{
					reportList[i] = new ss2c.RepNoticePVPReportListElem();
					reportList[i].FromBin(bin);
				}
			}
		}

		public class RepNoticePVPReportUpdateBase : PackBaseSTC
		{
			public RepNoticePVPReportUpdateBase()
				: base(kMSGIDX_REP_PVP_REPORT_UPDATE)
			{
			}
		}

		/// <summary>
		/// Same layout as RepNoticePVPReportList, but sent under the update message index from
		/// RepNoticePVPReportUpdateBase. It carries a batch of report records to add.
		/// </summary>
		public class RepNoticePVPReportUpdate : RepNoticePVPReportUpdateBase
		{
			private ushort count;

			public RepNoticePVPReportListElem[] reportList;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out count);
				reportList = new RepNoticePVPReportListElem[count];
				for (int i = 0; i < count; i++)
				{
					reportList[i] = new ss2c.RepNoticePVPReportListElem();
					reportList[i].FromBin(bin);
				}
			}
		}

		public class NotifyActiveQuestListBase : PackBaseSTC
		{
			public NotifyActiveQuestListBase()
				: base(kMSGIDX_NOTIFY_ACTIVE_QUEST_LIST)
			{
			}
		}

		/// <summary>
		/// One active quest entry: an index, a status byte and exactly four progress counters. The
		/// wire carries no count for the counters.
		/// </summary>
		public class NotifyActiveQuestListElem
		{
			public ushort quest_idx;

			public byte quest_status;

			public short[] complete_value;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public NotifyActiveQuestListElem()
			{
				// The four-slot array is allocated once here. FromBin writes into it and assumes
				// the length stays 4.
				complete_value = new short[4];
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				bin.Get_(out quest_idx);
				bin.Get_(out quest_status);
				// Always reads exactly four shorts. Changing the array size without changing this
				// loop would desynchronize every later element.
				for (int i = 0; i < 4; i++)
				{
					bin.Get_(out complete_value[i]);
				}
			}
		}

		public class NotifyActiveQuestList : NotifyActiveQuestListBase
		{
			/// <summary>
			/// Public and read straight from the wire. It equals elements.Length after FromBin.
			/// </summary>
			public ushort listCount;

			public NotifyActiveQuestListElem[] elements;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out listCount);
				elements = new NotifyActiveQuestListElem[listCount];
				for (int i = 0; i < listCount; i++)
				{
					elements[i] = new ss2c.NotifyActiveQuestListElem();
					// Each element consumes its own bytes in sequence from the shared buffer.
					// Elements therefore have to be decoded strictly in order.
					elements[i].FromBin(bin);
				}
			}
		}

		public class NotifyCanAcceptQuestList : PackBaseSTC
		{
			/// <summary>
			/// Read as a single flag byte ahead of the count. It is only stored here; its meaning
			/// is decided elsewhere.
			/// </summary>
			public byte is_clean_tach_quest;

			public ushort count;

			public ushort[] quest_list;

			public NotifyCanAcceptQuestList()
				: base(kMSGIDX_NOTIFY_CAN_ACCEPT_QUEST_LIST)
			{
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out is_clean_tach_quest);
				bin.Get_(out count);
				// The count is a ushort, so the list holds at most 65535 quest indices. A count of
				// 0 yields an empty array.
				quest_list = new ushort[count];
				for (int i = 0; i < count; i++)
				{
					quest_list[i] = 0;
					bin.Get_(out quest_list[i]);
				}
			}
		}

		public class NotifyFinishQuestList : PackBaseSTC
		{
			public ushort count;

			public ushort[] quest_list;

			public NotifyFinishQuestList()
				: base(kMSGIDX_NOTIFY_FINISHED_QUEST_LIST)
			{
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out count);
				// Same count-then-ushort-array layout as NotifyCanAcceptQuestList, minus the
				// leading flag byte.
				quest_list = new ushort[count];
				for (int i = 0; i < count; i++)
				{
					quest_list[i] = 0;
					bin.Get_(out quest_list[i]);
				}
			}
		}

		public class NotifyQuestRemove : PackBaseSTC
		{
			/// <summary>
			/// Members take the values 0 and 1 in declaration order. remove_reason is kept as a raw
			/// byte rather than as this enum.
			/// </summary>
			public enum RemoveType
			{
				REMOVE_REASON_SYSTEM_CANCEL,
				REMOVE_REASON_PLAYER_CANCEL
			}

			public byte remove_reason;

			public ushort quest_idx;

			public NotifyQuestRemove()
				: base(kMSGIDX_NOTIFY_QUEST_REMOVE_QUEST)
			{
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out remove_reason);
				bin.Get_(out quest_idx);
			}
		}

		public class NotifyQuestUpdated : PackBaseSTC
		{
			public ushort quest_idx;

			public byte quest_status;

			public short[] complete_value;

			public NotifyQuestUpdated()
				: base(kMSGIDX_NOTIFY_QUEST_UPDATED)
			{
				// Same fixed four-counter layout as NotifyActiveQuestListElem. This message
				// updates a single quest.
				complete_value = new short[4];
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out quest_idx);
				bin.Get_(out quest_status);
				// Each slot is overwritten on decode, so values from an earlier decode do not leak
				// through when an instance is reused.
				for (int i = 0; i < 4; i++)
				{
					complete_value[i] = 0;
					bin.Get_(out complete_value[i]);
				}
			}
		}

		public class RepQuestAcceptFail : PackBaseSTC
		{
			public ushort quest_idx;

			public RepQuestAcceptFail()
				: base(kMSGIDX_REP_QUEST_ACCEPT_FAIL)
			{
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out quest_idx);
			}
		}

		public class NotifyBoardCastScenario : PackBaseSTC
		{
			public uint scenario_idx;

			public NotifyBoardCastScenario()
				: base(KMSGIDX_BOARDCAST_QUEST_SCENARIO)
			{
			}
		}

		public class RepRelationList : PackBaseSTC
		{
			/// <summary>
			/// Capacity of elems, written out again as the literal 32 in the constructor and the
			/// range check.
			/// </summary>
			public const uint MAX_ELEM_AMOUNT = 32u;

			public ushort amount;

			public zenvodor.app.relation.RelationInfoForClient[] elems;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public RepRelationList()
			{
				// The array is allocated once at full capacity. Only indices below amount are
				// filled by FromBin.
				elems = new zenvodor.app.relation.RelationInfoForClient[32];
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out amount);
				// An amount of 0 or above 32 logs an error and returns before any element is read.
				// elems then keeps its previous contents, which are null on a new instance, and
				// the element bytes stay unread.
				if (amount == 0 || amount > 32)
				{
					UnityEngine.Debug.LogError($"RepRelationList FromBin amount is out of range[{amount}]");
					return;
				}
				// Slots from amount up to 31 are not cleared. A reused instance can still hold
				// entries from an earlier, longer list.
				for (ushort i = 0; i < amount; i++)
				{
					zenvodor.app.relation.RelationInfoForClient relationInfoForClient = new zenvodor.app.relation.RelationInfoForClient();
					relationInfoForClient.FromBin(bin);
					elems[i] = relationInfoForClient;
				}
			}
		}

		public class RepRelationRemove : PackBaseSTC
		{
			public uint obj_id;

			public byte relation_type;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out obj_id);
				bin.Get_(out relation_type);
			}
		}

		public class RepRelationAdd : PackBaseSTC
		{
			public zenvodor.app.relation.RelationInfoForClient relation_info;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public RepRelationAdd()
			{
				// The nested record is created up front so that FromBin can decode into it in
				// place.
				relation_info = new zenvodor.app.relation.RelationInfoForClient();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				relation_info.FromBin(bin);
			}
		}

		/// <summary>
		/// Partial refresh for one related character: level, vocation and an online flag, keyed by
		/// obj_idx.
		/// </summary>
		public class NotifyRelationUpdate : PackBaseSTC
		{
			public uint obj_idx;

			public ushort level;

			public uint vocation_type;

			public byte is_online;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out obj_idx);
				bin.Get_(out level);
				bin.Get_(out vocation_type);
				bin.Get_(out is_online);
			}
		}

		/// <summary>
		/// One ranking row. Its fields are read back to back with no count or separator.
		/// </summary>
		public class RankingInfoItem
		{
			public uint char_idx;

			public string char_name;

			public uint score;

			public short level;

			public uint vocation_type;

			public uint char_type_idx;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				bin.Get_(out char_idx);
				// The name is read through GetStringData with a width of 25, not through a length
				// prefix read here. The score that follows is read after that call.
				char_name = bin.GetStringData(25);
				bin.Get_(out score);
				bin.Get_(out level);
				bin.Get_(out vocation_type);
				bin.Get_(out char_type_idx);
			}
		}

		public class NotifyRankingInfoBase : PackBaseSTC
		{
			public byte ranking_type;

			public uint my_rank;

			public uint my_value;

			/// <summary>
			/// Total number of pages, while cur_page gives the page this message carries. Only
			/// count items of that page follow.
			/// </summary>
			public byte page_amout;

			public byte cur_page;

			public ushort count;

			public RankingInfoItem[] items;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public NotifyRankingInfoBase()
				: base()
			{
				// The message index is set by assigning header after the parameterless base
				// constructor, not by passing it to the base.
				header = kMSGIDX_REP_RANK_INFO;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out ranking_type);
				bin.Get_(out my_rank);
				bin.Get_(out my_value);
				bin.Get_(out page_amout);
				bin.Get_(out cur_page);
				bin.Get_(out count);
				// A new array is sized from count on each decode, so an empty page gives a
				// zero-length array.
				items = new RankingInfoItem[count];
				for (int i = 0; i < count; i++)
				{
					RankingInfoItem rankingInfoItem = new RankingInfoItem();
					rankingInfoItem.FromBin(bin);
					items[i] = rankingInfoItem;
				}
			}
		}

		public class RepOtherPlayerInfo : PackBaseSTC
		{
			public zenvodor.app.unit.CharShowInfoForClient client_show_data;

			public byte equip_amount;

			public zenvodor.app.unit.OtherPlayerEquipInfo[] elems;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				// The character display block is decoded before the equipment count.
				// client_show_data must therefore already exist, which the constructor ensures.
				client_show_data.FromBin(bin);
				bin.Get_(out equip_amount);
				// The loop stops at whichever is smaller, equip_amount or the 103-slot capacity. A
				// byte counter cannot overflow here, since it never passes 103. Equipment records
				// past 103 are left unread in the buffer.
				for (byte b = 0; b < equip_amount && b < elems.Length; b++)
				{
					elems[b] = new zenvodor.app.unit.OtherPlayerEquipInfo();
					elems[b].FromBin(bin);
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public RepOtherPlayerInfo()
			{
				client_show_data = new zenvodor.app.unit.CharShowInfoForClient();
				// Fixed capacity of 103 equipment slots. Slots past equip_amount keep their
				// earlier value, or null on a new instance.
				elems = new zenvodor.app.unit.OtherPlayerEquipInfo[103];
			}
		}

		public class RepDrawPolisIncome : PackBaseSTC
		{
			public byte left_income_count;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out left_income_count);
			}
		}

		/// <summary>
		/// Reports a building upgrade as the old and new building indices, plus the resulting city
		/// level.
		/// </summary>
		public class RepBuildingLevelup : PackBaseSTC
		{
			public uint old_building_idx;

			public uint new_building_idx;

			public uint polis_level;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out old_building_idx);
				bin.Get_(out new_building_idx);
				bin.Get_(out polis_level);
			}
		}

		public class NotifyPolisInfo : PackBaseSTC
		{
			public uint polis_level;

			public byte left_income_count;

			public byte building_count;

			public uint[] build_idxs;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public NotifyPolisInfo()
				: base()
			{
				// Room for ten building indices. The size doubles as the read cap in FromBin.
				build_idxs = new uint[10];
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out polis_level);
				bin.Get_(out left_income_count);
				bin.Get_(out building_count);
				// If building_count is 12, only the first ten indices are read and two stay in the
				// buffer. Slots past building_count are not cleared.
				for (byte b = 0; b < building_count && b < build_idxs.Length; b++)
				{
					bin.Get_(out build_idxs[b]);
				}
			}
		}

		/// <summary>
		/// Adds a title to a character. NotifyDeleteTitle uses the same char_idx and title_idx
		/// layout to remove one.
		/// </summary>
		public class NotifyAddTitle : PackBaseSTC
		{
			public uint char_idx;

			public uint title_idx;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out char_idx);
				bin.Get_(out title_idx);
			}
		}

		public class NotifyDeleteTitle : PackBaseSTC
		{
			public uint char_idx;

			public uint title_idx;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out char_idx);
				bin.Get_(out title_idx);
			}
		}

		public class NotifyCharGodhoodBaseInfo : PackBaseSTC
		{
			/// <summary>
			/// The message index is exposed as a compile-time constant. The shown constructor does
			/// not pass it to the base.
			/// </summary>
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_CHAR_GODHOOD_BASE_INFO;
			public zenvodor.app.godhood.GodhoodBaseInfo info;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				// info is allocated in the constructor, so it is decoded in place rather than
				// replaced.
				info.FromBin(bin);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public NotifyCharGodhoodBaseInfo()
			{
				info = new zenvodor.app.godhood.GodhoodBaseInfo();
			}
		}

		public class NotifyGodStatusList : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_GOD_STATUS_LIST;
			public zenvodor.app.godhood.GodInfo[] gods_info;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				// The wire carries exactly five god records with no count. The loop depends on the
				// five-slot array from the constructor.
				for (int i = 0; i < 5; i++)
				{
					// Each decode replaces all five records with new objects.
					gods_info[i] = new zenvodor.app.godhood.GodInfo();
					gods_info[i].FromBin(bin);
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public NotifyGodStatusList()
			{
				gods_info = new zenvodor.app.godhood.GodInfo[5];
			}
		}

		public class NotifyPrayZoneGodhoodList : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_PRAY_ZONE_GODHOODS_LIST;
			public byte godhood_count;

			public uint[] pray_zone_godhoods;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out godhood_count);
				// Reads at most 16 ids, the literal that matches the array size set in the
				// constructor. Any extra ids the count announces stay unread.
				for (byte b = 0; b < godhood_count && b < 16; b++)
				{
					bin.Get_(out pray_zone_godhoods[b]);
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public NotifyPrayZoneGodhoodList()
			{
				pray_zone_godhoods = new uint[16];
			}
		}

		public class RepQueryGodhoodInfoElem
		{
			public byte godhood_index;

			/// <summary>
			/// The nested object is created in the constructor and filled in place by FromBin after
			/// the index byte.
			/// </summary>
			public zenvodor.app.godhood.GodhoodObjectInfo godhood_data;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				bin.Get_(out godhood_index);
				godhood_data.FromBin(bin);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public RepQueryGodhoodInfoElem()
			{
				godhood_data = new zenvodor.app.godhood.GodhoodObjectInfo();
			}
		}

		public class RepQueryGodhoodInfo : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_REP_QUERY_GODHOOD_INFO;
			public byte godhood_group;

			public ushort amount;

			public RepQueryGodhoodInfoElem[] elems;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out godhood_group);
				bin.Get_(out amount);
				// The count is a ushort but the loop is capped at 16, the size of elems. Slots
				// past amount keep their earlier elements.
				for (ushort i = 0; i < amount && i < 16; i++)
				{
					elems[i] = new ss2c.RepQueryGodhoodInfoElem();
					elems[i].FromBin(bin);
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public RepQueryGodhoodInfo()
			{
				elems = new RepQueryGodhoodInfoElem[16];
			}
		}

		/// <summary>
		/// Reads the same first field as RepQueryGodhoodInfo, godhood_group, and nothing after it.
		/// </summary>
		public class RepQueryGodhoodInfoBase : PackBaseSTC
		{
			public byte godhood_group;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out godhood_group);
			}
		}

		public class NotifyPrayGodhood : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_PRAY_GODHOOD;
			public uint godhood_type_id;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out godhood_type_id);
			}
		}

		public class NotifyRemovePrayGodhood : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_REMOVE_PRAY_GODHOOD;
			/// <summary>
			/// A single slot index. Group and index together locate a godhood in
			/// NotifyRemoveGodhood and RepMoveGodhood.
			/// </summary>
			public byte index;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out index);
			}
		}

		public class NotifyRemoveGodhood : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_DELETE_GODHOOD;
			public byte group;

			public byte index;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out group);
				bin.Get_(out index);
			}
		}

		public class RepMoveGodhood : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_MOVE_GODHOOD;
			/// <summary>
			/// The source group and index are read before the destination pair.
			/// </summary>
			public byte src_group;

			public byte src_index;

			public byte dst_group;

			public byte dst_index;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out src_group);
				bin.Get_(out src_index);
				bin.Get_(out dst_group);
				bin.Get_(out dst_index);
			}
		}

		public class NotifyUpdateGodStatus : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_UPDATE_GOD_STATUS;
			public byte god_index;

			/// <summary>
			/// Kept as a raw byte. This class gives no meaning to values other than those the
			/// caller checks.
			/// </summary>
			public byte active;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out god_index);
				bin.Get_(out active);
			}
		}

		public class NotifyUpdateGodhoodXp : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_UPDATE_GODHOOD_XP;
			/// <summary>
			/// An absolute value read as a ushort, so it ranges from 0 to 65535.
			/// NotifyUpdateGodhoodChip carries its count as a uint.
			/// </summary>
			public ushort xp_count;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out xp_count);
			}
		}

		public class NotifyUpdateGodhoodChip : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_UPDATE_GODHOOD_CHIP;
			public uint chip_count;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out chip_count);
			}
		}

		public class NotifyUnlockGodhoodBag : PackBaseSTC
		{
			public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_UNLOCK_GODHOOD_BAG;
			public byte group;

			/// <summary>
			/// A running total of unlocked slots for the group, not an increment.
			/// </summary>
			public byte total_unlock_count;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out group);
				bin.Get_(out total_unlock_count);
			}
		}
	}
}
