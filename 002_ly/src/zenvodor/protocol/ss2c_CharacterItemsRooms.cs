/*
 * Decodes server-to-client packets for characters, chat, items, bags, mail, GVE and PvP groups,
 * instances, arena rewards and PVP reports from a ByteArray. Most classes derive from PackBaseSTC.
 * Their FromBin first calls base.FromBin to consume the shared header, then reads their own fields
 * in a fixed order with Get_, GetStringData and GetByteArray_. Nested records such as UnitID,
 * ItemObjectInfo, MailItem, MemberInfo and the element classes read themselves from the same
 * ByteArray, so every read moves the position for the next one, and reordering any read shifts all
 * later fields. Variable parts take their size from a count or length read just before them, while
 * some lists always occupy a fixed number of slots on the wire. RepChat and RepItemMove can also
 * write their fields back out with ToBin, in the same order.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using Net;
using zenvodor.app;
using zenvodor.app.arena;
using zenvodor.app.chat;
using zenvodor.app.groupdef;
using zenvodor.app.item;
using zenvodor.app.mail;
using zenvodor.app.team;
using zenvodor.app.unit;

namespace zenvodor.protocol {
    public partial class ss2c {
        public partial class NotifyTimeOver : PackBaseSTC {
            /// <summary>
            /// This packet has no body of its own, so decoding ends once base.FromBin has read the
            /// header.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
            }
        }
          
        /// <summary>
        /// The message index is passed to the base constructor, and the body is a single signed
        /// byte, item_index, read right after the header.
        /// </summary>
        public class NotifyInstanceRewardResult : PackBaseSTC {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyInstanceRewardResult() : base(kMSGIDX_NOTIFY_INSTANCE_REWARD_RESULT) {
            }
            public sbyte item_index;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out item_index);
            }
        }
        public class RepDeathNotify : PackBaseSTC {

            public UnitID src_attack;
            public UnitID dst_attack;
            public uint dead_type_id;
            public sbyte attack_dir;
            public Position stop_pos;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                // Reads src_attack, dst_attack, dead_type_id, attack_dir and stop_pos in this
                // order, and the three nested values decode themselves from the same ByteArray.
                base.FromBin(bin);
                src_attack.FromBin(bin);
                dst_attack.FromBin(bin);
                bin.Get_(out dead_type_id);
                bin.Get_(out attack_dir);
                stop_pos.FromBin(bin);
            }

            /// <summary>
            /// Creates the nested values before any decode so FromBin has objects to fill, and a
            /// fresh instance holds them at their default contents.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepDeathNotify() {
                src_attack = new UnitID();
                dst_attack = new UnitID();
                stop_pos = new Position();
            }
        }
        public class RepCharacterInfo : PackBaseSTC {

            public uint last_login_ip;
            public ActorInfo character_info;

            /// <summary>
            /// last_login_ip is kept as the raw uint that was read, with no conversion, and
            /// character_info follows it directly.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out last_login_ip);
                character_info.FromBin(bin);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepCharacterInfo() {
                character_info = new ActorInfo();
            }
        }
        public class NotifyCharModification : PackBaseSTC {
            public const int BUF_LEN = 4096;
            public ushort length;
            public UnitID unitID;
            public ushort mod_count;
            public byte[] buffer;
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected int _getDataLen() {
                int len = 23;
                return length - len;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                // length has to be read before buffer because _getDataLen works out the byte count
                // from it, and unitID and mod_count sit between them on the wire.
                bin.Get_(out length);
                unitID.FromBin(bin);
                bin.Get_(out mod_count);
                // buffer is replaced by the array GetByteArray_ returns, so the BUF_LEN array from
                // the constructor only lasts until the first decode. mod_count is stored but is
                // not used here to split the bytes.
                buffer = bin.GetByteArray_(_getDataLen() );
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyCharModification() {
                unitID = new UnitID();
                buffer = new byte[BUF_LEN];
            }
        }
        public class RepChat : PackBaseSTC {

            public ChatType chat_type;
            public uint sender_idx;
            public string sender_name;
            public uint sender_type_idx;
            public ushort sender_level;
            public uint sender_chat_flag;
            public uint receiver_idx;
            public string receiver_name;
            public ushort txt_size;
            public string chat_txt;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                // chat_type is one byte on the wire and is cast straight to ChatType, so a byte
                // that matches no named member still becomes that numeric enum value.
                byte chatType;
                bin.Get_(out chatType);
                chat_type = (ChatType)chatType;
                bin.Get_(out sender_idx);
                // Both names take a fixed 25-byte field, so the next field always starts 25 bytes
                // later, whatever the length of the name.
                sender_name = bin.GetStringData(25);                               	
                bin.Get_(out sender_type_idx);
                bin.Get_(out sender_level);
                bin.Get_(out sender_chat_flag);
                bin.Get_(out receiver_idx);
                receiver_name = bin.GetStringData(25);
                // txt_size comes before the text and sets how many bytes GetStringData takes, so
                // txt_size 12 reads exactly 12 bytes.
                bin.Get_(out txt_size);
                chat_txt = bin.GetStringData(txt_size);
			}            

            /// <summary>
            /// Writes the fields in the same order FromBin reads them, with both names at width 25
            /// and the text at width txt_size, so txt_size must match chat_txt before this is
            /// called. Because it is declared with new, it hides the base ToBin and only runs
            /// through a RepChat-typed reference.
            /// </summary>
            public new byte[] ToBin() {
                ByteArray bin = new ByteArray();
                bin.Put(base.ToBin());
                bin.Put((byte)chat_type);
                bin.Put(sender_idx);
                bin.Put(sender_name, 25);
                bin.Put(sender_type_idx);
                bin.Put(sender_level);
                bin.Put(sender_chat_flag);
                bin.Put(receiver_idx);
                bin.Put(receiver_name, 25);
                bin.Put(txt_size);
                bin.Put(chat_txt, txt_size);
                return bin.GetData();
            }

            public RepChat() {
            }
        };

        public class NotifyMessage:PackBaseSTC {
            /// <summary>
            /// Each member is a separate bit, so members can be combined, and every value fits in
            /// the one-byte flags field.
            /// </summary>
            public enum NotifyFlag {
                     NOTICE_FLAG_MESSAGE	        = 0x00000001,   // -- MessageEvent      (在屏幕中央显示)
                     NOTICE_FLAG_SYSTEM_CT          = 0x00000002,   // -- System            (系统)
                     NOTICE_FLAG_BROADCAST          = 0x00000004,   // -- NarrateMessageEvent(在屏幕最上屏显示)
                     NOTICE_FLAG_GUILD_CT    	    = 0x00000008,   // -- Guild             (公会)
                     NOTICE_FLAG_WORLD_CT	        = 0x00000010,   // -- World             (世界)
                     NOTICE_FLAG_PUSH_CT	        = 0x00000020,   // -- Gravity           (重力消息反馈)
            }
            /// <summary>
            /// flags is stored as a byte rather than as NotifyFlag, so cast it before testing bits.
            /// </summary>
            public byte flags;
            public uint msg_idx;
            public ushort length;
            public byte[] parm_content;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                 bin.Get_(out flags);
                 bin.Get_(out msg_idx);
                 // length comes before parm_content and gives its byte count, and the bytes are
                 // kept raw, with no text decoding here.
                 bin.Get_(out length);
                 parm_content = bin.GetByteArray_(length);
            }
            public NotifyMessage() {
            }
         };
        
        public class RepItemQueryItemInfoByPosBase :PackBaseSTC{
            public byte list_flag; //0表示逐条返回，每条仅包含一个物品，1表示一次全部返回，包含多个物品
            public byte dst_group; //目的容器类型, 背包, 仓库, 装备栏
            /// <summary>
            /// Setting header here means the derived RepItemQueryItemInfoByPos gets this message
            /// index with no constructor code of its own. FromBin reads list_flag and then
            /// dst_group after the header.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepItemQueryItemInfoByPosBase() {
                header=kMSGIDX_REP_ITEM_QUERYITEMINFO_BY_POS;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out list_flag);
                bin.Get_(out dst_group);
            }
        };
        public class RepItemQueryItemInfoByPosElem{
            public ushort dst_index;
            public ItemObjectInfo item_data;
            /// <summary>
            /// This record has no header: it reads a ushort slot index and then an ItemObjectInfo
            /// from the caller's ByteArray.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void FromBin(ByteArray bin) {
                bin.Get_(out dst_index);
                item_data.FromBin(bin);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepItemQueryItemInfoByPosElem() {
                item_data = new ItemObjectInfo();
            }
        }
        public class RepItemQueryItemInfoByPos : RepItemQueryItemInfoByPosBase{	
            /// <summary>
            /// This is only the starting size of elems, and FromBin grows the array past it when
            /// amount is larger.
            /// </summary>
            public const ushort MAX_ELEM_AMOUNT = 64;
            public ushort amount;
            public RepItemQueryItemInfoByPosElem[] elems;
       	
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
				bin.Get_(out amount);
                // elems only grows when it is too small and never shrinks, so after a decode only
                // the first amount entries belong to this packet, and callers should use amount,
                // not elems.Length. For example, amount 70 resizes 64 slots to 70 and keeps the
                // existing entries, and a later amount of 3 leaves all 70 slots in place.
                if (null == elems || elems.Length < amount) {
                    Array.Resize(ref elems, amount);
                }
                for (int i = 0; i < amount; i++) {                    
                    // Entries are created when first needed and reused on later decodes, so each
                    // one is overwritten in place by its own FromBin.
                    if (null == elems[i]) { elems[i] = new RepItemQueryItemInfoByPosElem(); }
                    elems[i].FromBin(bin);               
                }
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepItemQueryItemInfoByPos() {
                elems = new RepItemQueryItemInfoByPosElem[MAX_ELEM_AMOUNT];
            }
        };
        public class NotifyBagUnlockSlotInfo : PackBaseSTC {
            public byte char_equip_slot_count;///已解锁的装备栏槽位数（仅用于客户端解锁提示）
		    public byte pet_equip_slot_count;///已解锁的宠物槽位数（仅用于客户端解锁提示）
		    public byte inventory_slot_count;///已解锁的背包槽位数（仅用于客户端解锁提示）
            /// <summary>
            /// Reads three one-byte slot counts in declaration order right after the header.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                 bin.Get_(out char_equip_slot_count);
                 bin.Get_(out pet_equip_slot_count);
                 bin.Get_(out inventory_slot_count);    
            }
            public NotifyBagUnlockSlotInfo() {
            }
         };


         public class NotifyBagUnlock : PackBaseSTC {
            public byte src_group;//容器类型, 同 item.ItemBox.Type
            public ushort unlock_amount;//本次解锁的数量
            /// <summary>
            /// Reads src_group as one byte and then unlock_amount as a ushort.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                 bin.Get_(out src_group);
                 bin.Get_(out unlock_amount);                  
            }
            public NotifyBagUnlock() {
            }
         };
            
        public class RepItemMove : PackBaseSTC {
            public byte src_group;//原容器类型
            public ushort src_index;//原位置
            public byte dst_group;//目标容器类型
            public ushort dst_index;//目标位置
            /// <summary>
            /// FromBin and ToBin handle the same four fields in the same order, so a layout change
            /// must be made in both.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                 bin.Get_(out src_group);
                 bin.Get_(out src_index);
                 bin.Get_(out dst_group);
                 bin.Get_(out dst_index);
            }
            public RepItemMove() {
            }
            /// <summary>
            /// Declared with new, so it hides the base ToBin. It writes the base bytes first, then
            /// the four fields, and returns the combined array.
            /// </summary>
            public new byte[] ToBin() {
                ByteArray bin = new ByteArray();
                bin.Put(base.ToBin());
                bin.Put(src_group);
                bin.Put(src_index);
                bin.Put(dst_group);
                bin.Put(dst_index);
                return bin.GetData();
            }
         };
        public class RepItemExchangePos : PackBaseSTC {
            public byte src_group;///原容器类型
            public ushort src_index;///原位置
            public byte dst_group;///目标容器类型
            public ushort dst_index;///目标位置
            /// <summary>
            /// Uses the same four-field layout as RepItemMove, but only decodes.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                 bin.Get_(out src_group);
                 bin.Get_(out src_index);
                 bin.Get_(out dst_group);
                 bin.Get_(out dst_index);
            }
            public RepItemExchangePos() {
            }
         };

        public class RepItemDelete : PackBaseSTC {
		    public byte item_group;///删除的物品所属组别
		    public ushort item_index;///删除的物品位置
            /// <summary>
            /// After the header come a one-byte group and a ushort position, in that order.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                 base.FromBin(bin);
                 bin.Get_(out item_group);
                 bin.Get_(out item_index);
            }
            public RepItemDelete() {
            }
         };
        
        public class NotifyMailInfo : PackBaseSTC{
            public ulong message_idx;
            public byte message_type;
            public byte mail_content_type;
            public string subject;
            public uint send_time;
            public uint expire_time;
            public uint flags;
            public List<MailItem> mail_item;            
            public List<MailModValue> mail_mod_value;
           	public ushort body_size;
            public string body;
            /// <summary>
            /// The constructor creates both lists and sets the header. FromBin only appends to the
            /// lists, so decoding twice into one instance adds new entries after the old ones.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyMailInfo() {
                mail_item = new List<MailItem>();
                mail_mod_value = new List<MailModValue>();
                body = "";
                header = kMSGIDX_NOTIFY_MAIL_INFO;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out message_idx);
				bin.Get_(out message_type);
                bin.Get_(out mail_content_type);
                // subject is a fixed 25-byte field and all 25 bytes are decoded as UTF-8, so
                // whatever fills the field past the text, such as NUL bytes, stays in the string.
                byte[] buf = bin.GetByteArray_(25);
				subject = (System.Text.Encoding.UTF8).GetString(buf);
                bin.Get_(out send_time);
                bin.Get_(out expire_time);
                bin.Get_(out flags);
                // Four attachment slots are always read so the position stays correct for what
                // follows, but only slots with a nonzero item_idx are added, leaving mail_item
                // with 0 to 4 entries.
                int idx = 0;                
                for (idx = 0; idx < 4; ++idx) 
                {
                    MailItem mailItem = new MailItem();
                    mailItem.FromBin(bin);
					if (0 != mailItem.item_idx) 
					{
                        mail_item.Add(mailItem);
					}
                }
                
                // Two mod-value slots follow in the same way, and only those with a nonzero
                // mod_idx are kept, giving 0 to 2 entries.
                for (idx = 0; idx < 2; ++idx) 
                {
                    MailModValue modValue = new MailModValue();
                    modValue.FromBin(bin);
                    if (0 != modValue.mod_idx) 
					{
                        mail_mod_value.Add(modValue);
					}
                }
                
				// body_size gives the body's byte count. The bytes are copied into an array one
				// byte longer that ends in 0x00, and the whole array is decoded, so body ends with
				// a NUL character. For example, body_size 5 decodes 6 bytes.
				bin.Get_(out body_size);
				byte[] tmp = new byte[body_size+1];
				byte[] tmpbuf = bin.GetByteArray_(body_size);
				Array.Copy(tmpbuf, tmp, body_size);
				tmp[body_size] = 0x00;
				body = (System.Text.Encoding.UTF8).GetString(tmp);
            }
        }

        public class NotifyDeleteMail : PackBaseSTC{
            public ulong message_idx;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyDeleteMail() {
				header = kMSGIDX_NOTIFY_DELETE_MAIL;
            }
            /// <summary>
            /// Only the ulong message_idx follows the header.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out message_idx);
            }
        }
		//通知组队GVE副本列表
        public class RepRoomGVEGroupListBase : PackBaseSTC{
	
            /// <summary>
            /// This class only fixes the header index, and RepRoomGVEGroupList relies on this
            /// constructor for it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepRoomGVEGroupListBase() {
                header = kMSGIDX_REP_ROOM_GVE_GROUP_LIST;
            }
        };
        public class RepRoomGVEGroupList : RepRoomGVEGroupListBase{
            public ushort ItemNum;
            public List<RoomGVEGroupInfoForClient> GroupInfoList;
            /// <summary>
            /// Reads ItemNum and then that many RoomGVEGroupInfoForClient records, each one
            /// decoding itself from the same ByteArray.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
				bin.Get_(out ItemNum);
                // GroupInfoList is only created on the first decode and is never cleared, so each
                // call appends ItemNum records after any already held, and ItemNum 0 leaves the
                // list as it was.
                if(null == GroupInfoList)
                {
                    GroupInfoList = new List<RoomGVEGroupInfoForClient>();
                }
                for (int i = 0; i < ItemNum; i++)
                {
                    RoomGVEGroupInfoForClient lRoomGVEGroupInfoForClient = new RoomGVEGroupInfoForClient();
                    lRoomGVEGroupInfoForClient.FromBin(bin);
                    GroupInfoList.Add(lRoomGVEGroupInfoForClient);
                }
            }
        };
        //通知更新组队信息
        public class NotifyUpdateGVEGroup : PackBaseSTC{
            //GVE组队信息。
            public RoomGVEGroupInfoForClient gve_group;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyUpdateGVEGroup() {
                header = kMSGIDX_NOTIFY_UPDATE_GVE_GROUP;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                // A new record is made on every decode, so a reference kept from an earlier packet
                // does not change.
                gve_group = new RoomGVEGroupInfoForClient();
                gve_group.FromBin(bin);
            }
        }
        //通知房间GVE组队已解散
        public class NotifyRemoveGveGroup : PackBaseSTC{
            public ushort table_number;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyRemoveGveGroup() : base(kMSGIDX_NOTIFY_REMOVE_GVE_GROUP) {
            }
            /// <summary>
            /// The body is just the ushort table_number, read right after the header.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out table_number);
            }
        }
        //通知GVE组队成员信息
        //有成员退出时会收到
        public class NotifyGveGroupMemberUpdate : PackBaseSTC{
            public MemberInfo member_info;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotifyGveGroupMemberUpdate() : base(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_UPDATE) {
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                // member_info is replaced with a new object on each decode rather than filled in
                // place.
                member_info = new MemberInfo();
                member_info.FromBin(bin);
            }
        }
        //通知GVE组队成员列表
        //有成员加入时会收到
        public class NotifyGveGroupMemberList : PackBaseSTC{
            public ushort table_number;
            public uint group_leader_idx;
            public MemberInfo [] member_info;
            public NotifyGveGroupMemberList() : base(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LIST) {
                // The array has four slots to match the fixed four records FromBin reads.
                member_info = new MemberInfo[4];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out table_number);
                bin.Get_(out group_leader_idx);
				// Four MemberInfo records are always read, whatever the real member count, and
				// each slot gets a new object, so earlier contents are replaced.
				for (int i = 0; i < 4; ++i)
                {
                    member_info[i] = new MemberInfo();
					member_info[i].FromBin(bin);
				}
            }
        }
		
		public class NotifyGveGroupMemberLeave : PackBaseSTC{
			public uint obj_idx;			
			public NotifyGveGroupMemberLeave() : base(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LEAVE){
			}
			/// <summary>
			/// The body is the single uint obj_idx.
			/// </summary>
			public void FromBin( ByteArray bin ) {
				base.FromBin(bin);
				bin.Get_(out obj_idx);
			}
		}
        //允许与禁止坐下的动作
		public class NotifyGveSlotUpdate : PackBaseSTC{
			public byte slot_index;///<目标槽位索引
			public bool is_allow_sit;///<true为允许坐下，false为禁止坐下
			public NotifyGveSlotUpdate() : base(kMSGIDX_NOTIFY_GVE_SLOT_UPDATE){
			}
			/// <summary>
			/// slot_index is read before is_allow_sit, and the bool comes from Get_'s bool
			/// overload.
			/// </summary>
			public void FromBin( ByteArray bin ) {
				base.FromBin(bin);
				bin.Get_(out slot_index);
				bin.Get_(out is_allow_sit);
			}
		}
		//通知PvP组队成员数量
		//有成员加入时会收到
		public class NotifyPvpGroupMemberCount : PackBaseSTC{
			public byte member_count;
		    public byte max_member_count;
		    public NotifyPvpGroupMemberCount() : base(kMSGIDX_NOTIFY_PVP_GROUP_MEMBER_COUNT) {
		    }
		    /// <summary>
		    /// Reads both counts as single bytes, member_count first and then max_member_count.
		    /// </summary>
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
				base.FromBin(bin);
				bin.Get_(out member_count);
				bin.Get_(out max_member_count);
			}
		}
        public class RepInstanceInfosNotify : PackBaseSTC {
            public CharacterInstanceCompleted bin_instance_completed; //副本完成与否
            public CharacterInstanceTimes bin_instance_times; //原本为随身购买副本次数，可遗弃
         
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepInstanceInfosNotify() : base(kMSGIDX_REP_INSTANCE_INFOS_NOTIFY) {
            }
            /// <summary>
            /// Both nested records are recreated on each decode and read back to back, the
            /// completed record first and then the times record.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin(ByteArray bin) {
                base.FromBin(bin);
                bin_instance_completed = new CharacterInstanceCompleted();
                bin_instance_completed.FromBin(bin);
                bin_instance_times = new CharacterInstanceTimes();
                bin_instance_times.FromBin(bin);
            }     
        }     

        public class RepInstanceCompletedUpdate : PackBaseSTC{          
		    public uint map_id;
		    public uint map_instance_id;
            public byte finish_flag;//true, false，是否通关
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepInstanceCompletedUpdate() : base(kMSGIDX_REP_INSTANCE_COMPLETED_UPDATE) {
            }
            /// <summary>
            /// finish_flag is a byte rather than a bool, so test it against zero.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out map_id);
                bin.Get_(out map_instance_id);
                bin.Get_(out finish_flag);               
            }           
        }		
		
        public class RepInstanceStarUpdate : PackBaseSTC {		    
		    public uint map_id;
		    public byte finish_all_star;
            public uint map_instance_id;
		    public byte finish_star;            

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepInstanceStarUpdate() : base(kMSGIDX_REP_INSTANCE_STAR_UPDATE) {
            }
            /// <summary>
            /// Reads in declaration order, so the one-byte star fields come between the uint ids:
            /// map_id, finish_all_star, map_instance_id, finish_star.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out map_id);
                bin.Get_(out finish_all_star);
                bin.Get_(out map_instance_id);
                bin.Get_(out finish_star);
            }           
        }		

        /// <summary>
        /// 挑战次数修改 原来的为随身购买副本次数，可遗弃
        /// </summary>
        public class RepInstanceTimesUpdate : PackBaseSTC {            
		    public sbyte hard_times_index; ///更新的副本次数位置
            public sbyte hard_times_value; ///更新的副本次数值
            public sbyte pay_hard_times_value;///可以购买的副本次数
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RepInstanceTimesUpdate() : base(kMSGIDX_REP_INSTANCE_TIMES_UPDATE) {
            }      
            /// <summary>
            /// Reads all three values as signed bytes in declaration order.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out hard_times_index);             
                bin.Get_(out hard_times_value);
                bin.Get_(out pay_hard_times_value);           	
            }           
        }
        
        public class ArenaLootBonusInfo {
            public uint bonus_idx;
            public ushort count;
            public byte pos;///<掉落物品所在的宝箱位置索引，值为0表示该物品掉落在第一个宝箱中， 值为1表示该物品掉落在第二个宝箱中
            /// <summary>
            /// This class has no FromBin, and its constructor leaves every field at zero.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ArenaLootBonusInfo() {
            }
        }
        public class CharacterArenaInfo : PackBaseSTC {
            public ArenaObjectInfo[] arena_objs;

            public CharacterArenaInfo() : base(kMSGIDX_CHARACTER_ARENA_INFO) {
            }
            /// <summary>
            /// A new five-element array is made on every decode and exactly five ArenaObjectInfo
            /// records are read, so arena_objs is null before the first decode and always has
            /// length 5 after it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                arena_objs = new ArenaObjectInfo[5];
                for (int i = 0; i < 5; ++i)
                {
                    arena_objs[i] = new ArenaObjectInfo();
                    arena_objs[i].FromBin(bin);
                }
            }
        };

        public class CharacterArenaInfoUpdate : PackBaseSTC{
            public byte slot;
            public short level;
            public uint rank_no;
            public int power_value;

            public CharacterArenaInfoUpdate() : base(kMSGIDX_CHARACTER_ARENA_INFO_UPDATE) {
            }
            /// <summary>
            /// Reads slot, level, rank_no and power_value in this order, where level is a signed
            /// short and power_value a signed int.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                base.FromBin(bin);
                bin.Get_(out slot);
                bin.Get_(out level);
                bin.Get_(out rank_no);
                bin.Get_(out power_value);
            }           
        };
        
        public class ReqLotteryBoxUpdate:PackBaseSTC
        {
            public byte loot_type;// {0, "竞技场"}，,1, "柱子 "},2, "积分赛  "},3, "副本"},4, "组队GVE"},5, "夺宝积分赛"}
            public byte status;// {0, "状态失败"}, 1, "状态成功"}
            public int stuff;
            public int honor;
            public int honor_point;
            public int star_stone;
            public int silver;//银两
            public int team_exp;//队伍经验，1、2、副本还有这个
            public uint have_second_send_loot;//有没有第二赛季健康奖励
            public byte count;
            public MemberRewardItemInfo[] reward_item_infos;

            public ReqLotteryBoxUpdate() : base(kMSGIDX_NOTIFY_ARENA_LOTTERYBOX_UPDATE) {
            }
       
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                // Nine fixed fields come before count, and count then decides how many
                // MemberRewardItemInfo records follow.
                base.FromBin(bin);
                bin.Get_(out loot_type);
                bin.Get_(out status);
                bin.Get_(out stuff);
                bin.Get_(out honor);
                bin.Get_(out honor_point);
                bin.Get_(out star_stone);
                bin.Get_(out silver);
                bin.Get_(out team_exp);
                bin.Get_(out have_second_send_loot);
                bin.Get_(out count);
                // With count 0 the array is left alone, so a fresh instance keeps null and a
                // reused one keeps the previous packet's rewards. With count 3, a new
                // three-element array is made and three records are read.
                if(count > 0)
                {
                    reward_item_infos = new MemberRewardItemInfo[count];
	                MemberRewardItemInfo reward_item_info;
                    for (int i = 0; i < count; i++)
                    {
		                reward_item_info = new MemberRewardItemInfo();
		                // Each record is stored in the array before it decodes, so its slot is
		                // already set while its FromBin runs.
		                reward_item_infos[i] = reward_item_info;
                        reward_item_info.FromBin(bin);
                    }
                }
            }
        };

        public class RepNoticePVPReportListBase : PackBaseSTC {
            /// <summary>
            /// This header-only base passes the PVP report list message index to PackBaseSTC.
            /// </summary>
            public RepNoticePVPReportListBase() : base(kMSGIDX_REP_PVP_REPORT_NOTICE_LIST) {
            }
        }
        public partial class RepNoticePVPReportListElem {
		    public uint time;
		    public byte is_win;//攻击者是否胜利
            public uint src_obj_idx;
            public string src_name;
            public uint dst_obj_idx;
            public string dst_name;
            public int src_rank;
            public int dst_rank;
            /// <summary>
            /// This record has no header. The two names are fixed 25-byte fields, as in RepChat,
            /// is_win is a raw byte, and the two signed int ranks are read last.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void FromBin( ByteArray bin ) {
                bin.Get_(out time);
                bin.Get_(out is_win);
                bin.Get_(out src_obj_idx);
                src_name = bin.GetStringData(25);
                bin.Get_(out dst_obj_idx);
                dst_name =  bin.GetStringData(25);
                bin.Get_(out src_rank);
                bin.Get_(out dst_rank);
            }
        };
    }
}
