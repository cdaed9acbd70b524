/*
 * Shows the result screen after an arena battle, built from a RepGameEnd handed over through
 * SetBattleResult. InitUI looks up the child widgets, and InitEvent then wires the exit button and
 * three drop item buttons, so InitEvent relies on the arrays InitUI builds. ResetUI picks win or
 * loss visuals and fills either the team reward panel or up to two resource labels, depending on
 * the current instance type. It then calls UpdateDropItems, which also keeps the drop list for
 * item clicks. Nothing is filled while no result is set.
 */
namespace ly.ui
{
    using System;
    using System.Collections.Generic;
    using Net;
    using zenvodor.app.item;
    using static zenvodor.protocol.c2ss;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    public class UIArenaRewardWindow : UIBaseWindow
    {
        private UIImageButton mExitInstBtn;
        private UILabel[] mRewardTypeLabel;
        private UILabel[] mRewardValueLabel;
        private UILabel[] mRewardTeamValue;
        private GameObject mVictory;
        private GameObject mFailed;
        private GameObject mKoEffect;
        private GameObject mPage;
        /// <summary>
        /// Result set by SetBattleResult. ResetUI and UpdateDropItems read it, and ResetUI skips
        /// all filling while it is null.
        /// </summary>
        private RepGameEnd mBattleResult;
        private GameObject mkResourceNormal;
        private GameObject mkResourceTeam;
        private GameObject mkItemGameobject;
        private UITexture[] mItemTextures;
        private UILabel[] mItemCount;
        private UIButton[] mItemButton;
        private UISpriteAnimation[] mDropItemEffects;
        /// <summary>
        /// Drops from the last result, kept so OnClickItem can map a slot index to an item type.
        /// </summary>
        private DropItem[] mDropItems;
        private const int SMaxCount = 3;

        public UIArenaRewardWindow()
        {
            // Allocated here rather than in InitUI, which fills its three entries by name.
            this.mRewardTeamValue = new UILabel[3];
            this.mPrefabName = "UIArenaRewardWindow";
        }

        public void SetBattleResult(RepGameEnd result)
        {
            this.mBattleResult = result;
        }

        protected override void HideUI()
        {
            base.HideUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            this.mExitInstBtn.mOnClickBtn = new UIImageButton.OnClickBtn(this.OnClickExitInstBtn);
            for (int i = 0; i < this.mItemButton.Length; i++)
            {
                UIButton button = this.mItemButton[i];
                // The slot index rides on the button so the shared OnClickItem handler knows which
                // drop was pressed.
                button.Param = i;
                // Combine adds this handler next to any handlers already on the button instead of
                // replacing them. UnInitEvent removes it the same way.
                button.mOnClickBtnEx = (UIButton.OnClickBtnEx) Delegate.Combine(button.mOnClickBtnEx, new UIButton.OnClickBtnEx(this.OnClickItem));
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            this.mExitInstBtn = base.FindChild("ExitInstBtn").GetComponent<UIImageButton>();
            this.mkResourceNormal = base.FindChild("ResourceNormal").gameObject;
            // There are two resource slots only, so the normal panel shows at most two of the
            // three reward kinds.
            this.mRewardTypeLabel = new UILabel[2];
            this.mRewardTypeLabel[0] = base.FindChild("Reward0TypeLabel").GetComponent<UILabel>();
            this.mRewardTypeLabel[1] = base.FindChild("Reward1TypeLabel").GetComponent<UILabel>();
            this.mRewardValueLabel = new UILabel[2];
            this.mRewardValueLabel[0] = base.FindChild("Reward0ValueLabel").GetComponent<UILabel>();
            this.mRewardValueLabel[1] = base.FindChild("Reward1ValueLabel").GetComponent<UILabel>();
            this.mkResourceTeam = base.FindChild("ResourceTeam").gameObject;
            this.mRewardTeamValue[0] = this.mkResourceTeam.transform.Find("LabelTeamExp").GetComponent<UILabel>();
            this.mRewardTeamValue[1] = this.mkResourceTeam.transform.Find("LabelTeamStartStone").GetComponent<UILabel>();
            this.mRewardTeamValue[2] = this.mkResourceTeam.transform.Find("LabelTeamHonor").GetComponent<UILabel>();
            this.mVictory = base.FindChild("Victory");
            this.mFailed = base.FindChild("Failed");
            this.mKoEffect = base.FindChild("KoEffect");
            this.mPage = base.FindChild("Page");
            this.mkItemGameobject = base.FindChild("DropItems");
            this.mItemTextures = new UITexture[3];
            this.mItemCount = new UILabel[3];
            this.mItemButton = new UIButton[3];
            this.mDropItemEffects = new UISpriteAnimation[3];
            // Children are found by the name suffixes 0 to 2, with one texture, count, button and
            // effect for each drop slot.
            for (int i = 0; i < 3; i++)
            {
                this.mItemTextures[i] = this.mkItemGameobject.transform.Find("ItemTex" + i.ToString()).GetComponent<UITexture>();
                this.mItemCount[i] = this.mkItemGameobject.transform.Find("ItemCount" + i.ToString()).GetComponent<UILabel>();
                this.mItemButton[i] = this.mkItemGameobject.transform.Find("ItemButton" + i.ToString()).GetComponent<UIButton>();
                this.mDropItemEffects[i] = this.mkItemGameobject.transform.Find("ItemEffect" + i.ToString()).GetComponent<UISpriteAnimation>();
            }
        }

        private void OnClickExitInstBtn()
        {
            // Sends the exit request to the server and tells local listeners at once, without
            // waiting for a reply.
            ReqExitInstance reqExitInstance = new ReqExitInstance();
            NetClient.GetInstance().SendData(reqExitInstance.ToBin());
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_EXITINSTANCE, new CEventBaseArgs());
        }

        private void OnClickItem(UIButton btn)
        {
            int x = (int) btn.Param;
            // A click on a slot with no drop behind it, or a click before any result, does
            // nothing. With two drops, slot 2 is ignored.
            if ((this.mDropItems != null) && (x < this.mDropItems.Length))
            {
                UIPropPopUpDlg popwind = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                if (popwind != null)
                {
                    // The popup gets the drop's item type id and is placed by the clicked button's
                    // position and scale.
                    popwind.Param.group = 0;
                    popwind.Param.id = this.mDropItems[x].item_type_idx;
                    popwind.Param.index = 0;
                    popwind.CallerPos = btn.transform.position;
                    popwind.CallerSize = btn.transform.localScale;
                    popwind.ShowCommon();
                }
            }
        }

        /// <summary>
        /// Runs when the KO fade ends on a win, showing the page and the victory banner that
        /// ResetUI hid.
        /// </summary>
        private void OnKoEffectEnd(UITweener tw)
        {
            this.mPage.SetActive(true);
            this.mVictory.SetActive(true);
            this.mFailed.SetActive(false);
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            if (this.mBattleResult != null)
            {
                // A result of 1 plays the win sequence, and any other value is treated as a loss.
                if (this.mBattleResult.result == 1)
                {
                    NGUITools.PlaySound(UIManager.GetInstance().UIMain.WinSound, 1f, 1f);
                    this.mPage.SetActive(false);
                    this.mKoEffect.SetActive(true);
                    this.mVictory.SetActive(false);
                    this.mFailed.SetActive(false);
                    // Fades the KO effect to alpha 0 over 1.67 seconds. The page stays hidden
                    // until OnKoEffectEnd.
                    TweenAlpha ta = TweenAlpha.Begin(this.mKoEffect, 1.67f, 0f);
                    ta.onFinished = new UITweener.OnFinished(this.OnKoEffectEnd);
                }
                else
                {
                    NGUITools.PlaySound(UIManager.GetInstance().UIMain.LoseSound, 1f, 1f);
                    // On a loss the page and the failed banner appear at once, with no KO effect.
                    this.mPage.SetActive(true);
                    this.mKoEffect.SetActive(false);
                    this.mVictory.SetActive(false);
                    this.mFailed.SetActive(true);
                }
                // Instance type 10 uses the team panel with three values, and every other type
                // uses the two resource slots.
                if (Game.GetInstance().CurInstanceType == 10)
                {
                    this.mkResourceTeam.SetActive(true);
                    this.mkResourceNormal.SetActive(false);
                    this.mRewardTeamValue[0].text = "+" + this.mBattleResult.team_exp.ToString();
                    this.mRewardTeamValue[1].text = "+" + this.mBattleResult.star_stone.ToString();
                    this.mRewardTeamValue[2].text = "+" + this.mBattleResult.honor_point.ToString();
                }
                else
                {
                    this.mkResourceTeam.SetActive(false);
                    this.mkResourceNormal.SetActive(true);
                    // All four labels are disabled first, so slots without a reward don't keep
                    // text from an earlier result.
                    this.mRewardTypeLabel[0].enabled = false;
                    this.mRewardTypeLabel[1].enabled = false;
                    this.mRewardValueLabel[0].enabled = false;
                    this.mRewardValueLabel[1].enabled = false;
                    // Nonzero rewards are collected in a fixed order: stuff, then silver, then
                    // honor, tagged 0, 1 and 2.
                    List<RewardItem> rewardList = new List<RewardItem>();
                    if (this.mBattleResult.stuff != 0)
                    {
                        RewardItem item = new RewardItem(0, this.mBattleResult.stuff);
                        rewardList.Add(item);
                    }
                    if (this.mBattleResult.silver != 0)
                    {
                        RewardItem item = new RewardItem(1, this.mBattleResult.silver);
                        rewardList.Add(item);
                    }
                    if (this.mBattleResult.honor != 0)
                    {
                        RewardItem item = new RewardItem(2, this.mBattleResult.honor);
                        rewardList.Add(item);
                    }
                    // Only the first two collected rewards are shown. With stuff 0, silver 500 and
                    // honor 20, slot 0 shows silver +500 and slot 1 shows honor +20. If all three
                    // are nonzero, honor is left out.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i < rewardList.Count)
                        {
                            this.mRewardTypeLabel[i].enabled = true;
                            this.mRewardValueLabel[i].enabled = true;
                            // The type tag chooses the fixed label text, and the value label
                            // formats the matching field of the battle result.
                            switch (rewardList[i].rewardType)
                            {
                                case 0:
                                    this.mRewardTypeLabel[i].text = "魂石";
                                    this.mRewardValueLabel[i].text = string.Format("+{0}", this.mBattleResult.stuff);
                                    break;

                                case 1:
                                    this.mRewardTypeLabel[i].text = "银币";
                                    this.mRewardValueLabel[i].text = string.Format("+{0}", this.mBattleResult.silver);
                                    break;

                                case 2:
                                    this.mRewardTypeLabel[i].text = "战功";
                                    this.mRewardValueLabel[i].text = string.Format("+{0}", this.mBattleResult.honor);
                                    break;
                            }
                        }
                    }
                }
                // Drop items are refreshed for wins and losses alike.
                this.UpdateDropItems();
            }
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            this.mExitInstBtn.mOnClickBtn = null;
            for (int i = 0; i < this.mItemButton.Length; i++)
            {
                UIButton button = this.mItemButton[i];
                button.mOnClickBtnEx = (UIButton.OnClickBtnEx) Delegate.Remove(button.mOnClickBtnEx, new UIButton.OnClickBtnEx(this.OnClickItem));
            }
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        private void UpdateDropItems()
        {
            // The list is stored even when it is null or empty, and OnClickItem then ignores every
            // slot.
            DropItem[] dropItems = this.mBattleResult.drop_items;
            this.mDropItems = dropItems;
            if ((dropItems != null) && (dropItems.Length != 0))
            {
                int i;
                this.mkItemGameobject.SetActive(true);
                // Every effect starts hidden, and only slots whose item is found turn theirs back
                // on.
                UISpriteAnimation[] mDropItemEffects = this.mDropItemEffects;
                for (int j = 0; j < mDropItemEffects.Length; j++)
                {
                    UISpriteAnimation pEffect = mDropItemEffects[j];
                    pEffect.enabled = false;
                    pEffect.gameObject.SetActive(false);
                }
                for (i = 0; i < dropItems.GetLength(0); i++)
                {
                    this.mItemButton[i].gameObject.SetActive(true);
                    this.mItemTextures[i].gameObject.SetActive(true);
                    this.mItemCount[i].gameObject.SetActive(true);
                    ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(dropItems[i].item_type_idx);
                    // An unknown item id still shows a slot, but with no texture, no count and no
                    // effect.
                    if (info == null)
                    {
                        this.mItemTextures[i].mainTexture = null;
                        this.mItemCount[i].text = "";
                    }
                    else
                    {
                        ItemManager.GetInstance().GetItemIcon(this.mItemTextures[i], info.icon);
                        int num = dropItems[i].item_amount;
                        // The count is shown only when it is above 1, so a single item shows no
                        // number.
                        if (num > 1)
                        {
                            this.mItemCount[i].text = num.ToString();
                        }
                        else
                        {
                            this.mItemCount[i].text = "";
                        }
                        this.mDropItemEffects[i].enabled = true;
                        this.mDropItemEffects[i].gameObject.SetActive(true);
                    }
                }
                // Slots after the last drop are hidden. The loop above turns used slots back on, so
                // slots hidden for a short list show again when a later list fills them.
                while (i < 3)
                {
                    this.mItemButton[i].gameObject.SetActive(false);
                    this.mItemTextures[i].gameObject.SetActive(false);
                    this.mItemCount[i].gameObject.SetActive(false);
                    this.mDropItemEffects[i].gameObject.SetActive(false);
                    i++;
                }
            }
            else
            {
                // With no drops the whole drop row is hidden, and the slot states are left as they
                // were.
                this.mkItemGameobject.SetActive(false);
            }
        }

        private class RewardItem
        {
            public int rewardType;
            public int rewardValue;

            public RewardItem(int t, int val)
            {
                this.rewardType = t;
                this.rewardValue = val;
            }
        }
    }
}
