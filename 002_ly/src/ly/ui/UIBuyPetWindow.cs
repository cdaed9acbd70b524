/*
 * Runs the pet purchase window: InitUI looks up its widgets, InitEvent hooks the buttons and the
 * PE_PetBuyInfo event, and ResetUI redraws everything from PetManager.BuyPetInfo. A buy click
 * checks gold, may ask for confirmation, sends the request and shows PanelReq. When the buy-info
 * event arrives, the sprite animation plays, and at its fifteenth frame ResetPanel and Update
 * switch to the panel showing the result. OK sends the drawn avatar index and closes, moving to
 * the pet main window once a pet exists. Purchase state is read from PetManager on each use; the
 * window itself keeps only the pet template table.
 */
namespace ly.ui
{
    using UnityEngine;
    using static zenvodor.protocol.ss2c;
    using static zenvodor.protocol.c2ss;

    public class UIBuyPetWindow : UIGuideWindow
    {
        public static string TextureBackName = "zhanban";
        /// <summary>
        /// Sprite names for the six star slots: slots below the pet's star_level get the normal
        /// name, the rest the gray one.
        /// </summary>
        public static string StarName_Normal = "wujiaoxing";
        public static string StarName_Gray = "wujiaoxing_an";

        public UIImageButton ButtonClose;
        public UIImageButton ButtonOK;
        public UIImageButton ButtonCancel;
        public UIButton ButtonBuy;
        public UIButton ButtonHelp;
        public UILabel LabelPetName;
        public UILabel LabelGiftSkillCount;
        public UILabel LabelCost;
        public UILabel LabelLucky;
        public Transform PanelBuy;
        public Transform PanelShow;
        public Transform PanelReq;
        public Transform PanelHelp;
        public UISlider BarLucky;
        public UITexture TexturePet;
        /// <summary>
        /// The size of 6 matches the loops in InitUI and Update, which index 0 to 5, so the three
        /// must change together.
        /// </summary>
        public UISprite[] Stars = new UISprite[6];
        public UIGrid grid;
        public UIAutoHide AutoHide;
        public UITexture TextureBack;
        public UISpriteAnimation SpriteAnimation;
        public UISpriteAnimation SpritePartical;
        public UIMyDragObject udo;

        /// <summary>
        /// Fetched once in InitUI; Update uses it to map avatar_idx to the pet's photo, name and
        /// star_level.
        /// </summary>
        private DBPetTemplate mDBPet;

        public UIBuyPetWindow()
        {
            mPrefabName = "UIBuyPetWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();
            PanelBuy = FindChild("PanelBuy").transform;
            PanelShow = FindChild("PanelShow").transform;
            PanelReq = FindChild("PanelReq").transform;
            ButtonClose = FindChild("ButtonClose").GetComponent<UIImageButton>();
            ButtonOK = FindChild("ButtonOK").GetComponent<UIImageButton>();
            ButtonCancel = FindChild("ButtonCancel").GetComponent<UIImageButton>();
            ButtonBuy = FindChild("ButtonBuy").GetComponent<UIButton>();
            ButtonHelp = FindChild("ButtonHelp").GetComponent<UIButton>();
            LabelPetName = FindChild("LabelPetName").GetComponent<UILabel>();
            LabelGiftSkillCount = FindChild("LabelGiftSkillCount").GetComponent<UILabel>();
            LabelCost = FindChild("LabelCost").GetComponent<UILabel>();
            LabelLucky = FindChild("LabelLucky").GetComponent<UILabel>();
            BarLucky = FindChild("BarLucky").GetComponent<UISlider>();
            TexturePet = FindChild("TexturePet").GetComponent<UITexture>();
            grid = FindChild("PanelStar").GetComponent<UIGrid>();
            PanelHelp = FindChild("PanelHelp").transform;
            AutoHide = PanelHelp.GetComponent<UIAutoHide>();
            udo = PanelHelp.GetComponent<UIMyDragObject>();
            // The help panel starts hidden; the help button toggles it and OnAutoHide closes it.
            PanelHelp.gameObject.SetActive(false);
            TextureBack = FindChild("TextureBack").GetComponent<UITexture>();
            SpriteAnimation = FindChild("SpriteAnimation").GetComponent<UISpriteAnimation>();
            // The animation stays disabled and hidden until OnPetBuyInfo restarts it.
            SpriteAnimation.enabled = false;
            SpriteAnimation.gameObject.SetActive(false);
            SpritePartical = FindChild("SpritePartical").GetComponent<UISpriteAnimation>();
            SpritePartical.gameObject.SetActive(false);
            ItemManager.GetInstance().GetItemIcon(TextureBack, TextureBackName);
            // Child objects are expected to be named Star0 through Star5.
            for (int i = 0; i < 6; i++)
                Stars[i] = FindChild("Star" + i).GetComponent<UISprite>();
            
            mDBPet = DBManager.GetInstance().GetDB<DBPetTemplate>();
            // Scales the window up when the screen is wider than 4:3, comparing cross products so
            // no division is needed: 1920x1080 gives 5760 > 4320 and is scaled by 1.15, while
            // 1024x768 gives 3072 = 3072 and is left alone.
            if (Screen.width * 3 > Screen.height * 4)
            {
                Vector3 scaleVect = new Vector3(1.15f, 1.15f, 1.15f);
                mUIObject.transform.localScale = scaleVect;
            }
        }

        protected override void UnInitUI()
        {
            //note 一定要调用base.UnInitUI()。
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            // Every subscription here has a matching removal in UnInitEvent; adding one without
            // the other would leave a handler attached or attach it twice.
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBuyInfo, OnPetBuyInfo);

            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonOK.mOnClickBtn += OnClickOKButton;
            ButtonCancel.mOnClickBtn += OnClickCancelButton;
            ButtonBuy.mOnClickBtn += OnClickBuyButton;
            ButtonHelp.mOnClickBtn += OnClickHelpButton;
            AutoHide.OnSelectedCallback += OnAutoHide;
            SpriteAnimation.OnFinishCallback += OnAnimationFinish;
            SpriteAnimation.OnPerFrameCallback += OnAnimationFrame;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBuyInfo, OnPetBuyInfo);

            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonOK.mOnClickBtn -= OnClickOKButton;
            ButtonCancel.mOnClickBtn -= OnClickCancelButton;
            ButtonBuy.mOnClickBtn -= OnClickBuyButton;
            ButtonHelp.mOnClickBtn -= OnClickHelpButton;
            AutoHide.OnSelectedCallback -= OnAutoHide;
            SpriteAnimation.OnFinishCallback -= OnAnimationFinish;
            SpriteAnimation.OnPerFrameCallback -= OnAnimationFrame;
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            // Hides the animation first, then picks panels, fills labels, and sets the cancel
            // button's state.
            SpriteAnimation.enabled = false;
            SpriteAnimation.gameObject.SetActive(false);
            ResetPanel();
            Update();
            UpdateFreeButton();
        }

        /// <summary>
        /// Picks one of three states. If there is no buy info, the buy and request panels both
        /// show. If avatar_idx is 0, only the buy panel shows. Otherwise the show panel and
        /// particle effect appear. The buy button is always reactivated here after OnPetBuyInfo hid
        /// it.
        /// </summary>
        protected void ResetPanel()
        {
            ButtonBuy.gameObject.SetActive(true);
            NotifyBuyPetInfo pinfo = PetManager.GetInstance().BuyPetInfo;
            if (null == pinfo)
            {
                PanelShow.gameObject.SetActive(false);
                SpritePartical.gameObject.SetActive(false);
                PanelBuy.gameObject.SetActive(true);
                PanelReq.gameObject.SetActive(true);
                return;
            }

            PanelReq.gameObject.SetActive(false);
            if (0 == pinfo.avatar_idx)
            {
                PanelBuy.gameObject.SetActive(true);
                PanelShow.gameObject.SetActive(false);
                SpritePartical.gameObject.SetActive(false);
            }
            else
            {
                PanelBuy.gameObject.SetActive(false);
                PanelShow.gameObject.SetActive(true);
                SpritePartical.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Fills the labels from BuyPetInfo and does nothing if it is null. The pet's picture, name
        /// and stars are drawn only for a nonzero avatar_idx with a template entry; cost and luck
        /// are drawn whenever info exists.
        /// </summary>
        protected void Update()
        {
            NotifyBuyPetInfo pinfo = PetManager.GetInstance().BuyPetInfo;
            if (null != pinfo)
            {
                if (0 != pinfo.avatar_idx)
                {
                    DBPetTemplate.PetInfo info = mDBPet.GetPetInfo(pinfo.avatar_idx);
                    if (null != info)
                    {
                        ItemManager.GetInstance().GetItemIcon(TexturePet, info.photo);
                        LabelPetName.text = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(info.star_level), info.name);
                        LabelGiftSkillCount.text = info.star_level.ToString();
                        // For example, star_level 3 gives Stars 0 to 2 the normal sprite and Stars
                        // 3 to 5 the gray one.
                        for (int i = 0; i < 6; i++)
                        {
                            if (i < info.star_level)
                                Stars[i].spriteName = StarName_Normal;
                            else
                                Stars[i].spriteName = StarName_Gray;
                        }
                    }
                }

                LabelCost.text = string.Format("本次消耗: [c8c800]{0}[-]绑定金币", PetManager.GetInstance().GetBuyCost(pinfo.buy_pet_count));
                LabelLucky.text = string.Format("幸运值: {0}/{1}", pinfo.lucky_value, 100);
                // Luck is shown out of a fixed 100: lucky_value 40 gives "40/100" and a slider
                // value of 0.4. The float cast keeps the division from truncating to 0.
                BarLucky.sliderValue = (float)pinfo.lucky_value / 100.0f;
            }
        }

        /// <summary>
        /// Besides hiding itself, the window switches the auto-align window to the pet main window,
        /// creating it if needed, but only when the player already owns a pet.
        /// </summary>
        protected void OnClickCloseButton()
        {
            PanelHelp.gameObject.SetActive(false);
            Hide();
            if (PetManager.GetInstance().HasPet())
            {
                UIPetMainWindow window = UIManager.GetInstance().GetWindow("UIPetMainWindow") as UIPetMainWindow;
                if (null == window)
                    window = UIManager.GetInstance().CreateWindow("UIPetMainWindow") as UIPetMainWindow;
                UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(window);
            }
        }

        /// <summary>
        /// PanelReq stays visible until OnPetBuyInfo or ResetPanel hides it.
        /// </summary>
        protected void Buy()
        {
            PetManager.GetInstance().SendBuyPet();
            PanelReq.gameObject.SetActive(true);
        }

        /// <summary>
        /// Passed as the notice dialog's callback; the checkbox state is stored in ConfirmBuyPet,
        /// so later buys with a cost skip the dialog when it is true.
        /// </summary>
        protected void OnBuy(object param, bool isChecked)
        {
            PetManager.GetInstance().ConfirmBuyPet = isChecked;
            Buy();
        }

        protected void OnClickBuyButton()
        {
            // If BuyPetInfo is null, cost stays 0, so the request is sent without the gold check
            // or the dialog.
            int cost = 0;
            NotifyBuyPetInfo pinfo = PetManager.GetInstance().BuyPetInfo;
            if (null != pinfo)
            {
                cost = PetManager.GetInstance().GetBuyCost(pinfo.buy_pet_count);
                // Compares the cost against bound and normal gold combined: cost 500 with
                // bind_gold 300 and gold 100 gives 500 > 400, so message 34 is shown and nothing
                // is sent.
                if (cost > DBActor.LocalActorInfo.bind_gold + DBActor.LocalActorInfo.gold)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(34);
                    return;
                }
            }

            // The confirmation dialog is skipped when ConfirmBuyPet is set or the purchase costs
            // nothing.
            if (PetManager.GetInstance().ConfirmBuyPet || 0 == cost)
            {
                Buy();
            }
            else
            {
                UIManager.GetInstance().ShowNoticeDlgExtend(false, "下次不再提醒", string.Format("是否花费[c8c800]{0}[-]绑定金币购买宠物?", cost), OnBuy, null, null, null);
            }
        }

        /// <summary>
        /// If no pet exists yet, OnClickCloseButton cannot open the pet main window, so the window
        /// subscribes to PE_PetDisplayChange and lets OnBaseInfo open it later.
        /// </summary>
        protected void OnClickOKButton()
        {
            NotifyBuyPetInfo pinfo = PetManager.GetInstance().BuyPetInfo;
            if (null != pinfo && 0 != pinfo.avatar_idx)
                PetManager.GetInstance().SendNotifyPetBaseInfo(pinfo.avatar_idx);
            if (!PetManager.GetInstance().HasPet())
                PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetDisplayChange, OnBaseInfo);
            OnClickCloseButton();
        }

        /// <summary>
        /// The panels are reset right after sending, without waiting for a reply.
        /// </summary>
        protected void OnClickCancelButton()
        {
            PetManager.GetInstance().SendFreePet();
            ResetPanel();
        }

        protected void OnClickHelpButton()
        {
            PanelHelp.gameObject.SetActive(!PanelHelp.gameObject.activeSelf);
        }

        /// <summary>
        /// Acts only once: it removes itself after the first event, whether or not a pet exists by
        /// then.
        /// </summary>
        protected void OnBaseInfo(ly.CEventBaseArgs arg)
        {
            if (PetManager.GetInstance().HasPet())
            {
                UIPetMainWindow window = UIManager.GetInstance().GetWindow("UIPetMainWindow") as UIPetMainWindow;
                if (null == window)
                    window = UIManager.GetInstance().CreateWindow("UIPetMainWindow") as UIPetMainWindow;
                UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(window);
            }
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetDisplayChange, OnBaseInfo);
        }

        /// <summary>
        /// Hides the request panel and restarts the animation from its first frame. The buy button
        /// stays hidden until ResetPanel brings it back at frame 15.
        /// </summary>
        protected void OnPetBuyInfo(ly.CEventBaseArgs arg)
        {
            PanelReq.gameObject.SetActive(false);
            SpriteAnimation.gameObject.SetActive(true);
            SpriteAnimation.Reset();
            SpriteAnimation.enabled = true;
            ButtonBuy.gameObject.SetActive(false);
            AudioClip ac = Resources.Load("UI/Sound/pet_egg") as AudioClip;
            NGUITools.PlaySound(ac, 1.0f, 1.0f);
            UpdateFreeButton();
        }

        /// <summary>
        /// Turns the help button's collider bounds into screen coordinates so that a click on the
        /// help button itself is ignored here and left to its toggle handler. Any other left-button
        /// press while b is false closes the help panel.
        /// </summary>
        protected void OnAutoHide(bool b)
        {
            Bounds bd = ButtonHelp.collider.bounds;
            bd.min = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint(bd.min);
            bd.max = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint(bd.max);
            bd.size = new Vector3(bd.size.x, bd.size.y, 1);
            if (bd.Contains(Input.mousePosition))
                return;
            if (!b && Input.GetMouseButtonDown(0))
            {
                PanelHelp.gameObject.SetActive(false);
            }
        }

        protected void OnAnimationFinish(UISpriteAnimation caller)
        {
            // The animation object is hidden but not disabled; ResetUI disables it again.
            SpriteAnimation.gameObject.SetActive(false);
        }

        protected void OnAnimationFrame(UISpriteAnimation caller, int frame)
        {
            // Frame 15 is when the result is revealed. The check on activeSelf stops a hidden
            // window from redrawing its panels.
            if (15 == frame && UIObject.activeSelf)
            {
                ResetPanel();
                Update();
            }
        }

        /// <summary>
        /// The cancel button is usable only when the player already owns a pet; both enabled and
        /// isEnabled are set.
        /// </summary>
        protected void UpdateFreeButton()
        {
            bool b = PetManager.GetInstance().HasPet();
            ButtonCancel.enabled = b;
            ButtonCancel.isEnabled = b;
        }
    }
}
