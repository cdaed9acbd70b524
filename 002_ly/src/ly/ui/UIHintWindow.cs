/*
 * Draws a tutorial overlay that points at a widget in another window. SetGuide stores a Guide
 * record and marks it as changed. ResetUI later looks up the target window and widget by name,
 * measures the widget's BoxCollider in world space and passes that rect to HintCollider. It then
 * places a finger animation and one of six pointer objects (center, top, bottom, left, right,
 * inverted right) around the collider's center transform, sets the pointer text and adds the
 * guide's icon offset. The last position, the last size and the change flag are cached so that
 * repeated ResetUI calls skip the layout when nothing has moved.
 */
using UnityEngine;
using static ly.DBGuide;

namespace ly.ui
{
    public class UIHintWindow : UIBaseWindow
    {
        #region 成员变量
        /// <summary>
        /// Receives the target rect through SetCollider and provides centerTransform, the anchor
        /// from which the finger and the pointers are offset.
        /// </summary>
        HintCollider hintCollider = null;
        UISprite mPointSprite = null;
        UILabel mPointLabel = null;

        private Guide mGuide = null;
        /// <summary>
        /// The pointer chosen by the most recent ResetUI layout. It is null until a layout reaches
        /// the icon_dir switch, and HidePoint acts on it.
        /// </summary>
        private Transform mPoint = null;
        private Transform mLeftPoint = null;
        private Transform mRightPoint = null;
        private Transform mTopPoint = null;
        private Transform mBottomPoint = null;
        private Transform mCenterPoint = null;
        private Transform mFingerAnimRoot = null;
        private Transform mInvRightPoint = null;
		
        //是否有引导改变
        private bool mGuideChange = false;
        /// <summary>
        /// World-space center and scaled size last passed to the hint collider. Together with
        /// mGuideChange they decide whether ResetUI can return before laying anything out.
        /// </summary>
        private Vector2 mLastPos = Vector2.zero;
        private Vector2 mLastSize = Vector2.zero;
        #endregion 成员变量

        #region 构造初始化
        public UIHintWindow()
            : base()
        {
            mPrefabName = "UIHintWindow";
        }

        #endregion 构造初始化

        #region 基类virtual函数
        protected override void InitUI()
        {
            //注意基类是虚函数，如果继承函数改变了InitUI() 请务必要调用基类的InitUI()!
            base.InitUI();

            // Every FindChild result below is dereferenced directly, so the prefab must contain
            // each of these named children.
            GameObject tmpObj = FindChild("HintCollider");
            hintCollider = tmpObj.GetComponent<HintCollider>();

            mLeftPoint = FindChild("LeftPoint").transform;
            mRightPoint = FindChild("RightPoint").transform;
            mTopPoint = FindChild("TopPoint").transform;
            mBottomPoint = FindChild("BottomPoint").transform;
            mCenterPoint = FindChild("CenterPoint").transform;
            mInvRightPoint = FindChild("InvRightPoint").transform;
            // FingerAnimRoot is looked up under HintCollider rather than under the window root. It
            // starts hidden until a guide with is_show_finger is laid out.
            mFingerAnimRoot = tmpObj.transform.Find("FingerAnimRoot");
            mFingerAnimRoot.gameObject.SetActive(false);

            mGuide = null;
            mGuideChange = false;
            // Starting at float.MinValue means the first measured widget position can never match
            // the cache.
            mLastPos = new Vector2(float.MinValue, float.MinValue);
            mLastSize = new Vector2(0, 0);

            mbIsDestroyWhenHide = false;
        }

        protected override void UnInitUI()
        {
            //注意基类是虚函数，如果继承函数改变了UnInitUI() 请务必要调用基类的UnInitUI()!
            base.UnInitUI();

            // On teardown, global drag-and-drop and popup auto-hide are set back to enabled, so a
            // locked guide cannot leave auto-hide switched off.
            UICamera.enableDragdrop = true;
            UIPropPopUpDlg.SetAutoHide(true);
        }

        protected override void InitEvent()
        {
            //注意基类是虚函数，如果继承函数改变了InitEvent() 请务必要调用基类的InitEvent()!
            base.InitEvent();
        }

        protected override void UnInitEvent()
        {
            //注意基类是虚函数，如果继承函数改变了UnInitEvent() 请务必要调用基类的UnInitEvent()!
            base.UnInitEvent();
        }

        /// <summary>
        /// Each early return (no guide, target window not found, widget not found, widget without a
        /// BoxCollider) leaves the previous layout on screen unchanged.
        /// </summary>
        protected override void ResetUI()
        {
            //注意基类是虚函数，如果继承函数改变了ResetUI() 请务必要调用基类的ResetUI()!
            base.ResetUI();
            if (mGuide == null)
            {
                return;
            }

            UIBaseWindow window = UIManager.GetInstance().GetWindow(mGuide.window_name);
            if (window == null)
            {
                return;
            }
            GameObject obj = window.FindChild(mGuide.widget_name);
            if (obj == null)
            {
                return;
            }

            // A custom guide is attached only when none is active in the static
            // GuideManager.SCustomGuide and both the widget name and the component type name are
            // non-empty. An existing component of that type is reused before AddComponent is
            // tried, and the component is then initialised with custom_guide_data and started.
            if (GuideManager.SCustomGuide == null 
                && mGuide.custom_guide_widget.Length != 0 && mGuide.custom_guide_component.Length != 0)
            {
                Transform guideGo = window.FindChild(mGuide.custom_guide_widget).transform;
                if (guideGo != null)
                {
                    GuideManager.SCustomGuide = guideGo.GetComponent(mGuide.custom_guide_component) as CustomGuideBase;
                    if (GuideManager.SCustomGuide == null)
                    {
                        GuideManager.SCustomGuide = guideGo.gameObject.AddComponent(mGuide.custom_guide_component) as CustomGuideBase;
                    }

                    GuideManager.SCustomGuide.Init(mGuide.custom_guide_data);
                    GuideManager.SCustomGuide.PlayGuide();
                }
            }
                

            BoxCollider box = obj.GetComponent<BoxCollider>();
            if (box == null)
            {
                return;
            }

	        // Locked guides stop popups from hiding automatically, and unlocked ones turn
	        // auto-hide back on.
	        if (mGuide.is_lock)
	        {
		        UIPropPopUpDlg.SetAutoHide(false);
	        }
	        else
	        {
		        UIPropPopUpDlg.SetAutoHide(true);
	        }

            //若指定的对象未激活，则激活
            if (mGuide.widget_set_active && !obj.activeSelf)
            {
                // The widget is activated only when the guide asks for it. An inactive widget
                // without widget_set_active is still measured and laid out.
                obj.SetActive(true);
            }

            // The center goes from collider-local space to world space, and the size is the
            // collider size times the lossy scale. Both are cut down to 2D, which drops z. For
            // example, a size of (100,40,0) with a lossyScale of (0.5,0.5,1) gives (50,20).
            Vector2 newPos = obj.transform.TransformPoint(box.center);
            Vector2 newSize = Vector3.Scale(box.size, box.transform.lossyScale);
            // Unity's Vector2 == is an approximate comparison, so tiny float jitter in the
            // measured rect does not trigger a new layout.
            if (mLastPos == newPos && mLastSize == newSize && !mGuideChange)
            {
                //引导位置相通不需要重新设置引导图位置，位置不变箭头一定也不变
                return;
            }
            mLastPos = newPos;
            mLastSize = newSize;

            if (hintCollider != null)
            {
                hintCollider.SetCollider(newPos, newSize, mGuide.is_lock);
            }
            // The flag is cleared only after the cache is updated. A guide set through SetGuide
            // therefore forces one full layout even when its widget has the same rect as the
            // previous one.
            mGuideChange = false;

            // All pointer offsets below are in the local space of this center transform, and its
            // localScale serves as the extent of the highlighted box.
            Transform curCenterPoint = hintCollider.centerTransform;

            Vector3 refLocalPos = curCenterPoint.localPosition;
            GameObject pointsObj = null;

            //显示手指动画
            mFingerAnimRoot.gameObject.SetActive(mGuide.is_show_finger);
            // The finger sits at the center plus finger_offset and keeps its own z.
            if (mGuide.is_show_finger)
            {
                Vector3 fingerPos = refLocalPos;
                fingerPos.x += mGuide.finger_offset.x;
                fingerPos.y += mGuide.finger_offset.y;
                fingerPos.z = mFingerAnimRoot.localPosition.z;
                mFingerAnimRoot.localPosition = fingerPos;
            }

            // icon dir , 0中,1上,2下,3左,4右,5反向右
            switch (mGuide.icon_dir)
            {
                // The center pointer sits exactly on the center, and this case sets no text.
                case 0:
                    mTopPoint.gameObject.SetActive(false);
                    mLeftPoint.gameObject.SetActive(false);
                    mRightPoint.gameObject.SetActive(false);
                    mBottomPoint.gameObject.SetActive(false);
                    mCenterPoint.gameObject.SetActive(true);
                    mInvRightPoint.gameObject.SetActive(false);

                    mPoint = mCenterPoint;
                    mPoint.localPosition = refLocalPos;
                    pointsObj = mCenterPoint.gameObject;
                    break;

                case 1:
                    mTopPoint.gameObject.SetActive(true);
                    mLeftPoint.gameObject.SetActive(false);
                    mRightPoint.gameObject.SetActive(false);
                    mBottomPoint.gameObject.SetActive(false);
                    mCenterPoint.gameObject.SetActive(false);
                    mInvRightPoint.gameObject.SetActive(false);

                    mPoint = mTopPoint;
                    mPointSprite = mPoint.FindChild("Tween/Icon").GetComponent<UISprite>();
                    mPointLabel = mPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                    {
                        UISprite rightSprite = mRightPoint.FindChild("Tween/Icon").GetComponent<UISprite>();
                        UILabel rightLabel = mRightPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                        Vector3 rightSpriteScale = rightSprite.transform.localScale;
                        Vector3 rightLabelScale = rightLabel.transform.localScale;
                        int len = mGuide.text.Length;
                        
                        mPointLabel.text = mGuide.text;

                        // The top pointer moves up by half the center's scale plus half its icon's
                        // scale so that the two meet edge to edge. For example, a center scale y
                        // of 80 and an icon scale y of 40 move it up by 60.
                        refLocalPos.y += (curCenterPoint.localScale.y / 2 + mPointSprite.transform.localScale.y / 2);
                        mPoint.localPosition = refLocalPos;

                        pointsObj = mTopPoint.gameObject;
                    }
                    break;
                case 2:
                    mTopPoint.gameObject.SetActive(false);
                    mLeftPoint.gameObject.SetActive(false);
                    mRightPoint.gameObject.SetActive(false);
                    mBottomPoint.gameObject.SetActive(true);
                    mCenterPoint.gameObject.SetActive(false);
                    mInvRightPoint.gameObject.SetActive(false);

                    mPoint = mBottomPoint;
                    mPointSprite = mPoint.FindChild("Tween/Icon").GetComponent<UISprite>();
                    mPointLabel = mPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                    // This mirrors the top case: the pointer moves down by half the center's
                    // height plus half the icon's height.
                    refLocalPos.y -= (curCenterPoint.localScale.y / 2 + mPointSprite.transform.localScale.y / 2);
                    mPoint.localPosition = refLocalPos;

                    mPointLabel.text = mGuide.text;
                    pointsObj = mBottomPoint.gameObject;
                    break;
                case 3:
                    mTopPoint.gameObject.SetActive(false);
                    mLeftPoint.gameObject.SetActive(true);
                    mRightPoint.gameObject.SetActive(false);
                    mBottomPoint.gameObject.SetActive(false);
                    mCenterPoint.gameObject.SetActive(false);
                    mInvRightPoint.gameObject.SetActive(false);

                    mPoint = mLeftPoint;
                    mPointSprite = mPoint.FindChild("Tween/Icon").GetComponent<UISprite>();
                    mPointLabel = mPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                    UILabel rightLabel2 = mRightPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                    Vector3 rightLabelScale2 = rightLabel2.transform.localScale;
                    int len2 = mGuide.text.Length;

                    // The left pointer moves left by half the center's x scale plus half its
                    // icon's x scale.
                    refLocalPos.x -= (curCenterPoint.localScale.x / 2 + mPointSprite.transform.localScale.x / 2);
                    mPoint.localPosition = refLocalPos;

                    mPointLabel.text = mGuide.text;
                    pointsObj = mLeftPoint.gameObject;
                    break;
                case 4:
                    mTopPoint.gameObject.SetActive(false);
                    mLeftPoint.gameObject.SetActive(false);
                    mRightPoint.gameObject.SetActive(true);
                    mBottomPoint.gameObject.SetActive(false);
                    mCenterPoint.gameObject.SetActive(false);
                    mInvRightPoint.gameObject.SetActive(false);

                    mPoint = mRightPoint;
                    mPointSprite = mPoint.FindChild("Tween/Icon").GetComponent<UISprite>();
                    mPointLabel = mPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                    // The right pointer moves right by half the center's x scale plus half its
                    // icon's x scale.
                    refLocalPos.x += (curCenterPoint.localScale.x / 2 + mPointSprite.transform.localScale.x / 2);
                    mPoint.localPosition = refLocalPos;

                    mPointLabel.text = mGuide.text;
                    pointsObj = mRightPoint.gameObject;
                    break;
                case 5:
                    mTopPoint.gameObject.SetActive(false);
                    mLeftPoint.gameObject.SetActive(false);
                    mRightPoint.gameObject.SetActive(false);
                    mBottomPoint.gameObject.SetActive(false);
                    mCenterPoint.gameObject.SetActive(false);
                    mInvRightPoint.gameObject.SetActive(true);

                    mPoint = mInvRightPoint;
                    mPointSprite = mPoint.FindChild("Tween/Icon").GetComponent<UISprite>();
                    mPointLabel = mPoint.FindChild("Tween/Text").GetComponent<UILabel>();

                    // This uses the same placement as case 4; only the pointer object differs.
                    refLocalPos.x += (curCenterPoint.localScale.x / 2 + mPointSprite.transform.localScale.x / 2);
                    mPoint.localPosition = refLocalPos;
                    mPointLabel.text = mGuide.text;
                    pointsObj = mInvRightPoint.gameObject;
                    break;
            }

            //加上偏移
            if (pointsObj != null)
            {
                // icon_offset is added after placement. For an icon_dir outside 0–5, pointsObj
                // stays null, no pointer is moved and the pointers keep their earlier active
                // state.
                pointsObj.transform.localPosition += new Vector3(mGuide.icon_offset.x, mGuide.icon_offset.y, 0);
            }
        }

        protected override void ResetVar()
        {
            //注意基类是虚函数，如果继承函数改变了ResetVar() 请务必要调用基类的ResetVar()!
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();

            UICamera.enableDragdrop = true;
            UIPropPopUpDlg.SetAutoHide(true);

            // This turns off the drag switch that SetGuide turns on.
            UIMyDragObject.mCanDragSwitch = false;
        }

        /// <summary>
        /// Acts only when a different guide reference is given. A non-null guide records its id as
        /// the current guide, disables main-map touch and enables the drag switch. Passing null
        /// clears the guide and marks a change, and the next ResetUI then returns at its first
        /// check.
        /// </summary>
        public void SetGuide(Guide guide)
        {
            if (mGuide != guide)
            {
                mGuideChange = true;

                mGuide = guide;
                if (mGuide != null)
                {
                    GuideManager.GetInstance().GuideCurID = mGuide.id;
                    
                    UIMainmapWindow mainmap = UIManager.GetInstance().GetWindow<UIMainmapWindow>();
                    if (mainmap != null)
                    {
                        mainmap.SetMainmapTouch(false);
                    }
                    UIMyDragObject.mCanDragSwitch = true;
                }
            }
        }

        public Guide GetGuide()
        {
            return mGuide;
        }

        /// <summary>
        /// Hides the pointer and the finger but leaves the cache untouched. A later ResetUI with
        /// the same widget rect and no guide change therefore returns early and does not show them
        /// again.
        /// </summary>
        public void HidePoint()
        {
            if (mPoint != null)
            {
                mPoint.gameObject.SetActive(false);
                mFingerAnimRoot.gameObject.SetActive(false);
            }
        }
        #endregion 基类virtual函数
    }
}
