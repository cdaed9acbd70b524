/*
 * Base class for windows that turns a named prefab into a shown or hidden window. LoadRes builds
 * the root through UIMain, runs the subclass hooks InitUI and InitEvent, records the root
 * position, the anchor state and each panel's alpha, then plays the fade-in. Show and Hide track
 * mbIsShow, fire the window show and hide events and run the fade tweens from those recorded
 * values. When destroy-on-hide is set, Hide arms a countdown, and WaitForDestroy drains it by
 * Time.deltaTime before queuing the prefab name with UIManager. Subclasses override the Init,
 * UnInit, Reset and HideUI hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using ly;

namespace ly.ui
{
    /// <summary>
    /// 相对稳定的UI基类，封装了一些常用的函数
    /// </summary>
    public class UIBaseWindow
    {
        #region 一些公共函数

        /// <summary>
        /// Records each child UIPanel's alpha only while the dictionary is empty, so later calls
        /// keep the first snapshot; the fade-in tweens, RestoreAlpha and BeginRestoreAlpha return
        /// to those values. Panels added after the snapshot are not touched by SetAlpha or the
        /// tweens.
        /// </summary>
        protected void BackupAlpha()
        {
            if (mOriAlpha.Count == 0)
            {
                UIPanel[] panels = UIManager.GetComponentsInChildren<UIPanel>(mUIObject.transform);
                foreach (UIPanel panel in panels)
                {
                    mOriAlpha.Add(panel, panel.alpha);
                }
            }
        }

        /// <summary>
        /// Windows clone and destroy their widgets as components do; a window is no engine object,
        /// so these hand on to UnityEngine.Object.
        /// </summary>
        protected static Object Instantiate(Object original)
        {
            return Object.Instantiate(original);
        }

        protected static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }

        protected static void DestroyObject(Object obj)
        {
            Object.Destroy(obj);
        }

        /// <summary>
        /// Snaps each recorded panel back to its stored alpha at once, where BeginRestoreAlpha
        /// tweens there instead.
        /// </summary>
        protected void RestoreAlpha()
        {
            foreach (KeyValuePair<UIPanel, float> pair in mOriAlpha)
            {
                pair.Key.alpha = pair.Value;
            }
        }

        /// <summary>
        /// Gives every recorded panel the same alpha, overriding their own values; BeginFadeIn uses
        /// 0 here as the starting point of its tweens.
        /// </summary>
        protected void SetAlpha(float a)
        {
            foreach (UIPanel panel in mOriAlpha.Keys)
                panel.alpha = a;
        }

        /// <summary>
        /// Each non-None mode zeroes the alpha and tweens every panel back to its recorded alpha
        /// over mFadeInDuration; the scroll modes also slide the root. F_None matches no branch, so
        /// the window appears with whatever alpha and position it already has.
        /// </summary>
        protected void BeginFadeIn()
        {
            // The slides and the anchor lookup need the root, so an unloaded window only logs its
            // concrete type and returns.
            if (mUIObject == null)
            {
                UnityEngine.Debug.LogError(string.Format("Window[{0}] BeginFadeIn Error", GetType()));
                return;
            }

            if (mFadeInFlag == EFade.F_Alpha)
            {
                SetAlpha(0f);
                BeginRestoreAlpha(mFadeInDuration);
            }
            else if (mFadeInFlag == EFade.F_AlphaScrollUp)
            {
                // Sign convention, with the default offset of 40 and a root recorded at (0,100,0):
                // Up starts at y 60 and rises, Down starts at y 140 and falls, Left starts at x
                // +40 and moves left, Right starts at x -40 and moves right. A negative offset
                // reverses each direction.
                SetAlpha(0f);
                BeginRestoreAlpha(mFadeInDuration);
                // Slides start offset from the position recorded at load and end there, so
                // repeated shows always play the same slide and finish at the same spot.
                BeginPosition(mOriRootLocalPositon - new Vector3(0f, mFadeOffset.y, 0f),
                    mOriRootLocalPositon, mFadeInDuration);
            }
            else if (mFadeInFlag == EFade.F_AlphaScrollDown)
            {
                SetAlpha(0f);
                BeginRestoreAlpha(mFadeInDuration);
                BeginPosition(mOriRootLocalPositon + new Vector3(0f, mFadeOffset.y, 0f),
                    mOriRootLocalPositon, mFadeInDuration);
            }
            else if (mFadeInFlag == EFade.F_AlphaScrollLeft)
            {
                SetAlpha(0f);
                BeginRestoreAlpha(mFadeInDuration);
                BeginPosition(mOriRootLocalPositon + new Vector3(mFadeOffset.x, 0f, 0f),
                    mOriRootLocalPositon, mFadeInDuration);
            }
            else if (mFadeInFlag == EFade.F_AlphaScrollRight)
            {
                SetAlpha(0f);
                BeginRestoreAlpha(mFadeInDuration);
                BeginPosition(mOriRootLocalPositon - new Vector3(mFadeOffset.x, 0f, 0f),
                    mOriRootLocalPositon, mFadeInDuration);
            }
        }

        /// <summary>
        /// Each animated mode tweens all panels to alpha 0 and asks UIMain to hide the root,
        /// passing mFadeOutDuration in the same argument slot that Show uses for its delay. Unlike
        /// BeginFadeIn this does not check mUIObject itself; Hide only calls it when the root
        /// exists.
        /// </summary>
        protected void BeginFadeOut()
        {
            if (mFadeOutFlag == EFade.F_Alpha)
            {
                BeginAlpha(0f, mFadeOutDuration);
                UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, false, mFadeOutDuration);
            }
            else if (mFadeOutFlag == EFade.F_AlphaScrollUp)
            {
                BeginAlpha(0f, mFadeOutDuration);
                // The slide first jumps to the position recorded at load, then moves by the offset
                // relative to where the root stood when the call began. For example, Up with
                // offset 40 from (0,100,0) ends at (0,140,0); Down lowers y, Left lowers x and
                // Right raises x.
                BeginPosition(mOriRootLocalPositon,
                    mUIObject.transform.localPosition + new Vector3(0f, mFadeOffset.y, 0f),
                    mFadeOutDuration);
                UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, false, mFadeOutDuration);
            }
            else if (mFadeOutFlag == EFade.F_AlphaScrollDown)
            {
                BeginAlpha(0f, mFadeOutDuration);
                BeginPosition(mOriRootLocalPositon,
                    mUIObject.transform.localPosition - new Vector3(0f, mFadeOffset.y, 0f),
                    mFadeOutDuration);
                UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, false, mFadeOutDuration);
            }
            else if (mFadeOutFlag == EFade.F_AlphaScrollLeft)
            {
                BeginAlpha(0f, mFadeOutDuration);
                BeginPosition(mOriRootLocalPositon,
                    mUIObject.transform.localPosition - new Vector3(mFadeOffset.x, 0f, 0f),
                    mFadeOutDuration);
                UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, false, mFadeOutDuration);
            }
            else if (mFadeOutFlag == EFade.F_AlphaScrollRight)
            {
                BeginAlpha(0f, mFadeOutDuration);
                BeginPosition(mOriRootLocalPositon,
                    mUIObject.transform.localPosition + new Vector3(mFadeOffset.x, 0f, 0f),
                    mFadeOutDuration);
                UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, false, mFadeOutDuration);
            }
            else
            {
                // F_None, or any value not listed, hides the root at once with no tween.
                UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, false, 0f);
            }
        }

        /// <summary>
        /// Skips panels that have been destroyed, which compare equal to null under Unity's object
        /// equality.
        /// </summary>
        protected void BeginRestoreAlpha(float duration)
        {
            foreach (KeyValuePair<UIPanel, float> pair in mOriAlpha)
            {
                if (pair.Key != null)
                    TweenAlpha.Begin(pair.Key.gameObject, duration, pair.Value);
            }
        }

        /// <summary>
        /// Tweens every recorded panel toward dstAlpha over the duration; destroyed panels are
        /// skipped.
        /// </summary>
        protected void BeginAlpha(float dstAlpha, float duration)
        {
            foreach (UIPanel panel in mOriAlpha.Keys)
            {
                if (panel != null)
                    TweenAlpha.Begin(panel.gameObject, duration, dstAlpha);
            }
        }

        /// <summary>
        /// A UIAnchor would keep repositioning the root and fight the tween, so it is switched off
        /// here when it was enabled at load, and a timer switches it back on once the slide ends.
        /// An anchor that was disabled at load is left alone.
        /// </summary>
        protected void BeginPosition(Vector3 srcPos, Vector3 dstPos, float duration)
        {
            UIAnchor anchor = mUIObject.GetComponent<UIAnchor>();
            if (mIsOriAnchorActive && anchor != null)
                anchor.enabled = false;

            mUIObject.transform.localPosition = srcPos;
            TweenPosition.Begin(mUIObject, duration, dstPos);

            if (mIsOriAnchorActive && anchor != null)
            {
                // Each new slide replaces the previous timer, so only the latest slide's timer
                // re-enables the anchor.
                if (mTimer != null)
                {
                    mTimer.Destroy();
                }

                // The duration is given in seconds and the timer takes milliseconds, so the
                // default 0.2 s becomes 200.
                float t = duration * 1000;
                mTimer = new veltalix.Timer((int) t, false, t, OnTimer, this);
            }
        }

        /// <summary>
        /// Callbacks from a timer that has already been replaced by a newer slide are ignored. Only
        /// a tick with remainTime at or below zero re-enables the anchor, and only if the window
        /// still has its root.
        /// </summary>
        protected void OnTimer(float remainTime, veltalix.Timer timer)
        {
            if (timer != mTimer)
                return;

            if (remainTime <= 0)
            {
                if (mUIObject != null)
                {
                    UIAnchor anchor = mUIObject.GetComponent<UIAnchor>();
                    if (anchor != null)
                        anchor.enabled = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// 初始化UI，指定UI元素的事件处理等，子类实现
        /// </summary>
        protected virtual void InitUI()
        {
        }

        /// <summary>
        /// 初始化事件，监听Event，子类实现
        /// </summary>
        protected virtual void InitEvent()
        {
        }

        /// <summary>
        /// 反初始化UI，释放对UI的操作等，子类实现
        /// </summary>
        protected virtual void UnInitUI()
        {
        }

        /// <summary>
        /// 反初始化事件，释放监听Event等，子类实现
        /// </summary>
        protected virtual void UnInitEvent()
        {
        }

        /// <summary>
        /// 重置UI，在界面显示的时候调用，子类实现
        /// </summary>
        protected virtual void ResetUI()
        {
            // Clearing this stops a window that is shown again during its fade-out from being
            // reported by NeedDestroy. An override that skips the base call leaves the flag set.
            mbIsWaitToDestroy = false;
        }

        /// <summary>
        /// 重置参数，在界面显示的时候调用，子类实现
        /// </summary>
        protected virtual void ResetVar()
        {
        }

        /// <summary>
        /// 界面显示的时候如有需要update可重载该接口
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// 界面隐藏的时候调用
        /// </summary>
        protected virtual void HideUI()
        {
        }

        /// <summary>
        /// 加载UI资源
        /// </summary>
        public void LoadRes()
        {
            // Loads only once: nothing happens if a root already exists or the prefab name is
            // null. InitUI and InitEvent run before the position, anchor and alpha are recorded,
            // so anything they set becomes the baseline the fades return to. This path plays the
            // fade-in but does not set mbIsShow.
            if (mUIObject == null && mPrefabName != null)
            {
                UIMain uiMain = UIManager.GetInstance().UIMain;
                mUIObject = uiMain.CreateWindowFromPrefab(mPrefabName);
                if (mUIObject != null)
                {
                    mHasLoadedRes = true;
                    mUIObject.name = mPrefabName;
                    InitUI();
                    InitEvent();

                    //动画相关
                    mOriRootLocalPositon = mUIObject.transform.localPosition;
                    // A window with no anchor counts as active; BeginPosition's null test then
                    // keeps it from touching any anchor.
                    UIAnchor anchor = mUIObject.GetComponent<UIAnchor>();
                    if (anchor != null)
                        mIsOriAnchorActive = anchor.enabled;
                    else
                        mIsOriAnchorActive = true;

                    BackupAlpha();
                    BeginFadeIn();
                }
            }
        }

        /// <summary>
        /// 卸载UI资源
        /// </summary>
        public virtual void UnLoadRes()
        {
            // Tears down in reverse of LoadRes: events first, then UI, then the root through
            // UIMain. The hooks run even when nothing was loaded.
            UnInitEvent();
            UnInitUI();
            if (mUIObject != null)
            {
                UIMain uiMain = UIManager.GetInstance().UIMain;
                uiMain.DestroyWindow(mUIObject);
                mUIObject = null;
            }

            mHasLoadedRes = false;
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return mbIsShow; }
        }

        /// <summary>
        /// 显示界面
        /// </summary>
        public void Show()
        {
            Show(0f);
        }

        /// <summary>
        /// Only the hidden-to-shown transition sets the flag, shows the root with the delay, starts
        /// the fade-in and fires CE_WINDOW_SHOW; the event fires even with no root. ResetVar,
        /// ResetUI and the callback run on every call, including when the window is already shown.
        /// </summary>
        public void Show(float delay)
        {
            if (!mbIsShow)
            {
                mbIsShow = true;
                if (mUIObject != null)
                {
                    UIManager.GetInstance().UIMain.ShowUIObjEx(mUIObject, true, delay);
                    if (0 == delay)
                        BeginFadeIn();
                    else
                    {
                        // Rounds up to whole milliseconds, so a 0.25 s delay gives 250 ms and a
                        // 0.0004 s delay still waits 1 ms.
                        int delayMs = Mathf.CeilToInt(delay*1000);
                        t = new veltalix.Timer(delayMs, false, delayMs, OnFadeCallback);
                    }
                }

                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_WINDOW_SHOW, new CEventBaseArgs(this));
            }

            ResetVar();
            ResetUI();
            if (OnCanProcessWithWindowShowCallback != null)
            {
                OnCanProcessWithWindowShowCallback.Invoke();
            }
        }

        /// <summary>
        /// Disposes of the one-shot delay timer before fading in, so a later Show(delay) starts
        /// from an empty slot.
        /// </summary>
        protected void OnFadeCallback(float r)
        {
            if (t != null)
            {
                t.Destroy();
                t = null;
            }

            BeginFadeIn();
        }

        /// <summary>
        /// Shows the root through UIMain's next-frame path without touching mbIsShow, playing a
        /// fade or firing the show event. The vars and UI are reset only when UIMain calls back.
        /// </summary>
        public void ShowNextFrame()
        {
            if (mUIObject != null)
            {
                UIManager.GetInstance().UIMain.ShowUIObjectNextFrame(mUIObject, true, OnUIObjectShow);
            }
        }

        private void OnUIObjectShow(GameObject obj)
        {
            ResetVar();
            ResetUI();
        }

        public void HideNextFrame()
        {
            if (mUIObject != null)
            {
                UIManager.GetInstance().UIMain.ShowUIObjectNextFrame(mUIObject, false, OnUIObjectHide);
            }
        }

        /// <summary>
        /// Hide acts only while mbIsShow is set.
        /// </summary>
        private void OnUIObjectHide(GameObject obj)
        {
            Hide();
        }

        /// <summary>
        /// 隐藏界面
        /// </summary>
        public virtual void Hide()
        {
            // Only the shown-to-hidden transition drops the pending show callback, clears the flag
            // and fires CE_WINDOW_HIDE, then runs the HideUI hook and the fade-out if the root
            // exists. With destroy-on-hide, the countdown is set to the fade-out length so
            // destruction waits for the fade to end.
            if (mbIsShow)
            {
                OnCanProcessWithWindowShowCallback = null;
                mbIsShow = false;

                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_WINDOW_HIDE, new CEventBaseArgs(this));

                if (mUIObject != null)
                {
                    HideUI();

                    BeginFadeOut();
                }

                if (mbIsDestroyWhenHide)
                {
                    mfDestroyTimeElapse = mFadeOutDuration;
                    mbIsWaitToDestroy = true;
                }
            }
        }

        /// <summary>
        /// Subtracts Time.deltaTime on each call, so it counts in seconds only when called once per
        /// frame; 0.2 s at about 0.0167 s per frame takes around 12 calls. Once the countdown
        /// reaches zero it stays clamped there, and each later call queues the prefab name again
        /// while the window is hidden; a window shown again is not queued.
        /// </summary>
        public void WaitForDestroy()
        {
            if (mfDestroyTimeElapse > 0)
            {
                mfDestroyTimeElapse -= Time.deltaTime;
            }
            else
            {
                mfDestroyTimeElapse = 0f;
                //加上mbIsShow判断
                if (mbIsShow == false)
                    UIManager.GetInstance().AddWindowToDestroyList(PrefabName);
            }
        }

        /// <summary>
        /// 切换界面显示状态
        /// </summary>
        public void ChangeVisible()
        {
            // Showing this way always uses zero delay.
            if (IsShow)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        /// <summary>
        /// 将子界面添加到当前界面
        /// </summary>
        /// <param name="childWnd"></param>
        public virtual void AddChildWindow(UIBaseWindow childWnd)
        {
            // Both windows must be loaded. Only the child's root takes this root's layer; its
            // descendants keep their own layers.
            if (childWnd == null || childWnd.UIObject == null || mUIObject == null)
                return;

            Transform t = childWnd.UIObject.transform;
            t.parent = mUIObject.transform;
            childWnd.UIObject.layer = mUIObject.layer;
            childWnd.ParentWindow = this;
        }

        /// <summary>
        /// 查找当前界面下的子元素
        /// </summary>
        /// <param name="childName">子元素名</param>
        /// <returns>找到的子元素</returns>
        public GameObject FindChild(string childName)
        {
            // Searches through UIManager with this window as the root of the search; returns null
            // when no child has that name.
            Transform uiCtrl = UIManager.FindChildInHierarchy(this, childName);
            if (uiCtrl != null)
            {
                return uiCtrl.gameObject;
            }

            return null;
        }

        /// <summary>
        /// 是否已加载资源
        /// </summary>
        public bool HasLoadedRes { get { return mHasLoadedRes; } }

        /// <summary>
        /// UI预制名称
        /// </summary>
        public string PrefabName { get { return mPrefabName; } }

        /// <summary>
        /// 当前UI游戏对象
        /// </summary>
        public GameObject UIObject { get { return mUIObject; } }

        /// <summary>
        /// F_None is 0, the default for the flag fields, so a window plays no animation unless a
        /// mode is assigned. The scroll names give the direction of motion.
        /// </summary>
        public enum EFade
        {
            F_None = 0,
            F_Alpha,//淡入淡出
            F_AlphaScrollUp,//淡入淡出加向上滑动
            F_AlphaScrollDown,
            F_AlphaScrollLeft,
            F_AlphaScrollRight,
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UIBaseWindow()
        {
            // Defaults: 0.2 s fades, a 40-unit offset, and destroy on hide and on UI switch. The
            // prefab name defaults to the concrete type's name. The other constructor repeats
            // these defaults, so keep the two in step.
            mFadeInDuration = 0.2f;
            mFadeOutDuration = 0.2f;
            mFadeOffset = new Vector3(40, 40, 40);
            mOriAlpha = new Dictionary<UIPanel, float>();
            mOriRootLocalPositon = Vector3.zero;

            mbIsDestroyWhenHide = true;
            mbIsDestroyWhenSwitchUI = true;

            mHasLoadedRes = false;
            mPrefabName = this.GetType().Name;
        }

        /// <summary>
        /// 构造函数
        /// <param name="prefabName">UI预制名称</param>
        /// </summary>
        public UIBaseWindow(string prefabName)
        {
            mFadeInDuration = 0.2f;
            mFadeOutDuration = 0.2f;
            mFadeOffset = new Vector3(40, 40, 40);
            mOriAlpha = new Dictionary<UIPanel, float>();
            mOriRootLocalPositon = Vector3.zero;

            mbIsDestroyWhenHide = true;
            mbIsDestroyWhenSwitchUI = true;

            mHasLoadedRes = false;
            mPrefabName = prefabName;
        }

        ~UIBaseWindow()
        {
        }

        /// <summary>
        /// True only between a successful LoadRes and the next UnLoadRes.
        /// </summary>
        protected bool mHasLoadedRes;
        protected GameObject mUIObject;
        protected string mPrefabName; //UI预制名称

        public UIBaseWindow PopWindow;
        /// <summary>
        /// Set on the child by AddChildWindow.
        /// </summary>
        public UIBaseWindow ParentWindow;

        //动画
        public EFade mFadeInFlag;
        public EFade mFadeOutFlag;
        public float mFadeInDuration;
        public float mFadeOutDuration;
        public Vector3 mFadeOffset; //是该界面上下左右中心点的偏移 ，支持负数，效果相反了而已，使用整数，更好理解

        /// <summary>
        /// Panel-to-alpha snapshot taken at load; the reference point for all alpha fades.
        /// </summary>
        private Dictionary<UIPanel, float> mOriAlpha;
        /// <summary>
        /// Root local position at load; every fade-in slide ends here and every fade-out slide
        /// starts here.
        /// </summary>
        private Vector3 mOriRootLocalPositon;
        /// <summary>
        /// Whether the root's UIAnchor was enabled at load; true when it has none.
        /// </summary>
        private bool mIsOriAnchorActive;
        /// <summary>
        /// The timer that re-enables the anchor after a slide; replaced by each new slide.
        /// </summary>
        private veltalix.Timer mTimer;

        //for show and hide
        protected bool mbIsShow;

        /// <summary>
        /// Makes NeedUpdate true even while the window is hidden.
        /// </summary>
        protected bool mbIsAlwaysUpdate;

        /// <summary>
        /// True from a destroy-on-hide Hide until ResetUI clears it.
        /// </summary>
        public bool NeedDestroy { get { return mbIsWaitToDestroy; } }
        public bool NeedUpdate
        {
            get
            {
                return mbIsShow || mbIsAlwaysUpdate;
            }
        }

		public	delegate void	deleCanProcessWithWindowShow();
		/// <summary>
		/// Invoked at the end of every Show call; Hide clears it only on the shown-to-hidden
		/// transition.
		/// </summary>
		public deleCanProcessWithWindowShow	OnCanProcessWithWindowShowCallback;

        protected bool mbIsDestroyWhenHide;
        protected bool mbIsWaitToDestroy;
        /// <summary>
        /// Seconds left before WaitForDestroy starts queuing the window for destruction.
        /// </summary>
        private float mfDestroyTimeElapse;
        protected bool mbIsDestroyWhenSwitchUI;

        public bool IsDestroyWhenSwitchUI { get { return mbIsDestroyWhenSwitchUI; } }

        private veltalix.Timer t;
    }
}
