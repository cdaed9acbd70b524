/*
 * Links the three shortcut skill buttons and the rock button to skill ids and MP costs once in
 * Awake. Each frame it greys out any button whose skill costs more MP than the local player has.
 * For affordable skills it shows a child named Mask while the skill's next action is in cooldown.
 * When that mask is switched on, the skill's cooldown instance is passed to the mask's
 * SkillButtonRotate, which animates the fill.
 */
using ly;
using System.Collections.Generic;
using zenvodor.app.unit;
using UnityEngine;

public class SkillButtonUpdate : MonoBehaviour
{
    /// <summary>
    /// One entry per button that will be refreshed: the button itself, plus the skill id and MP
    /// cost read from the skill table.
    /// </summary>
    private class SkillData
    {
        public UIButton skillBtn;

        public uint mpCost;

        public uint mSkillId;
    }

    /// <summary>
    /// Only buttons whose skill info was found end up here; Update walks this list and nothing
    /// else.
    /// </summary>
    private List<SkillData> activeSkillDatas;

    private List<uint> skillIdList;

    private void Awake()
    {
        UIButton[] skillButtons = new UIButton[3];
        skillButtons[0] = veltalix.ui.UIManager.FindChildInHierarchy(base.transform, "Skill1Btn").GetComponent<UIButton>();
        skillButtons[1] = veltalix.ui.UIManager.FindChildInHierarchy(base.transform, "Skill2Btn").GetComponent<UIButton>();
        skillButtons[2] = veltalix.ui.UIManager.FindChildInHierarchy(base.transform, "Skill3Btn").GetComponent<UIButton>();
        UIButton rockButton = veltalix.ui.UIManager.FindChildInHierarchy(base.transform, "Rock1Btn").GetComponent<UIButton>();
        this.skillIdList = new List<uint>();
        byte unlockShortCut = SkillManager.GetInstance().UnlockShortCut;
        // Only unlocked slots are read, and zero ids are skipped, so the list is compacted: slots
        // [5, 0, 7] give [5, 7], and skill 7 lands on Skill2Btn.
        for (int i = 0; i < (int)unlockShortCut; i++)
        {
            uint shortCutSkillID = SkillManager.GetInstance().GetShortCutSkillID(i);
            if (shortCutSkillID != 0u)
            {
                this.skillIdList.Add(shortCutSkillID);
            }
        }
        this.activeSkillDatas = new List<SkillData>();
        // Bounded by both the compacted id count and the three buttons, so any extra unlocked
        // skills get no button.
        for (int j = 0; j < this.skillIdList.Count && j < skillButtons.GetLength(0); j++)
        {
            uint skillId = this.skillIdList[j];
            if (skillButtons[j] != null && skillId != 0u)
            {
                DBSkillSev.SkillInfoSev skillInfo = DBSkillSev.GetInstance().GetSkillInfo(skillId);
                if (skillInfo != null)
                {
                    SkillData skillData = new SkillData();
                    skillData.skillBtn = skillButtons[j];
                    skillData.mpCost = skillInfo.muiCostMPKey;
                    skillData.mSkillId = skillId;
                    this.activeSkillDatas.Add(skillData);
                }
            }
        }
        if (rockButton != null)
        {
            ActorInfo localActorInfo = DBActor.LocalActorInfo;
            if (localActorInfo == null)
            {
                // Returning here skips only the rock button, because the shortcut entries have
                // already been added.
                return;
            }
            // Vocation types 1 to 4 each pick their own rock skill id. Any other type keeps
            // uint.MaxValue, and the rock entry is added only if the skill table returns info for
            // the id that results.
            uint rockSkillId = 4294967295u;
            switch (localActorInfo.vocation_type)
            {
                case 1:
                    rockSkillId = 10199000u;
                    break;
                case 2:
                    rockSkillId = 20199000u;
                    break;
                case 3:
                    rockSkillId = 30199000u;
                    break;
                case 4:
                    rockSkillId = 40199000u;
                    break;
            }
            DBSkillSev.SkillInfoSev rockSkillInfo = DBSkillSev.GetInstance().GetSkillInfo(rockSkillId);
            if (rockSkillInfo != null)
            {
                SkillData skillData2 = new SkillData();
                skillData2.skillBtn = rockButton;
                skillData2.mpCost = rockSkillInfo.muiCostMPKey;
                skillData2.mSkillId = rockSkillId;
                this.activeSkillDatas.Add(skillData2);
            }
        }
    }

    private void Update()
    {
        // Nothing is refreshed until a LocalPlayer exists.
        LocalPlayer localPlayer = veltalix.Game.GetInstance().GetLocalPlayer() as LocalPlayer;
        if (localPlayer == null)
        {
            return;
        }
        for (int i = 0; i < this.activeSkillDatas.Count; i++)
        {
            SkillData skillData = this.activeSkillDatas[i];
            // The mask is looked up on every frame for every button, and it may be absent.
            Transform mask = skillData.skillBtn.transform.FindChild("Mask");
            // The uint cost is widened to long so the comparison cannot wrap. A cost of 30 against
            // 20 MP takes the unaffordable branch.
            if ((long)skillData.mpCost > (int)localPlayer.ActorAttribute.mp)
            {
                // Unaffordable skills are drawn with UpdateColor(false, true) and their cooldown
                // mask is hidden.
                skillData.skillBtn.UpdateColor(false, true);
                if (mask != null)
                {
                    mask.gameObject.SetActive(false);
                }
            }
            else
            {
                skillData.skillBtn.UpdateColor(true, true);
                // The player's own skill object holds the cooldown state behind this button.
                veltalix.Skill selfSkill = localPlayer.GetSelfSkill(skillData.mSkillId);
                if (selfSkill == null)
                {
                    if (mask != null)
                    {
                        mask.gameObject.SetActive(false);
                    }
                    return;
                }
                if (!selfSkill.IsNextActionInCD())
                {
                    if (mask != null)
                    {
                        mask.gameObject.SetActive(false);
                    }
                }
                else if (!(mask == null) && !mask.gameObject.activeSelf)
                {
                    // The mask is switched on only when it changes from inactive, so the cooldown
                    // instance reaches the rotator once per cooldown rather than every frame.
                    mask.gameObject.SetActive(true);
                    SkillButtonRotate rotate = mask.GetComponent<SkillButtonRotate>();
                    if (rotate != null)
                    {
                        CooldownCtrl.CDInstance nextCDInstance = selfSkill.GetNextCDInstance();
                        rotate.SetCDInstance(nextCDInstance);
                    }
                }
            }
        }
    }
}
