/*
 * Shows the cost, reward and remaining daily uses of the money-tree action for the local player,
 * lets them trigger it, and plays a box-opening animation when the server confirms success.
 * GetInfo derives all three numbers from the cached VIP level and the player's attributes. Update
 * pushes them into the labels whenever player info arrives or changes. OnOK checks the remaining
 * count and gold locally, resets the box art, then sends the request. HandleServerData starts the
 * open effect on a successful reply, and OnOpenEffectCB swaps in the open texture and gold flash
 * partway through it.
 */
using System;
using zenvodor.data;
using Net;
using zenvodor;
using UnityEngine;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;
namespace ly.ui
{
    public class UIMoneyTreeWindow : UIBaseWindow
    {
        private UILabel mLabelUse;
        private UILabel mLabelDesc;
        private UILabel mLabelCanGet;
        private UIImageButton mCloseBtn;
        private UITexture mBoxTexture;
        private UISpriteAnimation mOpenEffect;
        private UISpriteAnimation mFlashEffect;
        private UIButton mOK;
        /// <summary>
        /// VIP level cached by Update from LocalActorInfo; GetInfo reads this field, so OnOK works
        /// with whatever value the last Update stored.
        /// </summary>
        private int VIP;
        public UIMoneyTreeWindow()
        {
            mPrefabName = "UIMoneyTreeWindow";
        }
        protected override void InitUI()
        {
            base.InitUI();	
            GameObject go = FindChild("Label_Use");
            mLabelUse = go.GetComponentInChildren<UILabel>();

            go = FindChild("Label_Desc");
            mLabelDesc = go.GetComponentInChildren<UILabel>();

            go = FindChild("Label_CanGet");
            mLabelCanGet = go.GetComponentInChildren<UILabel>();

            go = FindChild("Button_Close");
            mCloseBtn = go.GetComponentInChildren<UIImageButton>();

            go = FindChild("Button_OK");
            mOK = go.GetComponentInChildren<UIButton>();

            go = FindChild("BoxTexture");
            mBoxTexture = go.GetComponentInChildren<UITexture>();

            go = FindChild("OpenEffect");
            mOpenEffect = go.GetComponent<UISpriteAnimation>();

            go = FindChild("GoldFlashEffect");
            mFlashEffect = go.GetComponent<UISpriteAnimation>();

            // Both the static player-info event and the per-instance modify event route to Update,
            // so the labels refresh whenever the local player's data arrives or changes; UnInitUI
            // removes the same pair.
            ly.DBActor dbactor = DBManager.GetInstance().GetDB<ly.DBActor>();
            if (dbactor!=null)
            {
                DBActor.OnPlayerInfoCallback += new DBActor.deleOnPlayerInfo(Update);
				dbactor.OnPlayerInfoModifyCallback += new DBActor.deleOnPlayerInfoModify(Update);
            }
        }
        protected override void InitEvent()
        {
            base.InitEvent();
            this.mCloseBtn.mOnClickBtn += OnClose;
            this.mOK.mOnClickBtn += OnOK;
			this.mOpenEffect.OnPerFrameCallback += OnOpenEffectCB;
            // Subscribing to the result notification and then calling Update fills the labels as
            // soon as the events are wired.
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MONEY_TREE_RESULT, HandleServerData);
            Update();
        }
        protected override void UnInitUI()
        {
            DBActor dbactor = DBManager.GetInstance().GetDB<DBActor>();
            // Removing a freshly built delegate works because C# delegates compare equal when they
            // wrap the same method on the same target.
            DBActor.OnPlayerInfoCallback -= new DBActor.deleOnPlayerInfo(Update);
            dbactor.OnPlayerInfoModifyCallback -= new DBActor.deleOnPlayerInfoModify(Update);
            mOpenEffect.OnPerFrameCallback -= OnOpenEffectCB;
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_MONEY_TREE_RESULT,HandleServerData);
        }
        protected override void ResetUI()
        {
            base.ResetUI();
            // Resetting puts the box back to its closed art with both effects hidden, so a
            // reopened window does not show a previous result.
            CloseBox();
        }
        protected override void ResetVar()
        {
            base.ResetVar();					
            Update();
        }
        private void CloseBox()
        {
            // Reset rewinds the animation so the next OpenBox plays it from its first frame and
            // passes frame 10 again.
            mOpenEffect.Reset();
            mOpenEffect.enabled = false;
            mOpenEffect.gameObject.SetActive(false);

            mFlashEffect.Reset();
            mFlashEffect.enabled = false;
            mFlashEffect.gameObject.SetActive(false);

            Texture texture = Resources.Load("ui/textures/gold_box_close") as Texture;	
            mBoxTexture.mainTexture = texture;
        }
        private void OpenBox()
        {
            mOpenEffect.enabled = true;
            mOpenEffect.gameObject.SetActive(true);
        }
        private void OnOpenEffectCB(UISpriteAnimation caller, int frame)
        {
            // Frame 10 of the open animation is where the closed texture is swapped for the open
            // one and the gold flash starts; earlier frames keep the closed art.
            if (frame == 10)
            {
                mFlashEffect.enabled = true;
                mFlashEffect.gameObject.SetActive(true);
                Texture texture = Resources.Load("ui/textures/gold_box_open") as Texture;	
                mBoxTexture.mainTexture = texture;
            }
        }
        /// <summary>
        /// All three outputs are zero when there is no local player, and total_times stays zero
        /// when the DBMoneyTree table is missing or its cell does not parse as an int.
        /// </summary>
        private void GetInfo(out int gold_need, out int reward, out int total_times)
        {
            gold_need = 0;
            reward = 0;
            total_times = 0;

            Actor player = Game.GetInstance().GetLocalPlayer();	
            if (player == null)
                return;

            // Uses so far plus one, i.e. the number of the use about to be bought.
            int tree_times = (int)player.ActorAttribute.money_tree_times + 1;

            // Cost grows linearly with VIP and use number: VIP 0 on the first use costs 1*2*1 = 2,
            // VIP 2 on the fourth use costs 3*2*4 = 24.
            gold_need = (VIP+1) * 2 * tree_times;
            // Base reward rises from 20000 at level 1 to 60000 at level 50 ((50-1)*40000/49 =
            // 40000, integer division), is scaled by (VIP+1) raised to the fixed exponent, then
            // divided by 10, truncated and multiplied by 10, rounding down to a multiple of ten;
            // at VIP 0 the factor is 1, so level 1 gives exactly 20000.
            reward = (int)((20000 + ((int)player.ActorAttribute.level - 1) * 40000 / 49) * Math.Pow(VIP + 1, 0.678071952) / 10) * 10;
            DBCSV csv = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
            if (csv != null)
            {
                // The row is keyed by the VIP level as text, and the money_tree_total_times column
                // gives the daily use limit for that level.
                string col = csv.Table.Select(VIP.ToString(),"money_tree_total_times");
                int ret = 0;
                if (int.TryParse(col,out ret))
                {
                    total_times = ret;
                }
            }
        }
        public override void Update()
        {
            // Without player info there is no VIP level, so nothing is recalculated and the labels
            // keep their old text.
            if (DBActor.LocalActorInfo == null)
                return;				
            // Must be set before GetInfo, which reads VIP.
            VIP = DBActor.LocalActorInfo.vip_level;
            int gold_need = 0;
            int reward = 0;
            int total_times = 0;
            GetInfo(out gold_need, out reward, out total_times);

            if (mLabelUse == null || mLabelCanGet == null)
                return;

            mLabelUse.text = gold_need.ToString();
            mLabelCanGet.text = reward.ToString();

            Actor player = Game.GetInstance().GetLocalPlayer();	
            if (player == null || mLabelDesc == null)
                return;	

            // Remaining uses are clamped at zero so the label never shows a negative count; the
            // number sits inside an NGUI colour tag.
            mLabelDesc.text = string.Format("今日剩余: [6e6e10]{0}[-]次",Mathf.Max(0,total_times - (int)player.ActorAttribute.money_tree_times));
        }
        private void OnClose()
        {
            this.Hide();
        }
        private void OnOK()
        {	
            int gold_need = 0;
            int reward = 0;
            int total_times = 0;
            GetInfo(out gold_need, out reward, out total_times);

            Actor player = Game.GetInstance().GetLocalPlayer();	
            // Stops with a notice when no uses are left today, without contacting the server.
            if (total_times - (int)player.ActorAttribute.money_tree_times <= 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("剩余次数不够!\n提升vip等级可增加开启宝藏次数");
                return;
            }
            // Blocks only when both bound gold and normal gold are below the cost; either balance
            // covering it lets the request through.
            if ((int)player.ActorAttribute.bind_gold < gold_need && (int)player.ActorAttribute.gold < gold_need)
            {
                UIManager.GetInstance().ShowNoticeDlg("金币不够!");
                return;
            }
            // Resetting the box before sending makes the effect replay from the closed state when
            // the success notification arrives.
            CloseBox();	
            ReqShakeMoneyTree req = new ReqShakeMoneyTree();
            NetClient.GetInstance().SendData(req.ToBin());
        }

        private void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray buf = new ByteArray(data);
            NotifyMoneyTreeResult reply = new NotifyMoneyTreeResult();
            reply.FromBin(buf);            
			
            // Only a successful result of this message type opens the box; a failure leaves it
            // closed with no notice from this window.
            if (reply.header == kMSGIDX_NOTIFY_MONEY_TREE_RESULT && reply.Success) {			
				OpenBox();
			}			
        }
    }
}
