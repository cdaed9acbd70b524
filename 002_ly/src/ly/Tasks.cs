/*
 * Describes one quest as shown to the player and turns its requirement and reward data into
 * display text. TaskInfo extends QuestInfoDB, reading the requirement and reward entries and their
 * counts from it, and adds dialogue, NPC and progress fields. GetTaskFinishDesc looks up monster,
 * item and instance names through the database manager and the item manager. The reward methods
 * scale amounts by the local actor's level through RewardFunc and filter item rewards by vocation.
 * Clone produces a per-player copy with reset status and progress.
 */
using UnityEngine;
using System.Collections.Generic;
using csv;
using zenvodor;
using zenvodor.app.quest;
using zenvodor.app.item;
using System;
using System.Runtime.CompilerServices;
using zenvodor.app.unit;

namespace ly
{
    [Serializable]
    public class AcceptTalk
    {
        public string talk;
        public string answer;
    }

    // 职业任务信息
    [Serializable]
    public class TaskInfo : QuestInfoDB
    {
        /// <summary>status: 0 may be accepted at the begin NPC, 1 is in progress, 2 may be handed in at the end NPC.</summary>
        public enum TaskStatus
        {
            TASK_UNACCEPT = 0,
            TASK_ACCEPTED = 1,
            TASK_COMPELETE = 2,
        }

        public bool reward_check_vocation;                  // 奖励需要检查职业匹配
        public string quest_name;
        public uint begin_npc_id;
        public uint end_npc_id;
        public AcceptTalk[] accept_talks;
        public string finish_talk;
        public string doing_talk;
        public string quest_desc;
        public uint instance_id;			// 所在副本
        public byte status;
        /// <summary>
        /// Progress counters kept in step with complete_required by index, so requirement i reports
        /// complete_value[i]; there are four slots.
        /// </summary>
        public short[] complete_value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskInfo()
        {
            // Four progress slots, the same size that Clone gives its copies.
            complete_value = new short[4];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskInfo Clone()
        {
            // MemberwiseClone is shallow, so reference fields such as accept_talks stay shared
            // with the source. Only complete_value is replaced, which keeps each copy's progress
            // separate, and status is reset to eStatus_Undo.
            TaskInfo result = this.MemberwiseClone() as TaskInfo;
            result.status = (byte)QuestStatus.eStatus_Undo;
            result.complete_value = new short[4];
            return result;
        }

        //完成任务的描述
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTaskFinishDesc()
        {
            // Returns an empty string when count_complete_required is 0.
            string desc = "";
            FinishRequired req;
            // The actor table is fetched once and used to name monsters by type_idx.
            csv.Table actorTable = ly.DBManager.GetInstance().GetDB<DBActor>().Table;

            // Each requirement appends its text to desc.
            for (int i = 0; i < count_complete_required; ++i)
            {
                req = complete_required[i];
                switch (req.req_idx)
                {
                    case (byte)QuestRequired.eReq_KillMonster:
                        {
                            // Kill lines name the monster from the actor table and the place from
                            // this task's own instance_id, falling back to an empty place name.
                            // With 3 kills of a required 10, the counter reads (3/10).
                            string name = actorTable.Select(req.type_idx.ToString(), "name");
                            DBInstance.Instance instance = DBManager.GetInstance().GetDB<DBInstance>().GetInstance(instance_id);
                            string iname = ""; 
                            if(instance!=null)
                                iname= instance.mName;
                            desc += string.Format("去[c8c800]{0}[-]打败{1} [c8c800]({2}/{3})[-]\n", iname, name, complete_value[i], req.val);
                        }
                        break;
                    case (byte)QuestRequired.eReq_CollectGoods:
                        {
                            ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(req.type_idx);
                            DBInstance.Instance instance = DBManager.GetInstance().GetDB<DBInstance>().GetInstance(instance_id);
                            string iname = "";
                            if (instance != null)
                                iname = instance.mName;
                            // Collect lines show no progress counter, only the place and the item
                            // name.
                            desc += string.Format("去[c8c800]{0}[-]收集道具{1}\n", iname, itemInfo.name);
                        }
                        break;
                    case (byte)QuestRequired.eReq_Arena:
                        // Only the kill, collect and instance-clear lines end with a newline. The
                        // remaining cases append text with no separator, so several of them run
                        // together on one line.
                        desc += string.Format("去角斗场进行[c8c800]{0}[-]场排位战",req.val);
                        break;
                    case (byte)QuestRequired.eReq_Task:
                        {
                            // Here type_idx is itself an instance id, unlike the kill case, which
                            // uses the task's instance_id. An unknown instance skips this
                            // requirement's text entirely.
                            DBInstance.Instance inst = DBManager.GetInstance().GetDB<DBInstance>().GetInstance(req.type_idx);
                            if (inst == null)
                                continue;

              
                            desc += string.Format("通关[c8c800]{0} ({1}/{2})[-]\n", inst.mName, complete_value[i], req.val);
                        }
                        break;
                    case (byte)QuestRequired.EReq_StrengthAll:
                        desc +="装备强化";
                        break;
                    case (byte)QuestRequired.EReq_IncActiveSkillAll:
                        desc += "主动技能升级";
                        break;
                    case (byte)QuestRequired.eReq_UpgradeSkillAll:
                        desc += "被动技能升级";
                        break;
                    case (byte)QuestRequired.eReq_UpgradePetSkillAll:
                        desc += "宠物被动技能升级";
                        break;
                    case (byte)QuestRequired.eReq_GemCompose:
                        desc += "宝石合成";
                        break;
                    case (byte)QuestRequired.eReq_PvpMagic:
                        desc += "进行封魔";
                        break;
                    case (byte)QuestRequired.eReq_PetHungry:
                        desc += "喂养宠物";
                        break;
                    case (byte)QuestRequired.eReq_OpenTreasure:
                        desc += "开启宝藏";
                        break;
                    case (byte)QuestRequired.eReq_GainGod:
                        desc += "获取神格";
                        break;
                    // The three spending counters print req.val as a number of times.
                    case (byte)QuestRequired.EReq_CountGold:
                        desc += string.Format("消费金币[c8c800]{0}[-]次", req.val);
                        break;
                    case (byte)QuestRequired.EReq_CountBindGold:
                        desc += string.Format("消费绑定金币[c8c800]{0}[-]次", req.val);
                        break;
                    case (byte)QuestRequired.EReq_CountBindMoney:
                        desc += string.Format("消费绑定银币[c8c800]{0}[-]次", req.val);
                        break;
                    case (byte)QuestRequired.EReq_WearWeapon:
                        desc += "装备武器";
                        break;
                    case (byte)QuestRequired.EReq_Horoscope:
                        desc += string.Format("星盘占星[c8c800]{0}[-]次", req.val);
                        break;
                    case (byte)QuestRequired.EReq_Tarot:
                        desc += string.Format(" 塔罗牌占卜[c8c800]{0}[-]次",req.val);
                        break;
                    case (byte)QuestRequired.EReq_AnyInstance:
                        desc +="通关任意副本";
                        break;
                    case (byte)QuestRequired.EReq_AnyKill:
                        desc += "击杀任意怪物";
                        break;
                    // Requirement kinds not listed add nothing.
                    default:
                        break;
                }
            }
            return desc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int RewardFunc(float a, float b, float c, float d)
        {
            // Rewards depend on the local player's level; without local actor info, every scaled
            // reward shows as 0.
            ActorInfo info = DBActor.LocalActorInfo;
            if (info == null)
                return 0;

            int level = info.level;

            // The result is quadratic in level, scaled by d and truncated toward zero. For
            // example, a=1, b=2, c=3, d=0.5 at level 10 gives (100+20+3)*0.5 = 61.5, returned as
            // 61.
            return (int)((a * level * level + b * level + c) * d);
        }
        // 任务奖励
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRewardDesc(out List<int> item)
        {
            // Entries are separated by a trailing space, and item rewards add no text.
            string desc = "";
            List<int> listitem = new List<int>();
            for (int i = 0; i < reward_count; ++i)
            {
                QuestReward reward = this.reward[i];

                // Computed for every reward, though only experience, money and exploit use it.
                // eReward_Coin and eReward_BindCoin show reward_parm0 unscaled.
                int result = RewardFunc(reward.reward_parm0,
                    reward.reward_parm1, reward.reward_parm2, reward.reward_parm3);

                if (reward.reward_type == (byte)QuestRewardType.eReward_exp)
                {
                    desc += "经验 [c8c800]" + result + "[-] ";
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_Coin)
                {
                    desc += "金币 [c8c800]" + reward.reward_parm0 + "[-] ";
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_BindCoin)
                {
                    desc += "绑定金币 [c8c800]" + reward.reward_parm0 + "[-] ";
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_Money)
                {
                    desc += "银币 [c8c800]" + result + "[-] ";
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_exploit)
                {
                    desc += "战功 [c8c800]" + result + "[-] ";
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_Item)
                {
                    // An item id of 0 is skipped. Items go into the out list rather than into the
                    // text.
                    if (reward.reward_parm0 == 0)
                        continue;

                    // With vocation checking on, an item is listed only when its info exists and
                    // the local actor's vocation_type equals need_vocation. A missing actor or
                    // item drops it without notice.
                    if (reward_check_vocation)
                    {
                        DBItem db = DBManager.GetInstance().GetDB<DBItem>();
                        ItemTypeInfo item_info = db.GetItemInfoByID((uint)reward.reward_parm0);
                        if (item_info != null)
                        {
                            if (DBActor.LocalActorInfo != null && DBActor.LocalActorInfo.vocation_type == item_info.need_vocation)
                            {
                                listitem.Add((int)reward.reward_parm0);
                            }

                        }
                    }
                    else
                    {
                        listitem.Add((int)reward.reward_parm0);
                    }
                }
            }
        
            // item is always assigned, and is empty when no item reward qualifies.
            item = listitem;
            return desc;
        }


        // 任务奖励
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetRewardDesc(out List<int> item, out List<string> strtip)
        {
            // Uses the same selection rules as the string overload, but each reward becomes its
            // own entry with a gain prefix and no closing colour tag, so callers can lay the
            // entries out separately.
            List<string> desc = new List<string>();
            List<int> listitem = new List<int>();
            for (int i = 0; i < reward_count; ++i)
            {
                QuestReward reward = this.reward[i];

                int result = RewardFunc(reward.reward_parm0,
                    reward.reward_parm1, reward.reward_parm2, reward.reward_parm3);

                if (reward.reward_type == (byte)QuestRewardType.eReward_exp)
                {
                    desc.Add("获得经验 [c8c800]" + result );
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_Coin)
                {
                    desc.Add("获得金币 [c8c800]" + reward.reward_parm0);
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_BindCoin)
                {
                    desc.Add("获得绑定金币 [c8c800]" + reward.reward_parm0);
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_Money)
                {
                    desc.Add("获得银币 [c8c800]" + result);
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_exploit)
                {
                    desc.Add("获得战功 [c8c800]" + result);
                }
                else if (reward.reward_type == (byte)QuestRewardType.eReward_Item)
                {
                    if (reward.reward_parm0 == 0)
                        continue;

                    if (reward_check_vocation)
                    {
                        DBItem db = DBManager.GetInstance().GetDB<DBItem>();
                        ItemTypeInfo item_info = db.GetItemInfoByID((uint)reward.reward_parm0);
                        if (item_info != null)
                        {
                            if (DBActor.LocalActorInfo != null && DBActor.LocalActorInfo.vocation_type == item_info.need_vocation)
                            {
                                listitem.Add((int)reward.reward_parm0);
                            }

                        }
                    }
                    else
                    {
                        listitem.Add((int)reward.reward_parm0);
                    }
                }
            }

            // Both outs are always assigned, possibly empty.
            strtip = desc;
            item = listitem;
        }
}
}
