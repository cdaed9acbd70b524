/*
 * Decodes server-to-client messages about godhood experience, avatar equipment, item raffles,
 * cooldowns, pets, guilds, shop expiry, instance hooks, gift packages, VIP level, monster invasion
 * and camp war into public fields. Each packet class calls base.FromBin first to consume the
 * shared header, then reads its own fields from the same Net.ByteArray, so fields must be read in
 * exactly the order the sender wrote them. A list goes on the wire as a count followed by that
 * many elements, and each element decodes itself from the same buffer. Nested objects are created
 * in constructors and filled in place by FromBin.
 */
namespace zenvodor.protocol
{
    public partial class ss2c
    {
        public  class NotifyUpdateGodhoodTotalExp : PackBaseSTC
        {
        	/// <summary>
        	/// Exposes the message id as a constant so the class can be matched to its id without
        	/// an instance.
        	/// </summary>
        	public const ushort PROTOCOL_ID = kMSGIDX_NOTIFY_UPDATE_GODHOOD_TOTAL_EXP;
		     public uint godhood_total_exp;
		     public NotifyUpdateGodhoodTotalExp () {}
			 /// <summary>
			 /// Reads the header, then one uint holding the total.
			 /// </summary>
			 public void FromBin(Net.ByteArray bin){
			  base.FromBin(bin);
		       bin.Get_(out godhood_total_exp);
		    }
		};

		public class NotifyAvatarEquipChanged : PackBaseSTC
		{
		     public uint char_idx;

		     public uint equip_type_idx;
		     
		     public byte change_type;
		     
			 /// <summary>
			 /// Reads the three fields in declaration order: two uints, then a one-byte
			 /// change_type.
			 /// </summary>
			 public void FromBin(Net.ByteArray bin){
			   base.FromBin(bin);
		       bin.Get_(out char_idx);
		       bin.Get_(out equip_type_idx);
		       bin.Get_(out change_type);
		    }
		     
		     public NotifyAvatarEquipChanged () {}
		};
		//19517
		public  class NotifyItemRaffleBase : PackBaseSTC
		{
            /// <summary>
            /// Passes the raffle list id to the PackBaseSTC constructor, so any subclass built
            /// through its parameterless constructor carries that id.
            /// </summary>
            public NotifyItemRaffleBase() :base(kMSGIDX_NOTIFY_ITEM_RAFFLE_LIST)
            {
                
            }
		}

		/// <summary>
		/// An element has no header of its own; it is read inline from the parent packet's buffer.
		/// </summary>
		public class NotifyItemRaffleElem
		{
		     public uint item_idx;
		     public ushort item_count;
            public void FromBin(Net.ByteArray bin)
            {
                // Reads a uint and then a ushort, so each element consumes the bytes of those two
                // types in turn.
                bin.Get_(out item_idx);
                bin.Get_(out item_count);
            }

		}

        public class NotifyItemRaffleList : NotifyItemRaffleBase
		{
		     /// <summary>
		     /// Kept private, so callers get the length from mRaffleList.Count.
		     /// </summary>
		     private ushort count;
            public System.Collections.Generic.List<NotifyItemRaffleElem> mRaffleList;

		     public NotifyItemRaffleList () {}

            /// <summary>
            /// Creates a new list on every call, so decoding twice into one instance does not
            /// accumulate entries. For a count of 3, three elements are read back to back, each
            /// item_idx then item_count.
            /// </summary>
            public void FromBin(Net.ByteArray bin)
            {
		       base.FromBin(bin);
			   bin.Get_(out count);
               mRaffleList = new System.Collections.Generic.List<NotifyItemRaffleElem>();
			   for (int i=0; i<count; i++)
			   {
			   		NotifyItemRaffleElem obj = new NotifyItemRaffleElem();
					obj.FromBin(bin);
					mRaffleList.Add(obj);
			   }
			}
		};
		//19519
		public class NotifyItemRaffleResult : PackBaseSTC
		{
            /// <summary>
            /// Supplies the raffle result id to the base constructor, just as the list base class
            /// does.
            /// </summary>
            public NotifyItemRaffleResult() : base(kMSGIDX_NOTIFY_ITEM_RAFFLE_RESULT)
            {
                
            }
            public bool is_success;
            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                // The outcome travels as a single bool after the header.
                bin.Get_(out is_success);
            }

		}
		/// <summary>
		/// A header-less element that the cooldown list reads repeatedly from one buffer.
		/// </summary>
		public class RepCdListElem
		{
		     public ushort cd_sort;
		     public uint cd_remain_time;

            public void FromBin(Net.ByteArray bin)
            {
                // Reads the cooldown kind as a ushort, then the remaining time as a uint.
                bin.Get_(out cd_sort);
                bin.Get_(out cd_remain_time);
            }
			 public RepCdListElem () {}
		};

		public class RepCdTimeListBase : PackBaseSTC
		{
		     public ushort count;
		     public RepCdListElem[] items;
		     public RepCdTimeListBase () {}
              public void FromBin(Net.ByteArray bin)
              {
                  base.FromBin(bin);
                  bin.Get_(out count);
                  // The array is sized exactly to count, so a count of 0 gives an empty array
                  // rather than null.
                  items = new RepCdListElem[count];
                  for (int i = 0; i < count; ++i)
                  {
                      RepCdListElem r = new RepCdListElem();
                      r.FromBin(bin);
                      items[i] = r;
                  }
              }
		};

        public class NotifyUpdateCdTime : PackBaseSTC
        {
             public ushort cd_sort;
		     public uint cd_remain_time;
		     public NotifyUpdateCdTime () {}
              public void FromBin(Net.ByteArray bin)
              {
                  base.FromBin(bin);
                  // Carries a single cooldown entry with the same layout as RepCdListElem, but
                  // after a header.
                  bin.Get_(out cd_sort);
                  bin.Get_(out cd_remain_time);
              }
		}
        public class RepCleanCdTime : PackBaseSTC
        {
		     public ushort cd_sort;
		     public byte clear_result;
		     public RepCleanCdTime () {}
              public void FromBin(Net.ByteArray bin)
              {
                  base.FromBin(bin);
                  bin.Get_(out cd_sort);
                  // clear_result is a single byte read after the cooldown kind.
                  bin.Get_(out clear_result);
              }

		     /// <summary>
		     /// Private, so only code inside this class can name it; S_SUCCESS is 0 and E_FAILED
		     /// takes 1 by implicit numbering.
		     /// </summary>
		     private enum EResult
		     {
		          S_SUCCESS= 0x0,
		          E_FAILED
		     };
		};
        public class NotifyPetBaseInfo : PackBaseSTC
        {
			public zenvodor.app.unit.PetInfoForClient base_info;
			/// <summary>
			/// base_info is created here so FromBin can fill it in place; decoding before
			/// construction is not possible.
			/// </summary>
			public NotifyPetBaseInfo(){base_info = new zenvodor.app.unit.PetInfoForClient ();}
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// The pet data follows the header directly and is read by PetInfoForClient's own
				// FromBin.
				base_info.FromBin(bin);
			}
		}
		public class NotifyPetFosterInfo : PackBaseSTC
		{
			/// <summary>
			/// Fixes both the number of ints read and the valid range that ValueOf accepts.
			/// </summary>
			public const int INHESIONS_INDEX_MAX_COUNT = 6;
			private int[] foster_value ;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// A new six-slot array is allocated on every decode, and exactly six ints are
				// always read, whatever follows.
				foster_value = new int[INHESIONS_INDEX_MAX_COUNT];
				for (int i= 0; i < INHESIONS_INDEX_MAX_COUNT;++i ) {
					bin.Get_ (out foster_value[i]);
				}
			}
            /// <summary>
            /// FromBin must run before any in-range lookup, since foster_value stays null until
            /// then.
            /// </summary>
            public int ValueOf(byte mod_id)
			{
				// Shifts mod_id down by 4, so ids 4 through 9 map to slots 0 through 5: mod_id 4
				// reads slot 0 and 9 reads slot 5, while 3 or 10 fall through to 0. A returned 0
				// cannot be told apart from a stored zero.
				int index = (int)mod_id - 4; 
				if (index >= 0 && index < INHESIONS_INDEX_MAX_COUNT) {
					return foster_value [index];
				}
				return 0;
			}

		}
		public class NotifyPetStarLevelChange : PackBaseSTC
		{
			public zenvodor.app.unit.PetInhesion pet_hesion_info;
			/// <summary>
			/// The inhesion object is created up front and filled by FromBin in place.
			/// </summary>
			public NotifyPetStarLevelChange(){pet_hesion_info = new zenvodor.app.unit.PetInhesion();}
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				pet_hesion_info.FromBin(bin);
			}
		}
        public class NotifyPetAvatarChanged : PackBaseSTC
        {
			public uint char_idx;
			public uint pet_avatar_idx;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// Reads the owning character's index, then the new pet avatar index, both uints.
				bin.Get_(out char_idx);
				bin.Get_(out pet_avatar_idx);
			}
		}


		//19256
		public class NotifyPetFeedChange : PackBaseSTC
		{
			public zenvodor.app.unit.PetFeedObjectInfo feed_info;
            /// <summary>
            /// Creates feed_info and sets the inherited header field to the feed change id
            /// directly, instead of passing it through a base constructor.
            /// </summary>
            public NotifyPetFeedChange() { feed_info = new zenvodor.app.unit.PetFeedObjectInfo();
            header = kMSGIDX_NOTIFY_FEED_CHANGE;
            }
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				feed_info.FromBin(bin);
			}
		} 
		//19257
		public class NotifyPetAvatarsList : PackBaseSTC
		{
			public ushort count;
			public zenvodor.app.unit.PetAvatarObjectInfo[] avatars;
            public NotifyPetAvatarsList() { 
            // Sets the inherited header to the avatar list id in the same way as the feed packet.
            header = kMSGIDX_NOTIFY_PET_AVATARS_LIST;
            }
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				bin.Get_(out count);
                // Sized to exactly count; each slot gets a fresh object before its FromBin reads
                // from the buffer.
                avatars = new zenvodor.app.unit.PetAvatarObjectInfo[count];
                for (int i = 0; i < count; ++i)
                {
                    avatars[i] = new zenvodor.app.unit.PetAvatarObjectInfo();
                    avatars[i].FromBin(bin);
                }
			}
		}







        public class RepGuilList : PackBaseSTC
        {
             public byte lastPackage;
		     public ushort amount;
		     public zenvodor.app.guild.RepGuilListElem[] elems;
            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                // lastPackage is a byte read before the element count and is stored without
                // interpretation here.
                bin.Get_(out lastPackage);
                bin.Get_(out amount);
                // The array only grows, never shrinks. With amount 10 on the initial 64 slots,
                // entries 0 to 9 are refilled and later slots keep whatever a previous decode
                // left, so readers must bound loops by amount, not elems.Length.
                if (amount > elems.Length)
                    elems = new zenvodor.app.guild.RepGuilListElem[amount];

                for (ushort i=0; i<amount; ++i)
                {
						elems [i] = new zenvodor.app.guild.RepGuilListElem ();
						elems [i].FromBin(bin);
				}
            }
		     public RepGuilList ()
		     {
		          // Preallocates 64 slots so typical lists need no new array.
		          elems = new zenvodor.app.guild.RepGuilListElem[64];
		     }
		};
        public class RepGuildMemberList : PackBaseSTC
        {
              
		     public ushort amount;
		     public zenvodor.app.guild.GuildMemberInfo[] elems;
            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out amount);

                // Same grow-only reuse as the guild list, starting from 32 slots.
                if (amount > elems.Length)
                    elems = new zenvodor.app.guild.GuildMemberInfo[amount];
                for (int i = 0; i < amount; ++i)
                {
						elems [i] = new zenvodor.app.guild.GuildMemberInfo ();
						elems [i].FromBin(bin);
				}
            }
		     public RepGuildMemberList ()
		     {
		          elems = new zenvodor.app.guild.GuildMemberInfo[32];
		     }
		};
		public class RepGuildSkillList : PackBaseSTC
		{
		     public ushort amount;
		     public uint[] elems;
            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out amount);

                // Skills arrive as raw uints with no per-element object; the array starts at 16
                // and grows only when amount exceeds it.
                if (amount > elems.Length)
                    elems = new uint[amount];
                for (ushort i=0; i<amount; ++i)
                {
						// Each uint is read directly into the array slot through the out
						// parameter.
						bin.Get_(out elems [i]);
				}
            }
		     public RepGuildSkillList ()
		     {
		          elems = new uint[16];
		     }
		};
        public class NotifyCharGuildData : PackBaseSTC
        {
             public zenvodor.app.guild.GuildInfo guild_info;
             public zenvodor.app.guild.GuildMemberInfo member_info;
            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                // Guild data precedes member data, and both objects are filled in place from the
                // same buffer.
                guild_info.FromBin(bin);
                member_info.FromBin(bin);
            }
		     public NotifyCharGuildData ()
		     {
                 // Both nested objects must exist before FromBin runs, since it calls into them
                 // without creating them.
                 guild_info = new zenvodor.app.guild.GuildInfo();
                member_info = new zenvodor.app.guild.GuildMemberInfo();
		     }
		};




        public class NotifyShopExpire : PackBaseSTC
        {
		     public ushort shop_idx;
            public NotifyShopExpire()
            {
                
            }
		     public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                // Only the shop index follows the header.
                bin.Get_(out shop_idx);
            }
}
        
        
        
        
        
        
        
        
        
        
        
        
        public class RepStartInstanceHook : PackBaseSTC
        {
		     public uint instance_type_idx;
		     public uint remain_count;
		     public uint remain_time;
		     public RepStartInstanceHook () {}

              public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                // Reads three uints in order: instance type, remaining count, remaining time.
                bin.Get_(out instance_type_idx);
                bin.Get_(out remain_count);
                bin.Get_(out remain_time);
            }
		};
        public class NotifyStopInstanceHook : PackBaseSTC
        {
		     public NotifyStopInstanceHook () {}
              /// <summary>
              /// The message carries nothing beyond the header, so decoding consumes only the base
              /// part.
              /// </summary>
              public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
            }
		};
        public class NotifyInstanceHookResult : PackBaseSTC
        {
			public int char_exp;
		     public int pet_exp;
		     public int silver;
		     public int honor;
		     /// <summary>
		     /// is_success and drop_count are single bytes, so drop_count ranges from 0 to 255.
		     /// </summary>
		     public byte is_success;
		     public byte drop_count;
		     public zenvodor.app.item.DropItem[] drop_items;
		     public NotifyInstanceHookResult () {
		          // The four-slot array set here is discarded by every FromBin, which allocates
		          // exactly drop_count entries.
		          drop_items = new zenvodor.app.item.DropItem[4];
		     }

              public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out char_exp);
                bin.Get_(out pet_exp);
                bin.Get_(out silver);
                bin.Get_(out honor);
                bin.Get_(out is_success);
                bin.Get_(out drop_count);
                // A drop_count of 0 yields an empty array; the loop below is bounded by the new
                // array's length, which equals drop_count.
                drop_items = new zenvodor.app.item.DropItem[drop_count];
                for (int i = 0; i < drop_items.Length; i++)
                {
                    drop_items[i] = new zenvodor.app.item.DropItem();
                    drop_items[i].FromBin(bin);
                }
            }
		};

		public class NotifyGiftPackageList : PackBaseSTC
		{
			/// <summary>
			/// One byte read first, followed by a uint of flags and the ushort element count.
			/// </summary>
			public byte continue_online_days;
		     public uint flags;
		     public ushort amount;
		     public zenvodor.app.unit.GiftPackageInfo[] elems;

              public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out continue_online_days);
                bin.Get_(out flags);
                bin.Get_(out amount);
                // Grows the preallocated 32-slot array only when amount exceeds it; slots past
                // amount can hold entries from an earlier decode.
                if (amount > elems.Length)
                    elems = new zenvodor.app.unit.GiftPackageInfo[amount];

                for (ushort i=0; i<amount; ++i)
                {
						elems [i] = new zenvodor.app.unit.GiftPackageInfo ();
						elems [i].FromBin(bin);
				}
            }

            public NotifyGiftPackageList ()
		     {
                 elems = new zenvodor.app.unit.GiftPackageInfo[32];
		     }
		}

		public class NotifyAddGiftPackage : PackBaseSTC
		{
		     public uint type_idx;
		     public byte gift_amount;
            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out type_idx);
                // The type index is a uint and the amount a single byte.
                bin.Get_(out gift_amount);
            }
            public NotifyAddGiftPackage() { }

		};

		public class NotifyDeleteGiftPackage : PackBaseSTC
        {
		     public uint type_idx;

            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                // Only the type index follows the header.
                bin.Get_(out type_idx);
            }
		     public NotifyDeleteGiftPackage () {}
		};

		public class NotifyVipLevelChanged : PackBaseSTC
		{
			public uint char_idx;
			public byte vip_level;

            public void FromBin(Net.ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out char_idx);
                // Reads the character index as a uint, then the VIP level as one byte.
                bin.Get_(out vip_level);
            }
		     public NotifyVipLevelChanged () {}
		};


        public class NotifyMonsterInvasionStat : PackBaseSTC
        {
			public ushort stat;
			public uint remain_second;
			public NotifyMonsterInvasionStat(){}
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// Reads a ushort state, then the remaining seconds as a uint.
				bin.Get_(out stat);
				bin.Get_(out remain_second);
			}
		};
		public class NotifyMonsterInvasionTimes : PackBaseSTC
		{
			public uint time;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// A single uint follows the header.
				bin.Get_(out time);
			}
			public NotifyMonsterInvasionTimes(){}
		};
		public class NotifyMonsterInvasionAddElem
		{
			public uint type_idx;
			public uint obj_idx;
			public zenvodor.app.Position pos;
			public void FromBin(Net.ByteArray bin){
				bin.Get_(out type_idx);
				bin.Get_(out obj_idx);
				// pos is created in the constructor and filled in place after the two uints.
				pos.FromBin(bin);
			}
			public NotifyMonsterInvasionAddElem(){
                pos = new zenvodor.app.Position();
			}
		};
		public class NotifyMonsterInvasionAdd : PackBaseSTC
		{
			public ushort amount;
			public NotifyMonsterInvasionAddElem[] elems;
			public NotifyMonsterInvasionAdd(){
				// Starts with six slots, and FromBin grows the array only when amount exceeds
				// that.
				elems = new NotifyMonsterInvasionAddElem[6];
			}
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				bin.Get_(out amount);

				if (amount > elems.Length)
					elems = new NotifyMonsterInvasionAddElem[amount];
				for (ushort i=0; i<amount; ++i){
					// Every slot below amount gets a new element, so objects from an earlier
					// decode are not reused.
					elems[i] = new NotifyMonsterInvasionAddElem();
					elems[i].FromBin(bin);
				}
			}
		};
		public class NotifyMonsterInvasionRemove : PackBaseSTC
		{
			public uint obj_idx;
			public NotifyMonsterInvasionRemove(){}
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// Identifies the removed object by the same obj_idx that the add message carries.
				bin.Get_(out obj_idx);
			}
		}
		public class NotifyCampWarInfo : PackBaseSTC
		{
			public zenvodor.app.activity.CampWarPlayerActivityInfo camp_info;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// camp_info is filled in place and must have been created by the constructor.
				camp_info.FromBin(bin);
			}

			public NotifyCampWarInfo (){
                camp_info = new zenvodor.app.activity.CampWarPlayerActivityInfo(); 
			}
		};
		public class NotifyCampWarPlayerJoinCampList : PackBaseSTC
		{
                public ushort amount;
			     public zenvodor.app.activity.CampWarReportCampInfo[] elems;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				bin.Get_(out amount);

				// Grow-only reuse of a 64-slot array; only the first amount entries belong to this
				// message.
				if (amount > elems.Length)
					elems = new zenvodor.app.activity.CampWarReportCampInfo[amount];
				for (ushort i = 0; i < amount; ++i) {
					elems[i] = new zenvodor.app.activity.CampWarReportCampInfo();
					elems[i].FromBin(bin);
				}
			}

			public NotifyCampWarPlayerJoinCampList () {
				elems = new zenvodor.app.activity.CampWarReportCampInfo[64];
			}
		};
		public class NotifyCampWarPlayerLeaveCamp : PackBaseSTC
		{
                public uint char_id;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// Only the leaving character's id follows the header.
				bin.Get_(out char_id);
			}

			public NotifyCampWarPlayerLeaveCamp () {}
		};
		public class NotifyCampWarContinueWinRanking : PackBaseSTC
		{
                public ushort amount;
			public zenvodor.app.activity.CampWarContinueWinInfoForClient[] elems;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				bin.Get_(out amount);

				// The ranking array starts at 10 slots and grows when amount exceeds that; readers
				// should stop at amount.
				if (amount > elems.Length)
					elems = new zenvodor.app.activity.CampWarContinueWinInfoForClient[amount];
				for (ushort i = 0; i < amount; ++i) {
					elems[i] = new zenvodor.app.activity.CampWarContinueWinInfoForClient();
					elems[i].FromBin(bin);
				}
			}

			public NotifyCampWarContinueWinRanking () {
				elems = new zenvodor.app.activity.CampWarContinueWinInfoForClient[10];
			}
		};
		public class NotifyCampWarCombatStat : PackBaseSTC
		{
			public byte stat;
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				// One byte of combat state follows the header.
				bin.Get_(out stat);
			}

			public NotifyCampWarCombatStat () {}
		};
		public class NotifyCampWarBattleReport : PackBaseSTC
		{
                public zenvodor.app.activity.CampWarReportCampInfo winner;
			public zenvodor.app.activity.CampWarReportCampInfo loser;
			public zenvodor.app.activity.CampWarBattleReportScoreInfo win_info;
			/// <summary>
			/// Reads in a fixed sequence of winner, loser, then score info, all into objects the
			/// constructor created.
			/// </summary>
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				winner.FromBin(bin);
				loser.FromBin(bin);
				win_info.FromBin(bin);
			}
			public NotifyCampWarBattleReport (){
				winner = new zenvodor.app.activity.CampWarReportCampInfo ();
				loser = new zenvodor.app.activity.CampWarReportCampInfo ();
				win_info = new zenvodor.app.activity.CampWarBattleReportScoreInfo ();
			}
		};
		public partial class NotifyCampWarCureBlood : PackBaseSTC
		{
			public uint char_hp;
			/// <summary>
			/// A single uint hit point value follows the header.
			/// </summary>
			public void FromBin(Net.ByteArray bin){
				base.FromBin(bin);
				bin.Get_(out char_hp);
			}
		};

	}

}
