/*
 * Drives a seven-card tarot window. Each card flips between face down and face up with a rotation
 * tween and shows the item in its slot, and one card at a time can carry a clickable activation
 * effect that asks the tarot manager to activate it. The window subscribes to tarot manager events
 * and reacts to them: it flips or resets cards, passes the activation along a send, line and
 * receive effect chain, appends to a rolling list of won items and updates the flip price label.
 * InitUI must run before InitEvent, because it builds the card wrappers, records the singleton and
 * syncs with the manager's current state. Nested card objects reach the window back through
 * GetInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using zenvodor.app.item;
using zenvodor.app.unit;

namespace ly.ui
{
	public class UITarotWindow : UIBaseWindow
	{
		// 卡牌数量
		private const int CARD_COUNT = 7;
		
		// 记录最大数量
		private const int RECORD_COUNT = 30;
		
		// Tarot旋转对象
		private class TarotCardInfo
		{
			// 正面翻过去后激活
			public GameObject mkActiveEffect;
			
			public TweenRotation mkRotationTween;
			
			public Collider mkFrontBtnCollider;
			
			public UITexture mkItemIcon;
			
			/// <summary>
			/// Slot position from 0 to 6. It selects this card's data in TarotManager and names the
			/// next card in the activation chain.
			/// </summary>
			public int miIndex;
			
			private static Vector3 SFrontRot = new Vector3(0f, 0f, 0f);
			
			private static Vector3 SBackRot = new Vector3(0f, 180f, 0f);
			
			/// <summary>
			/// Tracks the face most recently requested through ShowCard, not whether the rotation
			/// has finished.
			/// </summary>
			private bool mbIsShow = false;
			
			private Transform mkRoot;
			
			private UISpriteAnimation mkSendEffect;
			
			private UISpriteAnimation mkReceiveEffect;
			
			private UISpriteAnimation mkLineEffect;
			
			/// <summary>
			/// Caches the card's child components under kRoot. The three sprite effects are
			/// optional, so each is looked up with Find; when present it is hidden, disabled and
			/// hooked to its finish handler, so it runs only when PlayEffect starts it.
			/// </summary>
			public void Init(Transform kRoot, int iIndex)
			{
				miIndex = iIndex;
				mkRoot = kRoot;

				mkActiveEffect = UIManager.FindChildInHierarchy(kRoot, "SpriteActiveEffect").gameObject;

				Transform kRotRoot = UIManager.FindChildInHierarchy(kRoot, "RotRoot");
				mkRotationTween = kRotRoot.GetComponent<TweenRotation>();

				Transform kFrontBtnCollider = UIManager.FindChildInHierarchy(kRotRoot, "ImgBtnFront");
				mkFrontBtnCollider = kFrontBtnCollider.GetComponent<Collider>();

				Transform kItemIcon = UIManager.FindChildInHierarchy(kRotRoot, "TextureItem");
				mkItemIcon = kItemIcon.GetComponent<UITexture>();
				
				Transform kLineEffectRoot = kRoot.Find("LineEffectRoot/SpriteLineEffect");
				if (kLineEffectRoot != null)
				{
					mkLineEffect = kLineEffectRoot.GetComponent<UISpriteAnimation>();
					mkLineEffect.enabled = false;
					mkLineEffect.gameObject.SetActive(false);
					mkLineEffect.OnFinishCallback += OnLineEffectFinished;
				}
				
				Transform kReceiveEffectRoot = kRoot.Find("ReceiveEffectRoot/SpriteReceiveEffect");
				if (kReceiveEffectRoot != null)
				{
					mkReceiveEffect = kReceiveEffectRoot.GetComponent<UISpriteAnimation>();
					mkReceiveEffect.enabled = false;
					mkReceiveEffect.gameObject.SetActive(false);
					mkReceiveEffect.OnFinishCallback += OnReceiveEffectFinished;
				}
				
				Transform kSendEffectRoot = kRoot.Find("SpriteSendEffect");
				if (kSendEffectRoot != null)
				{
					mkSendEffect = kSendEffectRoot.GetComponent<UISpriteAnimation>();
					mkSendEffect.enabled = false;
					mkSendEffect.gameObject.SetActive(false);
					mkSendEffect.OnFinishCallback += OnSendEffectFinished;
				}
			}
			
			/// <summary>
			/// Routes clicks on the item face to the item popup and clicks on the activation effect
			/// to the activation request. UninitEvent clears these same three callbacks by
			/// assigning null.
			/// </summary>
			public void InitEvent()
			{
				UIImageButton kFrontBtnEvent = mkFrontBtnCollider.GetComponent<UIImageButton>();
				kFrontBtnEvent.mOnClickBtn = OnCardClick;
				mkRotationTween.onFinished = OnCardRotFinished;
				
				kFrontBtnEvent = mkActiveEffect.GetComponent<UIImageButton>();
				kFrontBtnEvent.mOnClickBtn = OnActiveCardClick;
			}
			
			public void UninitEvent()
			{
				UIImageButton kFrontBtnEvent = mkFrontBtnCollider.GetComponent<UIImageButton>();
				kFrontBtnEvent.mOnClickBtn = null;
				mkRotationTween.onFinished = null;
				
				kFrontBtnEvent = mkActiveEffect.GetComponent<UIImageButton>();
				kFrontBtnEvent.mOnClickBtn = null;
			}
			
			public void Reset()
			{
				mkRotationTween.enabled = false;
				// Reset puts the card face down without animating, and
				// disables it for clicks until a flip finishes.
				mkRotationTween.gameObject.transform.localRotation = Quaternion.Euler(SBackRot);

				mkFrontBtnCollider.enabled = false;
				mbIsShow = false;
				
				ActiveCard(false);
			}

			public void ActiveCard(bool bActive)
			{
				mkActiveEffect.SetActive(bActive);
			}
			
			// 激活效果
			public void BeginActive()
			{
				if (mkLineEffect != null)
				{
					PlayEffect(mkLineEffect);
				}
			}
			
			// 激活下一张
			public void ActiveNext()
			{
				// Starts the hand-off to the next card. When this send effect ends, card miIndex +
				// 1 plays its line effect, then its receive effect, and finally shows its
				// activation effect. A missing effect ends the chain at that step.
				if (mkSendEffect != null)
				{
					PlayEffect(mkSendEffect);
				}
			}
			
			private void OnLineEffectFinished(UISpriteAnimation caller)
			{
				caller.enabled = false;
				caller.gameObject.SetActive(false);
				
				if (mkReceiveEffect != null)
				{
					PlayEffect(mkReceiveEffect);
				}
			}
			
			private void OnReceiveEffectFinished(UISpriteAnimation caller)
			{
				caller.enabled = false;
				caller.gameObject.SetActive(false);
				mkActiveEffect.SetActive(true);
			}
			
			private void OnSendEffectFinished(UISpriteAnimation caller)
			{
				caller.enabled = false;
				caller.gameObject.SetActive(false);
				// GetTarotInfo returns null past the last slot, so the send effect on card 6 plays
				// without passing anything on.
				TarotCardInfo kTarotInfo = GetInstance().GetTarotInfo(miIndex + 1);
				if (kTarotInfo != null)
				{
					kTarotInfo.BeginActive();
				}
			}
			
			private static void PlayEffect(UISpriteAnimation kSpriteAnimation)
			{
				kSpriteAnimation.gameObject.SetActive(true);
				kSpriteAnimation.Reset();
				kSpriteAnimation.enabled = true;
			}
			
			public void ShowCard(bool bShow)
			{
				// Acts only on a change of face, so repeated ShowCard(true) calls from ShowCards
				// do not restart a flip that is already done.
				if (mbIsShow != bShow)
				{
					mkRotationTween.Reset();
					if (bShow)
					{
						mkRotationTween.from = SBackRot;
						mkRotationTween.to = SFrontRot;
					}
					else
					{
						mkRotationTween.from = SFrontRot;
						mkRotationTween.to = SBackRot;
					}
					// Snaps the transform to the start angle before playing, so an interrupted
					// flip still begins from a full face.
					mkRotationTween.transform.localRotation = Quaternion.Euler(mkRotationTween.from);
					mkRotationTween.Play(true);
					
					// Reloads the item icon from the manager's data for this slot on every flip,
					// including flips back to face down.
					TarotInfo kData = TarotManager.GetInstance().GetCardData(miIndex);
					ItemTypeInfo kItemType = ItemManager.GetInstance().GetItemInfoByID(kData.item_id);
					ItemManager.GetInstance().GetItemIcon(mkItemIcon, kItemType.icon);
					
					mbIsShow = bShow;
				}
			}
			
			// 卡牌翻转结束
			private void OnCardRotFinished(UITweener kTweener)
			{
				// A card counts as activatable only when it is the manager's active index and not
				// the last slot. Its item-face collider is then turned off, while every other card
				// keeps its collider on. Example: with ActiveIdx 2, card 2 flipped up waits one
				// second, flips back, and on that second finish shows its activation effect. Card
				// 6 never gets one.
				bool bCanClick = TarotManager.GetInstance().ActiveIdx == miIndex && miIndex != CARD_COUNT - 1;

				mkFrontBtnCollider.enabled = !bCanClick;
				if (!mbIsShow)
				{
					ActiveCard(bCanClick);
				}
				else
				{
					if (bCanClick)
					{
						// The coroutine runs on the tween component, since this nested wrapper is
						// a plain class that cannot start coroutines.
						mkRotationTween.StartCoroutine(WaitToTurnBack(1f));
					}
				}
			}
			
			private IEnumerator WaitToTurnBack(float fSecond)
			{
				yield return new WaitForSeconds(fSecond);
				ShowCard(false);
			}
			
			// 卡牌点击
			private void OnCardClick()
			{
				UITarotWindow kTarotWindow = GetInstance();
				// The popup is fetched lazily and kept on the window, so all cards share one
				// dialog.
				if (kTarotWindow.mPropPoUpDlg == null)
				{
					kTarotWindow.mPropPoUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
				}
				
				if (kTarotWindow.mPropPoUpDlg != null)
				{
					TarotInfo kData = TarotManager.GetInstance().GetCardData(miIndex);
					ItemTypeInfo kItemType = ItemManager.GetInstance().GetItemInfoByID(kData.item_id);
					
					kTarotWindow.mPropPoUpDlg.Param.group = (int)ePopupType.POPUP_TYPE_ITEM;
					kTarotWindow.mPropPoUpDlg.Param.id = kItemType.type_idx;
					kTarotWindow.mPropPoUpDlg.Param.index = 0;
					
					// Anchors the popup at the card's root position with zero size.
					kTarotWindow.mPropPoUpDlg.CallerPos = mkRoot.position;
					kTarotWindow.mPropPoUpDlg.CallerSize = Vector3.zero;
					kTarotWindow.mPropPoUpDlg.ShowCommon();
				}
			}
			
			// 激活卡牌点击
			private void OnActiveCardClick()
			{
				// Both checks run before anything changes. Too few free bag slots or too little
				// bound gold shows a notification and leaves the activation effect visible.
				// Otherwise the effect is hidden before the request is sent.
				if (ItemManager.GetInstance().GetEmptyCountInBag() == 0)
				{
					UINotifyMessageManager.GetInstance().ShowMessage(42u);
					return;
				}
				
				TarotManager kManager = TarotManager.GetInstance();
				Actor kLocalPlayer = Game.GetInstance().GetLocalPlayer();
				if (!kLocalPlayer.IsBindGoldEnough(kManager.ShowCardGold))
				{
					UINotifyMessageManager.GetInstance().ShowMessage(2u);
					return;
				}
				
				ActiveCard(false);
				kManager.SendCardActive();
			}
		}
		
		// 7 个卡牌情报窗口
		private TarotCardInfo[] mkTarotCards = new TarotCardInfo[CARD_COUNT];
		
		private DBTarotInfo mkDBTarotInfo = null;
		
		private UILabel mkLabelMoney = null;
		
		private UIImageButton mkIBDetail = null;
		
		private UIImageButton mkDetailBack = null;
		
		private GameObject mkPanelDetail = null;
		
		// 弹出道具详细窗口
		protected UIPropPopUpDlg mPropPoUpDlg = null;
		
		// 关闭按钮
		protected UIImageButton mkCloseBtn = null;
		
		// 记录
		private class RecordItem
		{
			// 文字
			public UILabel mkText = null;
			
			// 初始化
			public void Init(GameObject kGameObject)
			{
				mkText = kGameObject.GetComponent<UILabel>();
			}
			
			// 设置文字
			public void SetText(string strText)
			{
				mkText.text = strText;
			}
			
			// 设置索引
			public void SetIndex(uint uiIndex)
			{
				// Zero-pads the running count to five digits so that name order follows record
				// order, e.g. 00009 before 00010.
				mkText.name = string.Format("{0:D5}", uiIndex);
			}
			
			// 销毁
			public void Destroy()
			{
				GameObject.Destroy(mkText.gameObject);
			}
		}
		
		// 记录区
		private UITable mkRecordTable = null;
		
		// 记录模板
		private GameObject mkRecordTemplate = null;
		
		// 记录记录的顺序
		private Queue<RecordItem> mkRecord = new Queue<RecordItem>();
		
		// 记录总数
		private uint muiRecordCount = 0;
		
		// 单例指针
		private static UITarotWindow mkInstance = null;
		
		// 获得对象
		public static UITarotWindow GetInstance()
		{
			// Set in InitUI only after the Panel child is found, so this returns null before that
			// point.
			return mkInstance;
		}
		
		protected override void InitUI()
		{
			base.InitUI();
			
			if (null == mUIObject)
			{
				Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", mPrefabName));
				return ;
			}
			
			Transform kPanel = mUIObject.transform.Find("Panel");
			if(kPanel == null)
			{
				return;
			}
			
			mkInstance = this;
			mkDBTarotInfo = DBManager.GetInstance().GetDB<DBTarotInfo>();
			
			mkLabelMoney = UIManager.FindChildInHierarchy(kPanel, "LabelMoney").GetComponent<UILabel>();
			mkCloseBtn = UIManager.FindChildInHierarchy(kPanel, "ButtonClose").GetComponent<UIImageButton>();
			
			mkIBDetail = UIManager.FindChildInHierarchy(kPanel, "IBDetail").GetComponent<UIImageButton>();
			mkPanelDetail = UIManager.FindChildInHierarchy(kPanel, "PanelDetail").gameObject;
			
			mkDetailBack = mkPanelDetail.transform.Find("IBBackground").GetComponent<UIImageButton>();
			mkPanelDetail.SetActive(false);
			
			// 卡牌初始化
			for (int i = 0; i < CARD_COUNT; ++i)
			{
				TarotCardInfo kCardInfo = new TarotCardInfo();
				mkTarotCards[i] = kCardInfo;
				// Card nodes are expected under PanelCard as TarotCard0 through TarotCard6.
				kCardInfo.Init(kPanel.Find("PanelCard/TarotCard" + i), i);
				kCardInfo.Reset();
			}
			
			mkRecordTable = kPanel.Find("GetItemRecord/RecordList/ListTable").GetComponent<UITable>();
			mkRecordTemplate = mkRecordTable.transform.Find("LabelTemplate").gameObject;
			mkRecordTemplate.SetActive(false);

			// Resets every card, then replays the manager's current show count and active index so
			// the cards match its state when the window is built.
			OnTarotInit(null);
			TarotManager kTarotManager = TarotManager.GetInstance();
			ItemTypeInfo[] kRecords = kTarotManager.GetAllRecord();
			foreach (ItemTypeInfo kInfo in kRecords)
			{
				AddRecord(kInfo);
			}
			// Repositions once after the whole batch rather than once per record.
			mkRecordTable.Reposition();

			HandleShowCardGoldUpdate(null);
		}
		
		// 增加一个记录
		private void AddRecord(ItemTypeInfo kInfo)
		{
			// Clones labels from the hidden template until the queue holds RECORD_COUNT. After
			// that the oldest label is dequeued and moved to the back, so only the latest 30 stay.
			// Example: the 31st record reuses the first label, renamed 00030.
			RecordItem kRecordItem = null;
			if (mkRecord.Count < RECORD_COUNT)
			{
				kRecordItem = new RecordItem();
				kRecordItem.Init(GameObject.Instantiate(mkRecordTemplate) as GameObject);
				kRecordItem.mkText.transform.parent = mkRecordTemplate.transform.parent;
				kRecordItem.mkText.transform.localPosition = Vector3.zero;
				kRecordItem.mkText.transform.localScale = mkRecordTemplate.transform.localScale;
				kRecordItem.mkText.gameObject.SetActive(true);

				mkRecord.Enqueue(kRecordItem);
			}
			else
			{
				kRecordItem = mkRecord.Dequeue();
				mkRecord.Enqueue(kRecordItem);
			}
			
			kRecordItem.SetIndex(muiRecordCount);
			kRecordItem.SetText("获得 " + kInfo.name);
			++muiRecordCount;
		}

		protected override void UnInitUI()
		{
			// Drops only the card wrappers. Cloned record labels and scene objects are left in
			// place.
			for (int i = 0; i < CARD_COUNT; ++i)
			{
				mkTarotCards[i] = null;
			}
		}
		
		protected override void InitEvent()
		{
			// Expects every slot to have been filled by InitUI, since a null slot would throw
			// here.
			foreach (TarotCardInfo kCardInfo in mkTarotCards)
			{
				kCardInfo.InitEvent();
			}
			
			mkCloseBtn.mOnClickBtn += OnClose;
			mkIBDetail.mOnClickBtn += OnDetailClick;
			mkDetailBack.mOnClickBtn += OnDetailClick;
			
			// Each manager event below maps to one handler here. UnInitEvent removes the same six
			// pairs.
			TarotManager kTarotManager = TarotManager.GetInstance();
			kTarotManager.RegisterEvent(TarotManager.TarotEvent.TE_ShowCard, OnShowCard);
			kTarotManager.RegisterEvent(TarotManager.TarotEvent.TE_ActiveNewCard, OnActiveNewCard);
			kTarotManager.RegisterEvent(TarotManager.TarotEvent.TE_ResetCard, OnResetCard);
			kTarotManager.RegisterEvent(TarotManager.TarotEvent.TE_TarotInit, OnTarotInit);
			kTarotManager.RegisterEvent(TarotManager.TarotEvent.TE_AddRecord, HandleAddRecord);
			kTarotManager.RegisterEvent(TarotManager.TarotEvent.TE_ShowCardGoldUpdate, HandleShowCardGoldUpdate);
		}
		
		protected override void UnInitEvent()
		{
			foreach (TarotCardInfo kCardInfo in mkTarotCards)
			{
				kCardInfo.UninitEvent();
			}
			
			mkCloseBtn.mOnClickBtn -= OnClose;
			mkIBDetail.mOnClickBtn -= OnDetailClick;
			mkDetailBack.mOnClickBtn -= OnDetailClick;
			
			TarotManager kTarotManager = TarotManager.GetInstance();
			kTarotManager.UnregisterEvent(TarotManager.TarotEvent.TE_ShowCard, OnShowCard);
			kTarotManager.UnregisterEvent(TarotManager.TarotEvent.TE_ActiveNewCard, OnActiveNewCard);
			kTarotManager.UnregisterEvent(TarotManager.TarotEvent.TE_ResetCard, OnResetCard);
			kTarotManager.UnregisterEvent(TarotManager.TarotEvent.TE_TarotInit, OnTarotInit);
			kTarotManager.UnregisterEvent(TarotManager.TarotEvent.TE_AddRecord, HandleAddRecord);
			kTarotManager.UnregisterEvent(TarotManager.TarotEvent.TE_ShowCardGoldUpdate, HandleShowCardGoldUpdate);
		}
		
		// 显示几张卡牌
		private void ShowCards(byte btCount)
		{
			// Ignores a count above seven entirely instead of clamping it, so 8 flips nothing.
			// Counts up to seven flip cards 0 to count-1 face up.
			if (btCount > CARD_COUNT)
			{
				return;
			}
			for(byte i = 0; i < btCount; ++i)
			{
				mkTarotCards[i].ShowCard(true);
			}
		}
		
		// 获取卡牌情报
		private TarotCardInfo GetTarotInfo(int iIndex)
		{
			// Returns null at or past CARD_COUNT. The send-effect chain relies on this to stop
			// after the last card.
			if (iIndex < CARD_COUNT)
			{
				return mkTarotCards[iIndex];
			}
			return null;
		}
		
		// 设置激活卡牌
		private void ActiveCard(int iIndex, bool bPlayEffect)
		{
			// Clears every activation effect first. With bPlayEffect, the new card is reached
			// through the chain started on the card before it (iIndex - 1), so its effect appears
			// only after that chain finishes. Without it, the effect is shown at once, as on init.
			if (iIndex < 0 || iIndex >= CARD_COUNT)
			{
				return;
			}
			for (int i = 0; i < CARD_COUNT; ++i)
			{
				mkTarotCards[i].ActiveCard(false);
			}
			if (bPlayEffect)
			{
				mkTarotCards[iIndex - 1].ActiveNext();
			}
			else
			{
				mkTarotCards[iIndex].ActiveCard(true);
			}
		}
		
		private void OnShowCard(object kArgs)
		{
			// Event payloads arrive boxed, and unboxing requires the exact type, so anything other
			// than a byte throws here.
			ShowCards((byte) kArgs);
		}
		
		private void OnActiveNewCard(object kArgs)
		{
			ActiveCard((byte) kArgs, true);
		}
		
		private void HandleAddRecord(object kArgs)
		{
			AddRecord(kArgs as ItemTypeInfo);
			mkRecordTable.Reposition();
		}
		
		private void OnResetCard(object kArgs)
		{
			// Indices of CARD_COUNT or above are ignored.
			byte btCardIdx = (byte) kArgs;
			if (btCardIdx >= CARD_COUNT)
			{
				return;
			}
			mkTarotCards[btCardIdx].Reset();
		}
		
		private void OnTarotInit(object kArgs)
		{
			for (int i = 0; i < CARD_COUNT; ++i)
			{
				mkTarotCards[i].Reset();
			}
			ShowCards(TarotManager.GetInstance().ShowCount);
			// An ActiveIdx of -1 means no card is currently active, so no activation effect is
			// shown.
			if (TarotManager.GetInstance().ActiveIdx != -1)
			{
				ActiveCard(TarotManager.GetInstance().ActiveIdx, false);
			}
		}
		
		// 关闭窗口
		private void OnClose()
		{
			Hide();
		}
		
		// 打开详细
		private void OnDetailClick()
		{
			mkPanelDetail.SetActive(!mkPanelDetail.activeSelf);
		}

		// 监测下个显示卡牌的价格
		private void HandleShowCardGoldUpdate(object kArgs)
		{
			int nPrice = TarotManager.GetInstance().ShowCardGold;
			// A price of zero or less is shown as free instead of as a number.
			mkLabelMoney.text = "翻牌费用：" + ((nPrice > 0) ? nPrice.ToString() : "免费");
		}
	}
}
