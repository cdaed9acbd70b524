/*
 * Collects a guild name and validates it before sending a creation request through GuildManager.
 * InitUI looks up each control by path and leaves it null if the path is missing. Every later use
 * checks for null, so a prefab that lacks a control simply disables that part. A create click runs
 * its checks in a fixed order, and the first check that fails shows its message and stops.
 */
using ly;
using UnityEngine;
using Text = System.Text;

namespace ly.ui
{
    public class UIGuildCreateWindow : UIBaseWindow
    {
        //========================================================
        public UIImageButton ButtonCreate;
        public UIImageButton ButtonCancel;
        public UIInput InputName;
        public UILabel LabelName;

        //========================================================

        public UIGuildCreateWindow()
            : base()
        {
            mPrefabName = "UIGuildCreateWindow";
        }


        protected override void InitUI()
        {
            Transform buttonTransform;

            buttonTransform = mUIObject.transform.Find("Panel/ButtonCreate");
            if (null != buttonTransform)
            {
                ButtonCreate = buttonTransform.GetComponent<UIImageButton>();
            }
            buttonTransform = mUIObject.transform.Find("Panel/ButtonCancel");
            if (null != buttonTransform)
            {
                ButtonCancel = buttonTransform.GetComponent<UIImageButton>();
            }
            buttonTransform = mUIObject.transform.Find("Panel/Input");
            if (null != buttonTransform)
            {
                InputName = buttonTransform.GetComponent<UIInput>();
                // The name is read from this child label rather than from the UIInput, so
                // validation sees whatever text the label shows.
                LabelName = buttonTransform.GetComponentInChildren<UILabel>();
            }
        }

        protected override void InitEvent()
        {
            if (null != ButtonCreate)
            {
                ButtonCreate.mOnClickBtn += OnClickCreateButton;
            }
            if (null != ButtonCancel)
            {
                ButtonCancel.mOnClickBtn += OnClickCanceButton;
            }
        }

        protected override void UnInitUI()
        {

        }

        protected override void UnInitEvent()
        {
            if (null != ButtonCreate)
            {
                ButtonCreate.mOnClickBtn -= OnClickCreateButton;
            }
            if (null != ButtonCancel)
            {
                ButtonCancel.mOnClickBtn -= OnClickCanceButton;
            }
        }

        protected override void ResetVar()
        {
            if (null != InputName)
            {
                // Deselects the input on reset, so the window does not reopen with the text field
                // focused.
                InputName.selected = false;
            }
        }

        /// <summary>
        /// The level, silver and VIP checks run before the name is examined. If LabelName is null,
        /// a click that passes those checks sends nothing.
        /// </summary>
        protected void OnClickCreateButton()
        {
            //需要等级至少18级、银币至少50万、vip至少1级
            if (DBActor.LocalActorInfo.level < 18)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_ACTIVITY_GUILD_CREATE_LEVEL_ERROR);
                return;
            }
            if (DBActor.LocalActorInfo.silver < 500000)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_NOT_ENOUGH_SILVER);
                return;
            }

            if (DBActor.LocalActorInfo.vip_level < 1)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_NEED_GOLD_BUY_SILVER);
                return;
            }

            if (null != LabelName)
            {
                Text::UTF8Encoding encode = new System.Text.UTF8Encoding();
                byte[] bytes = encode.GetBytes(LabelName.text);

                // The length is measured in UTF-8 bytes, not characters. Example: "abc" is 3 bytes
                // and is rejected. Two CJK characters are 6 bytes and pass, while seven are 21
                // bytes and are rejected.
                if (bytes.Length < 4 || bytes.Length > 18)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_NAME_REQ);
                    return;
                }
                // A name that fails the forbidden-keyword check gets a notice dialog rather than a
                // short notify message.
                if (DBManager.GetInstance().GetDB<DBForbiddenKeyword>().IsStringVaild(LabelName.text) == false)
                {
                    UIManager.GetInstance().ShowNoticeDlg("军团名字非法，请重新输入");
                    return;
                }
                // Only the request is sent here; this window is not hidden on success.
                GuildManager.SendReqGuildCreate(LabelName.text);
            }
        }

        protected void OnClickCanceButton()
        {
            Hide();
        }
    }
}
