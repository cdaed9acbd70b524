/*
 * Three game data tables are loaded into dictionaries, either from CSV text or from a binary
 * cache, and then looked up by numeric id: item definitions, crafting recipes, and equipment
 * strengthening bonuses. For text, the base class calls ParseData, which fills a csv.Table and
 * lets InitItems copy each row into the maps before the table is cleared. SaveToBinaryFile writes
 * those maps to mDBBinaryFileName, and ParseBinaryMemoryStream rebuilds them by reading the same
 * fields in the same order and widths. Lookups return null and usually log an error when an id is
 * absent, so data must be loaded before any query.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using zenvodor;
using zenvodor.app.item;

namespace ly
{
/// <summary>
/// Holds every item definition keyed by type id, plus a second map of the items that reel queries
/// search.
/// </summary>
public class DBItem : DBTextResource
{
	/// <summary>
	/// Parsed CSV rows; only used while InitItems runs, then cleared.
	/// </summary>
	private csv.Table mTable;
	private Dictionary<uint, ItemTypeInfo> mItems;
    /// <summary>
    /// Subset of mItems whose main type is the stuff type and whose sub type is MaterialType_1 or
    /// MaterialType_3; the same ItemTypeInfo objects as in mItems.
    /// </summary>
    private Dictionary<uint, ItemTypeInfo> mReelItems; 
    /// <summary>
    /// Reused result buffer for GetReelItemsByLevelAndSubType, so each call overwrites what the
    /// previous call returned.
    /// </summary>
    private List<ItemTypeInfo> mReelItemsList; 

	public DBItem(string name, string path) : base (name, path)
	{
		mTable = new csv.Table();
		mItems = new Dictionary<uint, ItemTypeInfo>();
        mReelItems = new Dictionary<uint, ItemTypeInfo>();
        mReelItemsList = new List<ItemTypeInfo>(); 
	}

	protected override void ParseData(string data)
	{
		mTable.InitFromString(data);
		InitItems();
	}

    /// <summary>
    /// A fresh table and empty maps let a later ParseData or binary load start from nothing instead
    /// of mixing with old entries.
    /// </summary>
    public override void DoUnload()
    {
        mTable = new csv.Table();
        mItems.Clear();
        mReelItems.Clear();
        mReelItemsList.Clear(); 
    }

    public override void SaveToBinaryFile()
    {
        // FileMode.Create truncates any existing cache, so the file holds only this dump.
        FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
        BinaryWriter writer = new BinaryWriter(fs, Encoding.UTF8);

        // items 
        int count = mItems.Count;
        writer.Write(count);

        foreach (var iter in mItems)
        {
            uint itemType = iter.Key;
            ItemTypeInfo itemInfo = iter.Value;

            writer.Write(itemType);
            writer.Write(itemInfo.type_idx);
            // BinaryWriter.Write(string) writes a length prefix and UTF-8 bytes and throws on a
            // null string, so name, icon, description and the other strings must be non-null here.
            writer.Write(itemInfo.name);
            writer.Write(itemInfo.icon);
            writer.Write(itemInfo.description);
            writer.Write(itemInfo.main_type);
            writer.Write(itemInfo.sub_type);
            writer.Write(itemInfo.item_level);
            writer.Write(itemInfo.quality);
            writer.Write(itemInfo.bind_type);
            writer.Write(itemInfo.max_stack_amount);
            writer.Write(itemInfo.unique_num);
            writer.Write(itemInfo.sell_price);
            writer.Write(itemInfo.item_flags);
            writer.Write(itemInfo.shelf_life);
            writer.Write(itemInfo.need_level);
            writer.Write(itemInfo.need_vocation);
            writer.Write(itemInfo.need_sex_type);
            writer.Write(itemInfo.equip_slot);
            writer.Write(itemInfo.cd_idx);
            writer.Write(itemInfo.suit_type);
            // The attribute and effect arrays are written as a count followed by their entries, so
            // the reader knows how many records follow even when the count is zero.
            int mod_count = itemInfo.static_attribute.Length;
            writer.Write(mod_count);
            if (mod_count > 0)
            {
                for (int i = 0; i < mod_count; i++)
                {
                    writer.Write(itemInfo.static_attribute[i].item_mod_idx);
                    writer.Write(itemInfo.static_attribute[i].value);
                    writer.Write(itemInfo.static_attribute[i].value_type);
                }
            }
            int effect_count = itemInfo.effect_bonus.Length;
            writer.Write(effect_count);
            if (effect_count > 0)
            {
                for (int i = 0; i < effect_count; i++)
                {
                    writer.Write(itemInfo.effect_bonus[i].effect_id);
                    writer.Write(itemInfo.effect_bonus[i].effect_parameter);
                }
            }
            writer.Write(itemInfo.model);
            writer.Write(itemInfo.bind_bone);
            writer.Write(itemInfo.instanceid);
            writer.Write(itemInfo.sale_confirm);
            writer.Write(itemInfo.confirm_content);
            writer.Write(itemInfo.sort_index);
        }

        writer.Close();
        fs.Close();
    }

    public override void ParseBinaryFile(string binaryFileName)
    {
        
    }

    public override void ParseBinaryMemoryStream(MemoryStream memStream)
    {
        // Starts from an empty item map so ids from an earlier load cannot collide with Add below.
        mItems.Clear();

        // The reader decodes strings with UTF-8 to match the writer's encoding.
        BinaryReader reader = new BinaryReader(memStream, Encoding.UTF8);

        // items
        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++ i)
        {
            // The key is read separately from type_idx because the writer stored both; for
            // text-loaded data they are equal.
            uint type = reader.ReadUInt32();
            ItemTypeInfo itemInfo = new ItemTypeInfo();
            itemInfo.type_idx = reader.ReadUInt32();
            itemInfo.name = reader.ReadString();
            itemInfo.icon = reader.ReadString();
            itemInfo.description = reader.ReadString();
            itemInfo.main_type = reader.ReadByte();
            itemInfo.sub_type = reader.ReadByte();
            itemInfo.item_level = reader.ReadByte();
            itemInfo.quality = reader.ReadByte();
            itemInfo.bind_type = reader.ReadByte();
            itemInfo.max_stack_amount = reader.ReadUInt16();
            itemInfo.unique_num = reader.ReadUInt32();
            itemInfo.sell_price = reader.ReadUInt32();
            itemInfo.item_flags = reader.ReadUInt32();
            itemInfo.shelf_life = reader.ReadUInt32();
            itemInfo.need_level = reader.ReadUInt16();
            itemInfo.need_vocation = reader.ReadByte();
            itemInfo.need_sex_type = reader.ReadByte();
            itemInfo.equip_slot = reader.ReadByte();
            itemInfo.cd_idx = reader.ReadUInt16();
            itemInfo.suit_type = reader.ReadByte();
            int mod_count = reader.ReadInt32();
            if (mod_count > 0)
            {
                // The array is allocated with the stored count only when the new info has none,
                // and the loop then fills its first mod_count slots.
                if (itemInfo.static_attribute == null)
                {
                    itemInfo.static_attribute = new ItemModBonus[mod_count];
                }
                for (int j = 0; j < mod_count; ++ j)
                {
                    ItemModBonus modBonus = new ItemModBonus();
                    modBonus.item_mod_idx = reader.ReadByte();
                    modBonus.value = reader.ReadInt32();
                    modBonus.value_type = reader.ReadByte();
                    itemInfo.static_attribute[j] = modBonus;
                }
            }
            int effect_count = reader.ReadInt32();
            if (effect_count > 0)
            {
                if (itemInfo.effect_bonus == null)
                {
                    itemInfo.effect_bonus = new ItemEffectBonus[effect_count];
                }
                for (int j = 0; j < effect_count; ++ j)
                {
                    ItemEffectBonus effectBonus = new ItemEffectBonus();
                    effectBonus.effect_id = reader.ReadByte();
                    effectBonus.effect_parameter = reader.ReadUInt32();
                    itemInfo.effect_bonus[j] = effectBonus;
                }
            }
            itemInfo.model = reader.ReadString();
            itemInfo.bind_bone = reader.ReadString();
            itemInfo.instanceid = reader.ReadUInt32();
            itemInfo.sale_confirm = reader.ReadByte();
            itemInfo.confirm_content = reader.ReadString();
            itemInfo.sort_index = reader.ReadUInt32();

            // Dictionary.Add throws on a repeated key, so the cache must contain each type id
            // once, which holds when it was written from a dictionary.
            mItems.Add(type, itemInfo);

            // Uses the same stuff-type and sub-type test as InitItems, so the reel map is rebuilt
            // from the binary data as well.
            if (itemInfo.main_type == (byte)ItemMainType.ITEM_MAIN_TYPE_STUFF)
            {
                if (itemInfo.sub_type == (byte)MaterialSubType.MaterialType_1 || itemInfo.sub_type == (byte)MaterialSubType.MaterialType_3)
                {
                    mReelItems[type] = itemInfo;
                }
            }
        }

        // Closing the reader also closes the stream it wraps, so the caller cannot reuse memStream
        // afterwards.
        reader.Close();
        memStream.Close();
    }

	/// <summary>
	/// Converts every CSV row into an ItemTypeInfo and fills both mItems and mReelItems.
	/// </summary>
	protected void InitItems()
	{
		int count = mTable.Count;
		for (int i = 0; i < count; ++ i)
		{
			uint type_idx = 0;
			// Rows whose type_idx does not parse as an unsigned integer, such as blank or comment
			// rows, are skipped entirely.
			if (!uint.TryParse(mTable.Select(i, "type_idx"), out type_idx))
			{
				continue;
			}

			ItemTypeInfo item = new ItemTypeInfo();

			// Each numeric column goes through the base-class parse helper for its width, with 0
			// passed as the second argument.
			item.type_idx							= ParseUI_s(mTable.Select(i, "type_idx"), 0);
			item.name								= mTable.Select(i, "name");
			item.icon								= mTable.Select(i, "icon");
			item.description						= mTable.Select(i, "description");
			// The CSV stores line breaks as the two characters backslash and n; this turns them
			// into real newlines for display.
			item.description						= item.description.Replace ("\\n", "\n");
			item.main_type							= ParseBT_s(mTable.Select(i, "main_type"), 0);
			item.sub_type							= ParseBT_s(mTable.Select(i, "sub_type"), 0);
			item.item_level							= ParseBT_s(mTable.Select(i, "item_level"), 0);
			item.max_stack_amount					= ParseUS_s(mTable.Select(i, "max_stack_amount"), 0);
			item.unique_num							= ParseUI_s(mTable.Select(i, "unique_num"), 0);
			item.sell_price							= ParseUI_s(mTable.Select(i, "sell_price"), 0);
			item.item_flags							= ParseUI_s(mTable.Select(i, "item_flags"), 0);
			item.quality							= ParseBT_s(mTable.Select(i, "quality"), 0);
			item.bind_type							= ParseBT_s(mTable.Select(i, "bind_type"), 0);
			item.shelf_life							= ParseUI_s(mTable.Select(i, "shelf_life"), 0);
			item.need_level							= ParseUS_s(mTable.Select(i, "need_level"), 0);
			// The column name is read exactly as spelled in the data, need_vacation, and lands in
			// need_vocation.
			item.need_vocation						= ParseBT_s(mTable.Select(i, "need_vacation"), 0);
			item.need_sex_type						= ParseBT_s(mTable.Select(i, "need_sex_type"), 0);
			item.equip_slot							= ParseBT_s(mTable.Select(i, "equip_slot"), 0);
			item.cd_idx								= ParseUS_s(mTable.Select(i, "cd_idx"), 0);
			item.suit_type							= ParseBT_s(mTable.Select(i, "suit_type"), 0);

			// Three attribute slots are read from columns suffixed _0, _1 and _2, e.g.
			// static_attribute_id_1, static_attribute_value_1 and value_type_1 fill slot 1.
			for (int j = 0; j < 3; ++ j)
			{
				item.static_attribute[j] = new ItemModBonus();
				item.static_attribute[j].item_mod_idx = ParseBT_s(mTable.Select(i, "static_attribute_id_" + j.ToString()), 0);
				item.static_attribute[j].value = ParseI_s(mTable.Select(i, "static_attribute_value_" + j.ToString()), 0);
				item.static_attribute[j].value_type = ParseBT_s (mTable.Select(i, "value_type_" + j.ToString()), 0);
			}

			item.effect_bonus[0].effect_id			= ParseBT_s(mTable.Select(i, "effect_id_0"), 0);
			item.effect_bonus[0].effect_parameter	= ParseUI_s(mTable.Select(i, "effect_parameter_0"), 0);
			item.effect_bonus[1].effect_id			= ParseBT_s(mTable.Select(i, "effect_id_1"), 0);
			item.effect_bonus[1].effect_parameter	= ParseUI_s(mTable.Select(i, "effect_parameter_1"), 0);
			item.model								= mTable.Select(i, "model");
			item.bind_bone							= mTable.Select(i, "bind_bone");
			item.instanceid							= ParseUI_s(mTable.Select (i, "instanceid"), 0);
			item.sale_confirm						= ParseBT_s(mTable.Select(i, "sale_confirm"), 0);
			item.confirm_content					= mTable.Select(i, "confirm_content");
			item.sort_index							= ParseUI_s(mTable.Select (i, "sort_index"), 0);
            if (item.main_type == (byte)ItemMainType.ITEM_MAIN_TYPE_STUFF)
            {
                if (item.sub_type == (byte)MaterialSubType.MaterialType_1 || item.sub_type == (byte)MaterialSubType.MaterialType_3)
                {
                    mReelItems[item.type_idx] = item;
                }
            }
			// The indexer overwrites, so if two rows share a type_idx the later row wins in both
			// maps.
			mItems[item.type_idx] = item;
		}

		// Row data now lives in the dictionaries, so the table contents are released.
		mTable.Clear();
	}

	/// <summary>
	/// Id 0 returns null without logging; any other unknown id is logged as an error before
	/// returning null.
	/// </summary>
	public ItemTypeInfo GetItemInfoByID(uint id)
	{
        if (0 == id)
        {
            return null;
        }
        if (!mItems.ContainsKey(id))
		{
			Debug.LogError(string.Format("DBItem.GetItemInfoByID Error Record[{0}] don't exist", id)); 
			return null;
		}

		return mItems[id];
	}

	/// <summary>
	/// uint.Parse throws on null, empty, negative or non-numeric text rather than returning null.
	/// </summary>
	public ItemTypeInfo GetItemInfoByID(string id)
	{
		return GetItemInfoByID(uint.Parse(id));
	}
    
    /// <summary>
    /// Maps an attribute code to a display name; codes past the end of mAuraNames give an empty
    /// string.
    /// </summary>
    public string GetAuraName(byte aura)
    {
        if (aura >= mAuraNames.Length)
            return "";
        return mAuraNames[aura];
    }

    private string[] mAuraNames = { "", "力量", "智力", "绝技", "暴击", "韧性", "格挡", "破甲", "闪避", "命中", "物攻", "物防", "法攻", "法防", "绝攻", "绝防", "生命" };

    /// <summary>
    /// Filters the reel map by exact sub type and item level. The returned list is the shared
    /// mReelItemsList, which the next call clears and refills, so callers that keep results must
    /// copy them.
    /// </summary>
    public List<ItemTypeInfo> GetReelItemsByLevelAndSubType(byte sub_type, byte level)
    {
        mReelItemsList.Clear(); 
        foreach (var item in mReelItems.Values)
        {
            if(item != null)
            if (item.sub_type == sub_type && item.item_level == level)
            {
                mReelItemsList.Add(item); 
            }
        }
       
        return mReelItemsList; 
    }
    
}

/// <summary>
/// Holds crafting recipes indexed two ways: by product id and by the id of the first ingredient.
/// </summary>
public class DBItemCompound : DBTextResource
{
	private csv.Table mTable;
	/// <summary>
	/// Several recipes can share a first ingredient, so each key maps to a list in row order.
	/// </summary>
	private Dictionary<uint, List<ItemCompoundInfo>> mItemsBySrcID;
	/// <summary>
	/// One recipe per product id; later rows with the same compound_id replace earlier ones.
	/// </summary>
	private Dictionary<uint, ItemCompoundInfo> mItemsByDstID;

    /// <summary>
    /// Writes the source-id map first, then the product-id map. Recipes are stored once in each
    /// section, so after a binary load the two maps hold separate copies rather than shared
    /// objects.
    /// </summary>
    public override void SaveToBinaryFile()
    {
        FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
        BinaryWriter writer = new BinaryWriter(fs, Encoding.UTF8);

        int count = mItemsBySrcID.Count;
        writer.Write(count);
        foreach (var iter in mItemsBySrcID)
        {
            uint id = iter.Key;
            List<ItemCompoundInfo> infos = iter.Value;

            writer.Write(id);

            int infoCount = infos.Count;
            writer.Write(infoCount);
            // A source id with no recipes still has its key and a zero count written.
            if (infoCount == 0)
            {
                continue;
            }
            foreach (var info_iter in infos)
            {
                writer.Write(info_iter.name);
                writer.Write(info_iter.compound_id);
                writer.Write(info_iter.need_money);
                int elem_count = info_iter.elems.Length;
                writer.Write(elem_count);
                // An empty ingredient list is written as just its zero count.
                if (elem_count == 0)
                {
                    continue;
                }
                for (int i = 0; i < elem_count; i ++)
                {
                    writer.Write(info_iter.elems[i].item_id);
                    writer.Write(info_iter.elems[i].item_amount);
                }
            }
        }

        // by dst id
        count = mItemsByDstID.Count;
        writer.Write(count);
        foreach (var iter in mItemsByDstID)
        {
            uint id = iter.Key;
            ItemCompoundInfo info = iter.Value;

            writer.Write(id);
            writer.Write(info.name);
            writer.Write(info.compound_id);
            writer.Write(info.need_money);
            int elem_count = info.elems.Length;
            writer.Write(elem_count);
            if (elem_count == 0)
            {
                continue;
            }
            for (int i = 0; i < elem_count; i ++)
            {
                writer.Write(info.elems[i].item_id);
                writer.Write(info.elems[i].item_amount);
            }
        }

        writer.Close();
        fs.Close();
    }

    public override void ParseBinaryFile(string binaryFileName)
    {
        
    }

    /// <summary>
    /// Reads the two sections in the order SaveToBinaryFile wrote them; every count, string and
    /// integer must be consumed in that order or the following fields are misread.
    /// </summary>
    public override void ParseBinaryMemoryStream(MemoryStream memStream)
    {
        mItemsBySrcID.Clear();
        mItemsByDstID.Clear();

        BinaryReader reader = new BinaryReader(memStream, Encoding.UTF8);

        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++ i)
        {
            uint id = reader.ReadUInt32();
            List<ItemCompoundInfo> infos = new List<ItemCompoundInfo>();
            int infoCount = reader.ReadInt32();
            for (int j = 0; j < infoCount; ++ j)
            {
                ItemCompoundInfo info = new ItemCompoundInfo();
                info.name = reader.ReadString();
                info.compound_id = reader.ReadUInt32();
                info.need_money = reader.ReadUInt32();

                int elem_count = reader.ReadInt32();
                // A zero count means no element records follow, so the loop moves to the next
                // recipe without reading further.
                if (elem_count == 0)
                {
                    continue;
                }
                if (info.elems == null)
                {
                    info.elems = new ItemCompoundElem[elem_count];
                }
                for (int k = 0; k < elem_count; ++ k)
                {
                    // Element slots are created on demand so each array entry is a distinct object
                    // before its fields are set.
                    if (info.elems[k] == null)
                    {
                        info.elems[k] = new ItemCompoundElem();
                    }
                    info.elems[k].item_id = reader.ReadUInt32();
                    info.elems[k].item_amount = reader.ReadUInt32();
                }
                infos.Add(info);
            }

            mItemsBySrcID.Add(id, infos);
        }

        // by dst id
        count = reader.ReadInt32();
        for (int i = 0; i < count; ++ i)
        {
            uint id = reader.ReadUInt32();
            ItemCompoundInfo info = new ItemCompoundInfo();
            info.name = reader.ReadString();
            info.compound_id = reader.ReadUInt32();
            info.need_money = reader.ReadUInt32();
            int elem_count = reader.ReadInt32();
            if (elem_count == 0)
            {
                continue;
            }
            info.elems = new ItemCompoundElem[elem_count];
            if (info.elems == null)
            {
                info.elems = new ItemCompoundElem[elem_count];
            }
            for (int j = 0; j < elem_count; ++ j)
            {
                if (info.elems[j] == null)
                {
                    info.elems[j] = new ItemCompoundElem();
                }
                info.elems[j].item_id = reader.ReadUInt32();
                info.elems[j].item_amount = reader.ReadUInt32();
            }
            mItemsByDstID.Add(id, info);
        }

        reader.Close();
        memStream.Close();
    }

	public DBItemCompound(string name, string path) : base (name, path)
	{
		mTable = new csv.Table();
		mItemsBySrcID = new Dictionary<uint, List<ItemCompoundInfo>>();
        mItemsByDstID = new Dictionary<uint, ItemCompoundInfo>();
	}

    public override void DoUnload()
    {
        mTable = new csv.Table();
        mItemsBySrcID.Clear();
        mItemsByDstID.Clear();
    }
	
	protected override void ParseData(string strData)
	{
		mTable.InitFromString(strData);
		InitItems();
	}
	
	/// <summary>
	/// Each CSV row becomes one recipe with up to six ingredient slots, registered under its
	/// product id and under its first ingredient.
	/// </summary>
	protected void InitItems()
	{
		int count = mTable.Count;
		for( int i = 0; i < count; ++i )
		{
			ItemCompoundInfo item = new ItemCompoundInfo();
			
			item.name			= mTable.Select(i, "item_name");
			item.compound_id	= ParseUI_s(mTable.Select(i, "compound_idx"), 0);
			item.need_money		= ParseUI_s(mTable.Select(i, "need_money"), 0);
			
			// Columns are numbered from 1, so slot j reads item_idx_(j+1) and item_amount_(j+1);
			// e.g. j = 0 reads item_idx_1.
			for( int j = 0; j < 6; ++j )
			{
				item.elems[j].item_id		= ParseUI_s(mTable.Select(i, "item_idx_" + (j+1)), 0);
				item.elems[j].item_amount	= ParseUI_s(mTable.Select(i, "item_amount_" + (j+1)), 0);
			}

            mItemsByDstID[item.compound_id] = item;

            // The first ingredient is the source key; the list is created the first time that
            // ingredient appears.
            if (!mItemsBySrcID.ContainsKey(item.elems[0].item_id))
            {
                mItemsBySrcID.Add(item.elems[0].item_id, new List<ItemCompoundInfo>());
            }
            mItemsBySrcID[item.elems[0].item_id].Add(item);
		}
		mTable.Clear();
    }
	
	public ItemCompoundInfo GetItemCompoundInfoByDstID(uint id)
	{
        if (!mItemsByDstID.ContainsKey(id))
		{
			Debug.LogError(string.Format("Error ID[{0}] don't exist", id)); 
			return null;
		}
		
        return mItemsByDstID[id];
	}

    /// <summary>
    /// Walks the recipes for a first ingredient in order and returns the first whose product item
    /// has no vocation requirement (0) or requires exactly this vocation. Example: vocation 2 with
    /// products requiring 1 and then 0 returns the second recipe. Recipes whose product cannot be
    /// found through ItemManager are skipped.
    /// </summary>
    public ItemCompoundInfo GetItemCompoundInfoBySrcID(uint id, uint vocation)
    {
        if (mItemsBySrcID.ContainsKey(id))
        {
            if (mItemsBySrcID[id] != null)
            {
                foreach (var info in mItemsBySrcID[id])
                {
                    if (info == null)
                    {
                        continue;
                    }
                    ItemTypeInfo typeInfo = ItemManager.GetInstance().GetItemInfoByID(info.compound_id);
                    if (typeInfo == null)
                    {
                        continue;
                    }
                    if (typeInfo.need_vocation == 0 || typeInfo.need_vocation == vocation)
                    {
                        return info;
                    }
                }
            }
        }
        else
        {
            // Only a missing source id is logged; an id that exists but has no matching recipe
            // returns null silently.
            Debug.LogError(string.Format("can not find src id {0} in compound table", id));
        }
        return null;
    }

    /// <summary>
    /// Returns the first recipe listed for the first ingredient without any vocation check, and
    /// never logs.
    /// </summary>
    public ItemCompoundInfo GetItemCompoundInfoBySrcID(uint id)
    {
        List<ItemCompoundInfo> infos = null;
        if (mItemsBySrcID.TryGetValue(id, out infos))
        {
            if (infos != null && infos.Count > 0)
            {
                return infos[0];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear scan over all recipes matching the second ingredient slot. Dictionary enumeration
    /// order is not defined, so if several recipes share that ingredient, which one is returned is
    /// not fixed.
    /// </summary>
    public ItemCompoundInfo GetItemCompoundInfoByScrWeaponID(uint id)
    {
        foreach (var info in mItemsByDstID.Values)
        {
            // Reads elems[1], so each recipe scanned needs at least two element slots.
            if (info.elems[1].item_id == id)
            {
                return info;
            }
        }
        return null;
    }
}

/// <summary>
/// Holds strengthening data per item type, plus fixed tables that turn a strengthen level into
/// display text.
/// </summary>
public class DBItemStrengthen : DBTextResource
{
	private csv.Table mTable;
	private Dictionary<uint, ItemStrengthenInfo> mItems;

    public override void SaveToBinaryFile()
    {
        FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
        BinaryWriter writer = new BinaryWriter(fs, Encoding.UTF8);
        
        int count = mItems.Count;
        writer.Write(count);
        foreach (var iter in mItems)
        {
            uint idx = iter.Key;
            ItemStrengthenInfo info = iter.Value;

            writer.Write(idx);
            writer.Write(info.type_id);
            // Null strings become empty because BinaryWriter.Write(string) throws on null; after a
            // binary load these fields are empty strings, not null.
            writer.Write(info.nickname == null ? string.Empty : info.nickname);
            writer.Write(info.color == null ? string.Empty : info.color);
            // Element records are written after their count with no zero check; an empty array
            // just writes a count of 0.
            int elem_count = info.elems.Length;
            writer.Write(elem_count);
            for (int i = 0; i < elem_count; ++ i)
            {
                writer.Write(info.elems[i].equip_sub_type);
                writer.Write(info.elems[i].bonus_value);
                writer.Write(info.elems[i].cost_silver);
                writer.Write(info.elems[i].sell_price);
            }
        }

        writer.Close();
        fs.Close();
    }

    public override void ParseBinaryFile(string binaryFileName)
    {
        
    }

    /// <summary>
    /// Mirrors SaveToBinaryFile field by field: key, type id, two strings, then the element count
    /// and four values per element.
    /// </summary>
    public override void ParseBinaryMemoryStream(MemoryStream memStream)
    {
        mItems.Clear();

        BinaryReader reader = new BinaryReader(memStream, Encoding.UTF8);

        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++ i)
        {
            uint id = reader.ReadUInt32();
            ItemStrengthenInfo info = new ItemStrengthenInfo();
            info.type_id = reader.ReadUInt32();
            info.nickname = reader.ReadString();
            info.color = reader.ReadString();
            int elem_count = reader.ReadInt32();
            // With zero elements nothing more was written for this entry, so the loop moves to the
            // next one.
            if (0 == elem_count)
            {
                continue;
            }
            if (info.elems == null)
            {
                info.elems = new ItemStrengthenElem[elem_count];
            }
            for (int j = 0; j < elem_count; ++ j)
            {
                if (info.elems[j] == null)
                {
                    info.elems[j] = new ItemStrengthenElem();
                }
                info.elems[j].equip_sub_type = reader.ReadByte();
                info.elems[j].bonus_value = reader.ReadInt32();
                info.elems[j].cost_silver = reader.ReadUInt32();
                info.elems[j].sell_price = reader.ReadUInt32();
            }
            // Add throws on a duplicate id; keys come from a dictionary, so each appears once in a
            // file written by SaveToBinaryFile.
            mItems.Add(id, info);
        }

        reader.Close();
        memStream.Close();
    }

	public DBItemStrengthen(string name, string path) : base (name, path)
	{
		mTable = new csv.Table();
		mItems = new Dictionary<uint, ItemStrengthenInfo>();
	}
	
    public override void DoUnload()
    {
        mTable = new csv.Table();
        mItems.Clear();
    }

	protected override void ParseData(string data)
	{
		mTable.InitFromString(data);
		InitItems();
	}
	
	/// <summary>
	/// Reads six bonus slots per row from columns suffixed _0 through _5 and keys the entry by
	/// type_idx, with later rows overwriting earlier ones.
	/// </summary>
	protected void InitItems()
	{
		int count = mTable.Count;
		for (int i = 0; i < count; ++ i)
		{
			ItemStrengthenInfo info = new ItemStrengthenInfo();

			info.type_id = ParseUI_s(mTable.Select(i, "type_idx"), 0);

			for (int j = 0; j < 6; ++ j)
			{
				info.elems[j].equip_sub_type = ParseBT_s(mTable.Select(i, "equip_sub_type_" + j), 0);
				info.elems[j].bonus_value = ParseI_s(mTable.Select(i, "bonus_value_" + j), 0);
				info.elems[j].cost_silver = ParseUI_s(mTable.Select(i, "cost_silver_" + j), 0);
				info.elems[j].sell_price = ParseUI_s(mTable.Select(i, "sell_price_" + j), 0);
			}

			mItems[info.type_id] = info;
		}
		mTable.Clear();
	}

	/// <summary>
	/// Same contract as DBItem.GetItemInfoByID: 0 returns null quietly, other unknown ids log and
	/// return null.
	/// </summary>
	public ItemStrengthenInfo GetStrengthenInfoByID(uint id)
	{
        if (0 == id)
        {
            return null;
        }
        if (!mItems.ContainsKey(id))
		{
			Debug.LogError(string.Format("Error ID[{0}] don't exist", id)); 
			return null;
		}
		
		return mItems[id];
	}

	/// <summary>
	/// Five tier prefixes; each covers ten levels, so levels 1 to 50 map into this array. The
	/// bracketed prefixes are kept as part of the returned text.
	/// </summary>
	private string[] mNickNames = 
		{	"[75923c]青铜", "[538ed5]精钢", "[93cddd]白银", "[6600FF]陨铁", "[e46d0a]黄金" };
	/// <summary>
	/// Ten level suffixes, one per level within a tier.
	/// </summary>
	private string[] mLevels = 
		{ "一级[-]", "二级[-]", "三级[-]", "四级[-]", "五级[-]", "六级[-]", "七级[-]", "八级[-]", "九级[-]", "十级[-]" };
    /// <summary>
    /// Indexed by equipment sub type, six entries (0 to 5).
    /// </summary>
    private string[] mBonusNames =
    { "物攻法攻", "法术防御", "生命    ", "绝技攻击", "物理防御", "绝技防御" };
    /// <summary>
    /// Same bracketed prefixes as mNickNames, one per tier, for callers that need only the tier
    /// prefix.
    /// </summary>
    private string[] mColors = {"[75923c]","[538ed5]","[93cddd]","[6600FF]","[e46d0a]"}; 

	/// <summary>
	/// Level 0 returns a fixed string. Otherwise (level - 1) / 10 picks the tier and (level - 1) %
	/// 10 the step: level 23 gives 22 / 10 = 2 and 22 % 10 = 2, so the third tier name plus the
	/// third level suffix.
	/// </summary>
	public string GetNickName(byte level)
	{
		if (level < 1)
		{
			return "[ffffff]未强化"; 
		}

		string nickdes = mNickNames[(level - 1) / 10];
		nickdes += mLevels[(level - 1) % 10];

		return nickdes;
	}

    /// <summary>
    /// Uses the same tier arithmetic as GetNickName, e.g. level 10 gives (10 - 1) / 10 = 0 and
    /// level 11 gives 1; level 0 returns a fixed prefix.
    /// </summary>
    public string GetColorByStrenthenLevel(byte level)
    {
        if (level < 1)
        {
            return "[ffffff]";
        }

        string color = mColors[(level - 1) / 10];

        return color;
    }

    /// <summary>
    /// Sub types at or past the six known entries are logged and give an empty string instead of
    /// throwing.
    /// </summary>
    public string GetStrengthenBonusName(byte equipSubType)
    {
        if (equipSubType >= mBonusNames.Length)
        {
            Debug.LogError(string.Format("DBItemStrengthen GetStrengthenBonusName Error equipSubType:{0} is out of range", equipSubType));
            return string.Empty;
        }
        return mBonusNames[equipSubType];
    }

}

}
