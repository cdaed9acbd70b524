/*
 * Holds the skill table as SkillInfoSev records keyed by skill ID, and serves lookups by ID, by
 * required skill book and vocation, and by vocation and level for a first-level active skill.
 * Records arrive in one of two ways. ParseData builds them from CSV text, scaling integer movement
 * columns to floats and linking each skill to a spell record fetched from DBSpellSev.
 * ParseBinaryMemoryStream rebuilds them from the layout that SaveToBinaryFile writes, so
 * SkillInfoSev.ReadFromBinaryReader and WriteIntoBinaryWriter must match field for field in the
 * same order and widths. The most recently constructed table is exposed through a static accessor.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ly
{
    public class DBSkillSev:DBTextResource
    {
        /// <summary>
        /// One skill row. Field order in the class does not matter, but the read and write methods
        /// must list the same fields in the same order and widths, because the stream carries no
        /// field names.
        /// </summary>
        public class SkillInfoSev
        {
            public uint muiID;
            public string mstrName;
            public byte mbtSkillLevel;
            public byte mbtRequireLv;
            public uint muiRequireSilver;
       		public uint muiRequireSkillPoint;				
			public uint muiRequireSkillBook;				
			public Actor.EVocationType meRequireVocationType;	
			public string mstrDestription;					
			public uint muiNextSkill;						
			public uint muiCostMPHand;						
			public uint muiCostMPKey;						
			/// <summary>
			/// ParseData fills this from move_speed divided by 100, so 250 becomes 2.5;
			/// mfCastingSpeed uses the same scale from casting_move_speed.
			/// </summary>
			public float mfForwardSpeed;					
			/// <summary>
			/// ParseData fills this from move_time divided by 1000, so 1500 becomes 1.5;
			/// mfCastingTime uses the same scale from casting_move_time.
			/// </summary>
			public float mfForwardTime;						
			public float mfCastingSpeed;					
			public float mfCastingTime;						
			/// <summary>
			/// Bit set tested by HasFlag; GetInitSkillByVocationLv skips records carrying the
			/// passive-skill bit.
			/// </summary>
			public ushort musSkillFlag;						
			public uint muiCDTypeID;
			/// <summary>
			/// Null when the skill has no spell. After ParseData it is the object returned by
			/// DBSpellSev. After a binary load it is a separate SpellInfo read from the stream.
			/// </summary>
			public DBSpellSev.SpellInfo mkSpellInfo;
		    public byte quality_level; //颜色的品质
		    public uint skill_grade = 0; //技能等级

            [MethodImpl( MethodImplOptions.NoInlining )]
            public void ReadFromBinaryReader(ref BinaryReader binReader)
            {
                this.muiID = binReader.ReadUInt32();
                this.mstrName = binReader.ReadString();
                this.mbtSkillLevel = binReader.ReadByte();
                this.mbtRequireLv = binReader.ReadByte();
                this.muiRequireSilver = binReader.ReadUInt32();
                this.muiRequireSkillPoint = binReader.ReadUInt32();
                this.muiRequireSkillBook = binReader.ReadUInt32();
                this.meRequireVocationType = (Actor.EVocationType)binReader.ReadInt32();
                this.mstrDestription = binReader.ReadString();
                this.muiNextSkill = binReader.ReadUInt32();
                this.muiCostMPHand = binReader.ReadUInt32();
                this.muiCostMPKey = binReader.ReadUInt32();
                this.mfForwardSpeed = binReader.ReadSingle();
                this.mfForwardTime = binReader.ReadSingle();
                this.mfCastingSpeed = binReader.ReadSingle();
                this.mfCastingTime = binReader.ReadSingle();
                this.musSkillFlag = binReader.ReadUInt16();
                this.muiCDTypeID = binReader.ReadUInt32();
                // The spell block is optional. When the flag is false, mkSpellInfo becomes null,
                // so a skill written without a spell reads back with a null spell.
                bool hasSpell = binReader.ReadBoolean();
                if (hasSpell)
                {
                    // Reuses the SpellInfo allocated by the constructor, so a fresh record gets no
                    // second allocation here.
                    if (null == this.mkSpellInfo)
                    {
                        this.mkSpellInfo = new DBSpellSev.SpellInfo();
                    }
                    this.mkSpellInfo.ReadFromBinaryReader(ref binReader);
                }
                else
                {
                    this.mkSpellInfo = null;
                }

                // These two fields follow the optional spell block, so they are read at the right
                // offset only if the spell block was consumed completely.
                this.quality_level = binReader.ReadByte();
                this.skill_grade = binReader.ReadUInt32();
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
            {
                binWriter.Write(this.muiID);
                binWriter.Write(mstrName);
                binWriter.Write(this.mbtSkillLevel);
                binWriter.Write(this.mbtRequireLv);
                binWriter.Write(this.muiRequireSilver);
                binWriter.Write(this.muiRequireSkillPoint);
                binWriter.Write(this.muiRequireSkillBook);
                binWriter.Write((int)this.meRequireVocationType);
                binWriter.Write(mstrDestription);
                binWriter.Write(this.muiNextSkill);
                binWriter.Write(this.muiCostMPHand);
                binWriter.Write(this.muiCostMPKey);
                binWriter.Write(this.mfForwardSpeed);
                binWriter.Write(this.mfForwardTime);
                binWriter.Write(this.mfCastingSpeed);
                binWriter.Write(this.mfCastingTime);
                binWriter.Write(this.musSkillFlag);
                binWriter.Write(this.muiCDTypeID);
                // A presence flag precedes the spell block so the reader knows whether to parse
                // it; a null spell writes only false.
                bool hasSpell = null != this.mkSpellInfo;
                binWriter.Write(hasSpell);
                if (hasSpell)
                {
                    this.mkSpellInfo.WriteIntoBinaryWriter(ref binWriter);
                }
                binWriter.Write(quality_level);
                binWriter.Write(skill_grade);
            }

	        [MethodImpl( MethodImplOptions.NoInlining )]
	        public bool HasFlag(Skill.SkillFlag eSkillFlag){return HasFlag((ushort)eSkillFlag);}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasFlag(ushort usSkillFlag)
            {
                return (0 != (this.musSkillFlag&usSkillFlag));
            }

            /// <summary>
            /// Every record starts with an empty SpellInfo. ParseData then overwrites it with the
            /// lookup result, and ReadFromBinaryReader either fills it or sets it to null.
            /// </summary>
            [MethodImpl( MethodImplOptions.NoInlining )]
            public SkillInfoSev()            {
                this.mkSpellInfo = new DBSpellSev.SpellInfo();
            }
        }

        /// <summary>
        /// Skill records keyed by skill ID, null until the first parse. ParseData replaces the
        /// dictionary, while the binary loader reuses and clears it.
        /// </summary>
        private Dictionary<uint, SkillInfoSev> mkSkillInfoMap;
        
        /// <summary>
        /// Set by every constructor call, so GetInstance returns the latest table built, or null
        /// before any.
        /// </summary>
        private static DBSkillSev mkInstance;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static DBSkillSev GetInstance()
        {
            return mkInstance;
        }

		[MethodImpl( MethodImplOptions.NoInlining )]
		public DBSkillSev(string strName, string strPath)
            : base(strName,strPath)
		{
		    mkInstance = this;
		}

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void SaveToBinaryFile()
        {
            System.IO.FileStream file = new System.IO.FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter binWriter = new BinaryWriter(file, System.Text.Encoding.UTF8);

            int numOfRecords = this.mkSkillInfoMap.Count;
            binWriter.Write(numOfRecords);
            foreach (var pair in this.mkSkillInfoMap)
            {
                uint key = pair.Key;
                SkillInfoSev value = pair.Value;
                binWriter.Write(key);
                value.WriteIntoBinaryWriter(ref binWriter);
            }

            file.Close();
            binWriter.Close();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void ParseBinaryFile(string binaryFileName)
        {   
        }

        /// <summary>
        /// Runs the base loading sequence, then writes a debug log line.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void Load()
        {
            base.Load();
            Debug.Log("had loaded!");
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (null == this.mkSkillInfoMap)
            {
                this.mkSkillInfoMap = new Dictionary<uint, SkillInfoSev>();
            }
            else
            {
                this.mkSkillInfoMap.Clear();
            }

            BinaryReader binReader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            int numOfRecords = binReader.ReadInt32();
            for (int i = 0; i < numOfRecords; i++)
            {
                uint key = binReader.ReadUInt32();
                // Each record gets its own SpellInfo through the constructor, so binary-loaded
                // skills do not share spell objects with DBSpellSev.
                SkillInfoSev value = new SkillInfoSev();
                value.ReadFromBinaryReader(ref binReader);
                this.mkSkillInfoMap.Add(key, value);
            }
            memStream.Close();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void ParseData(string strData) 
        {
            csv.Table data = new csv.Table();
            data.InitFromString(strData);

            this.mkSkillInfoMap = new Dictionary<uint, SkillInfoSev>(data.Count);
            for (int i = 0; i < data.Count; ++i)
            {
                SkillInfoSev actorData = new SkillInfoSev();
                actorData.muiID = ParseUI(data.Select(i, "skill_idx"));
                actorData.mstrName = data.Select(i, "skill_name");
                actorData.mbtSkillLevel = ParseBT(data.Select(i, "skill_level"));                
                actorData.mbtRequireLv = ParseBT(data.Select(i, "require_level"));
                actorData.muiRequireSilver = ParseUI(data.Select(i, "require_silver"));
                actorData.muiRequireSkillPoint = ParseUI(data.Select(i, "require_skill_point"));
                actorData.muiRequireSkillBook = ParseUI(data.Select(i, "require_skill_book"));
                // Here the vocation column is parsed as a byte before the enum cast, whereas the
                // binary layout stores it as a 32-bit int.
                actorData.meRequireVocationType = (Actor.EVocationType)ParseBT( data.Select( i, "require_vocation_type" ) );
                actorData.mstrDestription = data.Select(i, "skill_description");
                actorData.mstrDestription = actorData.mstrDestription.Replace("\\n", "\n");
                actorData.muiNextSkill = ParseUI(data.Select(i, "next_skill_idx"));
                actorData.muiCostMPHand = ParseUI(data.Select(i, "use_cost_mp_by_hand"));
                actorData.muiCostMPKey = ParseUI( data.Select( i, "use_cost_mp_by_key" ) );
                actorData.mfForwardSpeed = (float)ParseI( data.Select( i, "move_speed" ) ) * 0.01f;
                actorData.mfForwardTime = (float)ParseI( data.Select( i, "move_time" ) ) * 0.001f;
                actorData.mfCastingSpeed = (float)ParseI( data.Select( i, "casting_move_speed" ) ) * 0.01f;
                actorData.mfCastingTime = (float)ParseI( data.Select( i, "casting_move_time" ) ) * 0.001f;
                actorData.musSkillFlag = ParseUS(data.Select(i,"skill_flag"));
                actorData.quality_level = ParseBT_s( data.Select( i, "quality_level" ),1 );
                actorData.skill_grade = ParseUI_s( data.Select( i, "skill_grade" ), 0 );
              
                actorData.muiCDTypeID = ParseUI_s(data.Select(i, "cd_idx"), 0);

                // The spell is fetched through DBManager's DBSpellSev resource at parse time. An
                // ID of 0 is never reported; any other ID with no match logs an error, and the
                // skill is still added with a null spell.
                uint spellID = ParseUI(data.Select(i, "spell_idx"));
                actorData.mkSpellInfo = DBManager.GetInstance().GetDB<DBSpellSev>().GetSpellInfo(spellID);
                if (0 != spellID && null == actorData.mkSpellInfo)
                {
                    Debug.LogError(string.Format("Spell表中不存在ID[{0}]的记录", spellID));
                }
                this.mkSkillInfoMap.Add(actorData.muiID, actorData);

            }    
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void DoUnload()
        {
            // Empties the map but keeps the dictionary object, so GetSkillInfo afterwards returns
            // null for every key.
            this.mkSkillInfoMap.Clear();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public SkillInfoSev GetSkillInfo(uint uiKey)
        {
            SkillInfoSev kInfo = null;
            if (null != this.mkSkillInfoMap && this.mkSkillInfoMap.TryGetValue(uiKey, out kInfo))
            {
                return kInfo;
            }
            return null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public SkillInfoSev GetSkillInfoByRequireBookID(uint uiBookID, Actor.EVocationType eVocationType)
        {
            foreach (var pair in this.mkSkillInfoMap)
            {
                SkillInfoSev kInfo = pair.Value;
                if (kInfo.muiRequireSkillBook == uiBookID && (0 == kInfo.meRequireVocationType || kInfo.meRequireVocationType == eVocationType))
                {
                    return kInfo;
                }
            }
            return null;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public SkillInfoSev GetInitSkillByVocationLv(Actor.EVocationType eVocationType, byte btLevel)
        {
            foreach( KeyValuePair< uint, SkillInfoSev> var in this.mkSkillInfoMap )
            {
                SkillInfoSev kInfo = var.Value;
                if (kInfo.mbtSkillLevel==1 &&  
					!kInfo.HasFlag( Skill.SkillFlag.SKILL_FLAG_PASSIVE_SKILL ) &&
					kInfo.meRequireVocationType == eVocationType && kInfo.mbtRequireLv == btLevel )
                {
                    return kInfo;
                }
            }

            return null;
        }


    }
}
