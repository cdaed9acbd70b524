/*
 * Builds spell records that tie a spell ID and target type to the auras applied to caster and
 * target and to the bullets the spell fires. From the CSV table, auras and bullets are looked up
 * by ID in the aura and bullet tables, so those tables must be loaded first, and the spell holds
 * references to their objects. The binary form instead embeds each aura and bullet in full. A
 * spell loaded that way owns separate copies, each with its delegates rebound after reading.
 */
using System.IO;
using System.Collections.Generic;

namespace ly
{
    /// <summary>
    /// Holds the spell table in mkSpellInfoMap, filled by ParseData or ParseBinaryMemoryStream.
    /// </summary>
    public class DBSpellSev : DBTextResource
    {
        public class SpellInfo
        {
            public uint muiID;

            /// <summary>
            /// Raw byte from target_type, stored and serialized without being interpreted here.
            /// </summary>
            public byte mbtTargetType;

            /// <summary>施法者Aura</summary>
            public List<DBAuraSev.DBAuraInfo> mkSelfAuras;

            /// <summary>目标Aura</summary>
            public List<DBAuraSev.DBAuraInfo> mkTargetAuras;

            /// <summary>技能子弹</summary>
            public List<DBBulletSev.BulletInfo> mkBulletInfos;

            #region 二进制序列化
            /// <summary>
            /// Clears or creates all three lists first, so reading into a reused object replaces
            /// its contents rather than appending. Field order must match WriteIntoBinaryWriter.
            /// </summary>
            public void ReadFromBinaryReader(ref BinaryReader binReader)
            {
                if (null != mkSelfAuras)
                {
                    mkSelfAuras.Clear();
                }
                else
                {
                    mkSelfAuras = new List<DBAuraSev.DBAuraInfo>();
                }

                if (null != mkTargetAuras)
                {
                    mkTargetAuras.Clear();
                }
                else
                {
                    mkTargetAuras = new List<DBAuraSev.DBAuraInfo>();
                }

                if (null != mkBulletInfos)
                {
                    mkBulletInfos.Clear();
                }
                else
                {
                    mkBulletInfos = new List<DBBulletSev.BulletInfo>();
                }

                muiID = binReader.ReadUInt32();
                mbtTargetType = binReader.ReadByte();

                int nSelfAuraCount = binReader.ReadInt32();
                if (nSelfAuraCount > 0)
                {
                    for (int i = 0; i < nSelfAuraCount; ++i)
                    {
                        // Each aura is read as Aura.AuraInfo, has its delegates bound by
                        // DBAuraSev, and is cast to DBAuraInfo before being stored.
                        Aura.AuraInfo kAuraInfo = new Aura.AuraInfo();
                        kAuraInfo.ReadFromBinaryReader(ref binReader);
                        DBAuraSev.BindDelegateToDBAuraInfo(ref kAuraInfo);
                        mkSelfAuras.Add((DBAuraSev.DBAuraInfo)kAuraInfo);
                    }
                }

                int nTargetAuraCount = binReader.ReadInt32();
                if (nTargetAuraCount > 0)
                {
                    for (int i = 0; i < nTargetAuraCount; ++i)
                    {
                        Aura.AuraInfo kAuraInfo = new Aura.AuraInfo();
                        kAuraInfo.ReadFromBinaryReader(ref binReader);
                        DBAuraSev.BindDelegateToDBAuraInfo(ref kAuraInfo);
                        mkTargetAuras.Add((DBAuraSev.DBAuraInfo)kAuraInfo);
                    }
                }

                int nBulletCount = binReader.ReadInt32();
                if (nBulletCount > 0)
                {
                    for (int i = 0; i < nBulletCount; ++i)
                    {
                        // Bullets are read as new standalone objects, not looked up in
                        // DBBulletSev, so BindBulletProcesser runs here to restore OnHitTarget.
                        DBBulletSev.BulletInfo kBulletInfo = new DBBulletSev.BulletInfo();
                        kBulletInfo.ReadFromBinaryReader(ref binReader);
                        DBBulletSev.BindBulletProcesser(kBulletInfo);
                        mkBulletInfos.Add(kBulletInfo);
                    }
                }
            }

            /// <summary>
            /// Writes ID, target type, then the self auras, target auras and bullets, each list
            /// prefixed by its count. A null list is written as count 0 and reads back as an empty
            /// list.
            /// </summary>
            public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
            {
                binWriter.Write(muiID);
                binWriter.Write(mbtTargetType);

                int nSelfAuraCount = null != mkSelfAuras ? mkSelfAuras.Count : 0;
                binWriter.Write(nSelfAuraCount);
                if (nSelfAuraCount > 0)
                {
                    foreach (DBAuraSev.DBAuraInfo kAuraInfo in mkSelfAuras)
                    {
                        kAuraInfo.WriteIntoBinaryWriter(ref binWriter);
                    }
                }

                int nTargetAuraCount = null != mkTargetAuras ? mkTargetAuras.Count : 0;
                binWriter.Write(nTargetAuraCount);
                if (nTargetAuraCount > 0)
                {
                    foreach (DBAuraSev.DBAuraInfo kAuraInfo in mkTargetAuras)
                    {
                        kAuraInfo.WriteIntoBinaryWriter(ref binWriter);
                    }
                }

                int nBulletCount = null != mkBulletInfos ? mkBulletInfos.Count : 0;
                binWriter.Write(nBulletCount);
                if (nBulletCount > 0)
                {
                    foreach (DBBulletSev.BulletInfo kBulletInfo in mkBulletInfos)
                    {
                        // A null entry in mkBulletInfos would throw here.
                        kBulletInfo.WriteIntoBinaryWriter(ref binWriter);
                    }
                }
            }
            #endregion
        }

        Dictionary<uint, SpellInfo> mkSpellInfoMap = null;

        #region 二进制存储

        /// <summary>
        /// Uses the same layout as the bullet table: a record count, then a key and the full
        /// SpellInfo for each entry. FileMode.Create replaces any existing file.
        /// </summary>
        public override void SaveToBinaryFile()
        {
            FileStream kFileStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            BinaryWriter kBinaryWriter = new BinaryWriter(kFileStream, System.Text.UTF8Encoding.UTF8);

            int nInfoCount = this.mkSpellInfoMap.Count;
            kBinaryWriter.Write(nInfoCount);

            foreach (KeyValuePair<uint, SpellInfo> kPair in this.mkSpellInfoMap)
            {
                uint uiKey = kPair.Key;
                SpellInfo kValue = kPair.Value;
                kBinaryWriter.Write(uiKey);
                kValue.WriteIntoBinaryWriter(ref kBinaryWriter);
            }

            kFileStream.Close();
            kBinaryWriter.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        /// <summary>
        /// Adds into any existing map, so a key already present makes Dictionary.Add throw. The
        /// caller's stream is closed at the end.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (null == mkSpellInfoMap)
                mkSpellInfoMap = new Dictionary<uint, SpellInfo>();

            BinaryReader kBinaryReader = new BinaryReader(memStream, System.Text.UTF8Encoding.UTF8);

            int nCount = kBinaryReader.ReadInt32();
            for (int i = 0; i < nCount; ++i)
            {
                uint uiID = kBinaryReader.ReadUInt32();
                SpellInfo kSpellInfo = new SpellInfo();
                kSpellInfo.ReadFromBinaryReader(ref kBinaryReader);

                mkSpellInfoMap.Add(uiID, kSpellInfo);
            }

            memStream.Close();
        }

        #endregion


        public DBSpellSev(string strName, string strPath) : base(strName, strPath)
        { 
        }

        /// <summary>
        /// Empties the map, which a parse must have created first.
        /// </summary>
        public override void DoUnload()
        {
            mkSpellInfoMap.Clear();
        }

        /// <summary>
        /// Requires DBBulletSev and DBAuraSev to be loaded through DBManager, since each row looks
        /// up its auras and bullets by ID and stores references to those same objects.
        /// </summary>
        protected override void ParseData(string strData)
        {
            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);

            mkSpellInfoMap = new Dictionary<uint, SpellInfo>(kTable.Count);

            DBBulletSev kBulletDB = DBManager.GetInstance().GetDB<DBBulletSev>();
            DBAuraSev kAuraDB = DBManager.GetInstance().GetDB<DBAuraSev>();

            for (int i = 0; i < kTable.Count; ++i)
            {
                SpellInfo kSpellInfo = new SpellInfo();

                kSpellInfo.muiID = DBTextResource.ParseUI(kTable.Select(i, "spell_idx"));
                kSpellInfo.mbtTargetType = DBTextResource.ParseBT(kTable.Select(i, "target_type"));
                kSpellInfo.mkSelfAuras = new List<DBAuraSev.DBAuraInfo>();
                kSpellInfo.mkTargetAuras = new List<DBAuraSev.DBAuraInfo>();
                // An aura_count of N selects columns aura_idx_0 to aura_idx_{N-1}; an unknown aura
                // ID is logged and skipped.
                int nEffectCount = DBTextResource.ParseI(kTable.Select(i, "aura_count"));
                for (int j = 0; j < nEffectCount; ++j)
                {
                    uint uiEffectInfo = DBTextResource.ParseUI(kTable.Select(i, "aura_idx_" + j));

                    DBAuraSev.DBAuraInfo kAuraInfo = kAuraDB.GetAuraInfo(uiEffectInfo);
                    if (null == kAuraInfo)
                    {
                        Game.GetInstance().LogError(string.Format("Aura表中不存在ID[{0}]的记录", uiEffectInfo));
                        continue;
                    }

                    // The two flag checks are independent: an aura with both flags goes into both
                    // lists, and one with neither is dropped without a log.
                    if (kAuraInfo.HasFlag(Aura.AuraFlags.AF_USE_TO_CASTER))
                    {
                        kSpellInfo.mkSelfAuras.Add(kAuraInfo);
                    }

                    if (kAuraInfo.HasFlag(Aura.AuraFlags.AF_USE_TO_TARGET))
                    {
                        kSpellInfo.mkTargetAuras.Add(kAuraInfo);
                    }
                }

                // The list is created with capacity bullut_count, and the loop runs up to that
                // Capacity. A count of 3 reads bullet_idx_0 to bullet_idx_2, a count of 0 reads
                // none, and a negative count makes the List constructor throw.
                kSpellInfo.mkBulletInfos = new List<DBBulletSev.BulletInfo>(DBTextResource.ParseI(kTable.Select(i, "bullut_count")));
                for (int j = 0; j < kSpellInfo.mkBulletInfos.Capacity; ++j)
                {
                    uint uiBulletInfo = DBTextResource.ParseUI(kTable.Select(i, "bullet_idx_" + j));
                    DBBulletSev.BulletInfo kBulletInfo = kBulletDB.GetBulletInfo(uiBulletInfo);
                    if (null == kBulletInfo)
                    {
                        UnityEngine.Debug.LogError(string.Format("Spell[{1}]使用Bullet表中不存在ID[{0}]的记录",uiBulletInfo,kSpellInfo.muiID));
                        continue;
                    }

                    // A missing projectile is logged and skipped, so the list holds no null
                    // entries.
                    kSpellInfo.mkBulletInfos.Add(kBulletInfo);
                }

                // A repeated spell_idx makes Add throw and stops the parse.
                mkSpellInfoMap.Add(kSpellInfo.muiID, kSpellInfo);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public SpellInfo GetSpellInfo(uint uiKey)
        {
            SpellInfo kValue;
            bool bRet = mkSpellInfoMap.TryGetValue(uiKey, out kValue);
            if (bRet)
                return kValue;

            return null;
        }

    }
}
