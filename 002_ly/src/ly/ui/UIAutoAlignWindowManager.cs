/*
 * Gets UI windows through UIManager, creating each on first request and attaching a new one as a
 * child of the window registered as "UIMainmapWindow" when that window exists. The bag, actor info
 * and actor main windows are looked up in UIManager on every call. The auto-align and prop pop-up
 * windows are cached in fields of the singleton until Destroy clears them. The pairing methods
 * check that both windows' static SInstance values are set, then ensure the auto-align window
 * exists and register the pair with it. Callers reach all of this through GetInstance.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIAutoAlignWindowManager
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call and never reset here.
        /// </summary>
        static UIAutoAlignWindowManager instance;        

        //autojustify global window
        UIAutoAlignWindow mAutoAlignWindow;

        //PropPopUp global window
        UIPropPopUpDlg mPropPopUpWindow;

        #region singleton

        /// <summary>
        /// Private, so the only instance comes from GetInstance.
        /// </summary>
        UIAutoAlignWindowManager()
        {
        }

        /// <summary>
        /// Only clears the two cached fields, so the next GetAutoAlignWindow or GetPropPopUpWindow
        /// call creates a new window; the singleton itself stays.
        /// </summary>
        public void Destroy()
        {
            mPropPopUpWindow = null;
            mAutoAlignWindow = null;
        }

        /// <summary>
        /// Lazily creates the instance on first use and returns that same object afterwards.
        /// </summary>
        public static UIAutoAlignWindowManager GetInstance()
        {
            if (instance == null)
            {
                instance = new UIAutoAlignWindowManager();
            }

            return instance;
        }

        

        #endregion

        #region Window Creater

        /// <summary>
        /// Returns the UIBagWindow already held by UIManager, or creates one; a window created
        /// while the main map window is absent is not attached to it later.
        /// </summary>
        public UIBagWindow GetBagWindow()
        {
            UIBagWindow kBagWindow = UIManager.GetInstance().GetWindow<UIBagWindow>();

            if (kBagWindow == null)
            {
                UIMainmapWindow MainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                kBagWindow = UIManager.GetInstance().CreateWindow<UIBagWindow>();

                //add to UIMainmapWindow
                if (MainWindow != null)
                {
                    MainWindow.AddChildWindow(kBagWindow);
                }
            }

            return kBagWindow;
        }

        /// <summary>
        /// Same lookup-or-create pattern as GetBagWindow, for UIActorInfoWindow.
        /// </summary>
        public UIActorInfoWindow GetActorInfoWindow()
        {
            UIActorInfoWindow kActorInfoWindow = UIManager.GetInstance().GetWindow<UIActorInfoWindow>();

            if (kActorInfoWindow == null)
            {
                UIMainmapWindow MainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                kActorInfoWindow = UIManager.GetInstance().CreateWindow<UIActorInfoWindow>();

                //add to UIMainmapWindow
                if (MainWindow != null)
                {
                    MainWindow.AddChildWindow(kActorInfoWindow);
                }
            }

            return kActorInfoWindow;
        }

        /// <summary>
        /// Same lookup-or-create pattern as GetBagWindow, for UIActorMainWindow.
        /// </summary>
        public UIActorMainWindow GetActorMainWindow()
        {
            UIActorMainWindow kActorMainWindow = UIManager.GetInstance().GetWindow<UIActorMainWindow>();
            if (kActorMainWindow == null)
            {
                UIMainmapWindow MainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                kActorMainWindow = UIManager.GetInstance().CreateWindow<UIActorMainWindow>();

                //add to UIMainmapWindow
                if (MainWindow != null)
                {
                    MainWindow.AddChildWindow(kActorMainWindow);
                }
            }

            return kActorMainWindow;
        }

        /// <summary>
        /// Unlike the generic getters above, the result is kept in a field, so this returns the
        /// cached window without asking UIManager again until Destroy clears it.
        /// </summary>
        public UIAutoAlignWindow GetAutoAlignWindow()
        {
            if (mAutoAlignWindow == null)
            {
                UIMainmapWindow MainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                mAutoAlignWindow = (UIAutoAlignWindow)UIManager.GetInstance().CreateWindow("UIAutoAlignWindow");

                //add to UIMainmapWindow
                if (MainWindow != null)
                {
                    MainWindow.AddChildWindow(mAutoAlignWindow);
                }
            }

            return mAutoAlignWindow;
        }

        /// <summary>
        /// Caches the dialog like GetAutoAlignWindow; the setup below runs only when the dialog is
        /// created, and later calls return it unchanged.
        /// </summary>
        public UIPropPopUpDlg GetPropPopUpWindow()
        {
            if (mPropPopUpWindow == null)
            {
                UIMainmapWindow MainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                mPropPopUpWindow = (UIPropPopUpDlg)UIManager.GetInstance().CreateWindow("UIPropPopUpDlg");

                //add to UIMainmapWindow
                if (MainWindow != null)
                {
                    MainWindow.AddChildWindow(mPropPopUpWindow);
                }

                // If CreateWindow returned null the setup is skipped and the field stays null, so
                // the next call tries to create it again.
                if (mPropPopUpWindow != null)
                {
                    mPropPopUpWindow.Param.group = 3;
                    mPropPopUpWindow.LabelAura.text = "UUUUUUUUUUUUUUU\n" +
                                                      "UUUUUUUUUUUUUUU\n" +
                                                      "UUUUUUUUUUUUUUU\n" +
                                                      "UUUUUUUUUUUUUUU\n" +
                                                      "UUUUUUUUUUUUUUU\n" +
                                                      "UUUUUUUUUUUUUUU\n" +
                                                      "UUUUUUUUUUUUUUU\n";

                    mPropPopUpWindow.LabelHeaderInfo.text = "OOOOOOOOOOO";
                    // Caller position and size are set before ShowCommon, which then gets three
                    // text arguments and three nulls.
                    mPropPopUpWindow.CallerPos = new Vector3(100000, 100000, 0);
                    mPropPopUpWindow.CallerSize = Vector3.one;
                    mPropPopUpWindow.ShowCommon("UUUUUUUU", "UUUUUUUU", "UUUUUUUU", null, null, null);
                }
            }
            return mPropPopUpWindow;
        }

        #endregion

        #region API

        /// <summary>
        /// Creates the auto-align window if needed before registering the pair; the left and right
        /// windows are passed to AddSpringPair in the given order.
        /// </summary>
        void InitWindowPair(UIBaseWindow kLeftWindow, UIBaseWindow kRightWindow)
        {
            GetAutoAlignWindow();
            mAutoAlignWindow.AddSpringPair(kLeftWindow, kRightWindow); 
        }

        /// <summary>
        /// Does nothing unless both windows' SInstance values are set, so call it only after both
        /// windows exist.
        /// </summary>
        public void InitPetMainBagPair()
        {
            if (UIPetMainWindow.SInstance == null ||
                UIBagWindow.SInstance == null)
            {
                return;
            }

            InitWindowPair(UIPetMainWindow.SInstance, UIBagWindow.SInstance); 
        }

        /// <summary>
        /// Same guard as InitPetMainBagPair, pairing the actor main window on the left with the bag
        /// window.
        /// </summary>
        public void InitActorMainBagPair()
        {
            if (UIActorMainWindow.SInstance == null ||
                UIBagWindow.SInstance == null)
            {
                return;
            }

            InitWindowPair(UIActorMainWindow.SInstance, UIBagWindow.SInstance);
        }

        /// <summary>
        /// Pairs the actor main window with the actor info window, only when both instances are
        /// set.
        /// </summary>
        public void InitActorMainActorInfoPair()
        {
            if (UIActorMainWindow.SInstance == null ||
                UIActorInfoWindow.SInstance == null)
            {
                return;
            }

            InitWindowPair(UIActorMainWindow.SInstance, UIActorInfoWindow.SInstance);
        }

        /// <summary>
        /// Pairs the pet main window with the pet info window, only when both instances are set.
        /// </summary>
        public void InitPetMainPetInfoPair()
        {
            if (UIPetMainWindow.SInstance == null ||
                UIPetInfoWindow.SInstance == null)
            {
                return;
            }

            InitWindowPair(UIPetMainWindow.SInstance, UIPetInfoWindow.SInstance);
        }

        #endregion
        
    }
}
