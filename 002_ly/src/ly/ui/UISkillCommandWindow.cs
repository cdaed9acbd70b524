using System.Collections.Generic;
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// Edits the key sequence (command) that casts one skill: it opens on the skill's current
    /// command from RockCommandSystem, each operation button appends its operation, the clear
    /// button empties the sequence, and the save button hands it to
    /// SkillManager.SetCustomSkillCommand.
    /// </summary>
    public class UISkillCommandWindow : UIBaseWindow
    {
        private static readonly string[] SOpButtons = { "BtnUp", "BtnDown", "BtnBack", "BtnForward", "BtnAttack", "BtnJump" };
        private static readonly DBCommandList.Command.OPFlag[] SOps =
        {
            DBCommandList.Command.OPFlag.OP_Up,
            DBCommandList.Command.OPFlag.OP_Down,
            DBCommandList.Command.OPFlag.OP_Back,
            DBCommandList.Command.OPFlag.OP_Forward,
            DBCommandList.Command.OPFlag.OP_Attack,
            DBCommandList.Command.OPFlag.OP_Jump,
        };
        private static readonly string[] SOpNames = { "↑", "↓", "←", "→", "攻", "跳" };

        private UIImageButton mCloseBtn;
        private UIImageButton mClearBtn;
        private UIImageButton mSaveBtn;
        private UIButton[] mOpBtns = new UIButton[SOpButtons.Length];
        private UILabel mSkillNameLabel;
        private UILabel mCommandLabel;
        private uint mSkillId;
        private List<DBCommandList.Command.OPFlag> mOps = new List<DBCommandList.Command.OPFlag>();

        public UISkillCommandWindow()
        {
            mPrefabName = "UISkillCommandWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();
            mCloseBtn = FindChild("CloseBtn").GetComponent<UIImageButton>();
            mClearBtn = FindChild("ClearBtn").GetComponent<UIImageButton>();
            mSaveBtn = FindChild("SaveBtn").GetComponent<UIImageButton>();
            mSkillNameLabel = FindChild("SkillNameLabel").GetComponent<UILabel>();
            mCommandLabel = FindChild("CommandLabel").GetComponent<UILabel>();
            for (int i = 0; i < SOpButtons.Length; i++)
            {
                mOpBtns[i] = FindChild(SOpButtons[i]).GetComponent<UIButton>();
                mOpBtns[i].Param = SOps[i];
            }
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mCloseBtn.mOnClickBtn = Hide;
            mClearBtn.mOnClickBtn = OnClickClearBtn;
            mSaveBtn.mOnClickBtn = OnClickSaveBtn;
            foreach (UIButton btn in mOpBtns)
            {
                btn.mOnClickBtnEx = OnClickOpBtn;
            }
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            if (mCloseBtn != null)
            {
                mCloseBtn.mOnClickBtn = null;
                mClearBtn.mOnClickBtn = null;
                mSaveBtn.mOnClickBtn = null;
                foreach (UIButton btn in mOpBtns)
                {
                    btn.mOnClickBtnEx = null;
                }
            }
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            DBSkillSev db = DBSkillSev.GetInstance();
            DBSkillSev.SkillInfoSev info = (db != null) ? db.GetSkillInfo(mSkillId) : null;
            mSkillNameLabel.text = (info != null) ? info.mstrName : "";
            string text = "";
            foreach (DBCommandList.Command.OPFlag op in mOps)
            {
                int index = System.Array.IndexOf(SOps, op);
                text += (index >= 0) ? SOpNames[index] : op.ToString();
            }
            mCommandLabel.text = text;
        }

        /// <summary>
        /// Selects the skill to edit and starts from its current command.
        /// </summary>
        public void SetSelectedSkillItem(uint skillId)
        {
            mSkillId = skillId;
            mOps.Clear();
            RockCommandSystem.Command cmd = Singleton<RockCommandSystem>.GetInstance().GetSkillCommandBySkillID(skillId);
            if (cmd != null)
            {
                mOps.AddRange(cmd.mItems);
            }
            if (mUIObject != null)
            {
                ResetUI();
            }
        }

        private void OnClickOpBtn(UIButton btn)
        {
            mOps.Add((DBCommandList.Command.OPFlag)btn.Param);
            ResetUI();
        }

        private void OnClickClearBtn()
        {
            mOps.Clear();
            ResetUI();
        }

        private void OnClickSaveBtn()
        {
            SkillManager.GetInstance().SetCustomSkillCommand(mSkillId, new List<DBCommandList.Command.OPFlag>(mOps));
            Hide();
        }
    }
}
