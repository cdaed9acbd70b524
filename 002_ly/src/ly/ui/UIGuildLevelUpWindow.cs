/*
 * Shows a guild level-up window by finding its button and label children by path, wiring their
 * clicks and the guild manager's info-update callback, and redrawing the label from the guild's
 * current and next level table rows. The redraw runs when the window is reset and on each guild
 * info update. Clicking level-up only sends the request, so the window changes only when the
 * manager raises its update callback.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIGuildLevelUpWindow :UIBaseWindow
    {
        public UIImageButton ButtonClose;

        public UIImageButton ButtonLevelUp;

        public UILabel LabelInfo;

        public UIGuildLevelUpWindow()
        {
            mPrefabName = "UIGuildLevelUpWindow";
        }

        protected override void InitUI()
        {
            // The paths must match the prefab's hierarchy, because Find returns null for a missing
            // child and the .gameObject access then throws.
            ButtonClose = mUIObject.transform.Find("Panel/ButtonClose").gameObject.GetComponent<UIImageButton>();
            ButtonLevelUp = mUIObject.transform.Find("Panel/ButtonLevelUp").gameObject.GetComponent<UIImageButton>();
            LabelInfo = mUIObject.transform.Find("Panel/LabelLevelUpInfo").gameObject.GetComponent<UILabel>();
        }

        protected override void UnInitUI()
        {
        }

        protected override void InitEvent()
        {
            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonLevelUp.mOnClickBtn += OnClickLevelUpButton;
            // The manager singleton keeps a reference to this handler until it is removed in
            // UnInitEvent, so the two must stay paired.
            GuildManager.GetInstance().OnUpdateGuildInfoCallback += OnUpdateGuildInfo;
        }

        protected override void UnInitEvent()
        {
            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonLevelUp.mOnClickBtn -= OnClickLevelUpButton;
            GuildManager.GetInstance().OnUpdateGuildInfoCallback -= OnUpdateGuildInfo;
        }

        protected override void ResetVar()
        {
            base.ResetVar();

            // Redraws at once so the label and button reflect the current data without waiting for
            // the next update event.
            OnUpdateGuildInfo();
        }


        protected void OnClickCloseButton()
        {
            Hide();
        }

        protected void OnClickLevelUpButton()
        {
            GuildManager.SendReqGuildLevelup();
        }

        protected void OnUpdateGuildInfo()
        {
            var GuildInfo = GuildManager.GetInstance().GetMyGuildInfo();

            if(null!= LabelInfo)
            {
                // Cleared first so the label stays blank when there is no guild or no table row
                // for its level; in those cases the button keeps its previous state.
                LabelInfo.text = "";
            }

            if(null!= GuildInfo)
            {
                var CurrentTypeDB = GuildManager.GetInstance().GetGuildTypeInfoByLevel(GuildInfo.level);
                // A null row for the next level means the guild is at the top level, which the
                // else branch handles.
                var NextTypeDB = GuildManager.GetInstance().GetGuildTypeInfoByLevel((byte)(GuildInfo.level + 1));

                if (null == CurrentTypeDB)
                {
                    return;
                }

                // Starts true, and each unmet requirement or the top-level case sets it to false.
                var IsCanLevelUp = true;
                var LabelText = "";
                if (null != NextTypeDB)
                {

                    var CanLevelupText = CurrentTypeDB.levelup_require_exp.ToString();
                    var CanLevelupTextFundReq = CurrentTypeDB.levelup_require_fund.ToString();
                    // Costs come from the current level's row, and the comparison is strictly
                    // less. For example, exp 80 against a requirement of 100 gives a red
                    // "[ff0000]100[-]" and disables the button, while exp 100 passes.
                    if (GuildInfo.guild_exp < CurrentTypeDB.levelup_require_exp)
                    {
                        CanLevelupText = "[ff0000]" + CanLevelupText + "[-]";
                        IsCanLevelUp = false;
                    }
                    if (GuildInfo.fund < CurrentTypeDB.levelup_require_fund)
                    {
                        CanLevelupTextFundReq = "[ff0000]" + CanLevelupTextFundReq + "[-]";
                        IsCanLevelUp = false;
                    }

                    // Each row shows the current value, then the next value in yellow markup; the
                    // cost rows use the possibly red strings built above.
                    LabelText = string.Format("军团等级 : {0}→[c8c800]{1}[-]" +
                                                "\n\n军团人数上限 : {2}→[c8c800]{3}[-]" +
                                                "\n\n研究技能上限 : {4}→[c8c800]{5}[-]" +
                                                "\n\n\n升级经验消耗 : {6}" +
                                                "\n\n升级资金消耗 : {7}"
                                                , CurrentTypeDB.level
                                                , NextTypeDB.level
                                                , CurrentTypeDB.max_have_member_count
                                                , NextTypeDB.max_have_member_count
                                                , CurrentTypeDB.level
                                                , NextTypeDB.level
                                                , CanLevelupText
                                                , CanLevelupTextFundReq
                                                );
                }
                else
                {
                    IsCanLevelUp = false;
                    // The top-level text lists only the current row's values.
                    LabelText = string.Format("已达到最高等级\n\n军团等级 : {0}\n\n军团人数上限 : {1}\n\n研究技能上限 : {2}"
                                            , CurrentTypeDB.level
                                            , CurrentTypeDB.max_have_member_count
                                            , CurrentTypeDB.level
                                            );
                }

                if(null!= LabelInfo)
                {
                    LabelInfo.text = LabelText;
                }

                if(null!= ButtonLevelUp)
                {
                    // Sets both the button's isEnabled flag and the component's enabled flag from
                    // the same result.
                    ButtonLevelUp.isEnabled = IsCanLevelUp;
                    ButtonLevelUp.enabled = IsCanLevelUp;
                }
            }
        }
    }

}
