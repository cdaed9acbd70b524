/*
 * Lays out a bag window and two actor windows, and separately a left/right pair of arbitrary
 * windows, by moving each window's child "Panel" with an NGUI SpringPosition. Registered windows
 * are measured from their panel collider bounds, and those bounds are converted to root-local
 * units through the cached root scale. The Show, Change and Switch methods toggle visibility, snap
 * hidden panels back to their single-window position, and then set spring targets so that visible
 * panels slide side by side. SwitchWindow also tracks up to two visible auto-aligned windows in
 * mkFirstWnd/mkSecondWnd and tells the main map window whether any of them is open.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIAutoAlignWindow : UIBaseWindow
    {
        /// <summary>
        /// Links one window's panel spring to a pair of positions; BeginSpring sends the panel to
        /// either one, but only while the window is shown.
        /// </summary>
        private class SpringWindowData
        {
            public UIBaseWindow mkTargetWindow;
            public SpringPosition mkTargetSpring;
            public Vector3 mkOriginPos;
            public Vector3 mkTargetPos;

            /// <summary>
            /// Assumes the window has a "Panel" child that already carries a SpringPosition,
            /// because nothing here adds one or checks the lookup.
            /// </summary>
            public SpringWindowData(UIBaseWindow kTargetWindow, Vector3 kOriginPos, Vector3 kTargetPos)
            {
                mkTargetWindow = kTargetWindow;

                Transform kChildPanel = mkTargetWindow.UIObject.transform.FindChild("Panel");
                mkTargetSpring = kChildPanel.GetComponent<SpringPosition>();

                mkOriginPos = kOriginPos;
                mkTargetPos = kTargetPos;
            }

            /// <summary>
            /// Returns false without touching the spring when the window is hidden; otherwise
            /// bRecover picks mkOriginPos over mkTargetPos and enabling the spring starts the
            /// slide.
            /// </summary>
            public bool BeginSpring(bool bRecover)
            {
                if (!mkTargetWindow.IsShow)
                    return false;

                if (bRecover)
                {
                    mkTargetSpring.target = mkOriginPos;
                    mkTargetSpring.enabled = true;
                }
                else
                {
                    mkTargetSpring.target = mkTargetPos;
                    mkTargetSpring.enabled = true;
                }

                return true;
            }
        };

        /// <summary>
        /// Holds a SpringWindowData together with a separate origin/target pair of its own.
        /// </summary>
        private class MainSpringWindowData
        {
            public SpringWindowData mkSpringWindowData;
            public Vector3 mkOriginPos;
            public Vector3 mkTargetPos;

            public MainSpringWindowData(SpringWindowData kConnectSpringWindow, Vector3 kOriginPos, Vector3 kTargetPos)
            {
                mkSpringWindowData = kConnectSpringWindow;             
                mkOriginPos = kOriginPos;
                mkTargetPos = kTargetPos;
            }
        };

        /// <summary>
        /// One side of the active spring pair; SwitchWindow and AddSpringPair keep one instance for
        /// the left window and one for the right.
        /// </summary>
        private class MainSpringWindow
        {
            public UIBaseWindow mkTargetWindow;
            public SpringPosition mkTargetSpring;
            public Vector3 mkDefaultPos;
            public Vector3 mkTargetPos;

            /// <summary>
            /// Must run before any SpringTo call, because it resolves the panel spring; it requires
            /// a "Panel" child and adds the spring component if none is present.
            /// </summary>
            public void Reset(UIBaseWindow kTargetWindow, Vector3 kDefaultPos, Vector3 kTargetPos)
            {
                mkTargetWindow = kTargetWindow;
                mkDefaultPos = kDefaultPos;
                mkTargetPos = kTargetPos;

                Transform kChildPanel = kTargetWindow.UIObject.transform.FindChild("Panel");
                mkTargetSpring = kChildPanel.gameObject.GetComponent<SpringPosition>();

                // A newly added spring is left disabled so that it stays still until SpringSelf
                // gives it a target.
                if (mkTargetSpring == null)
                {
                    mkTargetSpring = kChildPanel.gameObject.AddComponent<SpringPosition>();
                    mkTargetSpring.enabled = false;
                }
            }

            /// <summary>
            /// Clears the slot so that IsCurrentShowWindow no longer matches this window and later
            /// SpringTo calls do nothing; a spring that is already moving keeps moving because the
            /// component stays enabled.
            /// </summary>
            public void ResetToNull()
            {
                mkTargetWindow = null;
                mkTargetSpring = null;
            }

            /// <summary>
            /// Quietly does nothing after ResetToNull, and enabling the component is what starts
            /// the movement toward kTargetPos.
            /// </summary>
            void SpringSelf(Vector3 kTargetPos)
            {
                if (mkTargetSpring != null)
                {
                    mkTargetSpring.target = kTargetPos;
                    mkTargetSpring.enabled = true;
                }
            }

            public void SpringToDefault()
            {
                SpringSelf(mkDefaultPos);
            }

            public void SpringToTarget()
            {
                SpringSelf(mkTargetPos);
            }

            /// <summary>
            /// Snaps the panel straight to its default position and also sets target there, so that
            /// re-enabling the spring later does not pull it elsewhere; disabling stops any slide
            /// in progress.
            /// </summary>
            public void ResetSelfPos()
            {
                mkTargetSpring.transform.localPosition = mkDefaultPos;
                mkTargetSpring.target = mkDefaultPos;

                mkTargetSpring.enabled = false;
            }

            /// <summary>
            /// Resets the position before hiding, so that the next show starts from the default
            /// spot.
            /// </summary>
            public void HideSelf()
            {
                ResetSelfPos();

                mkTargetWindow.Hide();
            }
        };

        /// <summary>
        /// The window name that SwitchWindow looks up through UIManager; if no window with this
        /// name exists, SwitchWindow only toggles visibility and does no layout.
        /// </summary>
        static public string SSwitchWindowName = "UIMainmapWindow";
        /// <summary>
        /// Gap between two side-by-side panels; AdjustPosition uses the same value as a literal
        /// 5.0f.
        /// </summary>
        public const float XPading = 5.0f;

        //Bag windows
        private UIBagWindow mBagWindow;
        //Actor Main
        private UIActorMainWindow mActorMainWindow;
        private UIActorInfoWindow mActorInfoWindow;
        private Transform mBagPanel;
        private Transform mActorMainPanel;
        private Transform mActorInfoPanel;

        /// <summary>
        /// Springs on the three panels, found or added by the Add*Window methods and driven by
        /// AdjustPosition.
        /// </summary>
        private SpringPosition mBagSpring;
        private SpringPosition mActorMainSpring;
        private SpringPosition mActorInfoSpring;

        /// <summary>
        /// Panel sizes in root-local units; they stay zero until the matching Add*Window call finds
        /// a "Panel" child.
        /// </summary>
        private Vector3 mBagWndSize = Vector3.zero;
        private Vector3 mActorMainWndSize = Vector3.zero;
        private Vector3 mActorInfoWndSize = Vector3.zero;

        private Vector3 mScreenSize = Vector3.zero;
        /// <summary>
        /// Divisor that turns world-space collider sizes into root-local units; InitUI must set it
        /// before any Add*Window or pair call measures a panel.
        /// </summary>
        private Vector3 mRootScale = Vector3.one;

        public UIBagWindow BagWindow
        {
            get
            {
                return mBagWindow;
            }
        }

        public UIActorMainWindow ActorMainWindow
        {
            get
            {
                return mActorMainWindow;
            }
        }

        public UIActorInfoWindow ActorInfoWindow
        {
            get
            {
                return mActorInfoWindow;
            }
        }

        // 左右窗口数据
        public UIBaseWindow mkFirstWnd = null;
        /// <summary>
        /// Both are set by SwitchWindow: mkFirstWnd is the single switched window or the left
        /// member of the pair, and mkSecondWnd is set only while a pair is open.
        /// </summary>
        public UIBaseWindow mkSecondWnd = null;
        /// <summary>
        /// These two slots stay empty until AddSpringPair fills them, and SwitchWindow clears both
        /// as soon as one pair window is hidden.
        /// </summary>
        private MainSpringWindow mkLeftSpringWnd = new MainSpringWindow();
        private MainSpringWindow mkRightSpringWnd = new MainSpringWindow();

        public UIAutoAlignWindow()
        {
            mPrefabName = "UIAutoAlignWindow";
        }

        /// <summary>
        /// Caches the root scale and the screen size in pixels; the Add*Window methods depend on
        /// this having run first.
        /// </summary>
        protected override void InitUI()
        {
            mRootScale = UIManager.GetInstance().UIMain.Root.transform.localScale;
            mScreenSize.x = UnityEngine.Screen.width;
            mScreenSize.y = UnityEngine.Screen.height;
        }

        protected override void InitEvent()
        { }

        /// <summary>
        /// Only the window references are dropped; the cached panels, springs and sizes stay as
        /// they are until the next Add*Window call.
        /// </summary>
        protected override void UnInitUI()
        {
            base.UnInitUI();

            mBagWindow = null;
            mActorInfoWindow = null;
            mActorMainWindow = null;
        }

        protected override void UnInitEvent()
        { }

        protected override void ResetVar()
        { }

        /// <summary>
        /// Hides every managed window, and HideFirstWnd/HideSecondWnd also clear the switch
        /// tracking, so that a later SwitchWindow starts with nothing open.
        /// </summary>
        public override void Hide()
        {
            if (mActorMainWindow != null)
                mActorMainWindow.Hide();
            if (mActorInfoWindow != null)
                mActorInfoWindow.Hide();
            if (mBagWindow != null)
                mBagWindow.Hide();

            HideFirstWnd();
            HideSecondWnd();
        }

        /// <summary>
        /// Stores the window even when it is null; the measuring and placing below only happen if
        /// the window exists and has a "Panel" child.
        /// </summary>
        public void AddBagWindow(UIBagWindow wnd)
        {
            mBagWindow = wnd;

            if (mBagWindow != null)
            {
                Transform kChildPanel = mBagWindow.UIObject.transform.FindChild("Panel");
                if (null != kChildPanel)
                {
                    mBagPanel = kChildPanel;
                    Bounds kBound = kChildPanel.collider.bounds;
                    // Example: bounds 0.8 wide with a root scale of 0.002 gives 0.8 / 0.002 = 400
                    // units.
                    mBagWndSize.x = kBound.size.x / mRootScale.x;
                    mBagWndSize.y = kBound.size.y / mRootScale.y;

                    mBagSpring = kChildPanel.GetComponent<SpringPosition>();
                    if (null == mBagSpring)
                    {
                        mBagSpring = kChildPanel.gameObject.AddComponent<SpringPosition>();
                    }

                    // The single-window position is x = -width/2, which is the same value the
                    // Reset*Pos methods and the last branches of AdjustPosition use, so all of
                    // them agree on it.
                    Vector3 kInitPos = new Vector3(-mBagWndSize.x / 2.0f, mBagPanel.localPosition.y, mBagPanel.localPosition.z);
                    mBagPanel.localPosition = kInitPos;
                }
            }
        }

        public void AddActorMainWindow(UIActorMainWindow wnd)
        {
            mActorMainWindow = wnd;

            if (mActorMainWindow != null)
            {
                Transform kChildPanel = mActorMainWindow.UIObject.transform.FindChild("Panel");
                if (null != mActorMainWindow.UIObject.transform.FindChild("Panel"))
                {
                    mActorMainPanel = kChildPanel;
                    Bounds kBound = kChildPanel.collider.bounds;
                    mActorMainWndSize.x = kBound.size.x / mRootScale.x;
                    mActorMainWndSize.y = kBound.size.y / mRootScale.y;

                    mActorMainSpring = kChildPanel.GetComponent<SpringPosition>();
                    if (null == mActorMainSpring)
                    {
                        mActorMainSpring = kChildPanel.gameObject.AddComponent<SpringPosition>();
                    }
                    // Disabled so that the spring does not move the panel until AdjustPosition
                    // gives it a target.
                    mActorMainSpring.enabled = false;

                    Vector3 kInitPos = new Vector3(-mActorMainWndSize.x / 2.0f, mActorMainPanel.localPosition.y, mActorMainPanel.localPosition.z);
                    mActorMainPanel.localPosition = kInitPos;
                }
            }
        }

        public void AddActorInfoWindow(UIActorInfoWindow wnd)
        {
            mActorInfoWindow = wnd;

            if (mActorInfoWindow != null)
            {
                Transform kChildPanel = mActorInfoWindow.UIObject.transform.FindChild("Panel");
                if (null != mActorInfoWindow.UIObject.transform.FindChild("Panel"))
                {
                    mActorInfoPanel = kChildPanel;
                    Bounds kBound = kChildPanel.collider.bounds;
                    mActorInfoWndSize.x = kBound.size.x / mRootScale.x;
                    mActorInfoWndSize.y = kBound.size.y / mRootScale.y;

                    mActorInfoSpring = kChildPanel.GetComponent<SpringPosition>();
                    if (null == mActorInfoSpring)
                    {
                        mActorInfoSpring = kChildPanel.gameObject.AddComponent<SpringPosition>();
                    }

                    Vector3 kInitPos = new Vector3(-mActorInfoWndSize.x / 2.0f, mActorInfoPanel.localPosition.y, mActorInfoPanel.localPosition.z);
                    mActorInfoPanel.localPosition = kInitPos;
                }
            }
        }

        /// <summary>
        /// Picks the layout from the visibility flags, checked in order: actor main with info,
        /// actor main with bag, actor main alone, info alone, bag alone. Hidden panels are not
        /// touched here, because the callers have already snapped them back.
        /// </summary>
        public void AdjustPosition()
        {
            Vector3 kTargetPos = Vector3.zero;

            if (mActorMainWindow != null && mActorMainWindow.IsShow)
            {
                if (mActorInfoWindow != null && mActorInfoWindow.IsShow)
                {
                    // Example with a main width of 400: main goes to x = -405 and the partner goes
                    // to x = 5, so the 10-unit gap sits around x = 0; y and z keep their current
                    // values.
                    kTargetPos = new Vector3(-mActorMainWndSize.x - 5.0f, mActorMainPanel.localPosition.y, mActorMainPanel.localPosition.z);
                    mActorMainSpring.target = kTargetPos;
                    mActorMainSpring.enabled = true;

                    kTargetPos = new Vector3(5.0f, mActorInfoPanel.localPosition.y, mActorInfoPanel.localPosition.z);
                    mActorInfoSpring.target = kTargetPos;
                    mActorInfoSpring.enabled = true;
                }
                else if (mBagWindow != null && mBagWindow.IsShow)
                {
                    kTargetPos = new Vector3(-mActorMainWndSize.x - 5.0f, mActorMainPanel.localPosition.y, mActorMainPanel.localPosition.z);
                    mActorMainSpring.target = kTargetPos;
                    mActorMainSpring.enabled = true;

                    kTargetPos = new Vector3(5.0f, mBagPanel.localPosition.y, mBagPanel.localPosition.z);
                    mBagSpring.target = kTargetPos;
                    mBagSpring.enabled = true;
                }
                else
                {
                    // With no partner shown, actor main springs back to its single-window x =
                    // -width/2.
                    kTargetPos = new Vector3(-mActorMainWndSize.x / 2.0f, mActorMainPanel.localPosition.y, mActorMainPanel.localPosition.z);
                    mActorMainSpring.target = kTargetPos;
                    mActorMainSpring.enabled = true;
                }
            }
            else if (mActorInfoWindow != null && mActorInfoWindow.IsShow)
            {
                kTargetPos = new Vector3(-mActorInfoWndSize.x / 2.0f, mActorInfoPanel.localPosition.y, mActorInfoPanel.localPosition.z);
                mActorInfoSpring.target = kTargetPos;
                mActorInfoSpring.enabled = true;
            }
            else if (mBagWindow != null && mBagWindow.IsShow)
            {
                kTargetPos = new Vector3(-mBagWndSize.x / 2.0f, mBagPanel.localPosition.y, mBagPanel.localPosition.z);
                mBagSpring.target = kTargetPos;
                mBagSpring.enabled = true;
            }
        }

        /// <summary>
        /// These Reset*Pos methods place a panel at once, with no spring, and each needs its
        /// Add*Window call to have set the panel, or it will dereference null.
        /// </summary>
        protected void ResetBagWindowPos()
        {
            Vector3 kTargetPos = new Vector3(-mBagWndSize.x / 2.0f, mBagPanel.localPosition.y, mBagPanel.localPosition.z);
            mBagPanel.localPosition = kTargetPos;
        }

        protected void ResetActorInfoPos()
        {
            Vector3 kTargetPos = new Vector3(-mActorInfoWndSize.x / 2.0f, mActorInfoPanel.localPosition.y, mActorInfoPanel.localPosition.z);
            mActorInfoPanel.localPosition = kTargetPos;
        }

        public void ResetActorMainPos()
        {
            Vector3 kTargetPos = new Vector3(-mActorMainWndSize.x / 2.0f, mActorMainPanel.localPosition.y, mActorMainPanel.localPosition.z);
            mActorMainPanel.localPosition = kTargetPos;
        }

        /// <summary>
        /// Bag and actor info are never shown together: info is always hidden and reset here, even
        /// when b is false.
        /// </summary>
        public void ShowBagWindow(bool b)
        {
            if (mActorInfoWindow != null)
            {
                mActorInfoWindow.Hide();
                ResetActorInfoPos();
            }
            if (mBagWindow != null)
            {
                if (b)
                    mBagWindow.Show();
                else
                {
                    mBagWindow.Hide();
                    ResetBagWindowPos();
                }
            }
            // Runs even when mBagWindow is null, so that the panels still showing slide into their
            // new layout.
            AdjustPosition();
        }

        /// <summary>
        /// Actor main can sit beside either the bag or info, so it hides neither of them.
        /// </summary>
        public void ShowActorMainWindow(bool b)
        {
            if (mActorMainWindow != null)
            {
                if (b)
                    mActorMainWindow.Show();
                else
                {
                    mActorMainWindow.Hide();
                    ResetActorMainPos();
                }
            }
            AdjustPosition();
        }

        /// <summary>
        /// Mirrors ShowBagWindow with the roles swapped: the bag is always hidden and snapped back
        /// first.
        /// </summary>
        public void ShowActorInfoWindow(bool b)
        {
            if (mBagWindow != null)
            {
                mBagWindow.Hide();
                ResetBagWindowPos();
            }
            if (mActorInfoWindow != null)
            {
                if (b)
                    mActorInfoWindow.Show();
                else
                {
                    mActorInfoWindow.Hide();
                    ResetActorInfoPos();
                }
            }
            AdjustPosition();
        }

        /// <summary>
        /// A toggle version of ShowBagWindow; info is hidden only on the path that shows the bag,
        /// so hiding the bag leaves info as it was.
        /// </summary>
        public void ChangeBagWindowVisible()
        {
            if (mBagWindow != null)
            {
                if (mBagWindow.IsShow)
                {
                    mBagWindow.Hide();
                    ResetBagWindowPos();
                }
                else
                {
                    if (mActorInfoWindow != null)
                    {
                        mActorInfoWindow.Hide();
                        ResetActorInfoPos();
                    }
                    mBagWindow.Show();
                }
            }
            AdjustPosition();
        }

        /// <summary>
        /// Toggles actor main only, and AdjustPosition then moves the other panels to fit.
        /// </summary>
        public void ChangeActorMainWindowVisible()
        {
            if (mActorMainWindow != null)
            {
                if (mActorMainWindow.IsShow)
                {
                    mActorMainWindow.Hide();
                    ResetActorMainPos();
                }
                else
                    mActorMainWindow.Show();
            }
            AdjustPosition();
        }

        /// <summary>
        /// A toggle version of ShowActorInfoWindow; the bag is hidden only when info is being
        /// shown.
        /// </summary>
        public void ChangeActorInfoWindowVisible()
        {
            if (mActorInfoWindow != null)
            {
                if (mActorInfoWindow.IsShow)
                {
                    mActorInfoWindow.Hide();
                    ResetActorInfoPos();
                }
                else
                {
                    if (mBagWindow != null)
                    {
                        mBagWindow.Hide();
                        ResetBagWindowPos();
                    }
                    mActorInfoWindow.Show();
                }
            }
            AdjustPosition();
        }

        // 创建弹簧窗口
        public void CreateSpringWindow(UIBaseWindow kTargetWindow)
        {
            // Places the panel at its default centred x at once, with no spring; a window without
            // a "Panel" child is left untouched.
            Transform kChildPanel = kTargetWindow.UIObject.transform.FindChild("Panel");
            if (null != kChildPanel)
            {
                kChildPanel.localPosition = GetWindowDefaultPos(kTargetWindow);
            }
        }

        /// <summary>
        /// Returns Vector3.zero when there is no "Panel" child; otherwise it keeps the panel's y
        /// and z and replaces x with the centred value.
        /// </summary>
        private Vector3 GetWindowDefaultPos(UIBaseWindow kTargetWindow)
        {
            Transform kChildPanel = kTargetWindow.UIObject.transform.FindChild("Panel");
            Vector3 kWndDefaultPos = Vector3.zero;

            if (null != kChildPanel)
            {
                // The collider bounds are read with the object forced active and then read back,
                // and the original activeSelf is restored afterwards, so the caller sees no change
                // in visibility.
                bool bActive = kTargetWindow.UIObject.activeSelf;
                kTargetWindow.UIObject.SetActive(true);

                Bounds kBound = kChildPanel.collider.bounds;
                kWndDefaultPos = kChildPanel.localPosition;
                // The window object's own scale is passed in so that a scaled window is measured
                // in unscaled units.
                kWndDefaultPos.x = GetPosX(kBound, kTargetWindow.UIObject.transform.localScale.x);

                kTargetWindow.UIObject.SetActive(bActive);
            }
            return kWndDefaultPos;
        }

        /// <summary>
        /// Example: a bound 0.8 wide, root scale 0.002 and window scale 1 give -(0.8 / 0.002) * 0.5
        /// = -200.
        /// </summary>
        private float GetPosX(Bounds bound, float fScale)
        {
            return (-(bound.size.x / (mRootScale.x * fScale)) * 0.5f);
        }
        
        /// <summary>
        /// Registers the windows that SwitchWindow will lay out side by side; it does nothing if
        /// either window is null or has no "Panel" child, and it must be called again after
        /// SwitchWindow clears the pair.
        /// </summary>
        public void AddSpringPair(UIBaseWindow kLeftWindow, UIBaseWindow kRightWindow)
        {
            if (kLeftWindow == null || kRightWindow == null)
                return;

            GameObject kLeftObject = kLeftWindow.UIObject;
            GameObject kRightObject = kRightWindow.UIObject;

            Transform kChildLPanel = kLeftObject.transform.FindChild("Panel");
            Transform kChildRPanel = kRightObject.transform.FindChild("Panel");

            if (null == kChildLPanel || null == kChildRPanel)
                return;

            // 设置左边的对象
            bool bActive = kLeftWindow.UIObject.activeSelf;
            kLeftWindow.UIObject.SetActive(true);

            // 设置右边的对象
            bool bActiveR = kRightWindow.UIObject.activeSelf;
            kRightWindow.UIObject.SetActive(true);

            Bounds kLeftBounds = kChildLPanel.collider.bounds;
            Bounds kRightBounds = kChildRPanel.collider.bounds;
            // Only the left width matters, because the left panel is pushed left by its full width
            // while the right panel simply starts at XPading.
            float fLeftWndSizeX = kLeftBounds.size.x / (mRootScale.x * kLeftWindow.UIObject.transform.localScale.x);

            // Example with a left width of 400: the left target is x = -405 and the right target
            // is x = 5.
            Vector3 kLeftTargetPos = new Vector3(-fLeftWndSizeX - XPading, kChildLPanel.localPosition.y, kChildLPanel.localPosition.z);
            Vector3 kRightTargetPos = new Vector3(XPading, kChildRPanel.localPosition.y, kChildRPanel.localPosition.z);

            // 设置左右弹簧
            mkLeftSpringWnd.Reset(kLeftWindow, GetWindowDefaultPos(kLeftWindow), kLeftTargetPos);
            mkRightSpringWnd.Reset(kRightWindow, GetWindowDefaultPos(kRightWindow), kRightTargetPos);

            // 恢复原来的状态
            kLeftWindow.UIObject.SetActive(bActive);
            // Restored only after both Reset calls, because GetWindowDefaultPos restores the
            // activity it found, which by that time is the forced true state.
            kRightWindow.UIObject.SetActive(bActiveR);
        }

        /// <summary>
        /// Checks only the two pair slots; a null argument matches any slot that is empty.
        /// </summary>
        public bool IsCurrentShowWindow(UIBaseWindow kTargetWindow)
        {
            return (mkLeftSpringWnd.mkTargetWindow == kTargetWindow) || (mkRightSpringWnd.mkTargetWindow == kTargetWindow);
        }

        // 切换窗口
        public void SwitchWindow(UIBaseWindow kTargetWindow)
        {
            // 切换目标窗口的显示状况
            if (kTargetWindow.IsShow)
            {
                kTargetWindow.Hide();
            }
            else
            {
                kTargetWindow.Show();
            }

            // The toggle above has already happened, so every IsShow check below reads the new
            // state.
            UIBaseWindow kMainWnd = UIManager.GetInstance().GetWindow(SSwitchWindowName);
            if (kMainWnd != null)
            {
                // 判断是否属于主界面绑定的窗口
                if (IsCurrentShowWindow(kTargetWindow))
                {
                    // The pair window was just hidden: the partner springs back to its default
                    // position, and the pair is then released.
                    if (!kTargetWindow.IsShow)
                    {
                        // 回弹原城窗口
                        if (kTargetWindow == mkFirstWnd)
                        {
                            // If the closed window was mkFirstWnd, the right partner becomes the
                            // single tracked window; otherwise the left one springs back and
                            // mkFirstWnd stays as it is.
                            mkRightSpringWnd.SpringToDefault();
                            mkFirstWnd = mkSecondWnd;
                        }
                        else
                        {
                            mkLeftSpringWnd.SpringToDefault();
                        }

                        mkSecondWnd = null;

                        // 重置左右窗口
                        mkLeftSpringWnd.ResetToNull();
                        // Done after SpringToDefault so that the return slide has already been
                        // started before the slots are cleared.
                        mkRightSpringWnd.ResetToNull();
                    }
                    else
                    {
                        // 如果第一个窗体还在显示，那么把第一个窗体隐藏
                        if (mkFirstWnd != null && !IsCurrentShowWindow(mkFirstWnd))
                        {
                            // Only one window outside the pair is hidden here, because the second
                            // check is an else-if; afterwards the pair becomes the tracked first
                            // and second windows.
                            mkFirstWnd.Hide();
                        }
                        else if (mkSecondWnd != null && !IsCurrentShowWindow(mkSecondWnd))
                        {
                            mkSecondWnd.Hide();
                        }

                        // Both members spring apart even if only one of them was toggled, so that
                        // the pair shows side by side.
                        mkFirstWnd = mkLeftSpringWnd.mkTargetWindow;
                        mkSecondWnd = mkRightSpringWnd.mkTargetWindow;

                        mkLeftSpringWnd.SpringToTarget();
                        mkRightSpringWnd.SpringToTarget();
                    }
                }
                else
                {
                    // 隐藏窗口先把之前的窗口还原
                    HideFirstWnd();
                    HideSecondWnd();

                    // A window outside the pair replaces whatever was open: the tracked windows
                    // are hidden and the pair registration is dropped.
                    mkLeftSpringWnd.ResetToNull();
                    mkRightSpringWnd.ResetToNull();

                    // Example: opening window A records it as mkFirstWnd alone, and switching A
                    // again hides it and leaves both slots null.
                    if (kTargetWindow.IsShow)
                    {
                        mkFirstWnd = kTargetWindow;
                    }
                    else
                    {
                        mkFirstWnd = null;
                    }
                }

                // 主界面刷新
                UIMainmapWindow kMainMapWnd = kMainWnd as UIMainmapWindow;
                if (kMainMapWnd != null)
                {
                    // 如果没有自动排版窗口显示则让主界面一起显示
                    if (mkFirstWnd == null && mkSecondWnd == null)
                    {
                        // With nothing tracked the main map gets null as its child window;
                        // otherwise it gets this aligner.
                        kMainMapWnd.SetCurChildWnd(null);
                    }
                    else
                    {
                        kMainMapWnd.SetCurChildWnd(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the left slot first, so a null argument matches an empty left slot; it returns
        /// null when neither slot matches.
        /// </summary>
        MainSpringWindow GetMainSpringWindow(UIBaseWindow kBaseWnd)
        {
            if (kBaseWnd == mkLeftSpringWnd.mkTargetWindow)
            {
                return mkLeftSpringWnd;
            }
            else if (kBaseWnd == mkRightSpringWnd.mkTargetWindow)
            {
                return mkRightSpringWnd;
            }

            return null;
        }

        /// <summary>
        /// Hides the tracked window and clears the slot, so a second call does nothing.
        /// </summary>
        public void HideFirstWnd()
        {
            if (mkFirstWnd != null)
            {
                mkFirstWnd.Hide();
                mkFirstWnd = null;
            }
        }

        /// <summary>
        /// Same as HideFirstWnd for the second slot; it does not touch the spring pair, which
        /// callers reset separately.
        /// </summary>
        public void HideSecondWnd()
        {
            if (mkSecondWnd != null)
            {
                mkSecondWnd.Hide();
                mkSecondWnd = null;
            }
        }
    };
}
