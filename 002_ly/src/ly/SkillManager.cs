/*
 * Keeps the local player's skill state on the client: the skill records the server says the player
 * owns, the live Skill objects built from them for the player's actor, talent lists for the player
 * and the pet, and a fixed row of shortcut slots. Server notifications subscribed in Init fill and
 * update this state, and each handler then fires a ChangeEvent through the private EventCtrl so
 * listeners added with RegisterEvent can refresh. Requests for slot assignment, slot unlock and
 * skill up are only sent; local state changes when the matching reply handler runs. InitInstance
 * must run before GetInstance returns anything, and InitSkillOwner must supply an actor before
 * Skill objects can be built. Entering the game clears every collection and counter, so the data
 * lasts for one session.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Net;
using zenvodor.app.unit;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;

namespace ly
{
    //管理自己的技能数据
    public class SkillManager
    {
        /// <summary>
        /// Values are cast to uint both when subscribing and when firing, so listeners and this
        /// class must use this same enum as the event key.
        /// </summary>
        public enum ChangeEvent
        {
            CE_ShortCutChange,
            CE_ShortCutUnlock,
            CE_SelfSkillChange,
            CE_SkillLevelUp,
            CE_PetNewInhesionChange,
            CE_PetInhesionChange,
        }
        /// <summary>
        /// Event payload carrying one skill record; it is used for CE_SelfSkillChange and
        /// CE_SkillLevelUp, and the record is handed out exactly as given, with no null check.
        /// </summary>
        public class EventArgsSkillChanged : CEventBaseArgs
        {
            public EventArgsSkillChanged(DBSkillSev.SkillInfoSev kArgs)
            {
                mkChangedSkill = kArgs;
            }
            public DBSkillSev.SkillInfoSev ChangedSkill
            {
                get { return mkChangedSkill; }
            }
            private DBSkillSev.SkillInfoSev mkChangedSkill;
        }
        /// <summary>
        /// Size of the shortcut array and the bound that slot indexes and unlock counts are checked
        /// against.
        /// </summary>
        public const byte ShortCutMax = 3;
        /// <summary>
        /// Delay value passed with every custom command to RockCommandSystem.SetSkillCommand; its
        /// unit is defined there.
        /// </summary>
        private const int SCommandDelay = 300;
        /// <summary>
        /// Single instance created by InitInstance; GetInstance returns null until then.
        /// </summary>
        private static SkillManager mkInstance = null;

        /// <summary>
        /// Replaces any existing instance with a fresh one and runs Init on it, so its collections
        /// start empty.
        /// </summary>
        public static void InitInstance()
        {
            mkInstance = new SkillManager();
            mkInstance.Init();
        }
        public static SkillManager GetInstance()
        {
            return mkInstance;
        }
        /// <summary>
        /// Stays -1 until a pet refresh notification computes a cost, and returns to -1 on entering
        /// the game.
        /// </summary>
        public int PetInhesionResetGold
        {
            get { return miPetInhesionResetGold; }
        }
        /// <summary>
        /// Raw sum of skill_grade over the pet's current talents, before the star multiplier that
        /// GetPetInhesionScore applies.
        /// </summary>
        public uint PetInhesionScoreSrc
        {
            get { return muiPetInhesionScore; }
        }
        public uint PetNewInhesionScoreSrc
        {
            get { return muiPetNewInhesionScore; }
        }
        /// <summary>
        /// Holds the per-skill custom command records written by SetCustomSkillCommand.
        /// </summary>
        public PlayerSkillCommandCfg SkillCmdCfgInstance
        {
            get { return mkPlayerSkillCommandCfg; }
        }
        /// <summary>
        /// Number of shortcut slots the server reports as unlocked; the slot reply handlers use it
        /// as the bound of their scans over mkShortCutList.
        /// </summary>
        public byte UnlockShortCut
        {
            get { return mbtUnlockShortCutCount; }
        }
        //返回技能的类型
        public uint GetSkillType(uint id)
        {
            // Integer division drops the last three digits, e.g. 205003 gives 205; the same
            // id/1000 prefix is how skill ids are matched throughout this class.
            return id / 1000;
        }
        //返回天赋技能
        public List<DBSkillSev.SkillInfoSev> GetInhesionSkills()
        {
            // Returns the live list, not a copy; AddSelfSkillInfo fills it with records flagged as
            // talent skills and RemoveSelfSkillInfo prunes it.
            return mkInhesionSkill;
        }
        //返回宠物的天赋技能
        public List<DBSkillSev.SkillInfoSev> GetPetInhesions()
        {
            // Live list rebuilt by each pet talent notification and by SendReqResetPetInhesion.
            return mkPetInhesions;
        }

        public List<DBSkillSev.SkillInfoSev> GetPetNewInhesion()
        {
            // Live list of candidate talents from the latest refresh notification;
            // SendReqResetPetInhesion moves them into the current list and empties this one.
            return mkPetNewInhesions;
        }
        //设定自己Actor技能
        public void ResetLocalPlayerSkill()
        {
            // Clearing first means Skill objects are rebuilt from scratch for the current actor
            // rather than reused from an earlier one.
            mkInitiSkillMap.Clear();
            //添加普通攻击,跳跃攻击,格挡
            DBCommandList kDBCmdList = DBManager.GetInstance().GetDB<DBCommandList>();
            // The three basic commands are looked up by the actor's type index; uint.MaxValue
            // marks a command with no skill for this type, and that command is skipped.
            uint uiSkillID = kDBCmdList.GetSkillID((int)mkSelfActor.TypeIdx, DBCommandList.Command.CmdType.CT_NormalAtk);
            if (uiSkillID != uint.MaxValue)
            {
                AddSelfSkill(uiSkillID);
            }
            uiSkillID = kDBCmdList.GetSkillID((int)mkSelfActor.TypeIdx, DBCommandList.Command.CmdType.CT_JumpAtk);
            if (uiSkillID != uint.MaxValue)
            {
                AddSelfSkill(uiSkillID);
            }
            uiSkillID = kDBCmdList.GetSkillID((int)mkSelfActor.TypeIdx, DBCommandList.Command.CmdType.CT_Defance);
            if (uiSkillID != uint.MaxValue)
            {
                AddSelfSkill(uiSkillID);
            }
            // Then a Skill is built for every owned record, so the map ends up with the basic
            // commands plus all server-listed skills; ids already present are left as they are.
            ProcessSkillList();
        }
        //设置技能自定义命令
        public void SetCustomSkillCommand(uint uiID, List<DBCommandList.Command.OPFlag> kSkillCommandList)
        {
            // Registers the sequence with the input system first, then mirrors it into the config
            // object alongside the other entries.
            RockCommandSystem kRockSys = Singleton<RockCommandSystem>.GetInstance();
            kRockSys.SetSkillCommand(uiID, kSkillCommandList, SCommandDelay);
            //DB记录
            PlayerSkillCommandCfg.CfgData kData = mkPlayerSkillCommandCfg.GetCfgDataByID(uiID);
            if (null == kData)
            {
                kData = new PlayerSkillCommandCfg.CfgData();
                kData.SkillID = uiID;
                mkPlayerSkillCommandCfg.AddCfgData(kData);
            }
            kData.mkCmdActions.Clear();
            kData.mkCmdActions.AddRange(kSkillCommandList);
        }
        //设置自己所有技能的Actor
        public void ResetAllSkillActor()
        {
            // Rebinds the existing Skill objects to the new actor object without recreating them.
            foreach (var kValue in mkInitiSkillMap.Values)
            {
                kValue.ResetActor(mkSelfActor);
            }
        }
        /// <summary>
        /// Called with each new local player object. A matching UID takes the rebind path;
        /// otherwise the UID is stored and the skill map is rebuilt. mkSelfID is null after
        /// entering the game, so the first call after that takes the rebuild path.
        /// </summary>
        public void InitSkillOwner(LocalPlayer kActor)
        {
            mkSelfActor = kActor;
            if (mkSelfActor.UID.Equals(mkSelfID))
            {
                //注意,此处是切换地图,而不是登陆服务器.此处id还是1个
                ResetAllSkillActor();
                return;
            }
            mkSelfID = mkSelfActor.UID;
            ResetLocalPlayerSkill();
        }
        // 获得自己Icon上挂的技能
        public Skill GetSelfInitiSkill(uint uiID)
        {
            // Looks only at built Skill objects, so an owned skill id gives null until
            // AddSelfSkill has run for it.
            Skill kSkill = null;
            if (mkInitiSkillMap.TryGetValue(uiID, out kSkill))
            {
                return kSkill;
            }
            return null;
        }
        //获得自己技能, 以自己技能系数存储
        public DBSkillSev.SkillInfoSev GetSkillInfoInAllSkill(uint uiID)
        {
            // Finds only records added by AddSelfSkillInfo; GetSkillInfiByID reads the whole skill
            // table instead.
            DBSkillSev.SkillInfoSev kInfo = null;
            if (mkAllSkillInfo.TryGetValue(uiID, out kInfo))
            {
                return kInfo;
            }
            return null;
        }
        /// <summary>
        /// Reads the table cached by Init, so it answers for any skill id, owned or not.
        /// </summary>
        public DBSkillSev.SkillInfoSev GetSkillInfiByID(uint id)
        {
            DBSkillSev kDBSkill = mkDBSkillSev;
            return kDBSkill.GetSkillInfo(id);
        }
        /// <summary>
        /// Returns null while no actor is set, because Skill objects are created bound to
        /// mkSelfActor. An id already in the map returns the existing Skill; a failed CreateSkill
        /// returns null and stores nothing, so the map never holds null values.
        /// </summary>
        public Skill AddSelfSkill(uint uiID)
        {
            Skill kSkill = null;
            if (null == mkSelfActor)
            {
                return null;
            }

            if (mkInitiSkillMap.TryGetValue(uiID, out kSkill))
            {
                return kSkill;
            }
            DBSkill kDBSkill = DBManager.GetInstance().GetDB<DBSkill>();
            kSkill = kDBSkill.CreateSkill(uiID, mkSelfActor);
            if (null == kSkill)
            {
                return kSkill;
            }
            mkInitiSkillMap.Add(uiID, kSkill);
            return kSkill;
        }
        /// <summary>
        /// Removes only the Skill object; the matching record in mkAllSkillInfo is removed
        /// separately by RemoveSelfSkillInfo.
        /// </summary>
        public void RemoveSelfSkill(uint uiID)
        {
            mkInitiSkillMap.Remove(uiID);
        }
        /// <summary>
        /// A known id returns the stored record without touching the talent list, so a talent
        /// enters mkInhesionSkill at most once. Ids missing from the table return null and are not
        /// stored.
        /// </summary>
        public DBSkillSev.SkillInfoSev AddSelfSkillInfo(uint uiID)
        {
            DBSkillSev.SkillInfoSev kInfo = null;
            if (mkAllSkillInfo.TryGetValue(uiID, out kInfo))
            {
                return kInfo;
            }
            DBSkillSev kDB = DBManager.GetInstance().GetDB<DBSkillSev>();
            kInfo = kDB.GetSkillInfo(uiID);
            if (null == kInfo)
            {
                return kInfo;
            }
            mkAllSkillInfo.Add(uiID, kInfo);
            if (kInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_INHESION_SKILL))
            {
                mkInhesionSkill.Add(kInfo);
            }
            return kInfo;
        }
        /// <summary>
        /// Ids not in mkAllSkillInfo return early, so the talent list is only searched for a skill
        /// that was owned; only the first talent with a matching id is removed.
        /// </summary>
        public void RemoveSelfSkillInfo(uint uiID)
        {
            //必须先移除 不然循环会错误
            if (!mkAllSkillInfo.Remove(uiID))
            {
                return;
            }

            // The index is tracked by hand for RemoveAt; returning right after the removal means
            // the enumeration never resumes over the changed list.
            int iIndex = 0;
            foreach (var skill_info in mkInhesionSkill)
            {
                if (skill_info.muiID == uiID)
                {
                    mkInhesionSkill.RemoveAt(iIndex);
                    return;
                }
                ++iIndex;
            }
        }
        //获得快捷技能的ID,没有返回 0
        public uint GetShortCutSkillID(int iIndex)
        {
            // An index of ShortCutMax or above logs an error and returns 0, the same value an
            // empty slot holds.
            if (iIndex >= ShortCutMax)
            {
                Game.GetInstance().LogError("获取快捷技能下标不合法:" + iIndex);
                return 0;
            }
            return mkShortCutList[iIndex];
        }
        //获得快捷技能,没有返回null
        public Skill GetShortCutSkill(int iIndex)
        {
            // An empty slot gives id 0; any id without a built Skill returns null.
            uint uiSkillID = GetShortCutSkillID(iIndex);
            Skill kSkill = null;
            if (mkInitiSkillMap.TryGetValue(uiSkillID, out kSkill))
            {
                return kSkill;
            }
            return null;
        }
        public string GetSkillIcon(uint uiSkillID)
        {
            // Matches the id prefix against the active entries of the local actor's vocation
            // first, then the passive ones, and returns the first match's image; e.g. 305002
            // matches an entry whose IDPre is 305. Null when neither list has the prefix.
            DBSkillWindow.ActorSkillInfos kActorSkillsInfos = mkDBSkillWindow.GetActorSkillInfos(DBActor.LocalActorInfo.vocation_type);
            uint uiIDPre = uiSkillID / 1000;
            foreach (var data in kActorSkillsInfos.mkInitiative)
            {
                if (data.IDPre == uiIDPre)
                {
                    return data.Image;
                }
            }

            foreach (var data in kActorSkillsInfos.mkPassivity)
            {
                if (data.IDPre == uiIDPre)
                {
                    return data.Image;
                }
            }
            return null;
        }

        public string GetPetInhesionIcon(uint uiSkillID)
        {
            // Same prefix match as GetSkillIcon, but over the pet talent entries and without
            // regard to vocation.
            uint uiIDPre = uiSkillID / 1000;
            foreach (var data in mkDBSkillWindow.mkPetInhesionInfos)
            {
                if (data.IDPre == uiIDPre)
                {
                    return data.Image;
                }
            }
            return null;
        }
        //获得快捷技能的信息,没有返回null
        public DBSkillSev.SkillInfoSev GetShortCutSkillInfo(int iIndex)
        {
            Skill kSkill = GetShortCutSkill(iIndex);
            if (null != kSkill)
            {
                // The record is read from the first action of the built Skill, so this only finds
                // skills AddSelfSkill has built.
                return kSkill.GetAction(0).mkActionData.mkSkillInfo;
            }
            return null;
        }
        //获得自己可用的技能信息
        public Dictionary<uint, Skill>.ValueCollection GetSelfAllInitiSkill()
        {
            // Live view of the dictionary's values; it reflects later changes, and enumerating it
            // while the map is being changed throws.
            return mkInitiSkillMap.Values;
        }
        //获得所有技能数据
        public Dictionary<uint, DBSkillSev.SkillInfoSev>.ValueCollection GetAllSkill()
        {
            return mkAllSkillInfo.Values;
        }
        //通过技能ID的前三位获得技能信息
        public DBSkillSev.SkillInfoSev GetSelfSkillByIDPre(uint uiIDPre)
        {
            // Linear scan that returns the first owned record whose id/1000 equals the prefix; if
            // several share it, dictionary order decides which one.
            foreach (var kSkill in GetAllSkill())
            {
                if ((kSkill.muiID / 1000) == uiIDPre)
                {
                    return kSkill;
                }
            }
            return null;
        }
        //注册事件
        public void RegisterEvent(ChangeEvent eEvent, EventCtrl.EventProcessFunc kProcessFunc)
        {
            // The enum is cast to uint as the event key, the same key the FireEvent calls in this
            // class use.
            mkEventCtrl.SubscribeEvent((uint)eEvent, ref kProcessFunc);
        }
        public void UnregisterEvent(ChangeEvent eEvent, EventCtrl.EventProcessFunc kProcessFunc)
        {
            mkEventCtrl.UnSubscribeEvent((uint)eEvent, ref kProcessFunc);
        }
        //查找自己当前的技能ID
        public uint GetCurrentSkillIDByIDPre(uint uiID)
        {
            // Outside net mode the given id comes back unchanged. In net mode the first built
            // skill sharing the id's prefix is returned, or 0 if none; e.g. 102001 maps to an
            // owned 102004.
            if (!Game.GetInstance().IsNetMode())
            {
                return uiID;
            }

            uint uiPre = uiID / 1000;
            foreach (var uiCurrent in mkInitiSkillMap.Keys)
            {
                if (uiPre == (uiCurrent / 1000))
                {
                    return uiCurrent;
                }
            }
            return 0;
        }
        /// <summary>
        /// Same prefix lookup, but over all owned records instead of built Skill objects and
        /// without the net-mode shortcut; 0 means no owned skill has that prefix.
        /// </summary>
        public uint GetCurrentSkillIDInAllByIDPre(uint uiID)
        {
            uint uiPre = uiID / 1000;
            foreach (var uiCurrent in mkAllSkillInfo.Keys)
            {
                if (uiPre == (uiCurrent / 1000))
                {
                    return uiCurrent;
                }
            }
            return 0;
        }

        // 获取自己的技能分数
        public uint GetPetSkillScore()
        {
            // Sums skill_grade over owned records flagged as pet skills; e.g. grades 3 and 5 give
            // 8.
            uint socre = 0;
            foreach (DBSkillSev.SkillInfoSev _info in mkAllSkillInfo.Values)
            {
                if (_info.HasFlag(Skill.SkillFlag.SKILL_FLAG_PET_SKILL))
                {
                    socre += _info.skill_grade;
                }
            }
            return socre;
        }
        // 宠物天赋分数
        public uint GetPetInhesionScore()
        {
            // The multiplier is 5 plus the pet template's star level, and stays 5 with no pet or
            // no template; e.g. a raw score of 12 with star level 2 gives 12 * 7 = 84.
            uint star = 5;
            PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
            if (petInfo != null)
            {
                DBPetTemplate.PetInfo petTemplateInfo = DBPetTemplate.GetInstance().GetPetInfo(petInfo.avatar_idx);
                if (petTemplateInfo != null)
                {
                    star += petTemplateInfo.star_level;
                }
            }
            return muiPetInhesionScore * star;
        }
        // 宠物新天赋分数
        public uint GetPetNewInhesionScore()
        {
            // Applies the same 5-plus-star multiplier to the raw score of the refresh candidates.
            uint star = 5;
            PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
            if (petInfo != null)
            {
                DBPetTemplate.PetInfo petTemplateInfo = DBPetTemplate.GetInstance().GetPetInfo(petInfo.avatar_idx);
                if (petTemplateInfo != null)
                {
                    star += petTemplateInfo.star_level;
                }
            }
            return muiPetNewInhesionScore * star;
        }
        //根据技能信息,激活技能,通用接口 不放UUID
        public void SkillActiveBySkillInfo(DBSkillSev.SkillInfoSev kCurrentSkill)
        {
            // Before anything is sent, the player must own no skill with this prefix, and any
            // required skill book must be in the inventory; each failure shows a notify message
            // and stops. Passing the same record as current and next makes SkillLevelUp check that
            // record's own requirements and send its id.
            if (kCurrentSkill == null)
            {
                return;
            }
            if (0 != GetCurrentSkillIDInAllByIDPre(kCurrentSkill.muiID))
            {
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(50);
                return;
            }

            if (kCurrentSkill.muiRequireSkillBook != 0
                && null == ItemManager.GetInstance().GetItem(kCurrentSkill.muiRequireSkillBook))
            {
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(15);
                return;
            }
            SkillLevelUp(kCurrentSkill, kCurrentSkill);
        }

        //根据道具排序,检测当前玩家职业匹配的界面
        public void SkillActiveByItemID(uint uiItemID)
        {
            // Finds the record that this book item teaches for the actor's vocation, then runs the
            // same activation path; a book with no matching record shows a message.
            DBSkillSev.SkillInfoSev kNextInfo = mkDBSkillSev.GetSkillInfoByRequireBookID(uiItemID, mkSelfActor.VocationID);
            if (kNextInfo == null)
            {
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(16);
                return;
            }
            SkillActiveBySkillInfo(kNextInfo);
        }
        /// <summary>
        /// Sends nothing when the requirement check fails. Requirements are read from kNextSkill
        /// but the id sent is kCurrentSkill's; pet skills go out with the pet's unit id, others
        /// with the player's.
        /// </summary>
        public void SkillLevelUp(DBSkillSev.SkillInfoSev kCurrentSkill, DBSkillSev.SkillInfoSev kNextSkill)
        {
            if (CheckSkillRequireInfo(kNextSkill))
            {
                if (kCurrentSkill.HasFlag(Skill.SkillFlag.SKILL_FLAG_PET_SKILL))
                {
                    SendSelfSkillUp(PetManager.GetInstance().PetInfo.unit_idx, kCurrentSkill.muiID);
                }
                else
                {
                    SendSelfSkillUp(mkSelfID, kCurrentSkill.muiID);
                }
            }
        }
        /// <summary>
        /// A null record or no local player returns false with no message. After that the checks
        /// run in order: level (the pet's for pet skills, the player's otherwise), silver, then
        /// skill points read from the honor attribute. The first failure shows its message and
        /// returns false, so at most one message appears per attempt.
        /// </summary>
        private bool CheckSkillRequireInfo(DBSkillSev.SkillInfoSev kSkillInfo)
        {
            if (kSkillInfo == null)
            {
                return false;
            }
            Actor kActor = Game.GetInstance().GetLocalPlayer();
            if (kActor == null)
            {
                return false;
            }
            if (kSkillInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_PET_SKILL)) // 宠物技能
            {
                PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
                if (petInfo == null)
                {
                    ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(29);
                    return false;
                }

                if (kSkillInfo.mbtRequireLv > petInfo.level)
                {
                    ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(30);
                    return false;
                }
            }
            else  // 角色技能
            {
                if (kSkillInfo.mbtRequireLv > kActor.ActorAttribute.level)
                {
                    ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(10);
                    return false;
                }

            }
            if (kSkillInfo.muiRequireSilver > kActor.ActorAttribute.silver)
            {
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(1);
                return false;
            }

            if (kSkillInfo.muiRequireSkillPoint > kActor.ActorAttribute.honor)
            {
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(14);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Table lookups are cached here, so Init must run before any method that reads
        /// mkDBSkillWindow or mkDBSkillSev. The handlers subscribed below are how server data
        /// reaches this manager.
        /// </summary>
        private void Init()
        {
            mkDBSkillWindow = DBManager.GetInstance().GetDB<DBSkillWindow>();
            mkDBSkillSev = DBManager.GetInstance().GetDB<DBSkillSev>();
            for (int i = 0; i < (int)ShortCutMax; ++i)
            {
                mkShortCutList[i] = 0;
            }
            //订阅自身技能通知
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_SKILL_LIST, HandleSkillList);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_SKILL_SLOT_DATA, HandleSkillSlotData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_ADD_SKILL_TO_SLOT, HandleAddSkillToSlot);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_REMOVE_SKILL_FROM_SLOT, HandleRemoveSkillFromSlot);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_SKILL_UP, HandleSkillUp);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_UNLOCK_SKILL_SLOT, HandleUnlockSkillSlot);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_PET_REFRESH_INHESION_LIST, HandleNotifyPetRefreshInhesionList);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_PET_INHESION_LIST, HandleNotifyPetInhesionList);
            // Entering the game wipes per-character state through OnActorEnterGame, so a new login
            // starts from empty collections.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTER_GAME, OnActorEnterGame);
        }
        private void OnActorEnterGame(CEventBaseArgs kArgs)
        {
            // Clearing mkSelfID makes the next InitSkillOwner rebuild skills instead of taking the
            // map-change path; the reset gold returns to -1, its value before any pet refresh.
            mkSelfActor = null;
            mkSelfID = null;
            mkAllSkillInfo.Clear();
            mkInitiSkillMap.Clear();
            mkInhesionSkill.Clear();
            mkPetInhesions.Clear();
            mkPetNewInhesions.Clear();
            miPetInhesionResetGold = -1;
            mbtUnlockShortCutCount = 0;
            for (int i = 0; i < (int)ShortCutMax; ++i)
            {
                mkShortCutList[i] = 0;
            }
        }
        private void HandleSkillList(ushort protocol, byte[] data)
        {
            // Each listed id is added as an owned record, with duplicates ignored by
            // AddSelfSkillInfo, and CE_SelfSkillChange fires once per id. If an actor is already
            // set, the Skill map is rebuilt so new skills get objects; otherwise that waits for
            // InitSkillOwner.
            ByteArray ba = new ByteArray(data);
            NotifySkillList kNotify = new NotifySkillList();
            kNotify.FromBin(ba);
            DBSkillSev.SkillInfoSev kInfo = null;
            for (int i = 0; i < kNotify.skill_count; i++)
            {
                AddSelfSkillInfo(kNotify.skills[i]);
                mkEventCtrl.FireEvent((uint)ChangeEvent.CE_SelfSkillChange, new EventArgsSkillChanged(kInfo));
            }
            if (null != mkSelfActor)
            {
                ResetLocalPlayerSkill(); //重置自己所有技能
            }
        }
        private void ProcessSkillList()
        {
            // Builds Skill objects for every owned record; a record that CreateSkill cannot build
            // is left without one.
            foreach (var kValue in mkAllSkillInfo.Values)
            {
                AddSelfSkill(kValue.muiID);
            }
        }
        private void HandleSkillSlotData(ushort protocol, byte[] data)
        {
            // Replaces the unlocked count and the first that many slot ids, firing
            // CE_ShortCutChange with each slot index; slots past the count keep their old values.
            ByteArray ba = new ByteArray(data);
            NotifySkillSlotData kNotify = new NotifySkillSlotData();
            kNotify.FromBin(ba);
            mbtUnlockShortCutCount = kNotify.skill_slot_count;
            for (int i = 0; i < mbtUnlockShortCutCount; i++)
            {
                mkShortCutList[i] = kNotify.skill_slots[i];
                mkEventCtrl.FireEvent((uint)ChangeEvent.CE_ShortCutChange, new CEventByteArgs((byte)i));
            }
        }
        public void SendAddSkillToSlot(byte btIndex, uint uiSkillID)
        {
            // Only sends the request; the slot array changes when HandleAddSkillToSlot receives
            // the reply.
            ReqAddSkillToSlot kReq = new ReqAddSkillToSlot();
            kReq.dst_slot_index = btIndex;
            kReq.skill_idx = uiSkillID;
            NetClient.GetInstance().SendData(kReq.ToBin());
        }
        private void HandleAddSkillToSlot(ushort protocol, byte[] data)
        {
            ByteArray ba = new ByteArray(data);
            RepAddSkillToSlot kRep = new RepAddSkillToSlot();
            kRep.FromBin(ba);
            // A skill sits in one slot only: any unlocked slot already holding it is cleared, with
            // its own change event, before the skill is placed in the reported slot. E.g. moving
            // skill 501001 from slot 0 to slot 2 fires events for slot 0 and then slot 2.
            for (int i = 0; i < UnlockShortCut; ++i)
            {
                if (mkShortCutList[i] == kRep.skill_idx)
                {
                    mkShortCutList[i] = 0;
                    mkEventCtrl.FireEvent((uint)ChangeEvent.CE_ShortCutChange, new CEventByteArgs((byte)i));
                }
            }
            mkShortCutList[kRep.slot_index] = kRep.skill_idx;
            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_ShortCutChange, new CEventByteArgs(kRep.slot_index));
        }
        public void SendRemoveSkillFromSlot(byte btIndex)
        {
            ReqRemoveSkillFromSlot kReq = new ReqRemoveSkillFromSlot();
            kReq.slot_index = btIndex;
            NetClient.GetInstance().SendData(kReq.ToBin());
        }
        private void HandleRemoveSkillFromSlot(ushort protocol, byte[] data)
        {
            ByteArray ba = new ByteArray(data);
            RepRemoveSkillFromSlot kRep = new RepRemoveSkillFromSlot();
            kRep.FromBin(ba);
            // Indexes of ShortCutMax or above are ignored and fire no event.
            if (kRep.slot_index < ShortCutMax)
            {
                mkShortCutList[kRep.slot_index] = 0;
                mkEventCtrl.FireEvent((uint)ChangeEvent.CE_ShortCutChange, new CEventByteArgs(kRep.slot_index));
            }
        }
        public void SendUnlockSkillSlot()
        {
            // Only sends the request; the new count arrives through HandleUnlockSkillSlot.
            ReqUnlockSkillSlot kReq = new ReqUnlockSkillSlot();
            NetClient.GetInstance().SendData(kReq.ToBin());
        }
        private void HandleUnlockSkillSlot(ushort protocol, byte[] data)
        {
            ByteArray ba = new ByteArray(data);
            RepUnlockSkillSlot kRep = new RepUnlockSkillSlot();
            kRep.FromBin(ba);
            // A reported count above ShortCutMax is dropped with no event, so this path never sets
            // a count larger than the array.
            if (kRep.unlock_slot_count <= ShortCutMax)
            {
                mbtUnlockShortCutCount = kRep.unlock_slot_count;
                mkEventCtrl.FireEvent((uint)ChangeEvent.CE_ShortCutUnlock, null);
            }
        }
        public void SendSelfSkillUp(UnitID kUID, uint uiSkillID)
        {
            // Builds and sends the skill-up request; HandleSkillUp applies the change when the
            // reply arrives.
            ReqSkillUp kReq = new ReqSkillUp();
            kReq.unit_idx = kUID;
            kReq.skill_idx = uiSkillID;
            NetClient.GetInstance().SendData(kReq.ToBin());
        }
        private void HandleSkillUp(ushort protocol, byte[] data)
        {
            ByteArray ba = new ByteArray(data);
            RepSkillUp kRep = new RepSkillUp();
            kRep.FromBin(ba);
            if (kRep.unit_id.type != 0 && kRep.unit_id.type != 3) // 非角色与宠物技能升级
            {
                return;
            }
            //不能缓存Item信息
            RemoveSelfSkill(kRep.old_skill_idx);
            RemoveSelfSkillInfo(kRep.old_skill_idx);

            AddSelfSkill(kRep.new_skill_idx);
            DBSkillSev.SkillInfoSev kInfo = AddSelfSkillInfo(kRep.new_skill_idx);
            //拥有攻击力

            if (kInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_HAS_ATTACK | Skill.SkillFlag.SKILL_FLAG_MELEE) && !kInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_GUILD_SKILL))
            {
                if (kRep.old_skill_idx == kRep.new_skill_idx)//第一次
                {
                    ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(17);
                }
            }
            // Fires both skill events and the client-wide level-up event with the new record, then
            // moves the first shortcut slot holding the old id to the new id, so an equipped skill
            // stays equipped; only the first match is updated.
            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_SelfSkillChange, new EventArgsSkillChanged(kInfo));
            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_SkillLevelUp, new EventArgsSkillChanged(kInfo));
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_SKILL_LEVEL_UP, new CEventBaseArgs(kInfo));
            for (int i = 0; i < UnlockShortCut; ++i)
            {
                if (mkShortCutList[i] == kRep.old_skill_idx)
                {
                    mkShortCutList[i] = kRep.new_skill_idx;
                    mkEventCtrl.FireEvent((uint)ChangeEvent.CE_ShortCutChange, new CEventByteArgs((byte)i));
                    break;
                }
            }
        }
        private void HandleNotifyPetRefreshInhesionList(ushort protocol, byte[] data)
        {
            // Rebuilds the candidate talent list and its raw score from the notified ids, skipping
            // ids missing from the table. The reset cost is the pet's star level times a factor
            // picked by refresh count and clamped to the last entry: star level 3 after 2
            // refreshes costs 3 * 20 = 60, and after 10 refreshes 3 * 150 = 450. With no pet or
            // template the previous cost stays.
            ByteArray ba = new ByteArray(data);
            NotifyPetRefreshInhesionList kNotify = new NotifyPetRefreshInhesionList();
            kNotify.FromBin(ba);
            mkPetNewInhesions.Clear();
            muiPetNewInhesionScore = 0;
            if (kNotify.inhesion_count != 0)
            {
                DBSkillSev.SkillInfoSev inhesion;
                for (int i = 0; i < kNotify.inhesion_count; i++)
                {
                    inhesion = mkDBSkillSev.GetSkillInfo(kNotify.inhesions[i]);
                    if (inhesion != null)
                    {
                        mkPetNewInhesions.Add(inhesion);
                        muiPetNewInhesionScore += inhesion.skill_grade;
                    }
                }
            }
            if (PetManager.GetInstance().PetInfo != null)
            {
                DBPetTemplate.PetInfo petTemplateInfo = DBPetTemplate.GetInstance().GetPetInfo(PetManager.GetInstance().PetInfo.avatar_idx);
                if (petTemplateInfo != null)
                {
                    miPetInhesionResetGold = (int)(petTemplateInfo.star_level * reset_inhesion_cost_param[Mathf.Min((int)kNotify.refresh_inhesion_count, reset_inhesion_cost_param.Length - 1)]);
                }
            }

            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_PetNewInhesionChange, null);
        }
        private void HandleNotifyPetInhesionList(ushort protocol, byte[] data)
        {
            // Same rebuild as the refresh handler but for the current talents, read through
            // DBSkillSev.GetInstance rather than the cached table; no cost is computed here.
            ByteArray ba = new ByteArray(data);
            NotifyPetInhesionList kNotify = new NotifyPetInhesionList();
            kNotify.FromBin(ba);
            mkPetInhesions.Clear();
            DBSkillSev skillSev = DBSkillSev.GetInstance();
            muiPetInhesionScore = 0;
            DBSkillSev.SkillInfoSev inhesionInfo;
            for (int i = 0; i < kNotify.inhesion_count; i++)
            {
                inhesionInfo = skillSev.GetSkillInfo(kNotify.inhesions[i]);
                if (inhesionInfo != null)
                {
                    mkPetInhesions.Add(inhesionInfo);
                    muiPetInhesionScore += inhesionInfo.skill_grade;
                }
            }
            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_PetInhesionChange, null);
        }
        public void SendReqRefreshPetInhesion()
        {
        }
        public void SendReqResetPetInhesion()
        {
            // Applies locally without sending anything: the candidates and their score become the
            // current talents, the candidate list and score are emptied, and then both talent
            // events fire.
            muiPetInhesionScore = muiPetNewInhesionScore;
            muiPetNewInhesionScore = 0;
            mkPetInhesions.Clear();
            mkPetInhesions.AddRange(mkPetNewInhesions);
            mkPetNewInhesions.Clear();
            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_PetInhesionChange, null);
            mkEventCtrl.FireEvent((uint)ChangeEvent.CE_PetNewInhesionChange, null);
        }

        //取得所有技能用到的特效 
        public bool GetAllSkillEffects(uint[] uiSkillList, List<string> kAllSkillEffects, List<string> kAllSkillAudio)
        {
            // Collects asset paths for the given skill ids: each bullet's attack effect and sound,
            // plus prefab and audio from its three optional effect data entries, and each aura's
            // effect and sound. Every path gets the "resources/" prefix and is added once to the
            // effect or audio list. Unknown ids are skipped. Returns false when the main interface
            // or asset manager is missing; otherwise whether the effect list is non-empty,
            // including entries the caller passed in.
            Main kMainIntf = Game.GetInstance().MainInterface;
            if (null == kMainIntf)
            {
                return false;
            }
            AssetManager kAssetManager = kMainIntf.GetAssetManager();
            if (null == kAssetManager)
            {
                return false;
            }

            // Auras are deduplicated by Contains while collecting and bullets are not; the path
            // checks below drop repeated paths either way.
            List<DBBulletSev.BulletInfo> kBulletInfo = new List<DBBulletSev.BulletInfo>();
            List<DBAuraSev.DBAuraInfo> kAuraInfo = new List<DBAuraSev.DBAuraInfo>();
            foreach (uint uiSkillID in uiSkillList)
            {
                DBSkillSev.SkillInfoSev kSkillInfo = DBSkillSev.GetInstance().GetSkillInfo(uiSkillID);
                if (null == kSkillInfo)
                {
                    continue;
                }
                kBulletInfo.AddRange(kSkillInfo.mkSpellInfo.mkBulletInfos);
                foreach (var kAura in kSkillInfo.mkSpellInfo.mkSelfAuras)
                {
                    if (!kAuraInfo.Contains(kAura))
                    {
                        kAuraInfo.Add(kAura);
                    }
                }
                foreach (var kAura in kSkillInfo.mkSpellInfo.mkTargetAuras)
                {
                    if (!kAuraInfo.Contains(kAura))
                    {
                        kAuraInfo.Add(kAura);
                    }
                }
            }
            // Empty strings are skipped rather than turned into a bare "resources/" path.
            string szEffect = string.Empty;
            EffectManager kEffectMgr = EffectManager.GetInstance();
            foreach (var kBullet in kBulletInfo)
            {
                szEffect = kBullet.AttackEffect;
                if (szEffect.Length != 0)
                {
                    szEffect = "resources/" + szEffect;
                    if (false == kAllSkillEffects.Contains(szEffect))
                    {
                        kAllSkillEffects.Add(szEffect);
                    }
                }
                szEffect = kBullet.AttackSound;
                if (szEffect.Length != 0)
                {
                    szEffect = "resources/" + szEffect;
                    if (false == kAllSkillAudio.Contains(szEffect))
                    {
                        kAllSkillAudio.Add(szEffect);
                    }
                }

                if (null != kBullet.BeattackEffectData)
                {
                    szEffect = kBullet.BeattackEffectData.Prefab;
                    if (szEffect.Length != 0)
                    {
                        szEffect = "resources/" + szEffect;
                        if (false == kAllSkillEffects.Contains(szEffect))
                        {
                            kAllSkillEffects.Add(szEffect);
                        }
                    }
                    szEffect = kBullet.BeattackEffectData.Audio;
                    if (szEffect.Length != 0)
                    {
                        szEffect = "resources/" + szEffect;
                        if (false == kAllSkillAudio.Contains(szEffect))
                        {
                            kAllSkillAudio.Add(szEffect);
                        }
                    }
                }

                if (null != kBullet.BeattackEffectDataInDefance)
                {
                    szEffect = kBullet.BeattackEffectDataInDefance.Prefab;
                    if (szEffect.Length != 0)
                    {
                        szEffect = "resources/" + szEffect;
                        if (false == kAllSkillEffects.Contains(szEffect))
                        {
                            kAllSkillEffects.Add(szEffect);
                        }
                    }
                    szEffect = kBullet.BeattackEffectDataInDefance.Audio;
                    if (szEffect.Length != 0)
                    {
                        szEffect = "resources/" + szEffect;
                        if (false == kAllSkillAudio.Contains(szEffect))
                        {
                            kAllSkillAudio.Add(szEffect);
                        }
                    }
                }

                if (null != kBullet.BulletDestroyEffect)
                {
                    szEffect = kBullet.BulletDestroyEffect.Prefab;
                    if (szEffect.Length != 0)
                    {
                        szEffect = "resources/" + szEffect;
                        if (false == kAllSkillEffects.Contains(szEffect))
                        {
                            kAllSkillEffects.Add(szEffect);
                        }
                    }
                    szEffect = kBullet.BulletDestroyEffect.Audio;
                    if (szEffect.Length != 0)
                    {
                        szEffect = "resources/" + szEffect;
                        if (false == kAllSkillAudio.Contains(szEffect))
                        {
                            kAllSkillAudio.Add(szEffect);
                        }
                    }
                }
            }

            // Null auras are skipped; the effect and sound paths follow the same prefix and dedupe
            // rules as bullets.
            foreach (var kAura in kAuraInfo)
            {
                if (null == kAura)
                {
                    continue;
                }
                szEffect = kAura.effect_file;
                if (szEffect.Length != 0)
                {
                    szEffect = "resources/" + szEffect;
                    if (!kAllSkillEffects.Contains(szEffect))
                    {
                        kAllSkillEffects.Add(szEffect);
                    }
                }
                szEffect = kAura.effect_sound;
                if (szEffect.Length != 0)
                {
                    szEffect = "resources/" + szEffect;

                    if (false == kAllSkillAudio.Contains(szEffect))
                    {
                        kAllSkillAudio.Add(szEffect);
                    }
                }
            }
            return kAllSkillEffects.Count > 0;
        }

        //取得角色默认技能 
        public void GetActorSkills(uint uiActor, List<uint> kAllSkillID)
        {
            // Reads skill_count from the actor's table row, then columns skill_idx_0 through
            // count-1, each parsed with a default of 0; e.g. skill_count 2 reads skill_idx_0 and
            // skill_idx_1. Zero ids and ids already in the list are not added, so the caller's
            // list gains each default skill once.
            DBActor kDBActor = DBActor.GetInstance();
            byte btCount = DBTextResource.ParseBT_s(kDBActor.Table.Select(uiActor.ToString(), "skill_count"), 0);
            for (byte i = 0; i < btCount; ++i)
            {
                uint uiSkillID = DBTextResource.ParseUI_s(kDBActor.Table.Select(uiActor.ToString(), "skill_idx_" + i), 0);
                if (0 != uiSkillID
                    && false == kAllSkillID.Contains(uiSkillID))
                {
                    kAllSkillID.Add(uiSkillID);
                }
            }
        }
        public SkillManager()
        {
            // Allocates every collection so the getters return empty lists instead of null before
            // any data arrives; the shortcut array has a fixed ShortCutMax entries.
            mkInitiSkillMap = new Dictionary<uint, Skill>();
            mkAllSkillInfo = new Dictionary<uint, DBSkillSev.SkillInfoSev>();
            mkInhesionSkill = new List<DBSkillSev.SkillInfoSev>();
            mkPetInhesions = new List<DBSkillSev.SkillInfoSev>();
            mkPetNewInhesions = new List<DBSkillSev.SkillInfoSev>();
            mkShortCutList = new uint[ShortCutMax];
            miPetInhesionResetGold = -1;
            mkPlayerSkillCommandCfg = new PlayerSkillCommandCfg("PlayerSkillCommandCfg", string.Empty); mkEventCtrl = new EventCtrl();
        }
        /// <summary>
        /// Keyed by skill id; holds only Skill objects that CreateSkill produced for mkSelfActor.
        /// </summary>
        protected Dictionary<uint, Skill> mkInitiSkillMap; //主动技
        /// <summary>
        /// Every skill record the server lists as owned, keyed by id; ProcessSkillList builds Skill
        /// objects from it.
        /// </summary>
        protected Dictionary<uint, DBSkillSev.SkillInfoSev> mkAllSkillInfo;//所有技能
        protected List<DBSkillSev.SkillInfoSev> mkInhesionSkill; //天赋技 
        protected List<DBSkillSev.SkillInfoSev> mkPetInhesions;//宠物天赋
        protected List<DBSkillSev.SkillInfoSev> mkPetNewInhesions;//宠物新天赋
        /// <summary>
        /// Skill id per slot, 0 for empty; the slot reply handlers scan only the first
        /// mbtUnlockShortCutCount entries.
        /// </summary>
        protected uint[] mkShortCutList;
        private DBSkillWindow mkDBSkillWindow;
        private DBSkillSev mkDBSkillSev;

        private int miPetInhesionResetGold = -1;
        private uint muiPetInhesionScore = 0;
        private uint muiPetNewInhesionScore = 0;
        /// <summary>
        /// Cost factor per refresh count; the refresh handler clamps the index to the last entry.
        /// </summary>
        static uint[] reset_inhesion_cost_param = new uint[] { 0, 10, 20, 40, 60, 80, 100, 150 };
        private PlayerSkillCommandCfg mkPlayerSkillCommandCfg = null;
        private byte mbtUnlockShortCutCount;
        /// <summary>
        /// UID of the character whose skills are loaded; InitSkillOwner compares against it to tell
        /// a map change from a different character.
        /// </summary>
        private UnitID mkSelfID = null;
        private LocalPlayer mkSelfActor = null;
        private EventCtrl mkEventCtrl;
    }
}
