/*
 * Defines quest data records and the checks that test a player's value against a configured
 * requirement. QuestRequired and TachFinishRequired pick a comparison operator by cmpmode, and any
 * unlisted mode means strictly greater. TachFinishRequired keeps its numeric threshold and its
 * text pattern in one explicit-layout Union. It can also match a string by its start and its end.
 * QuestInfoDB pairs each count byte with an array of requirements or rewards, and the get_id
 * methods return each record's key.
 */
using System;
using System.Runtime.InteropServices;

namespace zenvodor.app.quest
{
    [Serializable]
    public class QuestRequired
    {
        // The kinds of requirement that req_idx names (Tasks).
        public const byte eReq_KillMonster = 1;
        public const byte eReq_CollectGoods = 2;
        public const byte eReq_Arena = 3;
        public const byte eReq_Task = 4;
        public const byte EReq_StrengthAll = 5;
        public const byte EReq_IncActiveSkillAll = 6;
        public const byte eReq_UpgradeSkillAll = 7;
        public const byte eReq_UpgradePetSkillAll = 8;
        public const byte eReq_GemCompose = 9;
        public const byte eReq_PvpMagic = 10;
        public const byte eReq_PetHungry = 11;
        public const byte eReq_OpenTreasure = 12;
        public const byte eReq_GainGod = 13;
        public const byte EReq_CountGold = 14;
        public const byte EReq_CountBindGold = 15;
        public const byte EReq_CountBindMoney = 16;
        public const byte EReq_WearWeapon = 17;
        public const byte EReq_Horoscope = 18;
        public const byte EReq_Tarot = 19;
        public const byte EReq_AnyInstance = 20;
        public const byte EReq_AnyKill = 21;

        public byte req_idx;

        /// <summary>
        /// Selects the operator used by CmpRequirement: 1 is &gt;=, 2 is ==, 3 is &lt;, 4 is &lt;=,
        /// 5 is !=, and anything else is &gt;.
        /// </summary>
        public byte cmpmode;
        public int val;

        /// <summary>
        /// Puts org_value on the left of the comparison. For example, with cmpmode 3 and val 10,
        /// org_value 9 passes and 10 fails. A mode of 0 or any value above 5 falls to the default
        /// strict greater-than, so with val 10 only 11 and up pass.
        /// </summary>
        public bool CmpRequirement(int org_value)
        {
            switch (this.cmpmode)
            {
                case 1: return (org_value >= this.val);
                case 2: return (org_value == this.val);
                case 3: return (org_value < this.val);
                case 4: return (org_value <= this.val);
                case 5: return (org_value != this.val);
                default: return (org_value > this.val);
            }
        }  
    }

    [Serializable]
    public class FinishRequired : QuestRequired
    {
        public uint type_idx;
    }

    [Serializable]
    public class QuestReward
    {
        public ushort reward_type;
        public float reward_parm0;
        public float reward_parm1;
        public float reward_parm2;
        public float reward_parm3;
    }

    [Serializable]
    public class QuestInfoDB
    {
        public ushort type_idx;
        public uint quest_type;
        public uint quest_flags;
        public uint time;
        public ushort next_quest_idx;
        /// <summary>
        /// Each count byte sits beside its array, and nothing in this class ties the count to the
        /// array's length.
        /// </summary>
        public byte count_accept_required;
        public QuestRequired[] accept_required;
        public byte count_complete_required;
        public FinishRequired[] complete_required;
        public byte reward_count;
        public QuestReward[] reward;

        /// <summary>
        /// Exposes type_idx as this record's key; SubjectInfoDB and NeedItemInfoDB follow the same
        /// pattern with their own index fields.
        /// </summary>
        public ushort get_id()
        {
            return this.type_idx;
        }
    }


    public class TachFinishRequired
    {
        public byte req_idx;
        public byte cmpmode;
        /// <summary>
        /// Within this class, only CmpRequirement reads the normal view and only CmpRequirementText
        /// reads the say_text view.
        /// </summary>
        private Union union_data;
        /// <summary>
        /// Accepts org_value only when len exceeds a_len + b_len by 0 to 2, the first a_len
        /// characters equal say_text_a, and the b_len characters ending at len equal say_text_b.
        /// For example, a_len 3 and b_len 2 give data_len 5, so len 5, 6 or 7 can pass, while len 4
        /// or 8 is rejected before any text is compared.
        /// </summary>
        public bool CmpRequirementText(String org_value, int len)
        {
            int data_len = union_data.say_text.a_len + union_data.say_text.b_len;
            if ((len - data_len) < 0 || (len - data_len) > 2)// 长度配置可以超出文本长度两位
                return false;

            // This String.Compare overload compares at most the given number of characters from
            // each start index, culture-sensitively, and returns 0 on a match.
            if (String.Compare(union_data.say_text.say_text_a, 0, org_value, 0, union_data.say_text.a_len) != 0
              || String.Compare(union_data.say_text.say_text_b, 0, org_value, len - union_data.say_text.b_len, union_data.say_text.b_len) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same operator table as QuestRequired.CmpRequirement, but the threshold comes
        /// from union_data.normal.val.
        /// </summary>
        public bool CmpRequirement(int org_value)
        {
            switch (this.cmpmode)
            {
                case 1: return (org_value >= this.union_data.normal.val);
                case 2: return (org_value == this.union_data.normal.val);
                case 3: return (org_value < this.union_data.normal.val);
                case 4: return (org_value <= this.union_data.normal.val);
                case 5: return (org_value != this.union_data.normal.val);
                default: return (org_value > this.union_data.normal.val);
            }
        }
        public enum FinishType : int
        {
            QUEST_FINISH_REQUIRED_DEC_MAX = 0x28, //40
        }

        public struct Normal
        {
            public int val;
            public uint type_idx;           // 类型(0带val无意义)。
        }

        public struct SayText
        {
            public byte say_type;       // 类型(见EQuestSayTextType)
            public byte a_len;          // 开始部分文本长度
            /// <summary>
            /// ByValTStr with SizeConst 40 marshals each text as a fixed 40-character inline
            /// buffer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public String say_text_a;    // 开始部分文本
            public byte b_len;          // 结束部分文本长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public String say_text_b;    // 结束部分文本
        }
        /// <summary>
        /// normal starts at offset 0 and say_text at offset 8, so the two views do not overlap.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct Union
        {
            /// <summary>
            /// Normal takes 8 bytes, an int plus a uint, which is why say_text begins at offset 8.
            /// </summary>
            [FieldOffset(0)]
            public Normal normal;
            [FieldOffset(8)]
            public SayText say_text;
        }
    }

    public class SubjectInfoDB
    {
        public uint subject_idx;
        public byte answer;

        public uint get_id()
        {
            return this.subject_idx;
        }
    }

    public class NeedItemInfoDB
    {
        public uint index;
        public uint item_type_idx;
        public ushort item_count;
        public uint get_id()
        {
            return this.index;
        }

    }
}
