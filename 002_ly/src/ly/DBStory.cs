/*
 * Loads story dialogs, where each Story carries its instance, boss, dialog type and an array of
 * talk lines, and also groups story IDs by instance. ParseData builds both maps from CSV rows with
 * numbered talk columns. SaveToBinaryFile writes them in a fixed layout, and
 * ParseBinaryMemoryStream reads that layout back into the same two maps. GetInstStory combines the
 * instance index with GetStory and relies on every ID in mInstanceStory being present in
 * mStoryDict.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ly
{
    public class DBStory : DBTextResource
    {
        /// <summary>
        /// After TYPE_INVALID at -1 the members count up from 0, so OPEN_INSTANCE_GUIDE is 4.
        /// </summary>
        public enum DialogType
        {
            TYPE_INVALID = -1,
            INSTANCE_START,    //副本开始
            BOSS_CRERTE,       //boss出现
            BOSS_DIE,          //boss死亡
            INSTANCE_END,      //副本结束
            OPEN_INSTANCE_GUIDE, // a dialog whose end opens the instance guide (PlayingInstanceState.OnStoryEnd)
        }

        [Serializable]
        public class TalkContent
        {
            public byte target; //说话对象
            public string words; //说话内容
            public string name;
            public string img;

            [MethodImpl( MethodImplOptions.NoInlining )]
            public TalkContent()            {
                
            }
        }

        [Serializable]
        public class Story
        {
            public uint id;
            public uint instance_id;
            public uint boos_id;
            public byte dialog_type;
            public ushort talk_count;
            public TalkContent[] talk_content;

            [MethodImpl( MethodImplOptions.NoInlining )]
            public Story()
            {
                
            }
        }

        /// <summary>
        /// All stories keyed by story ID, null until a parse.
        /// </summary>
        private Dictionary<uint, Story> mStoryDict = null;
        /// <summary>
        /// Story IDs per instance ID, in the order their rows were parsed.
        /// </summary>
        public Dictionary<uint, List<uint>> mInstanceStory = null;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public Story GetStory(uint storyId)
        {
            Story story = null;
            mStoryDict.TryGetValue(storyId, out story);
            return story;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public Dictionary<byte, DBStory.Story> GetInstStory(uint instId)
        {
            List<uint> storyList = null;
            Dictionary<byte, DBStory.Story> storyDict = null;
            if (mInstanceStory.TryGetValue(instId, out storyList))
            {
                storyDict = new Dictionary<byte, DBStory.Story>();
                foreach ( var id in storyList)
                {
                    Story story = GetStory(id);
                    storyDict[story.dialog_type] = story;
                }
            }
            return storyDict;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public DBStory(string strName, string strPath) : base(strName, strPath) { }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void DoUnload()
        {
            if (this.mStoryDict != null)
            {
                mStoryDict.Clear();
            }
            if (mInstanceStory != null)
            {
                mInstanceStory.Clear();
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void SaveToBinaryFile()
        {
            System.IO.FileStream file = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter binWriter = new BinaryWriter(file, System.Text.Encoding.UTF8);

            //存入dict
            int numOfRecords = mStoryDict.Count;
            binWriter.Write(numOfRecords);
            foreach (var pair in mStoryDict)
            {
                uint key = pair.Key;
                Story value = pair.Value;
                binWriter.Write(key);
                
                binWriter.Write(value.id);
                binWriter.Write(value.instance_id);
                binWriter.Write(value.boos_id);
                binWriter.Write(value.dialog_type);
                binWriter.Write(value.talk_count);
                // The real array length is written rather than talk_count, and the reader loops on
                // this value.
                int talkNum = value.talk_content.Length;
                binWriter.Write(talkNum);
                foreach (var content in value.talk_content)
                {
                    binWriter.Write(content.target);
                    binWriter.Write(content.words);
                    binWriter.Write(content.name); 
                    binWriter.Write(content.img);
                }
            }
            //存入 instance store
            numOfRecords = mInstanceStory.Count;
            binWriter.Write(numOfRecords);
            foreach (var pair in mInstanceStory)
            {
                uint key = pair.Key;
                List<uint> list = pair.Value;
                int numOfId = list.Count;
                binWriter.Write(key);
                binWriter.Write(numOfId);
                foreach (var id in list)
                {
                    binWriter.Write(id);
                }
            }

            // Flushing first pushes buffered bytes into the file stream before both are closed.
            binWriter.Flush();
            binWriter.Close();
            file.Close();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (null == mStoryDict)
            {
                mStoryDict = new Dictionary<uint, Story>();

            }
            else
            {
                mStoryDict.Clear();
            }

            if (null == mInstanceStory)
            {
                mInstanceStory = new Dictionary<uint, List<uint>>();
            }
            else
            {
                mInstanceStory.Clear();    
            }

            BinaryReader binReader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            int numOfRecords = binReader.ReadInt32();
            for (int i = 0; i < numOfRecords; i++)
            {
                uint key = binReader.ReadUInt32();
                Story value = new Story();
                value.id = binReader.ReadUInt32();
                value.instance_id = binReader.ReadUInt32();
                value.boos_id = binReader.ReadUInt32();
                value.dialog_type = binReader.ReadByte();
                value.talk_count = binReader.ReadUInt16();
                int talkNum = binReader.ReadInt32();
                // A fresh Story has a null array, so it is allocated here. With a length of 0 it
                // stays null, whereas ParseData gives an empty array in the same case.
                if (talkNum > 0)
                {
                    if (value.talk_content == null)
                    {
                        value.talk_content = new TalkContent[talkNum];
                    }
                    for (int j = 0; j < talkNum; j++)
                    {
                        if (value.talk_content[j] == null)
                        {
                            value.talk_content[j] = new TalkContent();
                        }
                        value.talk_content[j].target = binReader.ReadByte();
                        value.talk_content[j].words = binReader.ReadString();
                        value.talk_content[j].name = binReader.ReadString();
                        value.talk_content[j].img = binReader.ReadString(); 
                    }
                }
                mStoryDict.Add(key, value);
            }

            numOfRecords = binReader.ReadInt32();
            for (int i = 0; i < numOfRecords; i++)
            {
                uint key = binReader.ReadUInt32();
                int count = binReader.ReadInt32();
                List<uint> storyIdList = new List<uint>();
                if (count > 0)
                {
                    for (int j = 0; j < count; j++)
                    {
                        uint storyId = binReader.ReadUInt32();
                        storyIdList.Add(storyId);
                    }                   
                }
                mInstanceStory.Add(key, storyIdList);
            }

            // clear
            memStream.Close();
            binReader.Close();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void ParseData(string strData)
        {
            csv.Table data = new csv.Table();
            data.InitFromString(strData);

            mStoryDict = new Dictionary<uint, Story>();
            mInstanceStory = new Dictionary<uint, List<uint>>();
            for (int i = 0; i < data.Count; ++i)
            {
                Story story = new Story();
                uint.TryParse(data.Select(i, "id"), out story.id);
                uint.TryParse(data.Select(i, "instance_id"), out story.instance_id);
                uint.TryParse(data.Select(i, "boos_id"), out story.boos_id);
                byte.TryParse(data.Select(i, "dialog_type"), out story.dialog_type);
                ushort.TryParse(data.Select(i, "talk_count"), out story.talk_count);
                story.talk_content = new TalkContent[(int)story.talk_count];
                for (int j = 0; j < story.talk_count; ++j)
                {
                    story.talk_content[j] = new TalkContent();
                    string key = string.Format("talk_{0}_target", j);
                    byte.TryParse(data.Select(i, key), out story.talk_content[j].target);
                    key = string.Format("talk_{0}_words", j);
                    string words = data.Select(i, key);
                    words = words.Replace("\\n", "\n");
                    story.talk_content[j].words = words;
                    key = string.Format("talk_{0}_name", j);
                    story.talk_content[j].name = data.Select(i, key);
                    key = string.Format("talk_{0}_img", j);
                    story.talk_content[j].img = data.Select(i, key);
                }
                // The indexer lets a repeated story id replace the earlier story, while the id is
                // still appended again to its instance's list below.
                mStoryDict[story.id] = story;
                List<uint> list;
                if (mInstanceStory.TryGetValue(story.instance_id, out list))
                {
                    list.Add(story.id);
                }
                else
                {
                    list = new List<uint>();
                    list.Add(story.id);
                    mInstanceStory[story.instance_id] = list; 
                }
            }
        }
    }
}
