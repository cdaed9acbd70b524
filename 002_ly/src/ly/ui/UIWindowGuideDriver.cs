/*
 * Connects one guide-enabled UI window to the guide data and to the saved progress. CreateDriver
 * finds the WindowGuideGroup under the window's UIObject, looks up the table group by the window's
 * PrefabName and initializes the group with OnElementClick as the click callback. A click advances
 * progress through WindowGuideManager, possibly for other windows, and clears finished windows.
 * UpdateGuideGroup then shows the element for the window's stored step. UpdateGuideGroup assumes
 * Init found a group, since it uses mkCurrentGroup directly.
 */
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// 窗口引导Driver
    /// </summary>
    public class UIWindowGuideDriver
    {
        WindowGuideGroup mkCurrentGroup;
        UIGuideWindow mkTargetWindow;
        /// <summary>
        /// 创建窗口引导信息Driver
        /// </summary>
        /// <param name="kTargetWindow"></param>
        /// <returns></returns>
        public static UIWindowGuideDriver CreateDriver(UIGuideWindow kTargetWindow)
        {
            UIWindowGuideDriver kNewDriver = new UIWindowGuideDriver();
            kNewDriver.Init(kTargetWindow);
            return kNewDriver;
        }

        void Init(UIGuideWindow kTargetWindow)
        {
            mkTargetWindow = kTargetWindow;
            GameObject uiObject = kTargetWindow.UIObject;
            // Whenever a piece is missing, Init logs and returns, leaving the group unset or
            // uninitialized.
            if (null == uiObject)
            {
                Debug.LogError("UIObject has no found!");
                return;
            }
            mkCurrentGroup = uiObject.GetComponentInChildren<WindowGuideGroup>();
            if (null == mkCurrentGroup)
            {
                Debug.LogWarning(string.Format("窗口[{0}]不存在引导组", kTargetWindow.PrefabName));
                return;
            }
            DBWindowGuide kDBWindowGuide = DBWindowGuide.GetInstance();
            DBWindowGuide.GroupInfo kGroupInfo = kDBWindowGuide.GetGroupInfoByName(mkTargetWindow.PrefabName);
            if (null == kGroupInfo)
            {
                Debug.LogWarning(string.Format("窗口引导组[{0}]不存在相应的表格项", mkTargetWindow.PrefabName));
                return;
            }
            // Group data comes from the table row named after the prefab, so prefab and table
            // names must match.
            mkCurrentGroup.Init(kGroupInfo, OnElementClick);
        }

        void OnElementClick(WindowGuideElement kCaller)
        {
            WindowGuideManager kWindowGuideManager = WindowGuideManager.GetInstance();
            if (null != kCaller.mkDBElementInfo)
            {
                if (kCaller.mkDBElementInfo.mkNextElements != null)
                {
                    DBWindowGuide.ElementInfo kNextElementInfo = null;
                    DBWindowGuide kDBWindowGuide = DBWindowGuide.GetInstance();
                    bool bHasActiveCurrentWindow = false;
                    // Each next element sets the step of the window it belongs to, which may
                    // differ from this one; SetCurrentStep saves and notifies on every call.
                    foreach (uint uiNextElementID in kCaller.mkDBElementInfo.mkNextElements)
                    {
                        kNextElementInfo = kDBWindowGuide.GetElementInfo(uiNextElementID);
                        if (null != kNextElementInfo)
                        {
                            kWindowGuideManager.SetCurrentStep(kNextElementInfo.mstrWindowName, kNextElementInfo.muiID);
                            if (mkTargetWindow.PrefabName.Equals(kNextElementInfo.mstrWindowName))
                            {
                                bHasActiveCurrentWindow = true;
                            }
                        }
                        else
                        {
                            Debug.LogError(string.Format("引导项[{0}]的下个引导项[{1}]不存在", kCaller.mkDBElementInfo.muiID, uiNextElementID));
                        }
                    }
                    // Example: if the clicked element leads only to an element in another window,
                    // that window gets the new step and this window is set to step 0.
                    if (!bHasActiveCurrentWindow)
                    {
                        kWindowGuideManager.SetCurrentStep(mkTargetWindow.PrefabName, 0);
                    }
                }
                else
                {
                    // An element with no next list ends this window's guide at step 0.
                    kWindowGuideManager.SetCurrentStep(mkTargetWindow.PrefabName, 0);
                }
                if (null != kCaller.mkDBElementInfo.mkFinishedWindow)
                {
                    foreach(string strWin in kCaller.mkDBElementInfo.mkFinishedWindow)
                    {
                        kWindowGuideManager.FinishWindowProgress(strWin);
                    }
                    // Saving is needed because FinishWindowProgress only removes the entries in
                    // memory.
                    kWindowGuideManager.SaveCfg();
                }
            }
            UpdateGuideGroup();
        }
        public void UpdateGuideGroup()
        {
            WindowGuideManager kWindowGuideManager = WindowGuideManager.GetInstance();
            WindowGuideProgressCfg.ProgressData kProgressData = kWindowGuideManager.GetWindowProgress(mkTargetWindow.PrefabName);
            // No progress for this window hides any element that is shown.
            if (null == kProgressData)
            {
                mkCurrentGroup.ShowCurrent(string.Empty);
                return;
            }
            // Step IDs are looked up in the whole table, and the found element's name is shown in
            // this group; a step with no table row hides the current element.
            DBWindowGuide.ElementInfo kElementInfo = DBWindowGuide.GetInstance().GetElementInfo(kProgressData.CurStep);
            if (null == kElementInfo)
            {
                mkCurrentGroup.ShowCurrent(string.Empty);
                return;
            }
            mkCurrentGroup.ShowCurrent(kElementInfo.mstrElementName);
        }
    }
}
