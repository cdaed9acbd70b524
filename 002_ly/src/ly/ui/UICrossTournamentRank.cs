/*
 * Shows a paged cross-server ranking list built from item prefab instances, together with the
 * player's own score, rank and reward button. ResetVar clears the grid and requests page 0. Each
 * notification 0x4b97 for the current page appends its items and numbers them on from earlier
 * pages. Dragging the list to its top bound asks for the next page, while mRequesting blocks a
 * further request until a reply arrives. ResetUI fills the player's lines from CrossServerState,
 * and each matching reply then overwrites them with the server's values.
 */
namespace ly.ui
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using zenvodor.app.cross_war;
    using static zenvodor.protocol.c2ss;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    public class UICrossTournamentRank : UIBaseWindow
    {
        private const string mItemPrefabName = "ui/UICrossTournamentRankItem";
        private UnityEngine.Object mItemPrefab;
        private UIGrid mGridRankRoot;
        private UILabel mLabelCurScore;
        private UILabel mLabelCurRank;
        private UIButton mBtnClose;
        private UIButton mBtnGetReward;
        private UIDragBoundCheck mDragBoundCheck;
        /// <summary>
        /// True from the send in RequestRank until any reply to 0x4b97 arrives, including a reply
        /// for a different page.
        /// </summary>
        private bool mRequesting;
        /// <summary>
        /// Running count of rows added since the last ClearRank; it gives each row its rank across
        /// pages.
        /// </summary>
        private int mCount;
        private int mCurPage;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UICrossTournamentRank()
        {
            this.mPrefabName = "UICrossTournamentRank";
            // The item prefab is loaded once per window instance; if it is missing, the error is
            // logged and AddItem would later fail to instantiate.
            this.mItemPrefab = Resources.Load("ui/UICrossTournamentRankItem");
            if (this.mItemPrefab == null)
            {
                Debug.LogError("error! no prefab:ui/UICrossTournamentRankItem");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddItem(RankingInfoItem item, int rank)
        {
            GameObject itemObject = UnityEngine.Object.Instantiate(this.mItemPrefab) as GameObject;
            itemObject.transform.parent = this.mGridRankRoot.transform;
            itemObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
            UILabel component = itemObject.transform.Find("LabelScore").GetComponent<UILabel>();
            component.text = item.score.ToString();
            component = itemObject.transform.Find("LabelName").GetComponent<UILabel>();
            component.text = item.char_name;
            component = itemObject.transform.Find("LabelRank").GetComponent<UILabel>();
            // Rank is shown 1-based, so the row with index 0 reads 1.
            component.text = (rank + 1).ToString();
            string icon_name = "苹果";
            // Integer division of char_idx by 0xf4240 (1000000); for example, 3000123 gives 3,
            // which is appended to the fixed prefix text.
            uint serverNo = item.char_idx / 0xf4240;
            icon_name = icon_name + serverNo;
            component = itemObject.transform.Find("LabelServer").GetComponent<UILabel>();
            component.text = icon_name;
            UITexture preview = itemObject.transform.Find("TexturePreview").GetComponent<UITexture>();
            string shape_icon_name = UIManager.GetPlayerIcon(item.char_type_idx, 1);
            ly.ItemManager.GetInstance().GetItemIcon(preview, shape_icon_name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearRank()
        {
            this.mCount = 0;
            this.mGridRankRoot.Reposition();
            // Each child is detached before Destroy, because Destroy takes effect later in the
            // frame; without the detach, childCount would not fall and the loop would not end.
            while (this.mGridRankRoot.transform.childCount > 0)
            {
                Transform child = this.mGridRankRoot.transform.GetChild(0);
                child.parent = null;
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitEvent()
        {
            base.InitEvent();
            UIButton mBtnClose = this.mBtnClose;
            mBtnClose.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnBtnClose));
            UIButton mBtnGetReward = this.mBtnGetReward;
            mBtnGetReward.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnGetReward.mOnClickBtn, new UIButton.OnClickBtn(this.OnBtnGetReward));
            UIDragBoundCheck mDragBoundCheck = this.mDragBoundCheck;
            mDragBoundCheck.mOnReachBound = (UIDragBoundCheck.OnReachBound) Delegate.Combine(mDragBoundCheck.mOnReachBound, new UIDragBoundCheck.OnReachBound(this.OnPanelReachBound));
            Game.GetInstance().SubscribeNetNotify(0x4b97, new Game.DataReplyDelegate(this.HandleServerData));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitUI()
        {
            base.InitUI();
            GameObject child = this.FindChild("RankRoot");
            this.mGridRankRoot = child.GetComponent<UIGrid>();
            this.mDragBoundCheck = child.GetComponent<UIDragBoundCheck>();
            child = this.FindChild("LabelCurScore");
            this.mLabelCurScore = child.GetComponent<UILabel>();
            child = this.FindChild("LabelCurRank");
            this.mLabelCurRank = child.GetComponent<UILabel>();
            child = this.FindChild("ButtonClose");
            this.mBtnClose = child.GetComponent<UIButton>();
            child = this.FindChild("ButtonGetReward");
            this.mBtnGetReward = child.GetComponent<UIButton>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBtnClose()
        {
            this.Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBtnGetReward()
        {
            CrossServerState state = CrossServerState.GetState();
            // A null state skips the notice and sends the request; only a known box_status of 0
            // shows the already-claimed notice.
            if ((state != null) && (state.mCurScoreInfo.box_status == 0))
            {
                UIManager.GetInstance().ShowNoticeDlg("已领取过奖励");
            }
            else
            {
                ReqCrossWarOpenBox req = new ReqCrossWarOpenBox();
                Net.NetClient.GetInstance().SendData(req.ToBin());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPanelReachBound(UIDragBoundCheck.EReachType reachType)
        {
            // Only reaching the top bound loads more; reaching the bottom does nothing.
            if (reachType != UIDragBoundCheck.EReachType.ERT_BOTTOM)
            {
                if (reachType == UIDragBoundCheck.EReachType.ERT_TOP)
                {
                    if (!this.mRequesting)
                    {
                        // The page counter advances before sending, so the reply is accepted only
                        // if its cur_page equals the new value.
                        this.RequestRank(++this.mCurPage);
                    }
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetUI()
        {
            base.ResetUI();
            this.mLabelCurScore.text = "您当前的积分：" + CrossServerState.GetState().mCurScoreInfo.score;
            // Ranks above 500 show fixed text in place of a number; a rank of 500 or below is
            // shown as is.
            this.mLabelCurRank.text = "排名：" + ((CrossServerState.GetState().mCurScoreInfo.rank <= 500) ? CrossServerState.GetState().mCurScoreInfo.rank.ToString() : "未上榜");
            // The reward button is shown only while box_status is non-zero.
            this.mBtnGetReward.gameObject.SetActive(CrossServerState.GetState().mCurScoreInfo.box_status != 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetVar()
        {
            base.ResetVar();
            this.mCurPage = 0;
            this.mRequesting = false;
            // Clearing before requesting page 0 ensures the new list starts empty, with mCount
            // back at 0.
            this.ClearRank();
            this.RequestRank(this.mCurPage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            UIButton mBtnClose = this.mBtnClose;
            mBtnClose.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnBtnClose));
            UIButton mBtnGetReward = this.mBtnGetReward;
            mBtnGetReward.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnGetReward.mOnClickBtn, new UIButton.OnClickBtn(this.OnBtnGetReward));
            UIDragBoundCheck mDragBoundCheck = this.mDragBoundCheck;
            mDragBoundCheck.mOnReachBound = (UIDragBoundCheck.OnReachBound) Delegate.Remove(mDragBoundCheck.mOnReachBound, new UIDragBoundCheck.OnReachBound(this.OnPanelReachBound));
            Game.GetInstance().UnsubscribeNetNotify(0x4b97, new Game.DataReplyDelegate(this.HandleServerData));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestRank(int page)
        {
            ReqRankingInfo info = new ReqRankingInfo {
                ranking_type = (byte) ((CrossServerState.GetState().mCurScoreInfo.area_idx + 8) - 1),
                page = (byte) page
            };
            this.mRequesting = true;
            Net.NetClient.GetInstance().SendData(info.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray ba = new Net.ByteArray(data);
            NotifyRankingInfoBase rankInfo = new NotifyRankingInfoBase();
            if (protocol == 0x4b97)
            {
                rankInfo.FromBin(ba);
                this.mRequesting = false;
                // A reply for any page other than mCurPage is dropped after clearing mRequesting,
                // so a late reply cannot append rows twice.
                if (rankInfo.cur_page == this.mCurPage)
                {
                    this.mLabelCurScore.text = "您当前的积分：" + rankInfo.my_value;
                    this.mLabelCurRank.text = "排名：" + ((rankInfo.my_rank <= 500) ? rankInfo.my_rank.ToString() : "未上榜");
                    for (int i = 0; i < rankInfo.count; i++)
                    {
                        RankingInfoItem item = rankInfo.items[i];
                        // mCount increments for each item, so page 1 continues numbering after
                        // page 0's last row.
                        this.AddItem(item, this.mCount++);
                    }
                    // The grid is repositioned once after all of the page's items have been added.
                    this.mGridRankRoot.Reposition();
                }
            }
        }
    }
}
