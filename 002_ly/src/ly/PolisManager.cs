/*
 * Keeps the client's copy of the player's polis data: the level, the income draw count and one
 * building id per slot. It also handles the requests and replies that change this data. Requests
 * go out through the static Send methods. Replies reach the static HandleServerData, which passes
 * them to the lazily created singleton; the singleton updates mPolisInfo and then calls the
 * matching callback if one is set. A building id packs three parts as Index*10000 + Class*100 +
 * Star, and most lookups split or rebuild ids this way before querying the DBPolis table. Replies
 * only arrive after RegisterAllMessage has run. Clear resets the callbacks, the request flag and
 * every building slot.
 */
using ly.ui;
using Net;
using System;
using zenvodor.app.polis;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using zenvodor.app.unit;
using UnityEngine;

namespace ly
{
    public class PolisManager
    {
        /// <summary>
        /// Holds the three parts of a packed building id; GetBuildStatusInfo produces it.
        /// </summary>
        public class BuildStatusInfo
        {
            public uint Index;
            public uint Class;
            public uint Star;
        }

        /// <summary>
        /// Each callback runs only after its reply has been written into mPolisInfo, so handlers
        /// read the updated data. Clear sets all three back to null.
        /// </summary>
        public delegate void deleNotifyPolisInfo();
        public delegate void deleDrawPolisIncome();
        public delegate void deleBuildingLevelUp(uint oldID, uint newID);
        public deleNotifyPolisInfo NotifyPolisInfoCallback = null;//点击封魔主界面时接收服务器信息
        public deleDrawPolisIncome DrawPolisIncomeCallback = null;//点击领取收益后接收到服务器返回的信息
        public deleBuildingLevelUp BuildingLevelUpCallback = null;//建筑升级完毕后接收到服务器返回的信息

        private static PolisManager instance = null;
        /// <summary>
        /// Set only when a polis info notification arrives, and reset by Clear. While it is true,
        /// SendReqPolisInfo sends nothing. Being static, it lives outside the instance.
        /// </summary>
        private static bool HasReqPolisInfo = false;

        private PolisObjectInfo mPolisInfo = null;
        private DBPolis mDB = null;

        #region  PolisManager成员函数
        /// <summary>
        /// Private, so instances come only from GetInstance. The DBPolis table is fetched once here
        /// and kept for the singleton's lifetime.
        /// </summary>
        private PolisManager()
        {
            mPolisInfo = new PolisObjectInfo();
            mDB = DBManager.GetInstance().GetDB<DBPolis>();
            InitBuildingID();
        }
        public static PolisManager GetInstance()
        {
            if (instance == null)
            {
                instance = new PolisManager();
            }
            return instance;
        }

        /// <summary>
        /// uint.MaxValue marks a slot whose building id is not known. GetBuildingRewardInfoByID
        /// treats such a slot as pointing at itself.
        /// </summary>
        protected void InitBuildingID()
        {
            for (int i = 0; i < mPolisInfo.build_idxs.Length; i++)
            {
                mPolisInfo.build_idxs[i] = uint.MaxValue;
            }
        }

        public void Clear()
        {
            NotifyPolisInfoCallback = null;
            DrawPolisIncomeCallback = null;
            BuildingLevelUpCallback = null;
            HasReqPolisInfo = false;
            InitBuildingID();
        }

        private bool mbRegisterAllMessage = false;
        /// <summary>
        /// The flag keeps repeated calls from subscribing the handler twice, and
        /// UnRegisterAllMessage only unsubscribes after a registration.
        /// </summary>
        public void RegisterAllMessage()
        {
            if (mbRegisterAllMessage)
                return;
            mbRegisterAllMessage = true;
            Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_NOTIFY_POLIS_INFO, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_DRAW_POLIS_INCOME, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_BUILDING_LEVELUP, HandleServerData);
        }

        public void UnRegisterAllMessage()
        {
            if (!mbRegisterAllMessage)
                return;
            mbRegisterAllMessage = false;
            Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_NOTIFY_POLIS_INFO, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_DRAW_POLIS_INCOME, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_BUILDING_LEVELUP, HandleServerData);
        }

        /// <summary>
        /// The request is sent first, then the income message is built locally from the gift
        /// package table and the current mPolisInfo. No message is shown when the table or the
        /// package entry is missing.
        /// </summary>
        public void DrawIncome()
        {
            SendReqDrawPolisIncome();
            DBGiftPackage giftPackage = DBManager.GetInstance().GetDB<DBGiftPackage>();
            uint ui_giftpackage_idx = 10001;
            if (giftPackage != null)
            {
                if (mPolisInfo.level >= 1)
                {
                    // Every 30 polis levels move to the next gift package: levels 1-30 use 10001
                    // and levels 31-60 use 10002. For level 45, 44 / 30 = 1, plus 10001 gives
                    // 10002. Level 0 keeps 10001.
                    ui_giftpackage_idx = (mPolisInfo.level - 1) / 30 + 10001;
                }
                GiftPackageInfoDB info = giftPackage.GetGiftPackageInfo(ui_giftpackage_idx);
                if (info == null)
                    return;
                string strName = "";
                foreach (GiftItem item in info.gift_item_info)
                {
                    // Items of type 0 are skipped. Entries after the first are joined with a
                    // separator. Each amount is the item amount times haved_draw_income_count,
                    // using the count held when this runs; ProcessRepDrawPolisIncome later
                    // replaces that count with the server's value.
                    if (item.gift_item_type != 0)
                    {
                        if ("" != strName)
                        {
                            strName += "、";
                        }
                        strName = String.Format("{0}{1}[ff0000]{2}[-]", strName, ItemManager.GetUnitModTypeName((byte)item.gift_item_idx), item.amount_value * mPolisInfo.haved_draw_income_count);
                    }
                }
                strName = "封魔收获: " + strName;
                UINotifyMessageManager.GetInstance().ShowMessage(strName);
            }

        }

        public static void SendReqDrawPolisIncome()
        {
            zenvodor.protocol.c2ss.ReqDrawPolisIncome req = new zenvodor.protocol.c2ss.ReqDrawPolisIncome();
            NetClient.GetInstance().SendData(req.ToBin());
        }

        public static void SendReqBuildingLevelup(uint type_id)
        {
            ReqLevelupBuilding req = new ReqLevelupBuilding();
            req.type_idx = type_id;
            NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// HasReqPolisInfo is not set here, only when the notification arrives, so every call made
        /// before the first reply sends a request.
        /// </summary>
        public static void SendReqPolisInfo()
        {
            if (HasReqPolisInfo)
                return;
            ReqPolisInfo req = new ReqPolisInfo();
            NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// The icon always comes from the class 1, star 0 entry of the same slot, so id 30512 looks
        /// up 30100. If that entry is missing, the result is an empty string.
        /// </summary>
        public string GetBuildingIcon(uint id)
        {
            BuildStatusInfo build_status_info = GetBuildStatusInfo(id);
            uint id_class_1_star_0 = GetBuildingID(build_status_info.Index, 1, 0);
            BuildingTypeInfo info = GetBuildInfoByID(id_class_1_star_0);
            if (info != null)
                return info.icon;
            return "";
        }

        public string GetBuildingDes(int index)
        {            
            return mDB.GetBuildingDes(index);
        }

        /// <summary>
        /// Index 0 is empty so a class number maps straight to its name; class 6 and above also
        /// give an empty string.
        /// </summary>
        static string[] mClassNames = { "", "一阶", "二阶", "三阶", "四阶", "五阶" };
        public static string GetClassName(uint Class)
        {
            if (Class >= mClassNames.Length)
                return "";
            return mClassNames[Class];
        }

        /// <summary>
        /// For example, id 30512 gives Index 3, Class 5 and Star 12. Class and Star each hold two
        /// decimal digits, so each must stay within 0-99 for GetBuildingID to rebuild the same id.
        /// </summary>
        public BuildStatusInfo GetBuildStatusInfo(uint id)
        {
            return new BuildStatusInfo
            {
                Index   = id / 10000u,
                Class   = id % 10000u / 100u,
                Star    = id % 100u,
            };
        }

        public uint GetBuildingID(uint Index, uint Class, uint Star)
        {
            uint id = Index * 10000u + Class * 100u + Star;
            return id;
        }

        #endregion

        #region  封魔提供的数据接口
        /// <summary>
        /// 获取封魔详细数据
        /// </summary>
        /// <returns>PolisObjectInfo</returns>
        public PolisObjectInfo GetPolisInfo()
        {
            return mPolisInfo;
        }
        /// <summary>
        /// 获取建筑类型信息
        /// </summary>
        /// <returns>封魔建筑类型信息</returns>
        public BuildingTypeInfo GetBuildInfoByID(uint id)
        {
            if (mDB != null)
            {
                return mDB.GetBuildInfoByID(id);
            }
            return null;
        }

        /// <summary>
        /// Fills the upgrade values for a building id: the reward of the current class, the gain
        /// and costs of the next building in the chain, and the gain from this class's star-10
        /// entry to the same star in the next class. Fields keep their defaults when the id is not
        /// in the table or its class is above 5.
        /// </summary>
        public BuildingRewardInfo GetBuildingRewardInfoByID(uint id)
        {
            PolisObjectInfo polisInfo = PolisManager.GetInstance().GetPolisInfo();

            BuildingRewardInfo rewardInfo = new BuildingRewardInfo();

            BuildStatusInfo statusInfo = GetBuildStatusInfo(id);
            BuildingTypeInfo curInfo = GetBuildInfoByID(id);
            if (curInfo == null)
                return rewardInfo;
            //层暂时不大于 5层
            if (statusInfo.Class > 5)
                return rewardInfo;
                

            // Class 1 reads attribute slot 0, and the same slot index is used for the current,
            // next and next-class entries.
            uint curIndex = statusInfo.Class - 1;

            rewardInfo.CurClassReward = curInfo.append_attribute[curIndex].value;

            //已经为该节点最终建筑时，下一个建筑ID应为自身
            uint nextID = 0;
            // A slot that still holds uint.MaxValue makes the building compare with itself, which
            // gives a NextStarReward of 0 when the entry exists.
            if (uint.MaxValue == polisInfo.build_idxs[statusInfo.Index])
                nextID = id;
            else
            {
                // At star 10 or more, NextStarReward is zeroed first. Both branches then follow
                // next_building_idx, and a next entry found below overwrites that zero.
                if (statusInfo.Star >= 10 )// << 满级又要特殊处理
                {
                    rewardInfo.NextStarReward = 0;
                    nextID = curInfo.next_building_idx;
                }
                else
                {
                    nextID = curInfo.next_building_idx;
                }
            }

            BuildingTypeInfo nextBuildingInfo = GetBuildInfoByID(nextID);
            if (nextBuildingInfo != null)
            {
                rewardInfo.ValueType = nextBuildingInfo.append_attribute[curIndex].value_type;
                rewardInfo.ModID = nextBuildingInfo.append_attribute[curIndex].mod_idx;
                rewardInfo.required_stuff = (int)nextBuildingInfo.required_stuff;
                rewardInfo.required_silver = (int)nextBuildingInfo.required_silver;
                rewardInfo.required_char_level = (int)nextBuildingInfo.required_char_level;
                rewardInfo.required_polis_level = (int)nextBuildingInfo.required_polis_level;

                rewardInfo.NextStarReward = nextBuildingInfo.append_attribute[curIndex].value - curInfo.append_attribute[curIndex].value;
            }

            // For id 20307, starMaxID is 20310 and nextClassID is 20407. When both entries exist,
            // their ValueType and ModID replace the ones taken from the next building.
            uint starMaxID = GetBuildingID(statusInfo.Index, statusInfo.Class, 10);
            uint nextClassID = GetBuildingID(statusInfo.Index, statusInfo.Class + 1, statusInfo.Star);

            BuildingTypeInfo starMaxBuildingInfo = GetBuildInfoByID(starMaxID);
            BuildingTypeInfo nextClassBuildingInfo = GetBuildInfoByID(nextClassID);

            if (nextClassBuildingInfo != null && starMaxBuildingInfo != null)
            {
                rewardInfo.ValueType = nextClassBuildingInfo.append_attribute[curIndex].value_type;
                rewardInfo.ModID = nextClassBuildingInfo.append_attribute[curIndex].mod_idx;

                rewardInfo.NextClassReward = nextClassBuildingInfo.append_attribute[curIndex].value - starMaxBuildingInfo.append_attribute[curIndex].value;
            }             

            return rewardInfo;
        }

        /// <summary>
        /// Walks slots 1 to 10 through their class 1, star 0 entries and skips slots with no entry.
        /// The first locked slot sets nMax to its required level, and later slots needing that same
        /// level still count; the first slot needing more ends the count. With actor level 20 and
        /// requirements 10, 25, 25 and 30 for slots 1-4, nMax becomes 25 at slot 2, slot 3 passes,
        /// and slot 4 returns 3. With no such slot, it returns 10.
        /// </summary>
        public uint GetShowBuildingCount()
        {
            uint nMax = 0;
            for (uint i = 1; i <= 10; ++i)
            {
                uint nID = GetBuildingID(i, 1, 0);
                BuildingTypeInfo info = GetBuildInfoByID(nID);
                if (info == null)
                    continue;
                if (info.required_char_level > DBActor.LocalActorInfo.level)
                {
                    if (nMax == 0)
                        nMax = info.required_char_level;
                    if (info.required_char_level > nMax)
                        return i - 1;
                }
            }
            return 10;
        }
        #endregion

        #region  从EventManager中生成的函数
        /// <summary>
        /// C2SS返回的数据处理
        /// </summary>
        /// <param name="protocol">网络消息协议</param>
        /// <param name="data">网络传输过来的原始数据</param>
        public static void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray bin = new ByteArray(data);
            switch (protocol)
            {
                case (ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_NOTIFY_POLIS_INFO:
                    GetInstance().ProcessNotifyPolisInfo(bin);
                    break;
                case (ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_DRAW_POLIS_INCOME:
                    GetInstance().ProcessRepDrawPolisIncome(bin);
                    break;
                case (ushort)zenvodor.protocol.ProtocolID.PID.kMSGIDX_REP_BUILDING_LEVELUP:
                    GetInstance().ProcessRepBuildingLevelUp(bin);
                    break;
            }
        }

        protected void ProcessNotifyPolisInfo(ByteArray bin)
        {
            // Marking the info as received stops further SendReqPolisInfo calls until Clear runs.
            HasReqPolisInfo = true;
            NotifyPolisInfo info = new NotifyPolisInfo();
            info.FromBin(bin);
            mPolisInfo.name = "";
            mPolisInfo.level = info.polis_level;
            // The server's left_income_count is stored in haved_draw_income_count, which is the
            // value DrawIncome multiplies amounts by.
            mPolisInfo.haved_draw_income_count = info.left_income_count;
            // Each id is stored at the slot given by its Index part, so the order in the message
            // does not matter. Slots not listed keep their earlier value, including uint.MaxValue.
            for (byte i = 0; i < info.building_count; i++)
            {
                BuildStatusInfo status = GetBuildStatusInfo(info.build_idxs[i]);
                mPolisInfo.build_idxs[status.Index] = info.build_idxs[i];
            }
            if (NotifyPolisInfoCallback != null)
            {
                NotifyPolisInfoCallback();
            }
        }

        protected void ProcessRepDrawPolisIncome(ByteArray bin)
        {
            RepDrawPolisIncome info = new RepDrawPolisIncome();
            info.FromBin(bin);
            mPolisInfo.haved_draw_income_count = info.left_income_count;
            if (DrawPolisIncomeCallback != null)
            {
                DrawPolisIncomeCallback();
            }
        }

        protected void ProcessRepBuildingLevelUp(ByteArray bin)
        {
            RepBuildingLevelup info = new RepBuildingLevelup();
            info.FromBin(bin);
            // The polis level is updated before the index check, so it changes even when the ids
            // disagree. On a mismatch, the slot and the callback are left untouched.
            mPolisInfo.level = info.polis_level;
            BuildStatusInfo oldStatus = GetBuildStatusInfo(info.old_building_idx);
            BuildStatusInfo newStatus = GetBuildStatusInfo(info.new_building_idx);
            if (newStatus.Index != oldStatus.Index)
            {
                UnityEngine.Debug.LogError(String.Format("ProcessRepBuildingLevelUp OldBuildID[{0}], NewBuildID[{1}] Two Indexes are different", info.old_building_idx, info.new_building_idx));
                return;
            }
            // Only the slot of the old id changes, and the callback receives both the old and the
            // new id.
            mPolisInfo.build_idxs[oldStatus.Index] = info.new_building_idx;
            if (BuildingLevelUpCallback != null)
            {
                BuildingLevelUpCallback(info.old_building_idx, info.new_building_idx);
            }
        }

        #endregion
    }
}
