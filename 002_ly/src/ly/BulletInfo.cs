/*
 * Loads per-projectile settings into a dictionary keyed by ID, either from a CSV text table or
 * from a compact binary stream written by the same class. The CSV path scales raw integers into
 * seconds, hundredths-based distances and radians. Each BulletInfo has its own field-by-field
 * reader and writer, whose orders must match exactly, and the table-level save and binary parse
 * wrap them with a record count and a key per record. Hit behaviour is not stored: after either
 * load path BindBulletProcesser attaches an OnHitTarget delegate chosen by ProcesserType. A static
 * instance, set by the constructor, exposes the loaded table to other code.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace ly
{       
    /// <summary>
    /// Holds the bullet table in mkBulletInfoMap. ParseData or ParseBinaryMemoryStream must run
    /// before GetBulletInfo, DoUnload or SaveToBinaryFile, because all three use the map without
    /// checking for null.
    /// </summary>
    public class DBBulletSev : DBTextResource
    {
        /// <summary>
        /// One projectile record. Only the data fields travel through the binary format; the three
        /// delegates and BulletArgs are never written, so a record freshly read from a stream has
        /// them null.
        /// </summary>
        public class BulletInfo
        {
            /// <summary>
            /// ID
            /// </summary>
            public uint muiID = 0;

            /// <summary>
            /// 释放子弹ID列表
            /// </summary>
            public List<uint> SubBulletList = null;

            /// <summary>
            /// 攻击出手点
            /// </summary>
            public float CastPoint = 0.0f;

            /// <summary>
            /// 攻击特效
            /// </summary>
            public string AttackEffect = string.Empty;

            /// <summary>
            /// 攻击音效
            /// </summary>
            public string AttackSound = string.Empty;
            
            /// <summary>
            /// 攻击音效是否需要循环播放
            /// </summary>
            public bool IsAttackSoundLoop = false;

            /// <summary>
            /// 受击特效
            /// </summary>
            public AnimationEffect.InitData BeattackEffectData = null;

            /// <summary>
            /// 受击格挡特效
            /// </summary>
            public AnimationEffect.InitData BeattackEffectDataInDefance = null;

            /// <summary>
            /// 是否受击Y方向抖动
            /// </summary>
            public bool BeattackShackY = false;

            /// <summary>
            /// 子弹销毁特效
            /// </summary>
            public AnimationEffect.InitData BulletDestroyEffect = null;

            /// <summary>
            /// 子弹类型
            /// </summary>
            public Skill.AttackInstanceType BulletType;

            /// <summary>
            /// 被攻击者的受击类型
            /// </summary>
            public Skill.Damage.EBeattackState BeattackState;

            /// <summary>
            /// Knockback speed. ParseData reads it in hundredths, so 250 in the table becomes 2.5;
            /// BeatSpeedFloating, DefenceBackSpeed and the StartDis offsets use the same scale.
            /// </summary>
            public float BeatSpeedX = 0.0f;

            public float BeatSpeedFloating = 0.0f;

            /// <summary>
            /// Angle in radians, converted from table degrees, so 45 becomes about 0.785.
            /// </summary>
            public float BeatRadian = 0.0f;

            /// <summary>
            /// This duration and DefenceBackTime, PauseLength, FlyTime, LifeTime, RefreshTime and
            /// ActiveDelayTime are read as milliseconds and stored in seconds: 1500 becomes 1.5.
            /// </summary>
            public float BeatTime = 0.0f;

            public float DefenceBackSpeed = 0.0f;

            public float DefenceBackTime = 0.0f;

            public float PauseLength = 0.0f;

            public bool IsPauseAttacker = false;

            /// <summary>
            /// Held as a byte, so the table parse and the binary format each carry exactly one byte
            /// for it.
            /// </summary>
            public byte DamageCount = 0;

            /// <summary>
            /// Taken unscaled from the check_count column.
            /// </summary>
            public uint MaxCollide = 0;

            public float StartDis = 0.0f;

            public float StartDisY = 0.0f;

            public float StartDisZ = 0.0f;

            /// <summary>
            /// FlyDirX, FlyDirY and FlyDirZ together form a unit vector that ParseData builds by
            /// rotating the +X axis; they are written as three separate floats.
            /// </summary>
            public float FlyDirX = 0.0f;

            public float FlyDirY = 0.0f;

            public float FlyDirZ = 0.0f;

            /// <summary>
            /// Collision sphere radius, read in hundredths, so 50 becomes 0.5.
            /// </summary>
            public float BallRadius = 0.0f;

            public float FlySpeed = 0.0f;

            /// <summary>
            /// Read as a signed value in hundredths, like FlySpeed, so a negative table value gives
            /// a negative gravitation.
            /// </summary>
            public float Gravitation = 0.0f;

            public float FlyTime = 0.0f;

            public float LifeTime = 0.0f;

            /// <summary>
            /// 子弹移动类型
            /// </summary>
            public Skill.AttackInstance.InstanceMoveType MoveType;

            /// <summary>
            /// 刷新时间
            /// </summary>
            public float RefreshTime = 0.0f;

            /// <summary>
            /// 命中刷新掩码
            /// </summary>
            public uint ChangeStateMask = 0;

            /// <summary>
            /// 是否允许人物状态打断
            /// </summary>
            public bool IsInterruptEnable = false;

            /// <summary>
            /// 延迟销毁时间
            /// </summary>
            public float ActiveDelayTime = 0.0f;

            /// <summary>
            /// 是否自动销毁子弹
            /// </summary>
            public bool IsGroundedCheck = false;

            /// <summary>
            /// Read in hundredths: 50 in the table becomes 0.5.
            /// </summary>
            public float DisToGround = 0.0f;

            /// <summary>
            /// 是否只有触发器才会触发子弹
            /// </summary>
            public bool IsTrigger = false;

            /// <summary>
            /// 攻击是否击倒
            /// </summary>
            public bool IsAttackFallDown = false;

            /// <summary>
            /// 子弹攻击的伤害/Aura的处理方式
            /// </summary>
            public BulletHitProcesserType ProcesserType;

            /// <summary>
            /// 处理参数（受击、捕捉）
            /// </summary>
            public System.Object BulletArgs = null;

            #region 处理委托

            /// <summary>
            /// 命中目标前的委托
            /// </summary>
            public delegate void delOnPreHit(AttackInstanceComponent kInstComp);
            /// <summary>
            /// Neither ParseData nor the binary reader assigns this, and it is not serialized, so
            /// it stays null unless something else sets it.
            /// </summary>
            public delOnPreHit OnPreHit = null;

            /// <summary>
            /// 命中目标行为
            /// </summary>
            /// <param name="kTarget"></param>
            /// <param name="kInstComp"></param>
            /// <returns>true - 碰撞立刻停止； false - 碰撞持续处理</returns>
            public delegate bool delOnHitTarget(Collider kTarget, AttackInstanceComponent kInstComp);
            /// <summary>
            /// Assigned by BindBulletProcesser only for BHPT_Normal; for other processer types it
            /// stays null. It is not serialized, so it has to be rebound after every binary read.
            /// </summary>
            public delOnHitTarget OnHitTarget = null;

            /// <summary>
            /// 命中目标行为
            /// </summary>
            /// <param name="kInstComp"></param>
            public delegate void delOnPostHit(AttackInstanceComponent kInstComp);
            /// <summary>
            /// Like OnPreHit, it is neither assigned by the loaders nor serialized.
            /// </summary>
            public delOnPostHit OnPostHit = null;

            #endregion

            #region 二进制存储

            /// <summary>
            /// Reads fields in exactly the order WriteIntoBinaryWriter writes them; changing one
            /// method without the other shifts every later field and record. Existing lists and
            /// effect objects are reused when present. Delegates are untouched, so callers run
            /// BindBulletProcesser afterwards.
            /// </summary>
            public void ReadFromBinaryReader(ref BinaryReader binReader)
            {
                muiID = binReader.ReadUInt32();
                // Sub-bullet IDs are stored as a count followed by that many uints. With a count
                // of 0 nothing more is read and SubBulletList is left as it was.
                int nSubInstCount = binReader.ReadInt32();
                if (nSubInstCount > 0)
                {
                    if (null == SubBulletList)
                    {
                        SubBulletList = new List<uint>();
                    }
                    SubBulletList.Clear();
                    for (int i = 0; i < nSubInstCount; ++i)
                    {
                        SubBulletList.Add(binReader.ReadUInt32());
                    }
                }   
                
                CastPoint = binReader.ReadSingle();
                AttackEffect = binReader.ReadString();
                AttackSound = binReader.ReadString();
                IsAttackSoundLoop = binReader.ReadBoolean();

                // Each optional effect is preceded by a presence flag. When it is false no
                // InitData bytes follow and the field keeps its current value, which is null on a
                // fresh object.
                bool bValid = binReader.ReadBoolean();
                if (bValid)
                {
                    if (null == BeattackEffectData)
                    {
                        BeattackEffectData = new AnimationEffect.InitData();
                    }
                    BeattackEffectData.ReadFromBinaryReader(ref binReader);
                }

                bValid = binReader.ReadBoolean();
                if (bValid)
                {
                    if (null == BeattackEffectDataInDefance)
                    {
                        BeattackEffectDataInDefance = new AnimationEffect.InitData();
                    }
                    BeattackEffectDataInDefance.ReadFromBinaryReader(ref binReader);
                }

                BeattackShackY = binReader.ReadBoolean();

                bValid = binReader.ReadBoolean();
                if (bValid)
                {
                    if (null == BulletDestroyEffect)
                    {
                        BulletDestroyEffect = new AnimationEffect.InitData();
                    }
                    BulletDestroyEffect.ReadFromBinaryReader(ref binReader);
                }

                // Enums travel as their int values, so renumbering an enum changes the meaning of
                // data already saved.
                BulletType            = (Skill.AttackInstanceType)binReader.ReadInt32();
                BeattackState         = (Skill.Damage.EBeattackState)binReader.ReadInt32();
                BeatSpeedX            = binReader.ReadSingle();
                BeatSpeedFloating     = binReader.ReadSingle();
                BeatRadian            = binReader.ReadSingle();
                BeatTime              = binReader.ReadSingle();
                DefenceBackSpeed      = binReader.ReadSingle();
                DefenceBackTime       = binReader.ReadSingle();
                PauseLength           = binReader.ReadSingle();
                IsPauseAttacker       = binReader.ReadBoolean();
                DamageCount           = binReader.ReadByte();
                MaxCollide            = binReader.ReadUInt32();
                StartDis              = binReader.ReadSingle();
                StartDisY             = binReader.ReadSingle();
                StartDisZ             = binReader.ReadSingle();
                FlyDirX               = binReader.ReadSingle();
                FlyDirY               = binReader.ReadSingle();
                FlyDirZ               = binReader.ReadSingle();
                BallRadius            = binReader.ReadSingle();
                FlySpeed              = binReader.ReadSingle();
                Gravitation           = binReader.ReadSingle();
                FlyTime               = binReader.ReadSingle();
                LifeTime              = binReader.ReadSingle();
                MoveType              = (Skill.AttackInstance.InstanceMoveType)binReader.ReadInt32();
                RefreshTime           = binReader.ReadSingle();
                ChangeStateMask       = binReader.ReadUInt32();
                IsInterruptEnable     = binReader.ReadBoolean();
                ActiveDelayTime       = binReader.ReadSingle();
                IsGroundedCheck       = binReader.ReadBoolean();
                DisToGround           = binReader.ReadSingle();
                IsTrigger             = binReader.ReadBoolean();
                IsAttackFallDown      = binReader.ReadBoolean();
                ProcesserType         = (BulletHitProcesserType)binReader.ReadInt32();
            }

            /// <summary>
            /// Writes the layout ReadFromBinaryReader expects. A null SubBulletList is written as
            /// count 0 and comes back null on a fresh object. Null strings are written as empty
            /// strings and come back empty.
            /// </summary>
            public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
            {
                binWriter.Write(muiID);

                int nSubInstCount = null != SubBulletList ? SubBulletList.Count : 0;
                binWriter.Write(nSubInstCount);
                if (nSubInstCount>0)
                {
                    foreach(uint uiInstID in SubBulletList)
                    {
                        binWriter.Write(uiInstID);
                    }
                }

                binWriter.Write(CastPoint);
                binWriter.Write(AttackEffect == null ? string.Empty : AttackEffect);
                binWriter.Write(AttackSound == null ? string.Empty : AttackSound);
                binWriter.Write(IsAttackSoundLoop);

			    // The flag tells the reader whether InitData bytes follow; a null effect writes
			    // only this false flag.
			    bool bValid = (null != BeattackEffectData);
			    binWriter.Write(bValid);
			    if (bValid)
			    {
			    	BeattackEffectData.WriteIntoBinaryWriter(ref binWriter);
			    }
                bValid = (null != BeattackEffectDataInDefance);
                binWriter.Write(bValid);
                if (bValid)
                {
                    BeattackEffectDataInDefance.WriteIntoBinaryWriter(ref binWriter);
                }

                binWriter.Write(BeattackShackY);

			    bValid = (null != BulletDestroyEffect);
			    binWriter.Write(bValid);
			    if (bValid)
			    {
			    	BulletDestroyEffect.WriteIntoBinaryWriter(ref binWriter);
			    }

                binWriter.Write((int)BulletType);
                binWriter.Write((int)BeattackState);
                binWriter.Write(BeatSpeedX);
                binWriter.Write(BeatSpeedFloating);
                binWriter.Write(BeatRadian);
                binWriter.Write(BeatTime);
                binWriter.Write(DefenceBackSpeed);
                binWriter.Write(DefenceBackTime);
                binWriter.Write(PauseLength);
                binWriter.Write(IsPauseAttacker);
                // DamageCount is a byte, so exactly one byte is written here, matching ReadByte.
                binWriter.Write(DamageCount);
                binWriter.Write(MaxCollide);
                binWriter.Write(StartDis);
                binWriter.Write(StartDisY);
                binWriter.Write(StartDisZ);
                binWriter.Write(FlyDirX);
                binWriter.Write(FlyDirY);
                binWriter.Write(FlyDirZ);
                binWriter.Write(BallRadius);
                binWriter.Write(FlySpeed);
                binWriter.Write(Gravitation);
                binWriter.Write(FlyTime);
                binWriter.Write(LifeTime);
                binWriter.Write((int)MoveType);
                binWriter.Write(RefreshTime);
                binWriter.Write(ChangeStateMask);
                binWriter.Write(IsInterruptEnable);
                binWriter.Write(ActiveDelayTime);
                binWriter.Write(IsGroundedCheck);
                binWriter.Write(DisToGround);
                binWriter.Write(IsTrigger);
                binWriter.Write(IsAttackFallDown);
                binWriter.Write((int)ProcesserType);
            }

            #endregion
        }

        /// <summary>
        /// Selects the hit handler that BindBulletProcesser attaches; only BHPT_Normal has a
        /// handler in the switch.
        /// </summary>
        public enum BulletHitProcesserType
        {
            BHPT_NONE   = 0,
            BHPT_Normal = 1,
            BHPT_Capture = 2,

        };

        /// <summary>
        /// 绑定必要的Processer
        /// </summary>
        public static void BindBulletProcesser(BulletInfo kBulletInfo)
        {
            // Only the Normal case assigns OnHitTarget. BHPT_NONE, BHPT_Capture and any unlisted
            // value fall through and leave the delegate unchanged.
            BulletHitProcesserType eProcesserType = kBulletInfo.ProcesserType;
            switch (eProcesserType)
            {
                case BulletHitProcesserType.BHPT_Normal:
                    // The lambda captures kBulletInfo, so each bound delegate passes its own
                    // record to SPNormalAttack and returns that call's stop-or-continue result.
                    kBulletInfo.OnHitTarget = (Collider kTarget, AttackInstanceComponent kInstComp) =>
                    {
                        return SkillProcesser.SPNormalAttack(kTarget, kInstComp, kBulletInfo);
                    };
                    break;
            }
        }

        /// <summary>
        /// Keyed by bullet ID; null until a parse method runs.
        /// </summary>
        Dictionary<uint, BulletInfo> mkBulletInfoMap = null;

        /// <summary>
        /// Set by every constructor call, so GetInstance returns the most recently constructed
        /// table, or null before any is built.
        /// </summary>
        static DBBulletSev SInstance = null;

        public DBBulletSev(string strName, string strPath) : base(strName, strPath)
        {
            SInstance = this;
        }

        public static DBBulletSev GetInstance()
        {
            return SInstance;
        }

        #region 二进制存储

        /// <summary>
        /// Writes the record count, then for each entry its key followed by the full BulletInfo, so
        /// each record carries its ID twice: as key and as muiID. Dictionary enumeration decides
        /// record order, and FileMode.Create replaces any existing file.
        /// </summary>
        public override void SaveToBinaryFile()
        {
            FileStream kFileStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            BinaryWriter kBinaryWriter = new BinaryWriter(kFileStream, System.Text.UTF8Encoding.UTF8);

            //按照数字、二进制顺序写入
            int nInfoCount = this.mkBulletInfoMap.Count;
            kBinaryWriter.Write(nInfoCount);

            foreach (KeyValuePair<uint, BulletInfo> kPair in this.mkBulletInfoMap)
            {
                uint uiKey = kPair.Key;
                BulletInfo kValue = kPair.Value;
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
        /// Reads the layout SaveToBinaryFile writes. An existing map is kept and added to, so a key
        /// already present makes Dictionary.Add throw ArgumentException. Each record has its
        /// delegates rebound before it is stored.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
           if (null == mkBulletInfoMap)
			    mkBulletInfoMap = new Dictionary<uint, BulletInfo>();
   
			BinaryReader kBinaryReader = new BinaryReader(memStream, System.Text.UTF8Encoding.UTF8);

            int nCount = kBinaryReader.ReadInt32();
            for (int i = 0; i < nCount; ++i)
			{
                uint uiID = kBinaryReader.ReadUInt32();
                BulletInfo kBulletInfo = new BulletInfo();
                kBulletInfo.ReadFromBinaryReader(ref kBinaryReader);
                DBBulletSev.BindBulletProcesser(kBulletInfo);
                this.mkBulletInfoMap.Add(uiID, kBulletInfo);
			}

			// Closes the caller's stream once all records are read, so it cannot be read again
			// afterwards.
			memStream.Close();
		}

        #endregion

        /// <summary>
        /// Builds a fresh map from a CSV table, one BulletInfo per row, converting raw integers to
        /// runtime units. Every row gets BHPT_Normal and is bound at once. A repeated type_idx
        /// makes Dictionary.Add throw, which stops the parse partway.
        /// </summary>
        protected override void ParseData(string strData)
        {
            mkBulletInfoMap = new Dictionary<uint, BulletInfo>();

            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);

            for (int i = 0; i < kTable.Count; ++i)
            {
                BulletInfo kBulletInfo = new BulletInfo();

                kBulletInfo.muiID = DBTextResource.ParseUI(kTable.Select(i, "type_idx"));
                // delay_time is in milliseconds: 300 becomes 0.3 seconds.
                kBulletInfo.CastPoint = DBTextResource.ParseUI(kTable.Select(i, "delay_time")) * 0.001f;

                string strAttackStateEffect = kTable.Select(i, "effect_file");
                kBulletInfo.AttackEffect = strAttackStateEffect;
                kBulletInfo.AttackSound = kTable.Select(i, "effect_sound_file").Trim();
                // Any nonzero parsed value turns looping on.
                kBulletInfo.IsAttackSoundLoop = (DBTextResource.ParseUI_s(kTable.Select(i, "effect_sound_loop"), 1) == 0) ? false : true;

                strAttackStateEffect = kTable.Select(i, "under_attack_effect");
                string strHitSound = kTable.Select(i, "under_attack_sound");
                kBulletInfo.BeattackShackY = (DBTextResource.ParseBT_s(kTable.Select(i, "under_attack_shakeY"), 0) == 0) ? false : true;
                // The hit effect object is created only when a prefab or a sound is named. With
                // both empty, BeattackEffectData stays null and the binary writer records it as
                // absent. Its lifetime column is also in milliseconds.
                if (strAttackStateEffect != string.Empty || strHitSound != string.Empty)
                {
                    kBulletInfo.BeattackEffectData = new AnimationEffect.InitData();
                    kBulletInfo.BeattackEffectData.Prefab = strAttackStateEffect;
                    kBulletInfo.BeattackEffectData.Audio = strHitSound;
                    kBulletInfo.BeattackEffectData.EndTime = (float)DBTextResource.ParseF_s(kTable.Select(i, "under_attack_effect_lifetime"), 0.0f) * 0.001f;
                    kBulletInfo.BeattackEffectData.InWorld = true;
                }

                strAttackStateEffect = kTable.Select(i, "under_attack_effect_defance");
                strHitSound = kTable.Select(i, "under_attack_sound_defance");
                // The same rule applies to the blocked-hit effect, which is set up with InWorld
                // and IsAutoScale both false.
                if (strAttackStateEffect != string.Empty || strHitSound != string.Empty)
                {
                    kBulletInfo.BeattackEffectDataInDefance = new AnimationEffect.InitData();
                    kBulletInfo.BeattackEffectDataInDefance.Prefab = strAttackStateEffect;
                    kBulletInfo.BeattackEffectDataInDefance.Audio = strHitSound;
                    kBulletInfo.BeattackEffectDataInDefance.EndTime = (float)DBTextResource.ParseF_s(kTable.Select(i, "under_attack_effect_defance_lifetime"), 0.0f) * 0.001f;
                    kBulletInfo.BeattackEffectDataInDefance.InWorld = false;
                    kBulletInfo.BeattackEffectDataInDefance.IsAutoScale = false;
                }

                strAttackStateEffect = kTable.Select(i, "boom_effect");
                strHitSound = kTable.Select(i, "boom_sound");
                bool bShakeCamera = (DBTextResource.ParseBT_s(kTable.Select(i, "boom_shakeY"), 0) == 0) ? false : true;
                // The destroy effect is also created when only the camera-shake flag is set, so a
                // shake with no prefab or sound still has an InitData to carry it.
                if (strAttackStateEffect != string.Empty || strHitSound != string.Empty || bShakeCamera)
                {
                    kBulletInfo.BulletDestroyEffect = new AnimationEffect.InitData();
                    kBulletInfo.BulletDestroyEffect.Prefab = strAttackStateEffect;
                    kBulletInfo.BulletDestroyEffect.Audio = strHitSound;
                    kBulletInfo.BulletDestroyEffect.EndTime = (float)DBTextResource.ParseF_s(kTable.Select(i, "boom_effect_lifetime"), 0.0f) * 0.001f;
                    kBulletInfo.BulletDestroyEffect.InWorld = true;
                    kBulletInfo.BulletDestroyEffect.ShakeCamera = bShakeCamera;
                }

                // Enum fields are cast directly from the parsed integers; a number with no
                // matching member is kept as an unnamed enum value.
                kBulletInfo.BulletType = (Skill.AttackInstanceType)DBTextResource.ParseBT_s(kTable.Select(i, "bullet_type"), 0);
                kBulletInfo.BeattackState = (Skill.Damage.EBeattackState)DBTextResource.ParseUI(kTable.Select(i, "under_attack_move_type"));
                kBulletInfo.BeatSpeedX = DBTextResource.ParseI(kTable.Select(i, "under_attack_move_speed_x")) * 0.01f;
                kBulletInfo.BeatSpeedFloating = DBTextResource.ParseI(kTable.Select(i, "under_attack_move_speed_floating")) * 0.01f;
                kBulletInfo.BeatRadian = DBTextResource.ParseF(kTable.Select(i, "under_attack_move_angle")) * Mathf.Deg2Rad;
                kBulletInfo.BeatTime = DBTextResource.ParseI(kTable.Select(i, "under_attack_move_time")) * 0.001f;
                kBulletInfo.DefenceBackSpeed = DBTextResource.ParseI_s(kTable.Select(i, "DefenceBack_move_speed"), 0) * 0.01f;
                kBulletInfo.DefenceBackTime = DBTextResource.ParseI_s(kTable.Select(i, "DefenceBack_move_time"), 0) * 0.001f;
                kBulletInfo.PauseLength = DBTextResource.ParseUI(kTable.Select(i, "pause_time")) * 0.001f;
                // Only a parsed value of exactly 1 counts as true, so 2 gives false, unlike the
                // nonzero tests used for other flags.
                kBulletInfo.IsPauseAttacker = (DBTextResource.ParseBT_s(kTable.Select(i, "pause_attacker"), 1) == 1);
                kBulletInfo.DamageCount = DBTextResource.ParseBT_s(kTable.Select(i, "damage_count"), 1);
                kBulletInfo.MaxCollide = DBTextResource.ParseUI(kTable.Select(i, "check_count"));
                kBulletInfo.StartDis = DBTextResource.ParseI(kTable.Select(i, "attack_offset")) * 0.01f;
                kBulletInfo.StartDisY = DBTextResource.ParseI(kTable.Select(i, "attack_offset_y")) * 0.01f;
                kBulletInfo.StartDisZ = DBTextResource.ParseI(kTable.Select(i, "attack_offset_z")) * 0.01f;

                // These two angles, in degrees, define the flight direction.
                float fAngleY = DBTextResource.ParseF(kTable.Select(i, "attack_rot_angle_y"));
                float fAngleZ = DBTextResource.ParseF(kTable.Select(i, "attack_rot_angle_z"));

                // Rotating +X by the Euler angles gives a unit vector. Angles of 0 and 0 give
                // (1,0,0), a Y angle of 90 gives (0,0,-1), and a Z angle of 90 gives (0,1,0).
                Vector3 kDirVec = Quaternion.Euler(0.0f, fAngleY, fAngleZ) * Vector3.right;
                kBulletInfo.FlyDirX = kDirVec.x;
                kBulletInfo.FlyDirY = kDirVec.y;
                kBulletInfo.FlyDirZ = kDirVec.z;

                kBulletInfo.BallRadius = DBTextResource.ParseUI(kTable.Select(i, "attack_radius")) * 0.01f;
                kBulletInfo.MoveType = (Skill.AttackInstance.InstanceMoveType)DBTextResource.ParseUI(kTable.Select(i, "move_type"));
                kBulletInfo.FlySpeed = DBTextResource.ParseI(kTable.Select(i, "move_speed")) * 0.01f;
                kBulletInfo.Gravitation = DBTextResource.ParseI(kTable.Select(i, "gravitation")) * 0.01f;
                kBulletInfo.FlyTime = DBTextResource.ParseI(kTable.Select(i, "move_time")) * 0.001f;
                kBulletInfo.LifeTime = DBTextResource.ParseI(kTable.Select(i, "life_time")) * 0.001f;
                kBulletInfo.RefreshTime = DBTextResource.ParseUI(kTable.Select(i, "refresh_time")) * 0.001f;
                kBulletInfo.ChangeStateMask = DBTextResource.ParseUI(kTable.Select(i, "change_state_mask"));
                kBulletInfo.IsInterruptEnable = DBTextResource.ParseUI_s(kTable.Select(i, "bullet_interrupt_enable"), 0) == 0 ? false : true;
                kBulletInfo.ActiveDelayTime = DBTextResource.ParseI(kTable.Select(i, "active_delay_time")) * 0.001f;
                kBulletInfo.IsGroundedCheck = (DBTextResource.ParseUI_s(kTable.Select(i, "is_grounded_check"), 0) == 0 ? false : true);
                kBulletInfo.DisToGround = DBTextResource.ParseUI(kTable.Select(i, "dis_to_ground")) * 0.01f;
                kBulletInfo.IsTrigger = (1 == DBTextResource.ParseUI_s(kTable.Select(i, "is_trigger"), 1));
                kBulletInfo.IsAttackFallDown = (1 == DBTextResource.ParseUI_s(kTable.Select(i, "is_attack_falldown"), 0));
                kBulletInfo.ProcesserType = BulletHitProcesserType.BHPT_Normal;//由于配置默认都是正常攻击，因此不用配置问题
                BindBulletProcesser(kBulletInfo);//如果发现处理类型不是normal时，需要进入该函数进行处理

                // sub_bullets holds IDs separated by ';'. For "1001;0;1002" the list gets 1001 and
                // 1002, while the 0 is logged as an invalid ID and dropped. Only the whole string
                // is trimmed, not each piece.
                string strSubBulletTypes = kTable.Select(i, "sub_bullets");
                strSubBulletTypes = strSubBulletTypes.Trim();
                if (!strSubBulletTypes.Equals(string.Empty))
                {
                    string[] astrSubBulletTypes = strSubBulletTypes.Split(new char[] { ';' });
                    if (astrSubBulletTypes.Length > 0)
                    {
                        // Capacity equals the number of pieces, though dropped entries can leave
                        // Count smaller.
                        kBulletInfo.SubBulletList = new List<uint>(astrSubBulletTypes.Length);

                        uint uiBulletType = 0;
                        foreach (string kBulletTypeString in astrSubBulletTypes)
                        {
                            uiBulletType = DBTextResource.ParseUI_s(kBulletTypeString, 0);
                            if(0==uiBulletType)
                            {
                                UnityEngine.Debug.LogError(string.Format("子弹[{0}]的附属子弹中有无效ID", kBulletInfo.muiID));
                            }
                            else
                            {
                                kBulletInfo.SubBulletList.Add(uiBulletType);
                            }
                        }
                    }
                }

                // Keyed by muiID, the same value that the binary save writes as each record's key.
                mkBulletInfoMap.Add(kBulletInfo.muiID, kBulletInfo);
            }
        }

        /// <summary>
        /// Empties the map but keeps the object, so a later ParseBinaryMemoryStream adds into it.
        /// </summary>
        public override void DoUnload()
        {
            mkBulletInfoMap.Clear();
        }



        /// <summary>
        /// Returns null when the ID is absent; DBSpellSev.ParseData checks for that null.
        /// </summary>
        public BulletInfo GetBulletInfo(uint uiKey)
        {
            BulletInfo kValue;
            bool bRet = mkBulletInfoMap.TryGetValue(uiKey, out kValue);
            if (bRet)
                return kValue;

            return null;
        }
    }
}
