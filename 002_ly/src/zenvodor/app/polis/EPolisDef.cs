/*
 * Declares size limits and plain data records for polis buildings and their bonuses. The EPolisDef
 * constants set the array sizes in BuildingTypeInfo and PolisObjectInfo, and none of the records
 * carry logic of their own.
 */
using System;

namespace zenvodor.app.polis
{
    public class EPolisDef
    {
        /// <summary>
        /// Both name limits are written as a visible count plus one extra slot, so the totals are
        /// 33 and 15.
        /// </summary>
        public const int LIMIT_POLIS_NAME_STR_LENGTH = 32 + 1;
        public const int LIMIT_BUILDING_NAME_STR_LENGTH = 14 + 1;
        public const int MAX_POLIS_APPATTR_ATTRIBUTE_AMOUNT = 5;

        public const int MAX_BUILDING_AMOUNT = 10;
        public const uint POLIS_INCOME_BEGING_IDX = 10001;
        public const int MAX_POLIS_INCOME_PER_DAY = 1;
        public const int MAX_BUILDING_CLASS = 5;
        public const int MAX_BUILDING_STAR = 10;
        /// <summary>
        /// 0xffffffff equals uint.MaxValue, the largest value a uint index can hold.
        /// </summary>
        public const uint INVALID_BUILDING_IDX = 0xffffffff;
    }

    public class PolisModBonus
    {
        public byte mod_idx;
        public int value;
        public byte value_type;
    }

    [Serializable]
    public class BuildingTypeInfo
    {
        public uint type_idx;
        public string name = "";
        public string icon = "";
        public uint model_id;
        public uint required_char_level;
        public uint required_polis_level;
        public uint required_stuff;
        public uint required_silver;
        public uint next_building_idx;
        public float scale;
        public float rotate;
        public byte quality;
        /// <summary>
        /// The array gets MAX_POLIS_APPATTR_ATTRIBUTE_AMOUNT (5) slots, but every slot starts null,
        /// so each PolisModBonus must be created before its fields are used.
        /// </summary>
        public PolisModBonus[] append_attribute = new PolisModBonus[EPolisDef.MAX_POLIS_APPATTR_ATTRIBUTE_AMOUNT];
    }

    public class BuildingRewardInfo
    {
        public int NextStarReward;
        public int NextClassReward;
        public int CurClassReward;
        public int required_stuff;
        public int required_silver;
        public int required_char_level;
        public int required_polis_level;
        public byte ValueType;
        public byte ModID;
    }

    public class PolisObjectInfo
    {
        public string name = "";
        public uint level;
        public byte haved_draw_income_count;
        /// <summary>
        /// Sized MAX_BUILDING_AMOUNT + 1, which gives 11 slots with indexes 0 to 10, all starting
        /// at 0.
        /// </summary>
        public uint[] build_idxs = new uint[EPolisDef.MAX_BUILDING_AMOUNT + 1];
    }
}
