/*
 * Loads aura definition records from a CSV-style text table or from a binary blob, keeps them in a
 * dictionary keyed by aura index, and writes them back out to a binary file. Each record loaded by
 * ParseData or ParseBinaryMemoryStream is built as an Aura.AuraInfo, gets its effect callbacks
 * from BindDelegateToDBAuraInfo according to its effect_type, and is stored in mkAuraInfoMap for
 * lookup through GetAuraInfo. The binary file is an int32 record count followed, for each record,
 * by a uint32 key and then the record fields in one fixed order. SaveToBinaryFile,
 * ParseBinaryMemoryStream and the nested DBAuraInfo reader and writer all use that same field
 * order. The most recently constructed DBAuraSev is kept in a static field and returned by
 * GetInstance.
 */
using System;
using System.IO;
using csv;
using zenvodor.app.unit;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ly
{
    /// <summary>
    /// Resource for the aura table, built on the DBTextResource hooks: ParseData for text,
    /// ParseBinaryMemoryStream and SaveToBinaryFile for the binary form, and DoUnload to drop the
    /// entries.
    /// </summary>
    public class DBAuraSev : DBTextResource
    {
        /// <summary>
        /// One aura row as plain data, with fields declared in the same order in which every reader
        /// and writer in this file serializes them.
        /// </summary>
        [Serializable]
        public class DBAuraInfo
        {
            public uint aura_idx;
            public ushort aura_type;
            /// <summary>
            /// Selects which handlers BindDelegateToDBAuraInfo attaches; it is serialized as an
            /// int32.
            /// </summary>
            public EffectType effect_type;
            /// <summary>
            /// Serialized as an int32 and copied into every value-change handler closure that
            /// BindDelegateToDBAuraInfo creates for the record.
            /// </summary>
            public AuraModType effect_value_type;
            public ushort replace_level;
            public byte trigger_type;
            /// <summary>
            /// Bit set tested by HasFlag against Aura.AuraFlags values.
            /// </summary>
            public ushort aura_flags;
            /// <summary>
            /// In seconds when filled by ParseData, which scales the table's millisecond values by
            /// 0.001.
            /// </summary>
            public float delay_begin_time;
            /// <summary>
            /// ParseData turns a zero period into positive infinity, so a value of 0 is not seen
            /// here after a text load.
            /// </summary>
            public float period_time;
            /// <summary>
            /// A double, but ParseData fills it from a single-precision product, so it carries only
            /// float precision.
            /// </summary>
            public double life_time;
            public uint rate_trigger;
            public string effect_file;
            public string effect_sound;
            /// <summary>
            /// Written as an int32; ParseData gets it from the enum member name in the bind_pos
            /// column.
            /// </summary>
            public DBBattleStateEffect.BindPosition bind_pos;
            public float whole_scale;
            public float vertical_scale;
            public float horizontal_scale;
            /// <summary>
            /// Its length comes from the value_count column, and in binary form it is written as an
            /// int32 length followed by that many floats.
            /// </summary>
            public float[] param_value;

            /// <summary>
            /// Reads one record in the order WriteIntoBinaryWriter writes it, with no key in front,
            /// unlike the records in the map file. The reader is passed by ref but is only read
            /// from and never replaced.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)] public void ReadFromBinaryReader(ref BinaryReader binReader)
            {
                aura_idx = binReader.ReadUInt32();
                aura_type = binReader.ReadUInt16();
                effect_type = (EffectType) binReader.ReadInt32();
                effect_value_type = (AuraModType) binReader.ReadInt32();
                replace_level = binReader.ReadUInt16();
                trigger_type = binReader.ReadByte();
                aura_flags = binReader.ReadUInt16();
                delay_begin_time = binReader.ReadSingle();
                period_time = binReader.ReadSingle();
                life_time = binReader.ReadDouble();
                rate_trigger = binReader.ReadUInt32();
                // BinaryReader.ReadString reads a length-prefixed string decoded with the reader's
                // encoding, matching what BinaryWriter.Write(string) produces.
                effect_file = binReader.ReadString();
                effect_sound = binReader.ReadString();
                bind_pos = (DBBattleStateEffect.BindPosition) binReader.ReadInt32();
                whole_scale = binReader.ReadSingle();
                vertical_scale = binReader.ReadSingle();
                horizontal_scale = binReader.ReadSingle();
                // A length of zero or less leaves param_value as it was. The array is only
                // allocated when it is null, so an existing array is reused and filled from index
                // 0.
                int __param_value_length = binReader.ReadInt32();
                if (__param_value_length > 0)
                {
                    if (param_value == null) { param_value = new float[__param_value_length]; }

                    for (int __param_value_index = 0; __param_value_index < __param_value_length; ++__param_value_index)
                    {
                        param_value[__param_value_index] = binReader.ReadSingle();
                    }
                }

            }

            /// <summary>
            /// Writes one record in the order ReadFromBinaryReader expects, substituting values so
            /// that null fields never reach the writer.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)] public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
            {
                binWriter.Write(aura_idx);
                binWriter.Write(aura_type);
                binWriter.Write((int) effect_type);
                binWriter.Write((int) effect_value_type);
                binWriter.Write(replace_level);
                binWriter.Write(trigger_type);
                binWriter.Write(aura_flags);
                binWriter.Write(delay_begin_time);
                binWriter.Write(period_time);
                binWriter.Write(life_time);
                binWriter.Write(rate_trigger);
                // BinaryWriter.Write(string) throws on null, so null strings are written as empty
                // strings and come back as "" on reading.
                binWriter.Write((effect_file == null) ? string.Empty : effect_file);
                binWriter.Write((effect_sound == null) ? string.Empty : effect_sound);
                binWriter.Write((int) bind_pos);
                binWriter.Write(whole_scale);
                binWriter.Write(vertical_scale);
                binWriter.Write(horizontal_scale);
                // A null array is written as length 0 with no floats, which makes
                // ReadFromBinaryReader leave its own array untouched. For example, [1.5, 2] writes
                // 2, then 1.5, then 2.0.
                int param_value_length = param_value == null ? 0 : param_value.Length;
                binWriter.Write(param_value_length);
                if (param_value_length > 0)
                {
                    foreach (float __tmp_param_value in param_value)
                    {
                        float __param_value = __tmp_param_value;
                        binWriter.Write(__param_value);
                    }
                }

            }

            /// <summary>
            /// Masks aura_flags with the flag value and reports any overlap. For example,
            /// aura_flags 0x0005 gives true for flag 0x0004 and false for 0x0002. A multi-bit flag
            /// counts as present if any one of its bits is set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)] public bool HasFlag(Aura.AuraFlags kTargetFlag)
            {
                return ((aura_flags & (ushort) kTargetFlag) != 0);
            }

            /// <summary>
            /// Starts effect_sound as an empty string; effect_file and param_value keep their
            /// default null until they are loaded.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)] public DBAuraInfo()
            {
                effect_sound = string.Empty;
            }
        }

        /*
         * Begin extended functions for DBT***
         */
        [MethodImpl(MethodImplOptions.NoInlining)] public override void SaveToBinaryFile()
        {
            // FileMode.Create truncates an existing file, so each save replaces the whole previous
            // contents of mDBBinaryFileName.
            FileStream fs = new FileStream(this.mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter binWriter = new BinaryWriter(fs, System.Text.Encoding.UTF8);

            // The record count goes first so that ParseBinaryMemoryStream knows how many
            // key-and-record groups follow.
            int count = mkAuraInfoMap.Count;
            binWriter.Write(count);

            foreach (KeyValuePair<uint, DBAuraInfo> kAuraInfo in mkAuraInfoMap)
            {
                uint idx = kAuraInfo.Key;
                DBAuraInfo kInfo = kAuraInfo.Value;
                // The dictionary key is written before the fields. ParseBinaryMemoryStream uses it
                // as the key again, and after a text load it equals aura_idx.
                binWriter.Write(idx);
                binWriter.Write(kInfo.aura_idx);
                binWriter.Write(kInfo.aura_type);
                binWriter.Write((int)kInfo.effect_type);
                binWriter.Write((int)kInfo.effect_value_type);
                binWriter.Write(kInfo.replace_level);
                binWriter.Write(kInfo.trigger_type);
                binWriter.Write(kInfo.aura_flags);
                binWriter.Write(kInfo.delay_begin_time);
                binWriter.Write(kInfo.period_time);
                binWriter.Write(kInfo.life_time);
                binWriter.Write(kInfo.rate_trigger);
                // Unlike WriteIntoBinaryWriter, this writes the strings with no null substitution,
                // so every stored record must have non-null effect_file and effect_sound here.
                binWriter.Write(kInfo.effect_file);
                binWriter.Write(kInfo.effect_sound);
                binWriter.Write((int)kInfo.bind_pos);
                binWriter.Write(kInfo.whole_scale);
                binWriter.Write(kInfo.vertical_scale);
                binWriter.Write(kInfo.horizontal_scale);
                // Reads Length directly, so every stored record must have a param_value array; an
                // empty array writes a 0 length.
                int param_value_length = kInfo.param_value.Length;
                binWriter.Write(param_value_length);

                for (int param_value_index = 0; param_value_index < param_value_length; ++param_value_index)
                {
                    binWriter.Write(kInfo.param_value[param_value_index]);
                }
            }

            // Closing the BinaryWriter flushes it and closes the FileStream beneath it, which
            // makes the later fs.Close a repeat close.
            binWriter.Close();
            fs.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override void ParseBinaryFile(string binaryFileName)
        {
        }

        /// <summary>
        /// Rebuilds the map from a blob in SaveToBinaryFile's layout. For each record it reads the
        /// key and fields, binds handlers, and adds the entry, then closes the stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // The map is created on the first load and cleared on later loads, so entries from an
            // earlier load do not survive a reload.
            if (mkAuraInfoMap == null)
            {
                mkAuraInfoMap = new Dictionary<uint, DBAuraInfo>();
            }
            else
            {
                mkAuraInfoMap.Clear();
            }

            // UTF-8 matches the encoding SaveToBinaryFile uses, so the length-prefixed strings
            // decode to what was written.
            BinaryReader binReader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            // The count comes from the header; a count of 0 leaves the map empty.
            int count = binReader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                // The key precedes the record fields, matching SaveToBinaryFile.
                uint idx = binReader.ReadUInt32();
                Aura.AuraInfo kInfo = new Aura.AuraInfo();
                kInfo.aura_idx = binReader.ReadUInt32();
                kInfo.aura_type = binReader.ReadUInt16();
                kInfo.effect_type = (EffectType)binReader.ReadInt32();
                kInfo.effect_value_type = (AuraModType)binReader.ReadInt32();
                kInfo.replace_level = binReader.ReadUInt16();
                kInfo.trigger_type = binReader.ReadByte();
                kInfo.aura_flags = binReader.ReadUInt16();
                kInfo.delay_begin_time = binReader.ReadSingle();
                kInfo.period_time = binReader.ReadSingle();
                kInfo.life_time = binReader.ReadDouble();
                kInfo.rate_trigger = binReader.ReadUInt32();
                kInfo.effect_file = binReader.ReadString();
                kInfo.effect_sound = binReader.ReadString();
                kInfo.bind_pos = (DBBattleStateEffect.BindPosition)binReader.ReadInt32();
                kInfo.whole_scale = binReader.ReadSingle();
                kInfo.vertical_scale = binReader.ReadSingle();
                kInfo.horizontal_scale = binReader.ReadSingle();
                int param_value_length = binReader.ReadInt32();

                // A length of zero or less leaves param_value as the new object had it.
                if (param_value_length > 0)
                {
                    if (kInfo.param_value == null) { kInfo.param_value = new float[param_value_length]; }

                    for (int param_value_index = 0; param_value_index < param_value_length; ++param_value_index)
                    {
                        kInfo.param_value[param_value_index] = binReader.ReadSingle();
                    }
                }

                // Handlers are attached before the record is stored, so the map entry already
                // carries its add, finish, period and check callbacks.
                BindDelegateToDBAuraInfo(ref kInfo);
                // Dictionary.Add throws ArgumentException on a repeated key. The load then stops
                // with the earlier records kept in the map and the stream left open.
                mkAuraInfoMap.Add(idx, (DBAuraInfo)kInfo);
            }

            // The stream is closed here, so the caller cannot read or reuse it after this call.
            memStream.Close();
        }
        /// <summary>
        /// Sets the add, finish and period handlers on the record from its effect_type, plus a
        /// check handler for some state effects. Stat effects share
        /// AuraEffect.UnitModValueChangeBegin and UnitModValueChangeEnd, differing only in the
        /// AuraMods value passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static void BindDelegateToDBAuraInfo(ref Aura.AuraInfo kInfo)
        {
            // Every one of these locals is null on entry, and only one switch case runs per call,
            // so each `??` below always builds a fresh lambda. The locals serve only as names; for
            // example, hp_begin appears in two cases but is assigned at most once.
            Aura.AuraInfo.FunctionHandle add_begin = null;
            Aura.AuraInfo.FunctionHandle add_end = null;
            Aura.AuraInfo.FunctionHandle strength_begin = null;
            Aura.AuraInfo.FunctionHandle strength_end = null;
            Aura.AuraInfo.FunctionHandle stunt_begin = null;
            Aura.AuraInfo.FunctionHandle stunt_end = null;
            Aura.AuraInfo.FunctionHandle critical_begin = null;
            Aura.AuraInfo.FunctionHandle critical_end = null;
            Aura.AuraInfo.FunctionHandle tenacity_begin = null;
            Aura.AuraInfo.FunctionHandle tenacity_end = null;
            Aura.AuraInfo.FunctionHandle block_begin = null;
            Aura.AuraInfo.FunctionHandle block_end = null;
            Aura.AuraInfo.FunctionHandle broken_begin = null;
            Aura.AuraInfo.FunctionHandle broken_end = null;
            Aura.AuraInfo.FunctionHandle dodge_begin = null;
            Aura.AuraInfo.FunctionHandle dodge_end = null;
            Aura.AuraInfo.FunctionHandle hit_begin = null;
            Aura.AuraInfo.FunctionHandle hit_end = null;
            Aura.AuraInfo.FunctionHandle phy_att_begin = null;
            Aura.AuraInfo.FunctionHandle phy_att_end = null;
            Aura.AuraInfo.FunctionHandle phy_def_begin = null;
            Aura.AuraInfo.FunctionHandle phy_def_end = null;
            Aura.AuraInfo.FunctionHandle mag_att_begin = null;
            Aura.AuraInfo.FunctionHandle mag_att_end = null;
            Aura.AuraInfo.FunctionHandle mag_def_begin = null;
            Aura.AuraInfo.FunctionHandle mag_def_end = null;
            Aura.AuraInfo.FunctionHandle stunt_att_begin = null;
            Aura.AuraInfo.FunctionHandle stunt_att_end = null;
            Aura.AuraInfo.FunctionHandle stunt_def_begin = null;
            Aura.AuraInfo.FunctionHandle stunt_def_end = null;
            Aura.AuraInfo.FunctionHandle hp_begin = null;
            Aura.AuraInfo.FunctionHandle hp_end = null;
            Aura.AuraInfo.FunctionHandle hp_peroid = null;
            Aura.AuraInfo.FunctionHandle mp_begin = null;
            Aura.AuraInfo.FunctionHandle mp_peroid = null;
            Aura.AuraInfo.FunctionHandle skill_ex_att_begin = null;
            Aura.AuraInfo.FunctionHandle skill_ex_att_end = null;
            Aura.AuraInfo.FunctionHandle state_beg_begin = null;
            Aura.AuraInfo.FunctionHandle state_beg_end = null;
            Aura.AuraInfo.FunctionHandle freeze_beg_begin = null;
            Aura.AuraInfo.FunctionHandle freeze_beg_end = null;
            Aura.AuraInfo.FunctionHandle silent_beg_begin = null;
            Aura.AuraInfo.FunctionHandle silent_beg_end = null;
            Aura.AuraInfo.FunctionHandle super_body_one_beg_begin = null;
            Aura.AuraInfo.FunctionHandle super_body_one_beg_end = null;
            Aura.AuraInfo.FunctionHandle super_body_two_beg_begin = null;
            Aura.AuraInfo.FunctionHandle super_body_two_beg_end = null;
            Aura.AuraInfo.FunctionHandle soul_beg_begin = null;
            Aura.AuraInfo.FunctionHandle soul_beg_end = null;
            Aura.AuraInfo.FunctionHandle invincible_beg_begin = null;
            Aura.AuraInfo.FunctionHandle invincible_beg_end = null;
            Aura.AuraInfo.FunctionHandle invisible_beg_begin = null;
            Aura.AuraInfo.FunctionHandle invisible_beg_end = null;
            Aura.AuraInfo.FunctionHandle fexcept_beg_begin = null;
            Aura.AuraInfo.FunctionHandle fexcept_beg_end = null;
            Aura.AuraInfo.FunctionHandle defence_state_begin = null;
            Aura.AuraInfo.FunctionHandle defence_state_end = null;
            Aura.AuraInfo.FunctionHandle drate_begin = null;
            Aura.AuraInfo.FunctionHandle drate_end = null;
            Aura.AuraInfo.FunctionHandle blood_begin = null;
            Aura.AuraInfo.FunctionHandle blood_end = null;
            // Copied into a local so that each lambda captures this call's value. Every record
            // therefore keeps its own mod type even though the lambdas are built in a shared
            // method.
            AuraModType __aura_mod_type = kInfo.effect_value_type;
            // Effect types outside the state range keep BATTLE_STATUS_TYPE_END, and that is the
            // value a state-style lambda captures for them.
            BattleStatusType __status_type = BattleStatusType.BATTLE_STATUS_TYPE_END;

            // Covers twelve effect types, from STATE_BEGIN through STATE_BEGIN+11 inclusive. For
            // example, STATE_BEGIN+2 maps to the status bit 1 << 2 = 4.
            if ((kInfo.effect_type >= EffectType.EFFECT_TYPE_STATE_BEGIN && kInfo.effect_type <= EffectType.EFFECT_TYPE_STATE_BEGIN + 11))
            {
                __status_type = GetBattleStatusType(kInfo.effect_type);
            }

            switch (kInfo.effect_type)
            {
                // Stat-change cases apply the named AuraMods value on add and pass the same mod on
                // finish. Here, and in the INTELLIGENCE, STUNT and PHYSICS_ATTAC cases, only the
                // add and finish handlers are assigned, while mkPeriodHandle and mkCheckHandle
                // keep whatever the record already held.
                case EffectType.EFFECT_TYPE_STRENGTH_CHANGE:
                    {
                        kInfo.mkAddHandle = strength_begin ?? (strength_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_STRENGTH, __aura_mod_type));
                        kInfo.mkFinishedHandle = strength_end ?? (strength_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_STRENGTH, __aura_mod_type));
                    }
                    break;
                case EffectType.EFFECT_TYPE_INTELLIGENCE_CHANGE:
                    {
                        kInfo.mkAddHandle = add_begin ?? (add_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_INTELLIGENCE, __aura_mod_type));
                        kInfo.mkFinishedHandle = add_end ?? (add_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_INTELLIGENCE, __aura_mod_type));
                    }
                    break;
                case EffectType.EFFECT_TYPE_STUNT_CHANGE:
                    {
                        kInfo.mkAddHandle = stunt_begin ?? (stunt_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_STUNT, __aura_mod_type));
                        kInfo.mkFinishedHandle = stunt_end ?? (stunt_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_STUNT, __aura_mod_type));
                    }
                    break;
                case EffectType.EFFECT_TYPE_CRITICAL_CHANGE:
                    {
                        kInfo.mkAddHandle = critical_begin ?? (critical_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_CRITICAL, __aura_mod_type));
                        kInfo.mkFinishedHandle = critical_end ?? (critical_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_CRITICAL, __aura_mod_type));
                        // The period slot is cleared, so this stat change is wired to begin and
                        // finish only.
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_TENACITY_CHANGE:
                    {
                        kInfo.mkAddHandle = tenacity_begin ?? (tenacity_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_TENACITY, __aura_mod_type));
                        kInfo.mkFinishedHandle = tenacity_end ?? (tenacity_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_TENACITY, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_BLOCK_CHANGE:
                    {
                        kInfo.mkAddHandle = block_begin ?? (block_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_BLOCK, __aura_mod_type));
                        kInfo.mkFinishedHandle = block_end ?? (block_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_BLOCK, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_BROKENARMOUR_CHANGE:
                    {
                        kInfo.mkAddHandle = broken_begin ?? (broken_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_BROKENARMOUR, __aura_mod_type));
                        kInfo.mkFinishedHandle = broken_end ?? (broken_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_BROKENARMOUR, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_DODGE_CHANGE:
                    {
                        kInfo.mkAddHandle = dodge_begin ?? (dodge_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_DODGE, __aura_mod_type));
                        kInfo.mkFinishedHandle = dodge_end ?? (dodge_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_DODGE, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_HIT_CHANGE:
                    {
                        kInfo.mkAddHandle = hit_begin ?? (hit_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_HIT, __aura_mod_type));
                        kInfo.mkFinishedHandle = hit_end ?? (hit_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_HIT, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_PHYSICS_ATTAC_CHANGE:
                    {
                        kInfo.mkAddHandle = phy_att_begin ?? (phy_att_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_PHYSICS_ATTACK, __aura_mod_type));
                        kInfo.mkFinishedHandle = phy_att_end ?? (phy_att_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_PHYSICS_ATTACK, __aura_mod_type));
                    }
                    break;
                case EffectType.EFFECT_TYPE_PHYSICS_DEFENC_CHANGE:
                    {
                        kInfo.mkAddHandle = phy_def_begin ?? (phy_def_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_PHYSICS_DEFENCE, __aura_mod_type));
                        kInfo.mkFinishedHandle = phy_def_end ?? (phy_def_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_PHYSICS_DEFENCE, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_MAGIC_ATTACK_CHANGE:
                    {
                        kInfo.mkAddHandle = mag_att_begin ?? (mag_att_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_MAGIC_ATTACK, __aura_mod_type));
                        kInfo.mkFinishedHandle = mag_att_end ?? (mag_att_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_MAGIC_ATTACK, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_MAGIC_DEFENCE_CHANGE:
                    {
                        kInfo.mkAddHandle = mag_def_begin ?? (mag_def_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_MAGIC_DEFENCE, __aura_mod_type));
                        kInfo.mkFinishedHandle = mag_def_end ?? (mag_def_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_MAGIC_DEFENCE, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_STUNT_ATTACK_CHANGE:
                    {
                        kInfo.mkAddHandle = stunt_att_begin ?? (stunt_att_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_STUNT_ATTACK, __aura_mod_type));
                        kInfo.mkFinishedHandle = stunt_att_end ?? (stunt_att_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_STUNT_ATTACK, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_STUNT_DEFENCE_CHANGE:
                    {
                        kInfo.mkAddHandle = stunt_def_begin ?? (stunt_def_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_STUNT_DEFENCE, __aura_mod_type));
                        kInfo.mkFinishedHandle = stunt_def_end ?? (stunt_def_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_STUNT_DEFENCE, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                // Bind with a null period sets the add and finish handlers and clears the period
                // handler in one call.
                case EffectType.EFFECT_TYPE_HP_MAX_CHANGE:
                    {
                        Bind(kInfo
                            , hp_begin ?? (hp_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_HP_MAX, __aura_mod_type))
                            , hp_end ?? (hp_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_HP_MAX, __aura_mod_type))
                            , null
                            );
                    }
                    break;
                // HP change uses a begin handler and a periodic handler, with no finish handler.
                // Both receive the record's mod type.
                case EffectType.EFFECT_TYPE_HP_CHANGE:
                    {
                        Bind(kInfo
                            , hp_begin ?? (hp_begin = x => AuraEffect.UnitHpChangeBegin(x, __aura_mod_type))
                            , null
                            , hp_peroid ?? (hp_peroid = x => AuraEffect.UnitHpChangePeroid(x, __aura_mod_type))
                            );
                    }
                    break;
                // Same shape as HP_CHANGE: a begin handler and a periodic handler, with the finish
                // handler cleared.
                case EffectType.EFFECT_TYPE_MP_CHANGE:
                    {
                        Bind(kInfo
                            , mp_begin ?? (mp_begin = x => AuraEffect.UnitMpChangeBegin(x, __aura_mod_type))
                            , null
                            , mp_peroid ?? (mp_peroid = x => AuraEffect.UnitMpChangePeroid(x, __aura_mod_type))
                            );
                    }
                    break;
                case EffectType.EFFECT_TYPE_SKILL_STUNT_ATTACK_CHANGE:
                    {
                        Bind(kInfo
                            , skill_ex_att_begin ?? (skill_ex_att_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_SKILL_STUNT_ATTACK, __aura_mod_type))
                            , skill_ex_att_end ?? (skill_ex_att_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_SKILL_STUNT_ATTACK, __aura_mod_type))
                            , null
                            );
                    }
                    break;

                /*
                 * DBAura_State.
                 */
                case EffectType.EFFECT_TYPE_STATE_BEGIN:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectDizzyCheck
                            , state_beg_begin ?? (state_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , state_beg_end ?? (state_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null
                            );
                    }
                    break;
                case EffectType.EFFECT_TYPE_FREEZE:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectFreezeCheck
                            , freeze_beg_begin ?? (freeze_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , freeze_beg_end ?? (freeze_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                case EffectType.EFFECT_TYPE_SILENT:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectSilentCheck
                            , silent_beg_begin ?? (silent_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , silent_beg_end ?? (silent_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                // This and the following SOUL, INVINCIBLE and INVISIBLE cases pass no check
                // handler, so mkCheckHandle is left as it was. Their __status_type is whatever the
                // range test above produced for this effect_type.
                case EffectType.EFFECT_TYPE_SUPER_BODY_ONE:
                    {
                        Bind(kInfo
                            , super_body_one_beg_begin ?? (super_body_one_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , super_body_one_beg_end ?? (super_body_one_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null
                            );
                    }
                    break;
                case EffectType.EFFECT_TYPE_SUPER_BODY_TWO:
                    {
                        Bind(kInfo
                            , super_body_two_beg_begin ?? (super_body_two_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , super_body_two_beg_end ?? (super_body_two_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                case EffectType.EFFECT_TYPE_SOUL:
                    {
                        Bind(kInfo
                            , soul_beg_begin ?? (soul_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , soul_beg_end ?? (soul_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                case EffectType.EFFECT_TYPE_INVINCIBLE:
                    {
                        Bind(kInfo
                            , invincible_beg_begin ?? (invincible_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , invincible_beg_end ?? (invincible_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                case EffectType.EFFECT_TYPE_INVISIBLE:
                    {
                        Bind(kInfo
                            , invisible_beg_begin ?? (invisible_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , invisible_beg_end ?? (invisible_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                case EffectType.EFFECT_TYPE_FREEZE_EXCEPT_BOSS:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectFreezeExceptBossCheck
                            , fexcept_beg_begin ?? (fexcept_beg_begin = x => AuraEffect.AuraEffectBattleChangeBegin(x, __status_type))
                            , fexcept_beg_end ?? (fexcept_beg_end = x => AuraEffect.AuraEffectBattleChangeEnd(x, __status_type))
                            , null);
                    }
                    break;
                // Defence pose has its own check and its own begin and end handlers, but still
                // passes the captured status bit.
                case EffectType.EFFECT_TYPE_DEFENCE_POSE:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectDefencePoseCheck
                            , defence_state_begin ?? (defence_state_begin = x => AuraEffect.AuraEffectDefanceChangeBegin(x, __status_type))
                            , defence_state_end ?? (defence_state_end = x => AuraEffect.AuraEffectDefanceChangeEnd(x, __status_type))
                            , null
                            );
                    }
                    break;
                // Both poison effects bind static method groups for all three phases, so their
                // handlers capture neither the mod type nor the status bit.
                case EffectType.EFFECT_TYPE_POISONED:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectPoisonedBegin
                            , AuraEffect.AuraEffectPoisonedEnd
                            , AuraEffect.AuraEffectPoisonedPeroid);
                    }
                    break;
                case EffectType.EFFECT_TYPE_SPECIAL_POISON:
                    {
                        Bind(kInfo
                            , AuraEffect.AuraEffectSpecialPoisonBegin
                            , AuraEffect.AuraEffectSpecialPoisonEnd
                            , AuraEffect.AuraEffectSpecialPoisonPeroid);
                    }
                    break;
                // Damage derate and suck blood are stat mods bound like the other value changes,
                // with the period handler cleared.
                case EffectType.EFFECT_TYPE_DAMAGE_DARATE:
                    {
                        kInfo.mkAddHandle = drate_begin ?? (drate_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_DAMAGE_DERATE, __aura_mod_type));
                        kInfo.mkFinishedHandle = drate_end ?? (drate_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_DAMAGE_DERATE, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                case EffectType.EFFECT_TYPE_SUCK_BLOOD:
                    {
                        kInfo.mkAddHandle = blood_begin ?? (blood_begin = x => AuraEffect.UnitModValueChangeBegin(x, AuraMods.AURA_MOD_SUCK_BLOOD, __aura_mod_type));
                        kInfo.mkFinishedHandle = blood_end ?? (blood_end = x => AuraEffect.UnitModValueChangeEnd(x, AuraMods.AURA_MOD_SUCK_BLOOD, __aura_mod_type));
                        kInfo.mkPeriodHandle = null;
                    }
                    break;
                // VP_CHANGE and any unlisted effect type assign no handlers, so the record keeps
                // whatever delegates it already had.
                case EffectType.EFFECT_TYPE_VP_CHANGE:
                default:
                    break;
            }
        }
        /*
         * End extended functions for DBT***
         */

        [MethodImpl(MethodImplOptions.NoInlining)] public static DBAuraSev GetInstance()
        {
            return mkInstance;
        }

        /// <summary>
        /// Constructing an instance makes it the static instance, replacing any earlier one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public DBAuraSev(string strName, string strPath) : base(strName, strPath)
        {
            mkInstance = this;
        }

        /// <summary>
        /// Returns null for an unknown id. mkAuraInfoMap is created only by ParseData or
        /// ParseBinaryMemoryStream, so one of them must run before this is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public DBAuraInfo GetAuraInfo(uint uiID)
        {
            DBAuraInfo kInfo = null;

            if (mkAuraInfoMap.TryGetValue(uiID, out kInfo))
            {
                return kInfo;
            }

            return null;
        }

        /// <summary>
        /// Turns the effect's offset from STATE_BEGIN into a single bit. This method calls it only
        /// for offsets 0 to 11, giving values 1 through 2048; for example, STATE_BEGIN+11 gives
        /// 2048.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static BattleStatusType GetBattleStatusType(EffectType eType)
        {
            return (BattleStatusType)(1 << (eType - EffectType.EFFECT_TYPE_STATE_BEGIN));
        }

        /// <summary>
        /// Empties the map but keeps the dictionary, so later GetAuraInfo calls return null instead
        /// of failing. The static instance stays registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override void DoUnload()
        {
            mkAuraInfoMap.Clear();
        }

        /// <summary>
        /// Sets the check handler, then lets the four-argument overload set the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static void Bind(Aura.AuraInfo kInfo,
            Aura.AuraInfo.CheckHandle kCheckFunc,
            Aura.AuraInfo.FunctionHandle kAddFunc,
            Aura.AuraInfo.FunctionHandle kFinishFunc,
            Aura.AuraInfo.FunctionHandle kPeriodFunc)
        {
            kInfo.mkCheckHandle = kCheckFunc;
            Bind(kInfo, kAddFunc, kFinishFunc, kPeriodFunc);
        }

        /// <summary>
        /// Overwrites all three slots, so passing null for any of them clears that handler on the
        /// record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static void Bind(Aura.AuraInfo kInfo,
            Aura.AuraInfo.FunctionHandle kAddFunc,
            Aura.AuraInfo.FunctionHandle kFinishFunc,
            Aura.AuraInfo.FunctionHandle kPeriodFunc)
        {
            kInfo.mkAddHandle = kAddFunc;
            kInfo.mkFinishedHandle = kFinishFunc;
            kInfo.mkPeriodHandle = kPeriodFunc;
        }

        /// <summary>
        /// Builds a new map from a text table, with one record per row. Columns are looked up by
        /// name, times are converted from milliseconds to seconds, and handlers are bound for each
        /// row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected override void ParseData(string strData)
        {
            Table kTable = new Table();
            kTable.InitFromString(strData);
            // A new dictionary is created on every call, replacing any map from an earlier load.
            mkAuraInfoMap = new Dictionary<uint, DBAuraInfo>();

            for (int i = 0; i < kTable.Count; ++i)
            {
                Aura.AuraInfo kInfo = new Aura.AuraInfo();
                kInfo.aura_idx = ParseUI(kTable.Select(i, "aura_idx"));
                kInfo.aura_type = (ushort)ParseUS(kTable.Select(i, "aura_type"));
                kInfo.effect_type = (EffectType)ParseUI(kTable.Select(i, "effect_type"));
                kInfo.effect_value_type = (AuraModType)ParseI(kTable.Select(i, "effect_value_type"));
                kInfo.replace_level = ParseUS(kTable.Select(i, "replace_level"));
                kInfo.trigger_type = ParseBT(kTable.Select(i, "trigger_type"));
                kInfo.aura_flags = ParseUS(kTable.Select(i, "aura_flags"));
                // Millisecond values are scaled to seconds; for example, 250 becomes 0.25 and 1500
                // becomes 1.5.
                kInfo.delay_begin_time = ParseF(kTable.Select(i, "delay_begin_time")) * 0.001F;
                kInfo.period_time = ParseF(kTable.Select(i, "period_time")) * 0.001F;
                // An exact zero period becomes positive infinity; for example, 0 ms becomes
                // infinity and 2000 ms becomes 2.0.
                if (kInfo.period_time == 0.0F) { kInfo.period_time = Single.PositiveInfinity; }
                // The product is computed in float and then widened to the double field.
                kInfo.life_time = ParseF(kTable.Select(i, "life_time")) * 0.001F;
                kInfo.rate_trigger = ParseUI(kTable.Select(i, "rate_trigger"));
                kInfo.effect_file = kTable.Select(i, "effect_file");
                kInfo.effect_sound = kTable.Select(i, "effect_sound");
                // Enum.Parse accepts a member name or a numeric string and throws
                // ArgumentException for anything else, including an empty cell.
                kInfo.bind_pos = (DBBattleStateEffect.BindPosition)Enum.Parse(typeof(DBBattleStateEffect.BindPosition), kTable.Select(i, "bind_pos"));
                kInfo.whole_scale = ParseF_s(kTable.Select(i, "whole_scale"), 0F);
                kInfo.horizontal_scale = ParseF_s(kTable.Select(i, "horizontal_scale"), 0F);
                kInfo.vertical_scale = ParseF_s(kTable.Select(i, "vertical_scale"), 0F);
                // value_count sets the array size, and the values come from columns value_0
                // through value_{n-1}. For example, a count of 3 reads value_0, value_1 and
                // value_2.
                kInfo.param_value = new float[ParseUI(kTable.Select(i, "value_count"))];

                for (int j = 0; j < kInfo.param_value.Length; ++j)
                {
                    kInfo.param_value[j] = ParseF(kTable.Select(i, "value_" + j));
                }

                // Keyed by aura_idx, so a repeated aura_idx in the table makes Dictionary.Add
                // throw ArgumentException and stop the parse. Handlers are bound after the entry
                // is added, on the same kInfo object.
                mkAuraInfoMap.Add(kInfo.aura_idx, (DBAuraInfo)kInfo);
                BindDelegateToDBAuraInfo(ref kInfo);
            }
        }

        /// <summary>
        /// Aura records keyed by aura index, or by the stored key after a binary load. It stays
        /// null until the first ParseData or ParseBinaryMemoryStream call.
        /// </summary>
        private Dictionary<uint, DBAuraInfo> mkAuraInfoMap;

        /// <summary>
        /// Set by each constructor call and read by GetInstance.
        /// </summary>
        private static DBAuraSev mkInstance;
    }
}
