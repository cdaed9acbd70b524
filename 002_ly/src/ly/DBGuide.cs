/*
 * Holds guide steps keyed by guide id, loaded from CSV text by ParseData or from binary data by
 * ParseBinaryMemoryStream, and answers which step a trigger opens. Each step carries a finished
 * flag that one trigger lookup skips. SetGuideProcess sets that flag from a progress number, where
 * a step's stage is its id divided by 100, and GetMaxGuideProcess reports the highest stage seen
 * at load. mGuides is created only by the two load paths, so one of them must run before any
 * lookup, reset or DoUnload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;

namespace ly
{
    /// <summary>
    /// 引导数据
    /// </summary>
    public class DBGuide : DBTextResource
    {
        /// <summary>
        /// Trigger kinds named from the instance's side: a guide that opens when an instance's
        /// story ends (GuideManager.TrigerType.TYPE_STORYEND, with the story id as parameter).
        /// </summary>
        public enum TrigeType : byte
        {
            TT_INSTANCE = (byte)GuideManager.TrigerType.TYPE_STORYEND,
        }

        //引导信息类
        public class Guide
        {
            public uint id;                          //引导ID
            public byte triger_type;                 //触发类型          
            public int triger_param;                 //触发指定名字          
            public bool is_lock;                     //是否锁屏
            public bool can_skip;                    //是否能跳过
            public string window_name;               //窗口名
            public string widget_name;               //控件路径
            public string actual_widget;             //实际指定的widget
            public string icon_name;                 //箭头图片名 与左右无关
            public int icon_dir;                     //箭头方向 0右1下
            public Vector2 icon_offset;              //引导箭头偏移量
            public string text;                      //引导文本
            public uint next_step_id;                //下一步
            public bool finished;                    //是否完成
            public bool widget_set_active;           //widget是否设置成active状态
            public bool is_show_finger;              //是否显示手指
            public Vector2 finger_offset;            //手指偏移量

            public string custom_guide_widget;       //自定义引导控件
            public string custom_guide_component;    //自定义引导控件挂的组件
            public string custom_guide_data;         //自定义引导信息

            /// <summary>
            /// Strings start empty rather than null because WriteIntoBinaryWriter passes each one
            /// to BinaryWriter.Write(string), which throws on null. is_show_finger starts true;
            /// numbers, vectors and the other flags start at zero or false.
            /// </summary>
            public Guide()
            {
                window_name             = string.Empty;
                widget_name             = string.Empty;
                actual_widget           = string.Empty;
                icon_name               = string.Empty;
                text                    = string.Empty;
                is_show_finger          = true;

                custom_guide_widget     = string.Empty;
                custom_guide_component  = string.Empty;
                custom_guide_data       = string.Empty;
            }

            /// <summary>
            /// Writes every field in a fixed order, including the runtime finished flag, and each
            /// Vector2 as two floats, x then y. ReadFromBinaryReader reads the same order, so a new
            /// field must go in at the same spot in both.
            /// </summary>
            public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
            {
                binWriter.Write(id);
                binWriter.Write(triger_type);
                binWriter.Write(triger_param);
                binWriter.Write(is_lock);
                binWriter.Write(can_skip);
                binWriter.Write(window_name);
                binWriter.Write(widget_name);
                binWriter.Write(actual_widget);
                binWriter.Write(icon_name);
                binWriter.Write(icon_dir);
                binWriter.Write(icon_offset.x);
                binWriter.Write(icon_offset.y);
                binWriter.Write(text);
                binWriter.Write(next_step_id);
                binWriter.Write(finished);
                binWriter.Write(widget_set_active);
                binWriter.Write(is_show_finger);
                binWriter.Write(finger_offset.x);
                binWriter.Write(finger_offset.y);
                binWriter.Write(custom_guide_widget);
                binWriter.Write(custom_guide_component);
                binWriter.Write(custom_guide_data);
            }

            public void ReadFromBinaryReader(ref BinaryReader binReader)
            {
                id = binReader.ReadUInt32();
                triger_type = binReader.ReadByte();
                triger_param = binReader.ReadInt32();
                is_lock = binReader.ReadBoolean();
                can_skip = binReader.ReadBoolean();
                window_name = binReader.ReadString();
                widget_name = binReader.ReadString();
                actual_widget = binReader.ReadString();
                icon_name = binReader.ReadString();
                icon_dir = binReader.ReadInt32();
                icon_offset.x = binReader.ReadSingle();
                icon_offset.y = binReader.ReadSingle();
                text = binReader.ReadString();
                next_step_id = binReader.ReadUInt32();
                finished = binReader.ReadBoolean();
                widget_set_active = binReader.ReadBoolean();
                is_show_finger = binReader.ReadBoolean();
                finger_offset.x = binReader.ReadSingle();
                finger_offset.y = binReader.ReadSingle();
                custom_guide_widget = binReader.ReadString();
                custom_guide_component = binReader.ReadString();
                custom_guide_data = binReader.ReadString();
            }
        }

        //引导字典
        private Dictionary<uint, Guide> mGuides;

        /// <summary>
        /// The highest stage among loaded guides: the largest guide id divided by 100 with integer
        /// division, so a largest id of 1507 gives 15. Each load path recomputes it.
        /// </summary>
        private uint MaxGuideProcess = 0;

        #region 将解析过的数据存储为二进制格式的文件
        /// <summary>
        /// Layout is an Int32 count, then for each entry the UInt32 dictionary key followed by the
        /// Guide record, which writes its own id again inside it.
        /// </summary>
        public override void SaveToBinaryFile()
        {
            FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);		
		    BinaryWriter binWriter = new BinaryWriter(fs, System.Text.UTF8Encoding.UTF8);
		
		    int num = mGuides.Count;
		    binWriter.Write(num);
            foreach(KeyValuePair<uint, Guide> iter in mGuides)
            {
                uint key = iter.Key;
                Guide guide = iter.Value;
                binWriter.Write(key);
                guide.WriteIntoBinaryWriter(ref binWriter);
            }
		    
		    fs.Close();
		    binWriter.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {}

        /// <summary>
        /// Rebuilds mGuides from memStream and closes the stream at the end; Add throws on a
        /// repeated key. The maximum comes from each record's id field rather than the key, and the
        /// two match for data written after ParseData, which keys by id.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if(mGuides == null)
            {
                mGuides = new Dictionary<uint, Guide>();
            }
            else
            {
                mGuides.Clear();
            }
            BinaryReader binReader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            uint max_guide_id = 0;

            int num = binReader.ReadInt32();

            for (int i = 0; i < num; i++)
            {
                uint key = binReader.ReadUInt32();
                Guide guide = new Guide();
                guide.ReadFromBinaryReader(ref binReader);
                mGuides.Add(key, guide);

                if (max_guide_id < guide.id)
                {
                    max_guide_id = guide.id;
                }
            }

            MaxGuideProcess = max_guide_id / 100;

            memStream.Close();
        }
        #endregion
        
        /// <summary>
        /// 根据验证信号查找对应的引导指南
        /// </summary>
        public Guide GetGuideByTriger(byte triger_type, uint triger_param)
        {
            Guide guide = null;
            // Returns the first unfinished step, in dictionary enumeration order, whose trigger
            // type and parameter both match. triger_param is an int and the argument a uint, so
            // both are widened to long for the comparison, and a negative stored parameter never
            // matches.
            foreach (uint key in mGuides.Keys)
            {
                guide = mGuides[key];
                if(guide.triger_type == triger_type && guide.triger_param == triger_param && !guide.finished)
                {                   
                    return guide;
                }
            }

            return null;
        }

        public Guide GetGuideByTriger(byte triger_type, int triger_param)
        {
            // Unlike the uint overload, this also returns finished steps, so it finds the step for
            // a trigger whether or not it has been completed.
            Guide guide = null;
            foreach (uint key in mGuides.Keys)
            {
                guide = mGuides[key];
                if (guide.triger_type == triger_type && guide.triger_param == triger_param)
                {
                    return guide;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when no step has that id.
        /// </summary>
        public Guide GetGuideByID(uint guide_id)
        {            
            Guide guide = null;
            mGuides.TryGetValue(guide_id, out guide);
            return guide;
        }

        /// <summary>
        /// Marks every step unfinished. Only fields of the stored Guide objects change, not the
        /// dictionary, so changing them while enumerating Keys is allowed.
        /// </summary>
        public void ResetGuideStatus()
        {
            Guide guide = null;
            foreach (uint key in mGuides.Keys)
            {
                guide = mGuides[key];
                guide.finished = false;
            }
        }

        /// <summary>
        /// 设置引导流程
        /// </summary>
        public void SetGuideProcess( uint process )
        {
            Guide guide = null;
            foreach (uint key in mGuides.Keys)
            {
                guide = mGuides[key];
                // A step's stage is id / 100: with process 3, ids 0 to 399 are marked finished and
                // ids of 400 and up unfinished. Every step is overwritten, so earlier finished
                // marks are not kept.
                if (guide.id / 100 <= process)
                {
                    guide.finished = true;
                }
                else
                {
                    guide.finished = false;
                }                
            }
        }

        public uint GetMaxGuideProcess()
        {
            return MaxGuideProcess;
        }        

        #region 构造析构
        /// <summary>
        /// Leaves mGuides null until ParseData or ParseBinaryMemoryStream creates it.
        /// </summary>
        public DBGuide(string strName, string strPath)
            : base(strName, strPath)
        {
        }

        #endregion
        public override void DoUnload()
        {            
            //清空引导字典
            mGuides.Clear();
        }

        /// <summary>
        /// Builds a new dictionary from CSV text. A numeric cell that fails TryParse leaves zero,
        /// so an empty id gives key 0 and a missing offset gives 0. is_lock and can_skip are true
        /// only for the value 1. Float columns use the invariant culture, so a period is the
        /// decimal separator on any device locale. finished is never read from the sheet and starts
        /// false.
        /// </summary>
        protected override void ParseData(string strData)
        {   
            csv.Table tb = new csv.Table();
            tb.InitFromString(strData);

            uint max_guide_id = 0;

            mGuides = new Dictionary<uint, Guide>();
            for (int i = 0; i < tb.Count; i++)
            {
                Guide guide = new Guide();

                uint.TryParse(tb.Select(i, "id"), out guide.id);
                byte.TryParse(tb.Select(i, "triger_type"), out guide.triger_type);
                 int.TryParse(tb.Select(i, "triger_param"), out guide.triger_param);                
                    
                byte temp;
                byte.TryParse(tb.Select(i, "is_lock"), out temp);
                guide.is_lock = (temp == 1);

                byte.TryParse(tb.Select(i, "can_skip"), out temp);
                guide.can_skip = (temp == 1);
                
                guide.window_name = tb.Select(i, "window_name");
                guide.widget_name = tb.Select(i, "widget_name");
                guide.actual_widget = tb.Select(i, "actual_widget");
                guide.icon_name = tb.Select(i, "icon_name");

                int.TryParse(tb.Select(i, "icon_dir"), out guide.icon_dir);
                float.TryParse(tb.Select(i, "icon_offset_x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out guide.icon_offset.x);
                float.TryParse(tb.Select(i, "icon_offset_y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out guide.icon_offset.y);

                guide.text = tb.Select(i, "text");

                uint.TryParse(tb.Select(i, "next_step_id"), out guide.next_step_id);

                guide.widget_set_active = ParseBT_s(tb.Select(i, "widget_set_active")) == 1 ? true : false;

                // is_show_finger is the one flag read with a second argument of 1 to ParseBT_s,
                // the same value the constructor starts it at.
                guide.is_show_finger = ParseBT_s(tb.Select(i, "is_show_finger"), 1) == 1 ? true : false;

                float.TryParse(tb.Select(i, "finger_offset_x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out guide.finger_offset.x);
                float.TryParse(tb.Select(i, "finger_offset_y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out guide.finger_offset.y);

                guide.custom_guide_widget = tb.Select(i, "custom_guide_widget");
                guide.custom_guide_component = tb.Select(i, "custom_guide_component");
                guide.custom_guide_data = tb.Select(i, "custom_guide_data");

                // Indexer assignment lets a later row with the same id replace an earlier one, so
                // the last row wins here.
                mGuides[guide.id] = guide;
                if (max_guide_id < guide.id)
                {
                    max_guide_id = guide.id;
                }
            }
            // Same stage calculation as the binary path: a largest id of 1507 gives 15.
            MaxGuideProcess = max_guide_id / 100;
        }
    }
}
