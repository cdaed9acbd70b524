/*
 * Shows a pop-up describing one godhood item next to the widget that opened it. Its button
 * handlers turn into sell, equip, unequip, foster and lock requests sent through GodhoodManager.
 * InitUI finds the panel's child widgets and converts the margins into world units using the UI
 * root scale, and InitEvent hooks the auto-hide and click callbacks that close the window.
 * ResetVar uses Caller.Param to fetch the object and type info, fills the labels, then calls
 * AdjustPosition, which sizes the background and collider to the content and places the panel
 * beside CallerPos within the screen. Caller, CallerPos and CallerSize must be set before ResetVar
 * runs.
 */
namespace ly.ui {
	using UnityEngine;
	using zenvodor.app.godhood;

	public class UIGodhoodPopUpWindow : UICommonWindowBase {

		/// <summary>
		/// Supplies the group, index, id and callbackVar1 values that every lookup and request here
		/// reads.
		/// </summary>
		public UIMyDragObject Caller = new UIMyDragObject();

		/// <summary>
		/// Padding added to the measured content size to get the background and collider size.
		/// </summary>
		public int XExtend = 20;
		public int YExtend = 35;

		public float XOffset = 0;
		public float YOffset = 0;
		/// <summary>
		/// Minimum gaps kept between the panel and the screen's right and bottom edges.
		/// </summary>
		public float XToScreen = 10.0f;
		public float YToScreen = 10.0f;

		/// <summary>
		/// World position and unscaled size of the widget the pop-up attaches to, both read by
		/// AdjustPosition.
		/// </summary>
		public Vector3 CallerPos = Vector3.zero;
		public Vector3 CallerSize = Vector3.one;

		public Transform Root;
		public Transform Background;
		public Transform PanelInsider;
		public UILabel LabelName;
		public UILabel LabelDes;

		private UITable mTable;
		private UITable mTableButtons;
		private BoxCollider mCollider;
		private UIAutoHide mAuto;

		private float mWidth;
		private float mHeight;

		/// <summary>
		/// World x of the right screen edge and world y of the bottom edge.
		/// </summary>
		private float ScreenRight;
		private float ScreenBottom;

		private Vector3 RootScale = Vector3.one;

		private UIGodhoodFosterWindow mFosterWnd;
		private UIMyDragObject udo;

		public UIGodhoodPopUpWindow() {
			mPrefabName = "UIGodhoodPopUpWindow";
		}

		protected override void InitUI() {
			base.InitUI();

			mbIsDestroyWhenHide = false;

			RootScale = UIManager.GetInstance().UIMain.Root.transform.localScale;

			// Scaling by the root puts these margins in the same world units as CallerPos and the
			// screen edges, so AdjustPosition can compare them directly.
			XOffset *= RootScale.x;
			YOffset *= RootScale.y;
			XToScreen *= RootScale.x;
			YToScreen *= RootScale.y;

			// Screen pixel (width, 0) is the bottom-right corner, so one conversion gives both
			// edges.
			Vector3 ScreenRightPLU = new Vector3(Screen.width, 0, 0);
			ScreenRightPLU = UIManager.GetInstance().UIMain.MainCam.ScreenToWorldPoint(ScreenRightPLU);
			ScreenRight = ScreenRightPLU.x;
			ScreenBottom = ScreenRightPLU.y;

			Root = mUIObject.transform.Find("Panel");
			if (null != Root) {
				mCollider = Root.GetComponent<BoxCollider>();
				mAuto = Root.GetComponent<UIAutoHide>();
				udo = Root.GetComponent<UIMyDragObject>();
			}

			Background = mUIObject.transform.Find("Panel/Background");
			PanelInsider = mUIObject.transform.Find("Panel/PanelInsider");

			if (null != PanelInsider) {
				mTable = PanelInsider.GetComponent<UITable>();

				Transform tmpTransform = PanelInsider.Find("1LabelName");
				if (null != tmpTransform) {
					LabelName = tmpTransform.GetComponent<UILabel>();
				}

				tmpTransform = PanelInsider.Find("2LabelDes");
				if (null != tmpTransform) {
					LabelDes = tmpTransform.GetComponent<UILabel>();
				}

				tmpTransform = PanelInsider.Find("PanelButtons/Button0");
				if (null != tmpTransform) {
					Button0 = tmpTransform.GetComponent<UIImageButton>();
					Label0 = tmpTransform.GetComponentInChildren<UILabel>();
				}

				tmpTransform = PanelInsider.Find("PanelButtons/Button1");
				if (null != tmpTransform) {
					Button1 = tmpTransform.GetComponent<UIImageButton>();
					Label1 = tmpTransform.GetComponentInChildren<UILabel>();
				}

				tmpTransform = PanelInsider.Find("PanelButtons/Button2");
				if (null != tmpTransform) {
					Button2 = tmpTransform.GetComponent<UIImageButton>();
					Label2 = tmpTransform.GetComponentInChildren<UILabel>();
				}

				tmpTransform = PanelInsider.Find("PanelButtons/Button3");
				if (null != tmpTransform) {
					Button3 = tmpTransform.GetComponent<UIImageButton>();
					Label3 = tmpTransform.GetComponentInChildren<UILabel>();
				}
			}

			mTableButtons = FindChild("PanelButtons").GetComponent<UITable>();         

		}

		protected override void InitEvent() {
			base.InitEvent();
			if (null != mAuto) {
				mAuto.OnSelectedCallback += OnHide;
			}

			if (null != udo) {
				udo.OnClickCallBack += OnClick;
			}
              
		}

		protected override void UnInitUI() {
			base.UnInitEvent();
		}

		protected override void UnInitEvent() {
			if (null != mAuto) {
				mAuto.OnSelectedCallback -= OnHide;
			}
			if (null != udo) {
				udo.OnClickCallBack -= OnClick;
			}
		}
           
		protected override void ResetVar() {
			// If the object info is null, experience shows as 0. If the type info is null, the
			// labels keep their old text, but the panel is still repositioned.
			GodhoodObjectInfo oInfo = GodhoodManager.GetInstance().GetGodhoodObjectInfo((zenvodor.app.godhood.EGodhoodStorageType)Caller.Param.group, (byte)Caller.Param.index);
			GodhoodTypeInfo tInfo = GodhoodManager.GetInstance().GetGodhoodTypeInfo(Caller.Param.id);

			if (tInfo != null) {
				LabelName.text = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(tInfo.quality), tInfo.name);

				uint cur_exp = 0;
				if (oInfo != null) {
					cur_exp = oInfo.cur_exp;
				}

				string strAttr = "";
				// Only the first two static attributes are listed, one per line, skipping any
				// whose value is 0.
				for (byte i = 0; i < 2; ++i) {
					if (tInfo.static_attribute[i].value != 0) {
						if ("" != strAttr) {
							strAttr += "\n";
						}

						strAttr += string.Format("{0}      +{1}{2}", ItemManager.GetAuraName(tInfo.static_attribute[i].mod_idx), tInfo.static_attribute[i].value, ItemManager.GetAuraTypeName(tInfo.static_attribute[i].value_type));
					}
				}

				if (null !=  LabelDes) {
					// The sale price is base_exp times 500, so base_exp 3 shows 1500.
					LabelDes.text = string.Format("{0}\n神格等级  {1}\n神格经验  {2}/{3}\n[c8c800]售价      {4}银币[-]", strAttr, tInfo.godhood_level, cur_exp, tInfo.max_exp, tInfo.base_exp * 500);
				}
			}

			AdjustPosition();
		}

		/// <summary>
		/// Hides the window when the auto-hide component reports that selection was lost.
		/// </summary>
		protected void OnHide(bool selected) {
			if (!selected) {
				Hide();
			}
		}


		protected void AdjustPosition() {
			// Both tables are laid out first so the bounds measured below match the final content.
			if (null != mTableButtons) {
				mTableButtons.Reposition();
			}
			if (null != mTable) {
				mTable.Reposition();
			}

			Bounds bounds = global::NGUIMath.CalculateRelativeWidgetBounds(PanelInsider);
			Vector3 BackSize = bounds.size;
			BackSize.x += XExtend;
			BackSize.y += YExtend;

			if (null != Background) {
				Background.localScale = BackSize;
			}
			if (null != mCollider) {
				mCollider.size = BackSize;
				// Centering at half width and negative half height makes the panel extend right
				// and down, so Root's position is its top-left corner.
				mCollider.center = new Vector3(BackSize.x / 2, -BackSize.y / 2, 0);

				mWidth = mCollider.size.x;
				mHeight = mCollider.size.y;
			}

			Vector3 ArtifactSize = new Vector3(CallerSize.x * RootScale.x, CallerSize.y * RootScale.y, 0);
			// By default the panel sits right of the caller. Example with scale 1 and XOffset 0: a
			// caller at x 250 with width 50 gives x 275. With a panel width of 200 and a gap of
			// 10, 275+200+10 = 485 passes a right edge of 300, so x becomes 250-200-25 = 25, on
			// the left side.
			Vector3 newPosition = CallerPos + new Vector3(ArtifactSize.x / 2 + XOffset, ArtifactSize.y / 2, 0);
			if (newPosition.x + mWidth * RootScale.x + XToScreen > ScreenRight) {
				newPosition.x = CallerPos.x - mWidth * RootScale.x - ArtifactSize.x / 2 - XOffset;
			}
			// If the bottom would cross the bottom margin, the top is raised just enough to keep
			// the full height above it.
			if (newPosition.y - mHeight * RootScale.y - YToScreen < ScreenBottom) {
				newPosition.y = ScreenBottom + mHeight * RootScale.y + YToScreen;
			}
			// Keeps Root's current depth, so only x and y move.
			newPosition.z = Root.position.z;

			Root.position = newPosition;
		}



		public void OnSellGodhood(object param) {
			GodhoodManager.SendReqGodhoodSell((byte)Caller.Param.index);
		}

		public void OnEquipGodhood(object param) {
			// 255 is treated as "no free slot" by every handler here.
			byte TargetIndex = 255;

			// With callbackVar1 0 the item goes to a free player slot (group 1), and with 1 to a
			// free pet slot (group 2). Any other value sends nothing, but the window still hides.
			if (Caller.Param.callbackVar1 == 0) {
				TargetIndex = GodhoodManager.GetInstance().GetPlayerEmptyIndex();

				if (255 == TargetIndex) {
					UINotifyMessageManager.GetInstance().ShowMessage(19);

					Hide();
					return;
				} else {
					GodhoodManager.SendReqGodhoodEquip(1, TargetIndex, (byte)Caller.Param.index);
				}
			} else if (Caller.Param.callbackVar1 == 1) {
				TargetIndex = GodhoodManager.GetInstance().GetPetEmptyIndex();

				if (255 == TargetIndex) {
					UINotifyMessageManager.GetInstance().ShowMessage(20);

					Hide();
					return;
				} else {
					GodhoodManager.SendReqGodhoodEquip(2, TargetIndex, (byte)Caller.Param.index);
				}
			}

			Hide(); 

		}

		public void OnUnEquipGodhood(object param) {
			// Unequipping needs a free bag slot; without one, a message is shown and no request is
			// sent.
			byte TargetIndex = GodhoodManager.GetInstance().GetBagEmptyIndex();
			if (255 == TargetIndex) {
				UINotifyMessageManager.GetInstance().ShowMessage(21);

				Hide();
				return;
			}
			GodhoodManager.SendReqGodhoodUnEquip((byte)Caller.Param.group, (byte)Caller.Param.index, TargetIndex);

			Hide();
		}


		public void OnFosterGodhood(object param) {
			mFosterWnd = (UIGodhoodFosterWindow)UIManager.GetInstance().CreateWindow("UIGodhoodFosterWindow");

			if (null != mFosterWnd) {
				// The foster window gets the same Caller so it acts on the same item.
				mFosterWnd.Caller = Caller;
				mFosterWnd.Show();
			}

			Hide();
		}

		public void OnLockGodhood(object param) {
			GodhoodObjectInfo info = GodhoodManager.GetInstance().GetGodhoodObjectInfo((zenvodor.app.godhood.EGodhoodStorageType)Caller.Param.group, (byte)Caller.Param.index);
			if (null == info) {
				return;
			}

			// Requests the opposite lock state: 0 becomes 1, and any nonzero value becomes 0.
			byte iLocked = 0;
			if (0 == info.locked) {
				iLocked = 1;
			}

			GodhoodManager.SendReqLockGodhood((byte)Caller.Param.index, iLocked);

			Hide();
		}

		/// <summary>
		/// Clicking the panel itself closes it.
		/// </summary>
		protected void OnClick(UIMyDragObject caller) {
			Hide();
		}


	}
}
