/*
 * Lets the player donate silver or gold to the guild in whole counts and previews what each
 * donation costs and earns. Each currency has an input whose child label holds a count. The arrow
 * buttons rewrite that text, and the label's text-change callback then calls UpdateSilver or
 * UpdateGold. Those methods parse the count into silver_time or gold_time and compute the totals.
 * The donate handlers check these cached fields rather than re-reading the label, so the cache
 * only stays current while the callbacks are hooked between InitEvent and UnInitEvent. The window
 * also hides itself when GuildManager raises its removal callback.
 */
using UnityEngine;
using System;
using Text = System.Text;

namespace ly.ui
{
    public class UIGuildDonateWindow : UIBaseWindow
    {
        /// <summary>
        /// Silver cost of one donation count. Example: a count of 3 costs 30000 silver.
        /// </summary>
        public const uint SILVER = 10000;
        public const uint GOLD = 1;
        /// <summary>
        /// Contribution earned per gold. Example: 3 gold gives (uint)(3 * 5.0f) = 15 contribution.
        /// </summary>
        public const float GOLD_CONTR = 5.0f;

        public UIImageButton ButtonClose;
        public UIImageButton ButtonLeftSilver;
        public UIImageButton ButtonRightSilver;
        public UIImageButton ButtonLeftGold;
        public UIImageButton ButtonRightGold;
        public UIImageButton ButtonDonateSilver;
        public UIImageButton ButtonDonateGold;

        public UIInput InputSilver;
        public UIInput InputGold;

        public UILabel LabelResultSilver;
        public UILabel LabelResultGold;
        public UILabel LabelSilver;
        public UILabel LabelGold;

        /// <summary>
        /// Counts parsed from the labels by the Update methods and sent to the server as they are.
        /// </summary>
        uint gold_time = 0;
        uint silver_time = 0;

        /// <summary>
        /// Currency totals derived from those counts and compared against the actor's balances
        /// before sending.
        /// </summary>
        uint gold = 0;
        uint silver = 0;

        public UIGuildDonateWindow() 
        {
            mPrefabName = "UIGuildDonateWindow";
        }

        protected override void InitUI()
        {
            Transform buttonTransform;
            buttonTransform = mUIObject.transform.Find("Panel/ButtonClose");
            ButtonClose = buttonTransform.GetComponent<UIImageButton>();
            buttonTransform = mUIObject.transform.Find("Panel/ButtonDonateGold");
            ButtonDonateGold = buttonTransform.GetComponent<UIImageButton>();
            buttonTransform = mUIObject.transform.Find("Panel/ButtonDonateSilver");
            ButtonDonateSilver = buttonTransform.GetComponent<UIImageButton>();
            buttonTransform = mUIObject.transform.Find("Panel/ButtonLeftGold");
            ButtonLeftGold = buttonTransform.GetComponent<UIImageButton>();
            buttonTransform = mUIObject.transform.Find("Panel/ButtonRightGold");
            ButtonRightGold = buttonTransform.GetComponent<UIImageButton>();
            buttonTransform = mUIObject.transform.Find("Panel/ButtonLeftSilver");
            ButtonLeftSilver = buttonTransform.GetComponent<UIImageButton>();
            buttonTransform = mUIObject.transform.Find("Panel/ButtonRightSilver");
            ButtonRightSilver = buttonTransform.GetComponent<UIImageButton>();

            buttonTransform = mUIObject.transform.Find("Panel/LabelResultGold");
            LabelResultGold = buttonTransform.GetComponent<UILabel>();
            buttonTransform = mUIObject.transform.Find("Panel/LabelResultSilver");
            LabelResultSilver = buttonTransform.GetComponent<UILabel>();

            //得到input控件的实例
            buttonTransform = mUIObject.transform.Find("Panel/InputGold");
            InputGold = buttonTransform.GetComponent<UIInput>();
            //得到子类中的Label
            LabelGold = buttonTransform.GetComponentInChildren<UILabel>();
            //得到input控件的实例
            buttonTransform = mUIObject.transform.Find("Panel/InputSilver");
            InputSilver = buttonTransform.GetComponent<UIInput>();
            //得到子类中的Label
            LabelSilver = buttonTransform.GetComponentInChildren<UILabel>();

        }

        protected override void UnInitUI()
        {

        }

        protected override void InitEvent()
        {
            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonLeftGold.mOnClickBtn += OnClickLeftGoldButton;
            ButtonRightGold.mOnClickBtn += OnClickRightGoldButton;
            ButtonLeftSilver.mOnClickBtn += OnClickLeftSilverButton;
            ButtonRightSilver.mOnClickBtn += OnClickRightSilverButton;

            ButtonDonateGold.mOnClickBtn += OnClickDonateGoldButton;
            ButtonDonateSilver.mOnClickBtn += OnClickDonateSilverButton;

            // Typing and arrow clicks both change the label text, so either path refreshes the
            // preview and the cached counts.
            LabelGold.OnTextChangeCallback += TextChangeGold;
            LabelSilver.OnTextChangeCallback += TextChangeSilver;

            GuildManager.GetInstance().OnIWasRemovedCallback += OnIWasRemoved;
        }

        protected override void UnInitEvent()
        {
            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonLeftGold.mOnClickBtn -= OnClickLeftGoldButton;
            ButtonRightGold.mOnClickBtn -= OnClickRightGoldButton;
            ButtonLeftSilver.mOnClickBtn -= OnClickLeftSilverButton;
            ButtonRightSilver.mOnClickBtn -= OnClickRightSilverButton;

            ButtonDonateGold.mOnClickBtn -= OnClickDonateGoldButton;
            ButtonDonateSilver.mOnClickBtn -= OnClickDonateSilverButton;

            LabelGold.OnTextChangeCallback -= TextChangeGold;
            LabelSilver.OnTextChangeCallback -= TextChangeSilver;

            GuildManager.GetInstance().OnIWasRemovedCallback -= OnIWasRemoved;
        }

        /// <summary>
        /// Recomputes both previews from whatever the labels currently hold, so the counts and
        /// totals match the visible text each time the window resets.
        /// </summary>
        protected override void ResetVar()
        {
            UpdateSilver();
            UpdateGold();
        }

        protected void TextChangeSilver(UILabel caller)
        {
            UpdateSilver();
        }
        protected void TextChangeGold(UILabel caller)
        {
            UpdateGold();
        }

        protected void UpdateSilver()
        {
            // A failed parse, such as empty text, sets the count to 0, giving a total and preview
            // of 0.
            UInt32.TryParse(LabelSilver.text, out silver_time);
            silver = silver_time * SILVER;
            // Dividing by SILVER returns the count itself. Example: a count of 3 gives silver
            // 30000 and gx 3, shown as both contribution and guild funds.
            UInt32 gx = silver / SILVER;
            // The total cost is passed through Maths.Util.MakeItTenThousand after an int cast, and
            // gx appears twice because contribution and guild funds are equal.
            string sResult = string.Format("总计花费：{0}银币\n\n总计获得：{1}贡献\n          {2}军团资金", Maths.Util.MakeItTenThousand((int)silver), gx, gx);
            LabelResultSilver.text = sResult;
        }
        protected void UpdateGold()
        {
            UInt32.TryParse(LabelGold.text, out gold_time);
            gold = gold_time;
            // The gold total equals the count, and contribution is that count times GOLD_CONTR,
            // truncated by the cast to uint.
            UInt32 gx = (UInt32)((float)gold * GOLD_CONTR);
            string sResult = string.Format("总计花费：{0}金币\n\n总计获得：{1}贡献\n          {2}军团资金", Maths.Util.MakeItTenThousand((int)gold), gx, gx);
            LabelResultGold.text = sResult;
        }

        protected void OnClickCloseButton()
        {
            Hide();
        }

        protected void OnClickDonateSilverButton()
        {
            // The count is unsigned, so this only rejects 0.
            if (silver_time <= 0)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_GUILD_INPUT_TIME);
                return;
            }
            // Both sides are compared as long, so the uint total is not narrowed against the
            // actor's balance.
            if ((long)silver > DBActor.LocalActorInfo.silver)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_NOT_ENOUGH_SILVER);
                return;
            }
            // Sends the currency code 1 for silver with the count, not the silver amount. The gold
            // handler sends 2 with the gold count.
            GuildManager.SendReqGuildContribute(1, silver_time);
        }
        protected void OnClickDonateGoldButton()
        {
            if (gold_time <= 0)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_GUILD_INPUT_TIME);
                return;
            }
            if ((long)gold > DBActor.LocalActorInfo.gold)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TwGetLangRes.LangType.LANG_NOT_ENOUGH_GOLD);
                return;
            }
            GuildManager.SendReqGuildContribute(2, gold_time);
        }

        /// <summary>
        /// Decrements the silver count but never below 0. Text that does not parse is treated as 0
        /// and written back as "0", which also triggers UpdateSilver.
        /// </summary>
        protected void OnClickLeftSilverButton()
        {
            UInt32 c = 0;
            UInt32.TryParse(LabelSilver.text, out c);
            if (c >= 1)   //数量不允许小于0
            {
                c = c - 1;
            }
            LabelSilver.text = c.ToString();
        }

        /// <summary>
        /// Increments the parsed count; text that does not parse becomes "1". Setting the text
        /// triggers UpdateSilver.
        /// </summary>
        protected void OnClickRightSilverButton()
        {
            UInt32 c = 0;
            UInt32.TryParse(LabelSilver.text, out c);
            c = c + 1;
            LabelSilver.text = c.ToString();
        }

        protected void OnClickLeftGoldButton()
        {
            UInt32 c = 0;
            UInt32.TryParse(LabelGold.text, out c);
            if (c >= 1)   //数量不允许小于0
            {
                c = c - 1;
            }
            LabelGold.text = c.ToString();
        }

        protected void OnClickRightGoldButton()
        {
            UInt32 c = 0;
            UInt32.TryParse(LabelGold.text, out c);
            c = c + 1;
            LabelGold.text = c.ToString();
        }

        /// <summary>
        /// Called through GuildManager's removal callback, which is subscribed only while events
        /// are initialised.
        /// </summary>
        protected void OnIWasRemoved()
        {
            Hide();
        }
    }
}
