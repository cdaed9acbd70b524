/*
 * Singleton that tracks which guide step each window is on and saves that per character.
 * InitInstance builds it and subscribes to the actor base-info event. On that event it hooks the
 * level-up callback again and reloads the character's progress file. Level-ups and a low VP value
 * activate guide groups by writing a starting step through SetCurrentStep, which also fires
 * mkOnWindowActive and saves the file. Window drivers read the steps back through
 * GetWindowProgress.
 */
using UnityEngine;

namespace ly
{
    /// <summary>
    /// 窗口引导管理器
    /// </summary>
    public class WindowGuideManager
    {
        static WindowGuideManager SInstance;
        public enum GuideStep : int
        {
            /// <summary>
            /// Step ID written for the main map window once VP drops low; see OnVPState.
            /// </summary>
            GS_FirstBuyVP = 2000001
        }
        public delegate void OnWindowActive();
        public OnWindowActive mkOnWindowActive;
        public WindowGuideProgressCfg mkWindowGuideCfg;
        /// <summary>
        /// Guards against subscribing OnVPState to the player-info callback more than once.
        /// </summary>
        bool mbHasRegisterVPState = false;
        public static void InitInstance()
        {
            if (null == SInstance)
            {
                SInstance = new WindowGuideManager();
                SInstance.Init();
            }
        }

        public static WindowGuideManager GetInstance()
        {
            return SInstance;
        }
        public WindowGuideManager()
        {
            // Starts with an empty path; ReloadCfg sets the real per-character path before any
            // load.
            mkWindowGuideCfg = new WindowGuideProgressCfg("WindowGuideProgressCfg", string.Empty);
        }
        public void Init()
        {
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorEnterGame);
        }
        /// <summary>
        /// 设置窗口当前引导步骤
        /// </summary>
        /// <param name="strWindow"></param>
        /// <param name="uiStep"></param>
        public void SetCurrentStep(string strWindow, uint uiStep)
        {
            // Existing progress is updated in place; a new window gets a new entry, since
            // AddWindowProgress would throw on an existing name.
            WindowGuideProgressCfg.ProgressData kProgressData = mkWindowGuideCfg.GetWindowProgress(strWindow);
            if (null != kProgressData)
            {
                kProgressData.CurStep = uiStep;
            }
            else
            {
                mkWindowGuideCfg.AddWindowProgress(strWindow, uiStep);
            }
            if (null != mkOnWindowActive)
            {
                mkOnWindowActive();
            }
            // Every step change is written to disk at once.
            SaveCfg();
        }

        public void FinishWindowProgress(string strWindow)
        {
            // Removes the entry in memory only; the caller must call SaveCfg to persist it, as the
            // guide driver does.
            mkWindowGuideCfg.RemoveWindowProgress(strWindow);
        }
        /// <summary>
        /// 等级改变
        /// </summary>
        private void LevelChange()
        {
            DBWindowActiveLevel kActiveLevelCfg = DBWindowActiveLevel.GetInstance();
            global::LocalPlayer player = Game.GetInstance().GetLocalPlayer() as global::LocalPlayer;
            if (null == player)
            {
                return;
            }
            // Only windows unlocked at exactly the new level are activated. If any of them has a
            // guide group, the callback fires once more after the loop, on top of the calls
            // SetCurrentStep already made.
            string[] kAllWindow = kActiveLevelCfg.GetWindowByLevel((uint)(int)player.ActorAttribute.level);
            if (null != kAllWindow && kAllWindow.Length > 0)
            {
                bool bHasActiveWindow = false;
                foreach (string strWindow in kAllWindow)
                {
                    bHasActiveWindow |= ActiveWindow(strWindow);
                }
                if (bHasActiveWindow && mkOnWindowActive != null)
                {
                    mkOnWindowActive();
                }
            }
        }
        /// <summary>
        /// 激活引导窗口
        /// </summary>
        /// <param name="strWindow"></param>
        bool ActiveWindow(string strWindow)
        {
            DBWindowGuide.GroupInfo kGroupInfo = DBWindowGuide.GetInstance().GetGroupInfoByName(strWindow);
            if (null != kGroupInfo)
            {
                // Groups without a first element start at step 0.
                if (kGroupInfo.mkFirstElement != null)
                {
                    SetCurrentStep(strWindow, kGroupInfo.mkFirstElement.muiID);
                }
                else
                {
                    SetCurrentStep(strWindow, 0);
                }
                return true;
            }
            return false;
        }

        public void SaveCfg()
        {
            mkWindowGuideCfg.Save();
        }
        public void ReloadCfg()
        {
            // Outside net mode the progress file is neither read nor changed here.
            if (!Game.GetInstance().IsNetMode())
            {
                return;
            }
            mkWindowGuideCfg.DoUnload();
            // The path is built from the character's obj_id, so switching characters loads a
            // separate file.
            mkWindowGuideCfg.SetPath(string.Format("/PlayerCfg/{0}/WinGuideCfg.xml", DBActor.LocalActorInfo.obj_id));
            mkWindowGuideCfg.Load();
            UpdateVPState();
            if (null != mkOnWindowActive)
            {
                mkOnWindowActive();
            }
        }

        private void OnActorEnterGame(CEventBaseArgs kArgs)
        {
            // Removing before adding keeps exactly one LevelChange subscription, even when the
            // base-info event fires again later.
            DBActor kDBActor = DBActor.GetInstance();
            //注销
            kDBActor.OnLevelUpCallback -= LevelChange;
            //注册
            kDBActor.OnLevelUpCallback += LevelChange;
            ReloadCfg();
        }

        private void UpdateVPState()
        {
            WindowGuideProgressCfg.ProgressData kProgressData = mkWindowGuideCfg.GetWindowProgress("UIMainmapWindow");
            // VP is watched only while the main map window has no progress yet.
            if (null == kProgressData && !mbHasRegisterVPState)
            {
                DBActor.GetInstance().OnPlayerInfoModifyCallback += OnVPState;
                mbHasRegisterVPState = true;
            }
        }

        private void OnVPState()
        {
            // Example: vp 20 starts the guide, while vp 21 does not.
            if (DBActor.LocalActorInfo.vp <= 20)
            {
                // ActiveWindow sets the group's first step, then the next call overrides it with
                // GS_FirstBuyVP; both calls save and notify.
                ActiveWindow("UIMainmapWindow");
                SetCurrentStep("UIMainmapWindow", (uint)GuideStep.GS_FirstBuyVP);
                // Unsubscribes after the first trigger and clears the flag, so UpdateVPState may
                // subscribe again on a later reload.
                DBActor.GetInstance().OnPlayerInfoModifyCallback -= OnVPState;
                mbHasRegisterVPState = false;
            }
        }

        public WindowGuideProgressCfg.ProgressData GetWindowProgress(string strWindow)
        {
            return mkWindowGuideCfg.GetWindowProgress(strWindow);
        }
    }
}
