/*
 * Item data records and limits for an item system: shared size constants, per-type static info,
 * per-instance info decoded from a ByteArray, and rows for strengthening and compound tables.
 * ItemObjectInfo.FromBin reads its scalar fields in a fixed order, then hands the same ByteArray
 * to ItemModBonus.FromBin for each append attribute and Enchase.FromBint for each inlay, so the
 * sequence of reads must match the incoming byte layout exactly. Constructors preallocate
 * fixed-size arrays from ItemDefines or local constants.
 */
using System;
using Net;
using zenvodor.app.unit;

namespace zenvodor.app.item
{
	public class ItemDefines
	{
		public const ushort INVALID_ITEM_TYPE_ID = 0;
		public const ushort MAX_ITEM_NAME_LIMIT_LENGTH = 24;
		public const ushort MAX_ITEM_STACK_NUM = 99;
		public const ushort MAX_APPATTR_ATTRIBUTE_AMOUNT = 4;
		public const ushort MAX_ENCHASE_AMOUNT = 3;
		public const ushort MAX_STATIC_ATTRIBUTE_AMOUNT = 3;
		public const ushort MAX_BESIDE_DROP_ITEM = 30;
		public const ushort MAX_ITEM_EFFECT_AMOUNT = 2;
		public const ushort INIT_INVENTORY_SLOT_COUNT = 64;
		public const ushort MAX_ITEM_COMPOUND_STUFF_COUNT = 6;
		/// <summary>
		/// ushort.MaxValue (65535) lies outside every slot range defined here, so it can mark "no
		/// slot".
		/// </summary>
		public const ushort SLOT_INVALID = ushort.MaxValue;
		public const ushort INVENTORY_SLOT_ITEM_SIZE = 96;
		public const ushort CHAR_EQUIP_SLOT_TOTALSIZE = 7;
		/// <summary>
		/// Total character slots are the bag plus equipment slots: 96 + 7 = 103.
		/// </summary>
		public const ushort CHARACTER_ITEM_SLOT_TOTALSIZE = INVENTORY_SLOT_ITEM_SIZE + CHAR_EQUIP_SLOT_TOTALSIZE;
		public const ushort PET_EQUIP_SLOT_TOTALSIZE = 6;
		public const ushort PET_ITEM_SLOT_TOTALSIZE = 6;
		public const byte MAX_STRENGTHEN_LEVEL = 50;
		public const byte MAX_ITEM_SUBTYPE_COUNT = 40;
		/// <summary>
		/// Stored as a ushort, but 0xFF (255) is the largest value a single byte can hold.
		/// </summary>
		public const ushort INVALID_ITEM_STORAGE_TYPE = 0xFF;
		public const ushort INVALID_ITEM_SLOT_INDEX = ushort.MaxValue;
	}

	[Serializable]
	public class ItemModBonus
	{
		public byte		item_mod_idx;
		public int		value;
		public byte		value_type;

		/// <summary>
		/// Copies src's fields into this existing object rather than returning a new one.
		/// </summary>
		public void Clone(ItemModBonus src)
		{
			this.item_mod_idx = src.item_mod_idx;
			this.value = src.value;
			this.value_type = src.value_type;
		}

		/// <summary>
		/// Reads a byte, an int, then a byte, in that order; changing the order shifts every later
		/// read in ItemObjectInfo.FromBin.
		/// </summary>
		public void FromBin( ByteArray bin )
		{
			bin.Get_(out this.item_mod_idx);
			bin.Get_(out this.value);
			bin.Get_(out this.value_type);
		}
	}

	public class ItemEffectBonus
	{
		public byte		effect_id;
		public uint		effect_parameter;
		/// <summary>
		/// Reads a byte effect id followed by a uint parameter.
		/// </summary>
		public void FromBin(ByteArray bin)
		{
			bin.Get_(out effect_id);
			bin.Get_(out effect_parameter);
		}
	}

	public class Enchase
	{
		public bool		has_hole;
		public uint		gem_type_id;
		/// <summary>
		/// Reads the hole flag before the gem type; called once per inlay by
		/// ItemObjectInfo.FromBin.
		/// </summary>
		public void FromBint(ByteArray bin)
		{
			bin.Get_(out has_hole);
			bin.Get_(out gem_type_id);
		}
	}

	/// <summary>
	/// 物品基本信息
	/// </summary>
	
	public class ItemTypeInfo : BaseItemInfo
	{
		public ItemTypeInfo()
		{
			this.name = "";
			this.icon = "";
			this.description = "";
			// Only the array is created here; its three entries stay null, unlike effect_bonus,
			// whose entries the loop below fills.
			this.static_attribute = new ItemModBonus[ItemDefines.MAX_STATIC_ATTRIBUTE_AMOUNT];
			this.effect_bonus = new ItemEffectBonus[ItemDefines.MAX_ITEM_EFFECT_AMOUNT];
			this.model = "";
			this.bind_bone = "";
			this.confirm_content = "";
			for (int i = 0; i < ItemDefines.MAX_ITEM_EFFECT_AMOUNT; i++) {
				
				this.effect_bonus[i] = new ItemEffectBonus();
			}
		}

		public uint				type_idx;			// 装备的基本类型TypeID
		
		public string			name;				// 名称，用来显示
		public string			icon;
		public string			description;
		public byte				main_type;			// 主类型
		public byte				sub_type;			// 子类型 @see e_item_subtype 
		public byte				item_level; 		// 物品的级别，用于装备等
		public byte				quality;			// 关于物品的品质

		public byte				bind_type;			// 绑定类型 @see e_item_bind_type
		public ushort			max_stack_amount;	// 最大重叠数

		public uint				unique_num;			// 物品的世界唯一数

		public uint				sell_price;			// 售卖价格

		public uint				item_flags;			// 物品标志
		public uint				shelf_life;			// 装备或物品的有效期
		public ushort			need_level;			// 装备需要等级
		public byte				need_vocation;		// 需要职业
		public byte				need_sex_type;		// 需要性别
		public byte				equip_slot;			// 装备槽号
		public ushort			cd_idx;				// cd的index
		public byte				suit_type;			// 固定属性套装类型
		public ItemModBonus[]		static_attribute;	// 物品的固定属性

		public ItemEffectBonus[]	effect_bonus;		// 物品的效果属性
		public string				model;				// 装备的模型
		public string				bind_bone;			// 绑定装备右手
		public uint					instanceid;			// 实例id
		public byte					sale_confirm;		// 是否弹出框刷新商城
		public string				confirm_content;   //弹出框内容 
        public uint                 sort_index;       //排序级别

    }

	/// <summary>
	/// 装备信息
	/// </summary>
	public class ItemObjectInfo
	{
		public ItemObjectInfo()
		{
			this.unit_idx = new UnitID();
			// Entries start null and are created on first FromBin, so these arrays should not be
			// indexed before decoding.
			this.append_attribute = new ItemModBonus[ItemDefines.MAX_APPATTR_ATTRIBUTE_AMOUNT];
			this.enchase = new Enchase[ItemDefines.MAX_ENCHASE_AMOUNT];
		}

		public ushort		index;
		public uint			type_idx;					//type id
		public UnitID		unit_idx;					// (角色guid， n次掉落物编号，保留物品编号)
		public ushort		amount;						// 道具数量 ,
		public uint			expire_time;				// 保质时间 ,
		public uint			item_flag;					// uint32_t ,
		public byte			strengthen_up_level;		// 装备强化等级
		public ItemModBonus[]	append_attribute;			// 附加属性 [物品作用属性]
		public Enchase[]		enchase;					// 镶嵌 [人物作用属性]

		/// <summary>
		/// index is not part of the decoded data; it keeps whatever value the caller assigned.
		/// </summary>
		public void	FromBin( ByteArray bin )
		{
			bin.Get_(out type_idx);
			unit_idx.FromBin(bin);
			bin.Get_(out amount);
			bin.Get_(out expire_time);
			bin.Get_(out item_flag);
			bin.Get_(out strengthen_up_level);
			// Entries are created only when missing, so decoding again into the same object reuses
			// the existing ItemModBonus and Enchase instances.
			for(int i = 0; i < append_attribute.Length; i++)
			{
				if (append_attribute[i] == null) {
					append_attribute[i] = new ItemModBonus();
				}
				append_attribute[i].FromBin(bin);
			}
			// Inlays follow all four append attributes in the stream, giving three
			// has_hole/gem_type_id pairs.
			for(int i = 0; i < enchase.Length; i++)
			{
				if (enchase[i] == null) {
					enchase[i] = new Enchase();
				}
				enchase[i].FromBint(bin);
			}
		}
		
		/// <summary>
		/// The arrays are assigned, not copied, so the clone and the source share the same
		/// append_attribute and enchase objects; a later FromBin on either changes both.
		/// </summary>
		public ItemObjectInfo Clone()
		{
			ItemObjectInfo objinfo = new ItemObjectInfo()
				{
					index = this.index,
					type_idx = this.type_idx,
					unit_idx = this.unit_idx,
					amount = this.amount,
					expire_time = this.expire_time,
					item_flag = this.item_flag,
					strengthen_up_level = this.strengthen_up_level,
					append_attribute = this.append_attribute,
					enchase = this.enchase
				};
			
			return objinfo;
		}

	}
	
	public class ItemShowData
	{
		public uint			obj_idx;
		public ItemObjectInfo item_data;

	}
	// 装备强化

	/// <summary>
	/// 强化每个单个的信息
	/// </summary>
	public class ItemStrengthenElem
	{
		public byte					equip_sub_type;
		public int					bonus_value;
		public uint					cost_silver;
		public uint					sell_price;
	}

	/// <summary>
	/// 每个子对象包括6个元素
	/// </summary>
	public class ItemStrengthenInfo
	{
		//[] 6个元素
		public const int ITEM_STRENGTHEN_MAX = 6;

		public uint				type_id;	
		public string				nickname;	
		public string			color;

		public ItemStrengthenElem[]	elems;		// 物品强化每个单独的数值

		public ItemStrengthenInfo()
		{
			// Every one of the six slots is filled, so elems entries are never null after
			// construction.
			elems = new ItemStrengthenElem[ITEM_STRENGTHEN_MAX];
			for (int i = 0; i < ITEM_STRENGTHEN_MAX; i++) {
				elems[i] = new ItemStrengthenElem();
			}
		}
	}
	// 物品如何合成

	/// <summary>
	/// 物品合成的单个结构信息
	/// </summary>
	// [6 ELEM]
	public class ItemCompoundElem
	{
		public uint		item_id;
		public uint		item_amount;
		
	}

	public class ItemCompoundInfo
	{
		/// <summary>
		/// Sizes elems below; it has the same value, 6, as
		/// ItemDefines.MAX_ITEM_COMPOUND_STUFF_COUNT but is declared separately.
		/// </summary>
		public const int MAX_ITEM_COMPOUND_STUFF_COUNT = 6;

		public string	name;
		public uint		compound_id;
		public uint		need_money;
		public ItemCompoundElem[]	elems;

		public ItemCompoundInfo()
		{
			// All six material slots get an empty element, leaving item_id and item_amount at
			// zero.
			elems = new ItemCompoundElem[MAX_ITEM_COMPOUND_STUFF_COUNT];
			for (int i = 0; i < MAX_ITEM_COMPOUND_STUFF_COUNT; i ++) {
				elems[i] = new ItemCompoundElem();
			}
		}
		
	}
}
