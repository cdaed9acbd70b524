/*
 * Loads quest definitions into a dictionary keyed by quest index, either from a CSV table through
 * ParseData or from a binary cache through ParseBinaryMemoryStream, and writes that cache with
 * SaveToBinaryFile. The cache is one Int32 entry count followed by each entry's key and fields in
 * a fixed order. The writer and the reader must keep that order and those types in step, or every
 * later field is misread. Callers read entries through GetTaskInfo, which returns a clone, or
 * through TaskInfoMap, which exposes the live dictionary. The constructor does not create the map,
 * so a parse must run before GetTaskInfo or DoUnload, which would otherwise meet a null field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ly
{
    public class DBQuest : DBTextResource
    {
        /// <summary>
        /// Stays null until ParseData or ParseBinaryMemoryStream runs. When filled from the table,
        /// each key equals that entry's type_idx.
        /// </summary>
        private Dictionary<ushort, TaskInfo> mTaskInfoMap;

        /// <summary>
        /// Hands out the live dictionary, so changes made through it alter the stored entries
        /// directly, unlike the copy path in GetTaskInfo.
        /// </summary>
        public Dictionary<ushort, TaskInfo> TaskInfoMap
        {
            get
            {
                return mTaskInfoMap;
            }
        }

        /// <summary>
        /// Returns the result of Clone on the stored entry rather than the entry itself, or null
        /// when the key is absent.
        /// </summary>
        public TaskInfo GetTaskInfo(ushort key)
        {
            TaskInfo kResult;
            if (mTaskInfoMap.TryGetValue(key, out kResult))
            {
                return kResult.Clone();
            }

            return null;
        }

        public DBQuest(string strName, string strPath)
            : base(strName, strPath)
        {

        }

        /// <summary>
        /// Empties the map but keeps the same instance, so a later binary parse reuses it.
        /// </summary>
        public override void DoUnload()
        {
            mTaskInfoMap.Clear();
        }

        /// <summary>
        /// Writes the cache file, replacing any existing one because of FileMode.Create, and blocks
        /// other opens while writing. Each entry starts with 19 fixed bytes: key 2, type_idx 2,
        /// quest_type 4, quest_flags 4, time 4, next_quest_idx 2 and count_accept_required 1.
        /// </summary>
        public override void SaveToBinaryFile()
        {
            System.IO.FileStream memStream = new System.IO.FileStream(mDBBinaryFileName,
                   System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(memStream, System.Text.Encoding.UTF8);

            // The count goes first so the reader knows how many entries to loop over.
            Int32 count = mTaskInfoMap.Count;
            binWriter.Write(count);
            foreach (KeyValuePair<UInt16, TaskInfo> pair in mTaskInfoMap)
            {
                UInt16 key = pair.Key;
                TaskInfo val = pair.Value;
                binWriter.Write(key);
                binWriter.Write(val.type_idx);
                binWriter.Write(val.quest_type);
                binWriter.Write(val.quest_flags);
                binWriter.Write(val.time);
                binWriter.Write(val.next_quest_idx);
                binWriter.Write(val.count_accept_required);
                // Each array is written as an Int32 element count followed by its elements. A
                // two-entry accept_required therefore takes 4 + 2 × 6 = 16 bytes, since each
                // element is req_idx 1, cmpmode 1 and val 4. The count byte written just before
                // this is stored separately, and the reader sizes the array from this length
                // instead.
                Int32 length;
                length = val.accept_required.Length;
                binWriter.Write(length);
                for (int i = 0; i < length; ++i)
                {
                    binWriter.Write(val.accept_required[i].req_idx);
                    binWriter.Write(val.accept_required[i].cmpmode);
                    binWriter.Write(val.accept_required[i].val);
                }
                binWriter.Write(val.count_complete_required);
                length = val.complete_required.Length;
                binWriter.Write(length);
                // Each finish requirement takes 10 bytes: two bytes, an Int32 value and a UInt32
                // type_idx.
                for (int i = 0; i < length; ++i)
                {
                    binWriter.Write(val.complete_required[i].req_idx);
                    binWriter.Write(val.complete_required[i].cmpmode);
                    binWriter.Write(val.complete_required[i].val);
                    binWriter.Write(val.complete_required[i].type_idx);
                }
                binWriter.Write(val.reward_count);
                length = val.reward.Length;
                binWriter.Write(length);
                // Each reward takes 18 bytes: a UInt16 type and four 4-byte floats.
                for (int i = 0; i < length; ++i)
                {
                    binWriter.Write(val.reward[i].reward_type);
                    binWriter.Write(val.reward[i].reward_parm0);
                    binWriter.Write(val.reward[i].reward_parm1);
                    binWriter.Write(val.reward[i].reward_parm2);
                    binWriter.Write(val.reward[i].reward_parm3);
                }
                binWriter.Write(val.reward_check_vocation);
                // Strings go out as UTF-8 with a length prefix, and the reader restores each one
                // with ReadString at the same position.
                binWriter.Write(val.quest_name);
                binWriter.Write(val.begin_npc_id);
                binWriter.Write(val.end_npc_id);
                length = val.accept_talks.Length;
                binWriter.Write(length);
                for (int i = 0; i < length; ++i)
                {
                    binWriter.Write(val.accept_talks[i].talk);
                    binWriter.Write(val.accept_talks[i].answer);
                }
                binWriter.Write(val.finish_talk);
                binWriter.Write(val.doing_talk);
                binWriter.Write(val.quest_desc);
                binWriter.Write(val.instance_id);
                binWriter.Write(val.status);
                length = val.complete_value.Length;
                binWriter.Write(length);
                for (int i = 0; i < length; ++i)
                {
                    // complete_value elements are 16-bit shorts, read back with ReadInt16.
                    binWriter.Write(val.complete_value[i]);
                }
            }
            memStream.Close();
            binWriter.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
           
        }

        public override void ParseBinaryMemoryStream(System.IO.MemoryStream memStream)
        {
            // Reuses the existing map when there is one, so a repeated load replaces the contents
            // instead of adding to them.
            if (null == mTaskInfoMap)
            {
                mTaskInfoMap = new Dictionary<ushort, TaskInfo>();
            }
            else
            {
                mTaskInfoMap.Clear();
            }
            // Reads fields in exactly the order SaveToBinaryFile writes them. A stream that ends
            // early makes the reader throw EndOfStreamException.
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);
            // A count of zero or less leaves the map empty.
            int length = binReader.ReadInt32();
            int len;
            for (int i = 0; i < length; ++i)
            {
                // The key is read apart from type_idx because the writer stores both.
                ushort key = binReader.ReadUInt16();

                TaskInfo val = new TaskInfo();
                val.type_idx = binReader.ReadUInt16();
                val.quest_type = binReader.ReadUInt32();
                val.quest_flags = binReader.ReadUInt32();
                val.time = binReader.ReadUInt32();
                val.next_quest_idx = binReader.ReadUInt16();
                val.count_accept_required = binReader.ReadByte();
                len = binReader.ReadInt32();
                // A length of zero gives an empty array, so rows from the cache match rows parsed
                // from text, which always get an array.
                if (len >= 0)
                {
                    // Allocates an array of length len only when the new TaskInfo has none, then
                    // creates any missing element before reading its fields.
                    if (null == val.accept_required)
                    {
                        val.accept_required = new zenvodor.app.quest.QuestRequired[len];
                    }
                    for (int j = 0; j < len; ++j)
                    {
                        if (null == val.accept_required[j])
                        {
                            val.accept_required[j] = new zenvodor.app.quest.QuestRequired();
                        }
                        val.accept_required[j].req_idx = binReader.ReadByte();
                        val.accept_required[j].cmpmode = binReader.ReadByte();
                        val.accept_required[j].val = binReader.ReadInt32();
                    }
                }
                val.count_complete_required = binReader.ReadByte();
                len = binReader.ReadInt32();
                if (len >= 0)
                {
                    if (null == val.complete_required)
                    {
                        val.complete_required = new zenvodor.app.quest.FinishRequired[len];
                    }
                    for (int j = 0; j < len; ++j)
                    {
                        if (null == val.complete_required[j])
                        {
                            val.complete_required[j] = new zenvodor.app.quest.FinishRequired();
                        }
                        val.complete_required[j].req_idx = binReader.ReadByte();
                        val.complete_required[j].cmpmode = binReader.ReadByte();
                        val.complete_required[j].val = binReader.ReadInt32();
                        val.complete_required[j].type_idx = binReader.ReadUInt32();
                    }
                }

                val.reward_count = binReader.ReadByte();
                len = binReader.ReadInt32();
                if (len >= 0)
                {
                    if (null == val.reward)
                    {
                        val.reward = new zenvodor.app.quest.QuestReward[len];
                    }
                    for (int j = 0; j < len; ++j)
                    {
                        if (null == val.reward[j])
                        {
                            val.reward[j] = new zenvodor.app.quest.QuestReward();
                        }
                        val.reward[j].reward_type = binReader.ReadUInt16();
                        val.reward[j].reward_parm0 = binReader.ReadSingle();
                        val.reward[j].reward_parm1 = binReader.ReadSingle();
                        val.reward[j].reward_parm2 = binReader.ReadSingle();
                        val.reward[j].reward_parm3 = binReader.ReadSingle();
                    }
                }
                val.reward_check_vocation = binReader.ReadBoolean();
                val.quest_name = binReader.ReadString();
                val.begin_npc_id = binReader.ReadUInt32();
                val.end_npc_id = binReader.ReadUInt32();
                len = binReader.ReadInt32();
                if (len >= 0)
                {
                    if (null == val.accept_talks)
                    {
                        val.accept_talks = new AcceptTalk[len];
                    }
                    for (int j = 0; j < len; ++j)
                    {
                        if (null == val.accept_talks[j])
                        {
                            val.accept_talks[j] = new AcceptTalk();
                        }
                        val.accept_talks[j].talk = binReader.ReadString();
                        val.accept_talks[j].answer = binReader.ReadString();
                    }
                }
                val.finish_talk = binReader.ReadString();
                val.doing_talk = binReader.ReadString();
                val.quest_desc = binReader.ReadString();
                val.instance_id = binReader.ReadUInt32();
                val.status = binReader.ReadByte();
                len = binReader.ReadInt32();
                // Only a positive length allocates complete_value, so an empty array in the file
                // leaves the field as a new TaskInfo has it.
                if (len > 0)
                {
                    if (null == val.complete_value)
                    {
                        val.complete_value = new short[len];
                    }
                    for (int j = 0; j < len; ++j)
                    {
                        val.complete_value[j] = binReader.ReadInt16();
                    }
                }

                // Add throws on a key that is already present, which stops the load partway
                // through.
                mTaskInfoMap.Add(key, val);
            }
            // Closes the stream passed in, so the caller cannot read it again afterwards.
            memStream.Close();
        }

        /// <summary>
        /// 从字符串解析
        /// </summary>
        protected override void ParseData(string strData)
        {
            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);
            // Builds a fresh map sized to the row count, replacing any earlier map rather than
            // merging into it.
            mTaskInfoMap = new Dictionary<ushort, TaskInfo>(kTable.Count);

            TaskInfo info;
            for (int i = 0; i < kTable.Count; ++i)
            {
                info = new TaskInfo();
                // A row whose type_idx does not parse as a ushort is logged with the sheet path
                // and zero-based row index, then skipped entirely.
                if (!ushort.TryParse(kTable.Select(i, "type_idx"), out info.type_idx))
                {
                    Debug.LogError(string.Format("表[{0}]中第[{1}]行ID不正确!", mStrPath, i));
                    continue;
                }
                // The entry is added before its other columns are read. TaskInfo is a reference
                // type filled in place afterwards, so the stored object still ends up complete. A
                // duplicate type_idx makes Add throw, which stops the whole parse.
                mTaskInfoMap.Add(info.type_idx, info);

                // The remaining TryParse results are ignored, so an empty or bad cell leaves the
                // field at 0.
                uint.TryParse(kTable.Select(i, "quest_type"), out info.quest_type);
                uint.TryParse(kTable.Select(i, "quest_flags"), out info.quest_flags);
                uint.TryParse(kTable.Select(i, "time"), out info.time);
                ushort.TryParse(kTable.Select(i, "next_quest_idx"), out info.next_quest_idx);

                byte.TryParse(kTable.Select(i, "count_accept_required"), out info.count_accept_required);
                // The array length comes from the count column. With count_accept_required set to
                // 2, the loop reads accept_required_req_idx_0 and accept_required_req_idx_1 with
                // their matching cmpmode and value columns.
                info.accept_required = new zenvodor.app.quest.QuestRequired[info.count_accept_required];
                string accept_required_req_idx = "accept_required_req_idx_";
                string accept_required_cmpmode = "accept_required_cmpmode_";
                string accept_required_value = "accept_required_value_";
                for (int j = 0; j < info.count_accept_required; ++j)
                {
                    info.accept_required[j] = new zenvodor.app.quest.QuestRequired();
                    byte.TryParse(kTable.Select(i, accept_required_req_idx + j.ToString()), out info.accept_required[j].req_idx);
                    byte.TryParse(kTable.Select(i, accept_required_cmpmode + j.ToString()), out info.accept_required[j].cmpmode);
                    int.TryParse(kTable.Select(i, accept_required_value + j.ToString()), out info.accept_required[j].val);
                }

                byte.TryParse(kTable.Select(i, "count_complete_required"), out info.count_complete_required);
                // Finish requirements follow the same pattern, with a fourth column
                // complete_required_type_idx_N.
                info.complete_required = new zenvodor.app.quest.FinishRequired[info.count_complete_required];
                string complete_required_req_idx = "complete_required_req_idx_";
                string complete_required_cmpmode = "complete_required_cmpmode_";
                string complete_required_value = "complete_required_value_";
                string complete_required_type_idx = "complete_required_type_idx_";
                for (int j = 0; j < info.count_complete_required; ++j)
                {
                    info.complete_required[j] = new zenvodor.app.quest.FinishRequired();
                    byte.TryParse(kTable.Select(i, complete_required_req_idx + j.ToString()), out info.complete_required[j].req_idx);
                    byte.TryParse(kTable.Select(i, complete_required_cmpmode + j.ToString()), out info.complete_required[j].cmpmode);
                    int.TryParse(kTable.Select(i, complete_required_value + j.ToString()), out info.complete_required[j].val);
                    uint.TryParse(kTable.Select(i, complete_required_type_idx + j.ToString()), out info.complete_required[j].type_idx);
                }

                byte.TryParse(kTable.Select(i, "reward_count"), out info.reward_count);
                info.reward = new zenvodor.app.quest.QuestReward[info.reward_count];
                string rewardkey = "reward";
                string item;
                for (int j = 0; j < info.reward_count; ++j)
                {
                    info.reward[j] = new zenvodor.app.quest.QuestReward();
                    // Reward columns are named reward_N_type and reward_N_value_0 through
                    // reward_N_value_3, so the second reward reads reward_1_type.
                    item = string.Format("{0}_{1}_{2}", rewardkey, j, "type");
                    ushort.TryParse(kTable.Select(i, item), out info.reward[j].reward_type);
                    item = string.Format("{0}_{1}_{2}", rewardkey, j, "value_0");
                    // Floats are parsed with the invariant culture and with thousands separators
                    // allowed, so "1,000.5" gives 1000.5 whatever the device locale.
                    float.TryParse(kTable.Select(i, item), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out info.reward[j].reward_parm0);
                    item = string.Format("{0}_{1}_{2}", rewardkey, j, "value_1");
                    float.TryParse(kTable.Select(i, item), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out info.reward[j].reward_parm1);
                    item = string.Format("{0}_{1}_{2}", rewardkey, j, "value_2");
                    float.TryParse(kTable.Select(i, item), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out info.reward[j].reward_parm2);
                    item = string.Format("{0}_{1}_{2}", rewardkey, j, "value_3");
                    float.TryParse(kTable.Select(i, item), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out info.reward[j].reward_parm3);
                }

                int is_reward_check_vocation = 0;
                int.TryParse(kTable.Select(i, "reward_check_vocation"), out is_reward_check_vocation);
                // Only a cell that parses to exactly 1 sets the flag; 0, 2 or an empty cell give
                // false.
                info.reward_check_vocation = (1 == is_reward_check_vocation);

                info.quest_name = kTable.Select(i, "quest_name");
                uint.TryParse(kTable.Select(i, "begin_npc_id"), out info.begin_npc_id);
                uint.TryParse(kTable.Select(i, "end_npc_id"), out info.end_npc_id);

                int count_accept_talk = 0;
                int.TryParse(kTable.Select(i, "accept_talk_count"), out count_accept_talk);
                // Talk columns have no underscore before the index, as in accept_talk0 and
                // accept_talk0_answer. A negative accept_talk_count makes this allocation throw.
                AcceptTalk[] accept_talks = new AcceptTalk[count_accept_talk];
                for (int j = 0; j < count_accept_talk; ++j)
                {
                    accept_talks[j] = new AcceptTalk();
                    accept_talks[j].talk = kTable.Select(i, string.Format("accept_talk{0}", j));
                    accept_talks[j].answer = kTable.Select(i, string.Format("accept_talk{0}_answer", j));
                }
                info.accept_talks = accept_talks;

                info.finish_talk = kTable.Select(i, "finish_talk");
                info.doing_talk = kTable.Select(i, "doing_talk");
                info.quest_desc = kTable.Select(i, "quest_desc");

                // instance_id is the last column read. status and complete_value keep the values a
                // new TaskInfo starts with.
                uint.TryParse(kTable.Select(i, "instance_id"), out info.instance_id);
            }
        }


    }
}
