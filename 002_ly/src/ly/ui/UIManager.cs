/*
 * Keeps a single registry of UI windows keyed by name and is the entry point for creating,
 * finding, showing and tearing them down. It also drives the shared popup dialogs, the scene-level
 * UI switch, and short-lived overlay widgets such as damage numbers, hit effects, speech bubbles
 * and player icons. InitInstance must run before GetInstance is used, and the UIMain property must
 * be set before any method that places widgets or switches UI. Each frame, Update runs window
 * updates first and then destroys queued windows, so windows are removed only after all of them
 * have been updated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;

// UI管理器
namespace ly.ui
{
    /// <summary>
    /// Instances are created only through InitInstance, because the constructor is private; a
    /// second InitInstance call replaces the instance and drops every cached window and bubble.
    /// </summary>
    public class UIManager
    {
        /// <summary>
        /// Dialog callbacks are handed to UINoticeDialog.Show unchanged, together with the okParam
        /// or cancelParam object given by the caller.
        /// </summary>
        public delegate void OnNoticeDlgOK(object param);
        public delegate void OnNoticeDlgCancel(object param);

        /// <summary>
        /// The Extend variants also receive the state of the dialog's check box, which
        /// ShowNoticeDlgExtend seeds through its isChecked argument.
        /// </summary>
        public delegate void OnNoticeDlgOKExtend(object param,bool isChecked);
        public delegate void OnNoticeDlgCancelOKExtend(object param,bool isChecked);
        /// <summary>
        /// The input callback receives the calling window, the caller's param object and the text
        /// that was entered.
        /// </summary>
        public delegate void OnInputDlgOK(UIBaseWindow caller,object param, string text);

        //文本提示框数据记录
        public class NoticeParam
        {
            public object param;
            public bool isChecked;
        };

        /// <summary>
        /// Lifetime in seconds of a critical-hit number before its delayed destroy.
        /// </summary>
        private const float DamageDelayTime = 1.0f;
        /// <summary>
        /// DEDelayTime is the scale-tween duration of a hit effect, and DEScale is the growth
        /// factor applied during that tween.
        /// </summary>
        private const float DEDelayTime = 0.3f;
        private const float DEScale = 1.5f;

        /// <summary>
        /// Remains null until InitInstance runs, so GetInstance returns null before that call.
        /// </summary>
        private static UIManager mInstance = null;
        private global::UIMain mUIMain = null;

        /// <summary>
        /// SwitchUI compares against this value to skip a switch to the UI that is already shown;
        /// ClearUI empties it so that the next switch always proceeds.
        /// </summary>
        private string mCurUIName;

        // UI窗口容器(名字，指针)
        private Dictionary<string, UIBaseWindow> mWndDict;

        //提示框
        private UINoticeDialog mNoticeDlg;
        /// <summary>
        /// Cached dialog references live outside mWndDict lookups, so they still point at the
        /// window object after a UI switch removes it from the dictionary; each Show path reloads
        /// resources before use.
        /// </summary>
        private UITextNoticeDlg mTextNoticeDlg;

        private UIInputWindow mInputWng;//data=>text

        public string FakeSceneUI;

        //气泡对话框容器
        private List<string> mkWaitForDestroy;
        /// <summary>
        /// Holds at most one bubble per target transform. An entry is removed when the bubble is
        /// replaced, when its delayed destroy fires (through OnUIObjectDestroy), or when the whole
        /// UI is cleared.
        /// </summary>
        private Dictionary<Transform, GameObject> mBubbleDlgs;
        //伤害数值动画参数
        private static Vector3 DamageScale = new Vector3(10, 10f, 1);

        // 构造
        private UIManager()
        {
            // The fields are set explicitly here; mUIMain stays null until the UIMain property is
            // assigned from outside.
            mkWaitForDestroy = new List<string>();
            mBubbleDlgs = new Dictionary<Transform, GameObject>();

            mUIMain = null;

            mCurUIName = "";
            mWndDict = new Dictionary<string, UIBaseWindow>();

            mNoticeDlg = null;
            mTextNoticeDlg = null;
        }

        // 提供UIManager的唯一实例
        public static void InitInstance() { mInstance = new UIManager(); }
        /// <summary>
        /// Returns null until InitInstance has been called.
        /// </summary>
        public static UIManager GetInstance() { return mInstance; }

        // 重置UI管理器
        public void Reset()
        {
        }

        // 窗口相关
        public UIBaseWindow GetWindowWhenNullCreate(string wndName)
        {
            // Goes through the singleton rather than this instance, so it acts on whatever
            // instance InitInstance created last.
            UIBaseWindow wnd = GetInstance().GetWindow(wndName);
            if (null == wnd)
            {
                wnd = GetInstance().CreateWindow(wndName);
            }
            return wnd;
        }

        /// <summary>
        /// The window key is the short class name of T, so the generic and string overloads share
        /// the same dictionary entries.
        /// </summary>
        public T CreateWindow<T>() where T : UIBaseWindow
        {
            return CreateWindow(typeof(T).Name) as T;
        }

        /// <summary>
        /// Returns the cached window if one exists. If the entry exists but its UIObject is gone,
        /// resources are reloaded and the window is hidden. Otherwise a new instance is built by
        /// reflection.
        /// </summary>
        public UIBaseWindow CreateWindow(string wndName)
        {
            UIBaseWindow wnd = null;
            mWndDict.TryGetValue(wndName, out wnd);
            if (null == wnd)
            {
                // The name must match a class in the ly.ui namespace that is visible to
                // Type.GetType. If no type matches, GetType returns null and
                // Activator.CreateInstance throws ArgumentNullException.
                System.Type type = System.Type.GetType("ly.ui." + wndName);
                wnd = Activator.CreateInstance(type) as UIBaseWindow;
                // The window is registered before LoadRes runs, so a window that fails to load
                // still occupies its key.
                mWndDict.Add(wndName, wnd);
                wnd.LoadRes();
                // A freshly loaded window is deactivated directly instead of through Hide, so it
                // stays invisible until a caller shows it.
                if (null != wnd.UIObject) wnd.UIObject.SetActive(false);                
                return wnd;
            }
            else if (wnd.UIObject == null)
            {
                wnd.LoadRes();
                wnd.Hide();
                return wnd;
            }
            else
            {
                return wnd;
            }
        }

        /// <summary>
        /// Works like CreateWindow, but always builds a plain UIBaseWindow and passes the name to
        /// its constructor, so any name can be used without a matching class.
        /// </summary>
        public UIBaseWindow CreateBaseWindow(string wndName)
        {
            UIBaseWindow wnd = null;
            mWndDict.TryGetValue(wndName, out wnd);
            if (null == wnd)
            {
                System.Type type = System.Type.GetType("ly.ui.UIBaseWindow");
                object[] args = new object[] { wndName };
                wnd = Activator.CreateInstance(type, args) as UIBaseWindow;
                mWndDict.Add(wndName, wnd);
                wnd.LoadRes();
                wnd.Hide();
                return wnd;
            }
            else if (wnd.UIObject == null)
            {
                wnd.LoadRes();
                wnd.Hide();
                return wnd;
            }
            else
            {
                return wnd;
            }
        }

        /// <summary>
        /// Uses typeof(T).Name as the key, the same key that CreateWindow&lt;T&gt; registered.
        /// </summary>
        public void DestroyWindow<T>() where T : UIBaseWindow
        {
            DestroyWindow(typeof(T).Name);
        }

        /// <summary>
        /// A name with no registered window is ignored.
        /// </summary>
        public void DestroyWindow(string wndName)
        {
            UIBaseWindow wnd = null;
            mWndDict.TryGetValue(wndName, out wnd);
            if (null != wnd)
            {
                wnd.UnLoadRes();
                // Resources.UnloadUnusedAssets frees assets that nothing references any more, so
                // it runs after UnLoadRes has released this window's objects.
                Resources.UnloadUnusedAssets();
                mWndDict.Remove(wndName);
            }
        }

        /// <summary>
        /// The name is looked up first, and only if that lookup fails for "UIMainmapWindow" is the
        /// "UIDefendMainWindow" entry returned in its place.
        /// </summary>
        public UIBaseWindow GetWindow(string wndName)
        {
            UIBaseWindow wnd = null;
            mWndDict.TryGetValue(wndName, out wnd);
            if (null == wnd && wndName == "UIMainmapWindow")
            {
                mWndDict.TryGetValue("UIDefendMainWindow", out wnd);
            }
            return wnd;
        }

        /// <summary>
        /// With the fallback above, the as cast returns null whenever the substituted window is not
        /// of type T.
        /// </summary>
        public T GetWindow<T>() where T : UIBaseWindow
        {
            return GetWindow(typeof(T).Name) as T;
        }

        /// <summary>
        /// Collects components into a new array in depth-first pre-order, starting with the parent
        /// itself.
        /// </summary>
        public static T[] GetComponentsInChildren<T>(Transform parent) where T : MonoBehaviour
        {
            List<T> result = new List<T>();
            GetComponentsInChildren<T>(parent, result);
            return result.ToArray();
        }

        /// <summary>
        /// Recursion walks every child transform, including inactive ones; a null parent or a null
        /// list adds nothing.
        /// </summary>
        public static void GetComponentsInChildren<T>(Transform parent, List<T> result) where T : MonoBehaviour
        {
            if (null == parent || null == result)
                return;

            T component = parent.GetComponent<T>();
            if (null != component)
            {
                result.Add(component);
            }

            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform child = parent.GetChild(i);
                if (null == child)
                    continue;

                GetComponentsInChildren<T>(child, result);
            }
        }

        /// <summary>
        /// A name containing slashes never matches a single child name in FindInHierarchy, so such
        /// a path can only be resolved by the Transform.Find fallback.
        /// </summary>
        public static Transform FindChildInHierarchy(Transform parent, string name)
        {
            // Find looks only at the direct children, which the search has seen, so for a loaded
            // object it finds nothing more; a placeholder of a missing prefab grows the child.
            Transform found = FindInHierarchy(parent, name);
            return (null == found && null != parent) ? parent.Find(name) : found;
        }

        /// <summary>
        /// Searches depth-first, with children in index order. The parent itself is never compared,
        /// and a match deep in an earlier child wins over a direct child that comes later.
        /// </summary>
        private static Transform FindInHierarchy(Transform parent, string name)
        {
            if (null == parent)
                return null;

            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child;

                var result = FindInHierarchy(child, name);
                if (null != result)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the window or its UIObject is missing, instead of searching.
        /// </summary>
        public static Transform FindChildInHierarchy(UIBaseWindow wnd, string name)
        {
            if ((null != wnd) && (null != wnd.UIObject))
            {
                return FindChildInHierarchy(wnd.UIObject.transform, name);
            }
            return null;
        }
        /// <summary>
        /// Searches from the UIMain root, so it returns null until the UIMain property has been
        /// assigned.
        /// </summary>
        public Transform FindChildInHierarchy(string name)
        {
            if (null != mUIMain)
            {
                return FindChildInHierarchy(mUIMain.transform, name);
            }
            return null;
        }

		/// <summary>
		/// Both duration-bar helpers forward to the singleton's UIMain.
		/// </summary>
		public void ShowDura(float time)
        {
            GetInstance().UIMain.ShowDuraBar(time);
        }

		public void HideDura()
        {
            GetInstance().UIMain.HideDuraBar();
        }

        /// <summary>
        /// The dialog is created on first use. On later calls LoadRes runs every time before fields
        /// are written, so the label references are valid even after a UI switch has unloaded the
        /// window.
        /// </summary>
        public void ShowTextNoticeDlg(string content, string okStr, string cancelStr, UITextNoticeDlg.deleOnOk onOk, object param, UITextNoticeDlg.EButtonType buttonType = UITextNoticeDlg.EButtonType.EButtonTypeOK)
        {
            if (null == mTextNoticeDlg)
            {
                mTextNoticeDlg = CreateWindow("UITextNoticeDlg") as UITextNoticeDlg;
            }
            else
            {
                mTextNoticeDlg.LoadRes();
            }
            
            // Every field is overwritten on each call, so nothing carries over from the previous
            // message, including the OK callback and the button type.
            mTextNoticeDlg.param = param;
            mTextNoticeDlg.Text.text = content;
            mTextNoticeDlg.LabelOK.text		= okStr;
            mTextNoticeDlg.LabelCancel.text	= cancelStr;
            mTextNoticeDlg.OnOkCallback		= onOk;
            mTextNoticeDlg.ButtonType		= buttonType;
            mTextNoticeDlg.Show();
        }

        /// <summary>
        /// Reuses the cached notice dialog, reloading its resources only when its UIObject has been
        /// destroyed.
        /// </summary>
        public void ShowNoticeDlgExtend(bool isChecked, string checkText, string notice, 
			OnNoticeDlgOKExtend onOk, OnNoticeDlgCancelOKExtend onCancel, object okParam, object cancelParam)
        {
            if (null == mNoticeDlg)
            {
                mNoticeDlg = CreateWindow("UINoticeDialog") as UINoticeDialog;
            }
            else if (mNoticeDlg.UIObject == null)
            {
                mNoticeDlg.LoadRes();
            }
            // This variant always uses show flag 3, whatever the caller intends.
            mNoticeDlg.mShowFlag = 3;
            mNoticeDlg.Show(isChecked, checkText, notice, onOk, onCancel, okParam, cancelParam);
        }

        /// <summary>
        /// Uses show flag 3, the spaced default captions and no cancel parameter.
        /// </summary>
        public void ShowNoticeDlg(string text, OnNoticeDlgOK onOk, OnNoticeDlgCancel onCancel, object okParam)
        {
            ShowNoticeDlg(text, 3, "确 定", onOk, "取 消", onCancel, okParam, null);
        }

        /// <summary>
        /// The central overload; every other ShowNoticeDlg variant funnels into this one. The flag
        /// is stored on the dialog before Show so that Show can read it.
        /// </summary>
        public void ShowNoticeDlg(string text, int iFlag, string okText, OnNoticeDlgOK onOk, string cancelText, OnNoticeDlgCancel onCancel, object okParam, object cancelParam)
        {
            if (null == mNoticeDlg)
            {
                mNoticeDlg = CreateWindow("UINoticeDialog") as UINoticeDialog;
            }
            else if (mNoticeDlg.UIObject == null)
            {
                mNoticeDlg.LoadRes();
            }
            // iFlag is passed through unchanged; this class does not interpret its values.
            mNoticeDlg.mShowFlag = iFlag;
            mNoticeDlg.Show(text, okText, onOk, cancelText, onCancel, okParam, cancelParam);
        }

        public void ShowNoticeDlg(string text, OnNoticeDlgOK onOk, OnNoticeDlgCancel onCancel)
        {
            ShowNoticeDlg(text, onOk, onCancel, null);
        }

        public void ShowNoticeDlg(string text, OnNoticeDlgOK onOk)
        {
            ShowNoticeDlg(text, onOk, null, null);
        }
        
        /// <summary>
        /// Some overloads pass captions with a space between the characters and some without, so
        /// the button text differs depending on which overload is called.
        /// </summary>
        public void ShowNoticeDlg(string text)
        {
			ShowNoticeDlg(text, 1, "确定", null, "取消", null, null, null);            
        }

        public void ShowNoticeDlg(OnNoticeDlgOK onOk,string text, object okParam)
        {
            ShowNoticeDlg(text, 1, "确 定", onOk, "取 消", null, okParam, null);
        }

        public void ShowNoticeDlg(string text, int OKCancelflag)
        {
            ShowNoticeDlg(text, OKCancelflag, "确 定", null, "取 消", null, null, null);
        }

        public void ShowNoticeDlg(string text, int OKCancelflag, OnNoticeDlgOK onOk, OnNoticeDlgCancel onCancel)
        {
            ShowNoticeDlg(text, OKCancelflag, "确定", onOk, "取消", onCancel, null, null);
        }

        /// <summary>
        /// Passes flag 0 and no callbacks, the values used for a message shown without buttons.
        /// </summary>
        public void ShowNoticeDlgNoBtn(string text)
        {
            ShowNoticeDlg(text, 0, "确 定", null, "取 消", null, null, null);
        }

        /// <summary>
        /// Does nothing if the notice dialog was never created.
        /// </summary>
        public void HideNoticeDlg()
        {
            if (null != mNoticeDlg)
            {
                mNoticeDlg.Hide();
            }
        }

        //文本输入对话框
        public void ShowInputDlg(string des, string okText, OnInputDlgOK OnOK, object okParam)
        {
            // Follows the same lazy-create or reload pattern as the notice dialog, then overwrites
            // the callback, texts and param before showing.
            if (null == mInputWng)
            {
                mInputWng = CreateWindow("UIInputWindow") as UIInputWindow;
            }
            else if (mInputWng.UIObject == null)
            {
                mInputWng.LoadRes();
            }
            mInputWng.OnClickOKButtonCallback = OnOK;
            mInputWng.LabelDes.text			= des;
            mInputWng.LabelOK.text			= okText;
            mInputWng.Param					= okParam;
            
            mInputWng.Show();
        }

        //---UI切换
        public void SwitchUI(string uiName)
        {
            // An empty name, or the name already current, returns immediately without any
            // teardown.
            if (uiName == "" || mCurUIName == uiName) return;

            mCurUIName = uiName;

            // Teardown order: windows flagged for destruction on switch are unloaded, then the UI
            // camera's children are cleared, the overlay screens are hidden, the auto-align
            // manager is reset and bubble tracking is dropped, all before the new UI is created.
            ClearWndDict();
            
            if (null != mUIMain.MainCam)
            {
                mUIMain.ClearAllChildWindow(mUIMain.MainCam.transform);
            }
            mUIMain.ShowBlackScreen(false);
            mUIMain.ShowWaitScreen(false);
            // Bubbles were parented under UI objects that were just cleared, so their dictionary
            // entries are dropped here rather than waiting for the delayed-destroy callback.
            UIAutoAlignWindowManager.GetInstance().Destroy();
            mBubbleDlgs.Clear();

            UIBaseWindow wnd = CreateWindow(uiName);
            if (null != wnd)
            {
                wnd.Show();

                // The property popup is hidden after the new window is shown, so a switch never
                // opens with that popup visible.
                UIBaseWindow wndPropPopup = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                if (null != wndPropPopup)
                {
                    wndPropPopup.Hide();
                }
                
            }
        }

        /// <summary>
        /// Removes only windows whose IsDestroyWhenSwitchUI is set; other windows and their loaded
        /// objects survive a switch.
        /// </summary>
        private void ClearWndDict()
        {
            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, UIBaseWindow> kv in mWndDict)
            {
                var v = kv.Value;
				if (v.IsDestroyWhenSwitchUI)
				{
					v.UnLoadRes();
					list.Add(kv.Key);
				}
            }

            foreach (var name in list)
            {
                mWndDict.Remove(name);
            }
        }

        /// <summary>
        /// Performs the same teardown as SwitchUI without opening a new UI, and also clears waiting
        /// item icons.
        /// </summary>
        public void ClearUI()
        {
            // Resetting the name lets a later SwitchUI reopen even the UI that was current before.
            mCurUIName = string.Empty;
            ClearWndDict();
            
            if (null != mUIMain.MainCam)
            {
                mUIMain.ClearAllChildWindow(mUIMain.MainCam.transform);
            }
            mUIMain.ShowBlackScreen(false);
            mUIMain.ShowWaitScreen(false);

            ItemManager.GetInstance().ClearWaitingIcons();

            UIAutoAlignWindowManager.GetInstance().Destroy();
            mBubbleDlgs.Clear();
        }

        public int BubbleDlgCount
        {
            get 
            { 
                return mBubbleDlgs.Count; 
            }
        }

        /// <summary>
        /// Assigning a non-null UIMain registers OnUIObjectDestroy as its delayed-destroy callback;
        /// assigning null leaves the previous registration on the old object.
        /// </summary>
        public global::UIMain UIMain
        {
            get
            {
                return mUIMain;
            }
            set
            {
                mUIMain = value;
                
                if (null != mUIMain)
                {
                    // This hook lets bubble entries be removed when UIMain destroys them after
                    // their delay.
                    UIMain.onUIObjectDelayDestroy = new global::UIMain.OnUIObjectDelayDestroy(OnUIObjectDestroy);
                }
            }
        }

        /// <summary>
        /// Zero or negative damage is ignored. The number is placed over the head position and its
        /// animation is picked by direction.
        /// </summary>
        public void ShowDamageValue(Vector3 headPos, sbyte sbDir, int damageValue)
        {
            if (damageValue <= 0) return;

            GameObject damageValueGo = mUIMain.DamageValue;
            GameObject damageValueCountGo = damageValueGo.transform.GetChild(0).gameObject;
            damageValueGo.SetActive(true);
            
            UILabel countLabel = damageValueCountGo.GetComponent<UILabel>();
            countLabel.text = damageValue.ToString();
            
            // Projects the world position to the screen with the game camera, then back into world
            // space with the UI camera, so the label appears over the target on the UI layer.
            Vector3 sPos = Game.GetInstance().MainInterface.GetCamera().WorldToScreenPoint(headPos);
            Vector3 pos = mUIMain.MainCam.ScreenToWorldPoint(sPos);
            damageValueGo.transform.position = pos;
            Vector3 p = damageValueGo.transform.localPosition;
            // Depth is flattened in local space so the label sits in its panel's plane whatever
            // the projected depth.
            p.z = 0;
            damageValueGo.transform.localPosition = p;

            Animation an = damageValueCountGo.GetComponent<Animation>();
            if (null != an)
            {
                // A positive direction plays the right-hand animation; zero and negative values
                // both play the left-hand one.
                if (sbDir > 0)
                {
                    an.Play("ui_damageright_a");
                }
                else
                {
                    an.Play("ui_damageleft_a");
                }
            }

            if (null != this.UIMain)
            {
                // Lifetime comes from UIMain's DamageDisappearTime rather than from
                // DamageDelayTime, which only critical hits use.
                mUIMain.DestroyObjectDelayer(damageValueGo, this.UIMain.DamageDisappearTime); 
            }
        }

        /// <summary>
        /// Same placement as ShowDamageValue, but the label is found as the child named Label under
        /// the first child, and no animation is started here.
        /// </summary>
        public void ShowDamageValue_Critic(Vector3 headPos, sbyte sbDir, int damageValue)
        {
            if (damageValue <= 0) return;

            GameObject damageValueGo = mUIMain.CriticDamageValue;
            // Throws if the first child has no direct child named Label, because Find returns null
            // and .gameObject is then read from it.
            GameObject damageValueProgressgo = damageValueGo.transform.GetChild(0).Find("Label").gameObject;
            damageValueGo.SetActive(true);
            UILabel progressLabel = damageValueProgressgo.GetComponent<UILabel>();
            progressLabel.text = damageValue.ToString();

            Vector3 sPos = Game.GetInstance().MainInterface.GetCamera().WorldToScreenPoint(headPos);
            Vector3 pos = mUIMain.MainCam.ScreenToWorldPoint(sPos);
            damageValueGo.transform.position = pos;
            Vector3 p = damageValueGo.transform.localPosition;
            p.z = 0;
            damageValueGo.transform.localPosition = p;
            // Critical numbers are destroyed after the fixed DamageDelayTime of 1.0 s.
            mUIMain.DestroyObjectDelayer(damageValueGo, DamageDelayTime);
        }

        /// <summary>
        /// The effect is shown as a sprite that starts at a fifth of its scale, grows by DEScale,
        /// drifts up by 5% of the root's active height, and is destroyed after 0.5 s.
        /// </summary>
        public void ShowDamageEffect(Vector3 headPos, string strEffect)
        {
           
            GameObject damageEffectGo = mUIMain.DamageEffect;
            UISprite sprite = damageEffectGo.GetComponent<UISprite>();
            sprite.spriteName = strEffect;

            // Uses the same two-camera projection and z flattening as the damage numbers.
            Vector3 sPos = Game.GetInstance().MainInterface.GetCamera().WorldToScreenPoint(headPos);
            Vector3 pos = mUIMain.MainCam.ScreenToWorldPoint(sPos);
            damageEffectGo.transform.position = pos;
            Vector3 p = damageEffectGo.transform.localPosition;
            p.z = 0;
            damageEffectGo.transform.localPosition = p;
            damageEffectGo.SetActive(true);

            p = damageEffectGo.transform.localPosition;
			// The target position is read after z was set to zero, so only y moves. For example,
			// an activeHeight of 640 raises it by 32 units.
			float yOffset = mUIMain.Root.activeHeight * 0.05f;
			p.y += yOffset;
            
            // Example: a local scale of (100, 100, 1) shrinks to (20, 20, 1) here, and the tween
            // below grows it to (30, 30, 1) over 0.3 s.
            float scaleX = damageEffectGo.transform.localScale.x * 0.2f;
            float scaleY = damageEffectGo.transform.localScale.y * 0.2f;
            float scaleZ = damageEffectGo.transform.localScale.z;
            damageEffectGo.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
            
            TweenScale tScale = TweenScale.Begin(
                damageEffectGo, DEDelayTime, 
                new Vector3(scaleX * DEScale, scaleY * DEScale, scaleZ));
            tScale.method = UITweener.Method.Linear;
            
            // The position tween takes 0.1 s, finishing well before the 0.3 s scale tween.
            TweenPosition tPosition = TweenPosition.Begin(damageEffectGo, 0.1f, p);
            tPosition.method = UITweener.Method.Linear;
            
            mUIMain.DestroyObjectDelayer(damageEffectGo, 0.5f);  
        }

        /// <summary>
        /// Only one bubble is kept per target; an empty string returns before any existing bubble
        /// is touched.
        /// </summary>
        public void ShowBubbleDlg(Transform target, string content)
        {
            //特殊处理
            if ("" == content) return;

            //销毁旧气泡框
            if (mBubbleDlgs.ContainsKey(target))
            {
                // The entry may already be null if the object was destroyed elsewhere, so only the
                // dictionary entry is removed in that case.
                if (null != mBubbleDlgs[target])
                {
                    GameObject.Destroy(mBubbleDlgs[target]);
                }
                mBubbleDlgs.Remove(target);
            }

            // OnUIObjectDestroy recognises bubbles by this exact name, so renaming it would stop
            // dictionary entries from being removed on timeout.
            GameObject go = mUIMain.Dialog;
            go.name = "BubbleDlg";  //名字特殊处理
            go.SetActive(true);

            go.AddComponent<UIPanel>();//用于控制透明和显示范围

            UISprite sprite = go.GetComponentInChildren<UISprite>();
            UILabel label = go.GetComponentInChildren<UILabel>();
            {
                //控制文本宽度
                float width = content.Length * label.transform.localScale.x;
                // Width is estimated as character count times the label's x scale, capped at 230.
                // Example: 10 characters at scale 20 give 200, so lineWidth becomes 220, while 15
                // characters give 300, so lineWidth becomes 230.
                if (width > 230)
                {
                    label.lineWidth = 230;
                }
                else
                {
                    label.lineWidth = Mathf.CeilToInt(width) + 20;
                }
                //处理特殊分辨率
                if (Screen.width * 3 > Screen.height * 4)   //大于4:3的分辨率
                {
                    // The check passes when width/height is wider than 4:3; for example 1920x1080
                    // gives 5760 > 4320. The scale changes after the width estimate above, which
                    // used the old scale.
                    label.transform.localScale = new Vector3(26, 26, 1);
                }
                
                label.text = content;
            }

            //以文本计算宽高
            sprite.gameObject.SetActive(false);//无文本时不计算，预先关闭
            // With the sprite hidden, the bounds measure only the label. The background is then
            // scaled to the text size plus 30 units on each axis.
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
            Vector3 size = bound.size;
            size.z = 1;
            size.x += 30; //加上边距
            size.y += 30;
            sprite.gameObject.SetActive(true);
            sprite.transform.localScale = size;
            
            //文本不盖住气泡框
            Vector3 pos = label.transform.localPosition;
            // A z of -1 places the label in front of the background sprite.
            pos.z = -1;
            label.transform.localPosition = pos;

            //气泡框位置
            TrackWorldTargetInUI script = go.AddComponent<TrackWorldTargetInUI>();
            // The tracker keeps the bubble over the target, raised by the actor's height plus 0.5
            // when the target has an Actor; without an Actor the offset is left as it is.
            script.target = target;
            script.Size = sprite.transform.localScale;
            
            //跟随物体
            Actor ac = target.GetComponent<Actor>();
            if (null != ac)
            {
                script.Offset.y = ac.Height + 0.5f;
            }

            //强制更新一次
            script.Update();
            
            // Calling Update once places the bubble before it is registered, so it does not appear
            // at a stale position for one frame.
            mBubbleDlgs.Add(target, go);

            // UIMain destroys the bubble after 3 s, and its callback then removes this entry.
            mUIMain.DestroyObjectDelayer(go, 3);
        }

        /// <summary>
        /// Flag 0 shows the fp branch and flag 1 shows the ep branch; any other value hides both.
        /// Both labels always receive the text.
        /// </summary>
        public GameObject ShowPlayerIcon(Transform target, string text, byte flag)
        {
            GameObject go = mUIMain.PlayerIcon;
            go.name = "PlayerIcon";  //名字特殊处理
            go.SetActive(true);

            go.AddComponent<UIPanel>();//用于控制透明和显示范围

			Transform childTypeE = go.transform.Find("ep");
			Transform childTypeF = go.transform.Find("fp");

			childTypeF.gameObject.SetActive(0 == flag);
			childTypeE.gameObject.SetActive(1 == flag);	

			UILabel labelE = childTypeE.Find("labelE").GetComponent<UILabel>();
			UILabel labelF = childTypeF.Find("labelF").GetComponent<UILabel>();

			labelE.text = text;
			labelF.text = text;

			TrackWorldTargetInUI script = go.AddComponent<TrackWorldTargetInUI>();
            script.target = target;
			// Tracking size is taken from the ep child even when the fp branch is the one shown.
			script.Size = childTypeE.localScale;

            //跟随物体
            Actor ac = target.GetComponent<Actor>();
            if (null != ac)
            {
                script.Offset.y = ac.Height + 1f;
            }

			//强制更新一次
            script.Update();

			// The icon is neither tracked in a dictionary nor scheduled for delayed destroy, so
			// the caller owns its lifetime.
			return go;
		}

        /// <summary>
        /// The time label is written even when active is false, so it is already current when the
        /// panel is shown again.
        /// </summary>
        public void ShowMonsterInvasion(bool active, uint time)
        {
            GameObject monsterInvasion = mUIMain.MonsterInvation;
            monsterInvasion.SetActive(active);
            UILabel LabelInvasionTime = monsterInvasion.transform.Find("LabelLeftTimes").GetComponent<UILabel>();

            LabelInvasionTime.text = time.ToString();
        }

        /// <summary>
        /// Receives every delayed destroy from UIMain, ignores objects not named BubbleDlg, and
        /// removes the first entry whose value is the destroyed object.
        /// </summary>
        private void OnUIObjectDestroy(GameObject obj)
        {
            if ((null != obj) && (obj.name == "BubbleDlg"))
            {
                Transform tar = null;
                // The scan only records the key and removal happens after the loop, because
                // removing inside the foreach would invalidate the enumerator.
                foreach (Transform target in mBubbleDlgs.Keys)
                {
                    if (mBubbleDlgs[target] == obj)
                    {
                        tar = target;
                        break;
                    }
                }
                if (null != tar)
                {
                    mBubbleDlgs.Remove(tar);
                }
            }
        }

        /// <summary>
        /// Any missing window or UIObject makes the call a no-op. Otherwise the child is reparented
        /// under the parent window's object and linked through ParentWindow.
        /// </summary>
        public void SetChildWindow(UIBaseWindow Wnd, UIBaseWindow childWnd)
        {
            if (Wnd == null || childWnd == null
                || null == Wnd.UIObject || null == childWnd.UIObject)
            {
                return;
            }

            Transform trans = childWnd.UIObject.transform;
            trans.parent = Wnd.UIObject.transform;
            // Setting GameObject.layer changes only the child's root object; its descendants keep
            // their own layers.
            childWnd.UIObject.layer = Wnd.UIObject.layer;

            childWnd.ParentWindow = Wnd;
        }

        /// <summary>
        /// Shorthand for icon type 0.
        /// </summary>
        public static string GetPlayerIcon(uint actorTypeId)
        {
            return GetPlayerIcon(actorTypeId, 0);
        }

        public void AddWindowToDestroyList<T>()
        {
        }
        /// <summary>
        /// Names queued here are destroyed at the end of the next Update; duplicate names are
        /// harmless because DestroyWindow ignores names it no longer has.
        /// </summary>
        public void AddWindowToDestroyList(string strWindow)
        {
            mkWaitForDestroy.Add(strWindow);
        }
        /// <summary>
        /// 0:头像 1：半身像 3.纯数字
        /// </summary>
        public static string GetPlayerIcon(uint actorTypeId, byte icon_type)
        {
            //模拟个数据
            //根据actorTypeId返回当前房间中要显示的图片
            if (icon_type == 0)
            {
                // Only type ids 101, 201, 301 and 401 are mapped; any other id returns an empty
                // string, as does any icon type other than 0, 1 or 3.
                switch (actorTypeId)
                {
                    case 101:
                        return "touxiang_jufu";
                    case 201:
                        return "touxiang_jianke";
                    case 301:
                        return "touxiang_youxia";
                    case 401:
                        return "touxiang_fashi";
                    default:
                        return "";
                }
            }
            // Example: GetPlayerIcon(201, 1) skips the first block and returns "ren2_half" here.
            if (icon_type == 1)
            {
                switch (actorTypeId)
                {
                    case 101:
                        return "ren1_half";
                    case 201:
                        return "ren2_half";
                    case 301:
                        return "ren3_half";
                    case 401:
                        return "ren4_half";
                    default:
                        return "";
                }
            }
            if (icon_type == 3)
            {
                switch (actorTypeId)
                {
                    case 101:
                        return "1";
                    case 201:
                        return "2";
                    case 301:
                        return "3";
                    case 401:
                        return "4";
                    default:
                        return "";
                }
            }
            // Reached for icon type 2 and any other unlisted type.
            return "";
        }

        /// <summary>
        /// Runs every window that needs an update, then lets flagged windows run their
        /// WaitForDestroy, and only then destroys queued windows, so no window is removed while
        /// another is still being updated.
        /// </summary>
        public void Update()
        {
           

            // Adding to or removing from mWndDict while these loops run would throw
            // InvalidOperationException, which is why destruction goes through the queue and is
            // done after both loops.
            foreach (UIBaseWindow wnd in mWndDict.Values)
            {
                if (wnd.NeedUpdate)
                {
                    wnd.Update();
                }
            }

            foreach (UIBaseWindow wnd in mWndDict.Values)
            {
                if (wnd.NeedDestroy)
                {
                    wnd.WaitForDestroy();
                }               
            }

            // The queue is cleared only after every queued window has been destroyed, so names
            // added during this pass wait until the next frame.
            if (mkWaitForDestroy.Count != 0)
            {
                foreach (string str in mkWaitForDestroy)
                {
                    DestroyWindow(str);
                }
                mkWaitForDestroy.Clear();
            }
        }

    }

} // end UI
