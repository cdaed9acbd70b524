/*
 * Drives a pet feeding window: it shows a 3D preview of the local player's main pet, one feed slot
 * per growth attribute with its level and experience bar, a popup of three foods per slot, the
 * pet's growth value, and a countdown for the pet's digestion cooldown. InitUI binds public fields
 * to prefab children by name through reflection, builds the preview, and fills the slots.
 * InitEvent must then attach button handlers to the FoodItem slots that already exist. PetManager
 * events, item count changes and server cooldown events all redraw through ResetUI or
 * UpdateFeedCD. Feeding and clearing the cooldown are sent as requests through PetManager.
 */
using UnityEngine;
using System.Reflection;
using ly;
using static ly.CooldownCtrl;
using zenvodor.app.item;
using zenvodor.app.unit;

namespace ly.ui
{
    /// <summary>
    /// Window class; its public fields are filled in InitUI by matching each field name to a child
    /// under "Panel".
    /// </summary>
    public class UIPetFeedWindow : UIBaseWindow
    {
        #region Custom function

        //[Preview]Camera Init. -- veltalix.Game初始化结束后即可执行
        void ChangePreview()
        {
            // Puts a copy of the main pet into the preview texture; called from InitUI and again
            // whenever PetManager reports a display change.
            if (null != CameraPreview)
            {
                Player localPlayer = Game.GetInstance().GetLocalPlayer() as Player;
                Pet pet = localPlayer.MainPet;
                if (pet != null)
                {

                    // The preview gets a clone so the live pet object in the scene is left
                    // untouched.
                    GameObject cloneGameObject = MonoBehaviour.Instantiate(pet.gameObject) as GameObject;
                    CameraPreview.SetGameObject(cloneGameObject);

                    //主宠物克隆后，为了外貌正确，需要强迫站立，方向面对相机
                    Pet petmainClone = CameraPreview.mGameObject.GetComponent<Pet>();
                    // Facing defaults to 1; only a clone whose x is exactly 100 gets -1, so it is
                    // turned -90 degrees about the Y axis instead of 90.
                    float dir = 1;
                    if (petmainClone.transform.position.x == 100)
                    {
                        dir = -1;
                    }
                    else if (petmainClone.transform.position.x == 400)
                    {
                        dir = 1;
                    }
                    petmainClone.transform.rotation = Quaternion.AngleAxis(dir * 90, Vector3.up);

                    // Only the Pet component is destroyed, not the clone, so the model stays in
                    // the preview without its Pet behaviour.
                    GameObject.Destroy(petmainClone);
                }
            }
        }

        void OnDestroy()
        {
            // Removes the preview clone; UnInitUI calls this when the window is torn down.
            GameObject.Destroy(CameraPreview.mGameObject);
        }

        void HandlePetDisplayChange(CEventBaseArgs kArgs)
        {
            // Builds a fresh clone so the preview follows the pet's new appearance.
            ChangePreview();
        }

        void HandlePetBaseInfoChange(CEventBaseArgs kArgs)
        {
            // Base info and feed info changes both redraw the growth bar and the feed slots
            // through ResetUI.
            this.ResetUI();
        }

        void HandlePetFeedInfoChange(CEventBaseArgs args)
        {
            this.ResetUI();
        }
        #endregion

        /// <summary>
        /// Multiplies a cooldown difference by 1/60000; Cost4ClearCDTime treats the result as
        /// minutes, so 90000 becomes 1.5.
        /// </summary>
        private const float SFactor = 1.0f/(1000*60);

        /// <summary>
        /// One feed slot's controls: a checkbox that opens a popup of three foods, plus the label,
        /// name and icon of the chosen food.
        /// </summary>
        public class FoodItem
        {
            public UICheckbox Checkbox;
            public Transform Foods;
            public UILabel LabelCount;
            public UILabel LabelName;
            public UITexture TextureFood;

            public UIButton checkBoxButton;
            public UIButton[] foodsButton;
            public uint SelectFoodId;

            /// <summary>
            /// Fills the public fields by reflection, so each field name must match a direct child
            /// of root; when no child matches, the field is left as it was.
            /// </summary>
            public void init(Transform root)
            {
                if (root == null)
                {
                    return;
                }

                // GetFields returns the public fields of FoodItem, including checkBoxButton,
                // foodsButton and SelectFoodId, so these are looked up by name as well.
                var fields = this.GetType().GetFields();

                foreach (FieldInfo info in fields)
                {
                    var t = root.FindChild(info.Name);
                    if (t == null)
                    {
                        continue;
                    }

                    info.SetValue(this, t.GetComponent(info.FieldType));
                }

                // The food popup always starts hidden; OnButtonCheckBox opens it.
                if (null != Foods)
                {
                    Foods.gameObject.SetActive(false);
                }
                // The checkbox button carries this FoodItem in Param, which is how
                // OnButtonCheckBox and OnButtonFood find the slot again from a clicked button.
                checkBoxButton = Checkbox.GetComponent<UIButton>();
                if (checkBoxButton != null)
                {
                    checkBoxButton.Param = this;
                }
            }

            /// <summary>
            /// Wires the three popup buttons ButtonFood0 to ButtonFood2 to the given item ids and
            /// shows each food's icon and owned count.
            /// </summary>
            public void SetFoods(uint[] items)
            {
                if (Foods == null)
                {
                    return;
                }

                int count = items.Length;
                // Any array that is not exactly three long leaves the popup unchanged.
                if (count != 3)
                {
                    return;
                }

                // The button array is created once and reused, so on later calls a missing child
                // leaves the entry from the earlier call in place.
                if (foodsButton == null)
                {
                    foodsButton = new UIButton[3];
                }

                Transform e = null;
                for (int i = 0; i < count; ++i)
                {
                    e = Foods.FindChild("ButtonFood" + i);
                    if (e == null)
                    {
                        continue;
                    }

                    UIButton button = e.GetComponent<UIButton>();
                    if (button == null)
                    {
                        continue;
                    }
                    // The item id is stored boxed as a uint; OnButtonFood unboxes it with
                    // (uint)button.Param.
                    button.Param = items[i];
                    foodsButton[i] = button;

                    Transform child = e.FindChild("TextureFood");
                    if (child == null)
                    {
                        continue;
                    }
                    UITexture texture = child.GetComponent<UITexture>();
                    if (texture == null)
                    {
                        continue;
                    }
                    ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(items[i]);
                    ItemManager.GetInstance().GetItemIcon(texture, itemInfo.icon);

                    child = e.FindChild("LabelCount");
                    if (child == null)
                    {
                        continue;
                    }
                    UILabel labelCount = child.GetComponent<UILabel>();
                    if (labelCount == null)
                    {
                        continue;
                    }
                    // The count text is only set after an icon child was found; a missing
                    // TextureFood skips the count as well.
                    labelCount.text = "" + ItemManager.GetInstance().GetItemCount(items[i]);
                }

            }

            /// <summary>
            /// Shows the chosen food's count, colored name and icon, and records it as the slot's
            /// selection.
            /// </summary>
            public void SetFood4Selected(uint item_id)
            {
                int itemCount = ItemManager.GetInstance().GetItemCount(item_id);
                if (LabelCount != null)
                {
                    LabelCount.text = "" + itemCount;
                }

                ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(item_id);
                string nameColor = ItemManager.GetInstance().GetItemNameColorByID(item_id);
                if (LabelName != null)
                {
                    // The name is wrapped between the color prefix from ItemManager and the "[-]"
                    // tag that closes it.
                    LabelName.text = nameColor + itemInfo.name + "[-]";
                }

                if (TextureFood != null)
                {
                    ItemManager.GetInstance().GetItemIcon(TextureFood, itemInfo.icon);
                }

                // OnButtonFeed reads this id to decide which food to send.
                SelectFoodId = item_id;
            }

            /// <summary>
            /// Flips the popup between shown and hidden.
            /// </summary>
            public void SwitchFoods2ShowOrHide()
            {
                Foods.gameObject.SetActive(!Foods.gameObject.activeSelf);
            }

            public void ShowFoods()
            {
                Foods.gameObject.SetActive(true);
            }

            public void HideFoods()
            {
                Foods.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Set to the "Panel" transform in InitUI, then replaced by the "CameraPreview" transform.
        /// </summary>
        private Transform Root;
        public UIPreviewTexture CameraPreview;

        public UISlider SliderSaturation;
        public UILabel LabelSaturation;

        public Transform FeedItems;
        public Transform FoodItems;

        public UILabel LabelDigestTime;
        public UIButton ButtonFeed;

        public UIButton ButtonFinished;

        public UIButton ButtonAdvance;

        public UIButton ButtonClose;

        public UIButton ButtonHelp;

        /// <summary>
        /// Countdown component found on LabelDigestTime; UpdateFeedCD resets it.
        /// </summary>
        UITimerHMS timerHms4Digest = null;
        public UIPanel PanelHelp = null;

        /// <summary>
        /// Four slots, indexed like the feed entries; a slot stays null until UpdateFeedItem first
        /// fills that index.
        /// </summary>
        private FoodItem[] foodItems = new FoodItem[4];

        public UIPetFeedWindow()
        {
            // Prefab name; InitUI also prints it when mUIObject is missing.
            this.mPrefabName = "UIPetFeedWindow";
        }

        /// <summary>
        /// Redraws feed slot i: level, attribute bonus, experience bar, effect colors and the
        /// slot's food popup.
        /// </summary>
        private void UpdateFeedItem(uint i, PetFeedObjectInfo info)
        {
            // Only indices 0 to 3 fit the four-entry foodItems array; larger ones are ignored.
            if (i > 3)
            {
                return;
            }

            DBPetFeed.PetFeedInfo feedInfo = PetManager.GetFeedInfo(info.type_idx);
            if (feedInfo == null)
            {
                return;
            }

            // Slot rows are found by the child name "Item " plus the index, for example "Item 2".
            Transform theItem = FeedItems.FindChild("Item " + i);
            if (theItem)
            {
                UILabel labelLevel = theItem.FindChild("LabelLevel").GetComponent<UILabel>();
                UILabel labelValue = theItem.FindChild("LabelValue").GetComponent<UILabel>();
                UISlider slider = theItem.FindChild("Slider").GetComponent<UISlider>();

                string auraName = ItemManager.GetAuraName(feedInfo.attribute_mod_idx);
                labelLevel.text = "LV " + info.level;
                labelValue.text = auraName + "+" + feedInfo.attribute_mod_value;
                // Bar fill is feed experience over required experience, for example 30 / 120 gives
                // 0.25.
                slider.sliderValue = (float)info.feed_exp / (float)feedInfo.require_exp;

                // Tints the bar's particle and its two mesh effects by attribute name (生命 red, 力量
                // magenta, 绝技 yellow, 智力 blue, anything else white).
                Transform t = slider.transform.Find("UIPetFeedWindow_shengming_p/yanwu");
                if (t)
                {
                    Color ccolor = Color.white;
                    if (auraName.Equals("生命"))
                    {
                        ccolor = Color.red;
                    }
                    else if (auraName.Equals("力量"))
                    {
                        ccolor = Color.magenta;
                    }
                    else if (auraName.Equals("绝技"))
                    {
                        ccolor = Color.yellow;
                    }
                    else if (auraName.Equals("智力"))
                    {
                        ccolor = Color.blue;
                    }

                    t.particleSystem.startColor = ccolor;
                    t = slider.transform.Find("UIPetFeedWindow_shengming_p/fazheng2/warrior_mianpian2_p ");
                    if (t)
                    {
                        MeshRenderer mesh = t.GetComponent<MeshRenderer>();
                        if (mesh)
                        {
                            mesh.material.SetColor("_TintColor", ccolor);
                        }
                    }

                    t = slider.transform.Find("UIPetFeedWindow_shengming_p/fazheng/warrior_mianpian_p ");
                    if (t)
                    {
                        MeshRenderer mesh = t.GetComponent<MeshRenderer>();
                        if (mesh)
                        {
                            mesh.material.SetColor("_TintColor", ccolor);
                        }
                    }
                }
            }

            // Without a FoodItems container, only the upper slot display is refreshed.
            if (null == FoodItems)
            {
                return;
            }
            theItem = FoodItems.FindChild("Item " + i);

            uint[] foods = PetManager.GetFoodItems(feedInfo.attribute_mod_idx);

            // The FoodItem wrapper for an index is built once and then reused on every refresh.
            FoodItem foodItem = foodItems[i];
            if (foodItem == null)
            {
                foodItem = new FoodItem();
                foodItem.init(theItem);
                foodItems[i] = foodItem;
            }

            // Each refresh replaces the slot's selection with the food PetManager picks from the
            // list, so a choice made in the popup is not kept across ResetUI.
            foodItem.SelectFoodId = PetManager.GetSelectFoodItem(foods);
            foodItem.SetFoods(foods);
            foodItem.SetFood4Selected(foodItem.SelectFoodId);
        }

        private void UpdateFeedItems()
        {
            // Redraws every feed entry the server sent for the current pet.
            PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;

            if (petInfo.bin_feedinfos.feed_count == 0)
            {
                Debug.LogWarning("petInfo.bin_feedinfos.feed_count == 0");
            }
            // Entries past index 3 are passed on but ignored by UpdateFeedItem.
            for (uint i = 0; i < petInfo.bin_feedinfos.feed_count; i++)
            {
                UpdateFeedItem(i, petInfo.bin_feedinfos.feed_infos[i]);
            }
        }

        protected override void InitUI()
        {
            // Sets fade-in and fade-out effects, binds fields, builds the preview, then fills the
            // timer and feed slots.
            base.InitUI();

            this.mFadeInFlag = EFade.F_AlphaScrollUp;
            this.mFadeOutFlag = EFade.F_AlphaScrollDown;

            if (null == mUIObject)
            {
                Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", this.mPrefabName));
                return;
            }
            // Root is overwritten below by the CameraPreview lookup.
            this.Root = this.mUIObject.transform.Find("Panel");

            //自动将FIELD 和 UI对应的UNITY对象联系到一起
            var fields = this.GetType().GetFields();
            // Each public field is bound to the component of its own type on "Panel/<field name>";
            // fields with no matching child keep their value.
            foreach (FieldInfo info in fields)
            {
                var t = mUIObject.transform.Find("Panel/" + info.Name);
                if (null == t)
                {
                    continue;
                }
                info.SetValue(this, t.GetComponent(info.FieldType));
            }

            //[Preview]Camera Init. -- veltalix.Game初始化结束后即可执行
            this.Root = this.mUIObject.transform.FindChild("CameraPreview");
            // Without a CameraPreview child, both CameraPreview and the preview clone are left
            // unset.
            if (this.Root != null)
            {
                CameraPreview = this.Root.GetComponent<UIPreviewTexture>();
                ChangePreview();
            }
            // The label starts at zero until UpdateFeedCD resets the timer.
            LabelDigestTime.text = "00:00:00";
            timerHms4Digest = LabelDigestTime.GetComponent<UITimerHMS>();
            // UpdateFeedItems creates the FoodItem slots that InitEvent later subscribes to.
            UpdateFeedCD();
            UpdateFeedItems();
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
            this.OnDestroy();
        }

        public void UpdateFeedCD()
        {
            // Shows the remaining pet digestion cooldown and restarts the countdown from it.
            CDInstance cdinstance = veltalix.Game.GetInstance().mServerCDCtrl.GetCDInstance((uint)CD_TYPE.CD_PET_FEED_TOOK_DOWN);

            if (cdinstance != null)
            {
				// A difference of 1800000 gives 30, which is at the red threshold; the timer is
				// reset with 30 * 60 = 1800.
				float time_left = (float) (cdinstance.life_time - cdinstance.time) * SFactor;
                LabelDigestTime.color = time_left >= 30 ? Color.red : Color.white;

                timerHms4Digest.Reset(time_left * 60);
            }
            else
            {
                // No cooldown instance means the countdown shows zero in white.
                timerHms4Digest.Reset(0);
                LabelDigestTime.color = Color.white;
            }
        }

        public void UpdatePetIncrements()
        {
            // Shows growth value against the maximum for the pet's star level and shows the
            // advance button once it is reached.
            PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
            uint increment = petInfo.increment_value;
            uint maxIncr = PetManager.GetInstance().PetMaxIncrement(petInfo.star_level);

            // Float division, so a maximum of 0 gives Infinity, or NaN when the increment is also
            // 0, instead of throwing.
            SliderSaturation.sliderValue = (float)increment / (float)maxIncr;
            this.LabelSaturation.text = string.Format("成长值： {0}/{1}", increment, maxIncr);

            // The advance button is visible only while increment is at least the maximum.
            if (increment >= maxIncr)
            {
                increment = maxIncr;

                //显示进阶按钮
                ButtonAdvance.gameObject.SetActive(true);
            }
            else
            {
                ButtonAdvance.gameObject.SetActive(false);
            }
        }

        protected override void ResetUI()
        {
            // Runs after base.ResetUI; InitUI does not call UpdatePetIncrements, so the growth bar
            // is first drawn on the first ResetUI.
            base.ResetUI();

            UpdatePetIncrements();
            UpdateFeedItems();
        }

        public void OnButtonFood(UIButton button)
        {
            if (null == button)
            {
                return;
            }

            // Param holds the item id that SetFoods stored on this popup button.
            uint item_id = (uint)button.Param;

            // Walks up from the button to its popup container, then to the slot root, to reach the
            // slot's Checkbox.
            Transform parent = button.transform.parent;
            if (parent)
            {
                Transform parent2 = parent.parent;
                if (parent2)
                {
                    Transform checkBox = parent2.FindChild("Checkbox");
                    if (checkBox)
                    {
                        UIButton checkBoxButton = checkBox.GetComponent<UIButton>();
                        if (checkBoxButton)
                        {
                            // The checkbox's Param is the FoodItem set in init; the choice becomes
                            // that slot's selection and its popup closes.
                            FoodItem foodItem = checkBoxButton.Param as FoodItem;
                            foodItem.SetFood4Selected(item_id);
                            foodItem.HideFoods();
                        }
                    }
                }
            }
        }

        public void OnCDTimeUp(object args)
        {
            // A removed cooldown and a server update both redraw the countdown through
            // UpdateFeedCD.
            this.UpdateFeedCD();
        }


        public void OnCDUpdateByServer(object args)
        {
            this.UpdateFeedCD();
        }

        void EnsureFinished(object obj)
        {
            // Confirm handler of the clear-cooldown dialog: checks bound gold against the cost
            // before sending the request.
            int cost = Cost4ClearCDTime();
            if (!Game.GetInstance().GetLocalPlayer().IsBindGoldEnough(cost))
            {
                UINotifyMessageManager.GetInstance().ShowMessage((uint)TipType.TT_BINDING_AND_GOLD_NOT_ENOUGH);
                return;
            } 
            // The server does the clearing; the label follows when CD events arrive.
            PetManager.GetInstance().SendClearPetFeedCd();
        }

        void CancelFinished(object obj)
        {
            // Cancel only closes the notice dialog.
            UIManager.GetInstance().HideNoticeDlg();
        }

        public int Cost4ClearCDTime()
        {
            // Gold cost of clearing the digestion cooldown: one per started minute, -1 when there
            // is no cooldown.
            CDInstance cdinstance = veltalix.Game.GetInstance().mServerCDCtrl.GetCDInstance((uint)CD_TYPE.CD_PET_FEED_TOOK_DOWN);
            if (cdinstance == null)
            {
                return -1;
            }
            // For a difference of 90000, left_minutes is 1.5, int_number is 1, and the cost
            // becomes 2.
            float left_minutes = (float)(cdinstance.life_time - cdinstance.time)*SFactor;
            int int_number = (int)left_minutes;

            // Only a fractional remainder rounds up; a whole number of minutes, including 0,
            // returns 0.
            if (left_minutes - int_number > 0)
            {
                int_number++;
            }
            else
            {
                return 0;
            }
             
            return int_number;
        }

        private void SwitchHelp()
        {
            // Toggles the help panel; both the help button and the button inside the help panel
            // call this.
            bool res = PanelHelp.gameObject.activeSelf;
            PanelHelp.gameObject.SetActive(!res);
        }

        protected void OnButtonFinished()
        {
            // Costs of 0 and -1 both count as not digesting and show a message (your pet is not
            // digesting food) instead of the dialog.
            int cost_gold = Cost4ClearCDTime();
            if(cost_gold <= 0)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("您的宠物没有在消化食物");
                return;
            }
            // The cost is shown in [c8c800] color markup, and the dialog's OK and Cancel run
            // EnsureFinished and CancelFinished.
            UIManager.GetInstance().ShowNoticeDlg("本次消除CD需要消耗" + "[c8c800]" + cost_gold + "[-]" + "金币/绑定金币", new UIManager.OnNoticeDlgOK(EnsureFinished), new UIManager.OnNoticeDlgCancel(CancelFinished));
        }

        protected void OnButtonAdvance()
        {
            // The advance window lives as a child of the main map window, so nothing happens
            // without it.
            UIMainmapWindow mainWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (mainWindow == null)
                return;

            string cmd = "UIPetAdvanceWindow";
            // The advance window is created and added as a child only the first time; after that
            // the existing one is reused.
            UIBaseWindow bw = UIManager.GetInstance().GetWindow(cmd);
            if (bw == null)
            {
                bw = UIManager.GetInstance().CreateWindow(cmd);
                mainWindow.AddChildWindow(bw);
            }
            if (bw != null)
            {
                mainWindow.SetCurChildWnd(bw);
                // Makes it the current child and toggles its visibility.
                bw.ChangeVisible();
            }
        }

        protected void OnButtonClose()
        {
            //隐藏帮助
            PanelHelp.gameObject.SetActive(false);

            //关闭弹出
            foreach (FoodItem foodItem in foodItems)
            {
                // Before closing, the help panel and every open food popup are hidden.
                if (foodItem != null)
                {
                    foodItem.HideFoods();
                }
            }

            // Closing goes through the main map window's pet button handler rather than hiding
            // this window directly.
            UIMainmapWindow mainWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (mainWindow != null)
                 mainWindow.OnClickPetBtn();
        }

        public void OnButtonHelp()
        {
            SwitchHelp();
        }

        private void OnButtonFeed()
        {
            // Feeds the food chosen in the first slot whose checkbox is checked; the id stays 0
            // when no box is checked.
            uint itemid = 0;
            foreach (FoodItem foodItem in foodItems)
            {
                if (foodItem == null)
                {
                    continue;
                }

                // Only the first checked slot counts.
                if (foodItem.Checkbox.isChecked)
                {
                    itemid = foodItem.SelectFoodId;
                    break;
                }
            }

            // Checks run in this order: the food must be owned, then the cooldown must allow
            // feeding, then an id must be chosen.
            if(ItemManager.GetInstance().GetItemCount(itemid) <= 0)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("果实不足");
                return;
            }

            // Feeding is refused while more than 30 minutes of digestion remain; exactly 30 still
            // passes.
            CDInstance cdinstance = veltalix.Game.GetInstance().mServerCDCtrl.GetCDInstance((uint)CD_TYPE.CD_PET_FEED_TOOK_DOWN);
            if (cdinstance != null)
            {
                float timeLeft = (float) (cdinstance.life_time - cdinstance.time) * SFactor;

                if (timeLeft > 30)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage((uint)TipType.TT_FEED_INTERVAL_TOO_CLOSE);
                    return;
                }
            }

            // The feed request goes to the server only for a nonzero id.
            if (itemid != 0)
            {
                PetManager.GetInstance().SendPetFeed(itemid);
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage("请先选择果实，选中后的果实会用黄色外圈高亮显示");
            }
        }

        public void OnButtonCheckBox(UIButton button)
        {
            if (button == null)
            {
                return;
            }

            // Param carries the FoodItem set in FoodItem.init.
            FoodItem foodItem = button.Param as FoodItem;
            if (foodItem == null)
            {
                return;
            }

            foodItem.SwitchFoods2ShowOrHide();

            // The clicked slot's box is forced to checked, whatever its popup state after the
            // toggle.
            foodItem.Checkbox.isChecked = true;
            foreach (FoodItem item in foodItems)
            {
                if (item == null)
                {
                    continue;
                }

                // Popups of slots whose box is still checked stay as they are; only unchecked
                // slots are hidden.
                if (item.Checkbox.isChecked)
                {
                    continue;
                }

                item.HideFoods();
            }
        }

        protected override void InitEvent()
        {
            // Subscribes to pet events, item changes, buttons and CD events; UnInitEvent must
            // remove each handler the same way.
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetDisplayChange, this.HandlePetDisplayChange);
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, this.HandlePetBaseInfoChange);
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetFeedInfoChange, this.HandlePetFeedInfoChange);
            ItemManager.GetInstance().OnPropChange += this.OnItemChanged;

            if (ButtonFeed != null)
            {
                ButtonFeed.mOnClickBtn += this.OnButtonFeed;
            }

            if (ButtonFinished != null)
            {
                ButtonFinished.mOnClickBtn += this.OnButtonFinished;
            }

            if (ButtonAdvance != null)
            {
                ButtonAdvance.mOnClickBtn += this.OnButtonAdvance;
            }

            if (ButtonClose != null)
            {
                ButtonClose.mOnClickBtn += this.OnButtonClose;
            }

            if (null != ButtonHelp)
            {
                ButtonHelp.mOnClickBtn += this.OnButtonHelp;
                // The "Button" inside PanelHelp also toggles help, so the panel can close itself.
                Transform t = PanelHelp.transform.FindChild("Button");
                if (null != t)
                {
                    UIButton but = t.GetComponent<UIButton>();
                    but.mOnClickBtn += this.OnButtonHelp;
                }
            }

            if (FoodItems != null)
            {
                // A UIButton on the FoodItems container closes all open popups when clicked.
                UIButton but = FoodItems.GetComponent<UIButton>();
                if (but != null)
                {
                    but.mOnClickBtn += this.OnHideSelectedFoods;
                }
            }

            // Only slots that already exist get handlers; slots created later by UpdateFeedItem
            // get none.
            foreach (FoodItem foodItem in foodItems)
            {
                if (foodItem == null)
                {
                    continue;
                }

                if (foodItem.checkBoxButton != null)
                {
                    foodItem.checkBoxButton.mOnClickBtnEx += OnButtonCheckBox;
                }

                if (foodItem.foodsButton != null)
                {
                    foreach (UIButton button in foodItem.foodsButton)
                    {
                        if (button == null)
                        {
                            continue;
                        }
                        button.mOnClickBtnEx += this.OnButtonFood;
                    }
                }
            }

            // These two events keep the digestion countdown in step with the server.
            Game.GetInstance().mServerCDCtrl.mkEventCtrl.SubscribeEvent(CDEvent.CDE_RemoveCD, OnCDTimeUp);
            Game.GetInstance().mServerCDCtrl.mkEventCtrl.SubscribeEvent(CDEvent.CDE_UpdateByServer, OnCDUpdateByServer);
        }

        public void OnHideSelectedFoods()
        {
            // Closes the popup in every existing slot.
            foreach (FoodItem foodItem in foodItems)
            {
                if(foodItem != null)
                {
                    foodItem.HideFoods();
                }
            }
        }

        protected override void UnInitEvent()
        {
            // Mirrors InitEvent one handler at a time, so each subscription there needs its
            // matching removal here.
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetDisplayChange, this.HandlePetDisplayChange);
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, this.HandlePetBaseInfoChange);
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetFeedInfoChange, this.HandlePetFeedInfoChange);

            ItemManager.GetInstance().OnPropChange -= this.OnItemChanged;

            if (ButtonFeed != null)
            {
                ButtonFeed.mOnClickBtn -= this.OnButtonFeed;
            }

            if (ButtonFinished != null)
            {
                ButtonFinished.mOnClickBtn -= this.OnButtonFinished;
            }

            if (ButtonAdvance != null)
            {
                ButtonAdvance.mOnClickBtn -= this.OnButtonAdvance;
            }

            if (ButtonClose != null)
            {
                ButtonClose.mOnClickBtn -= this.OnButtonClose;
            }

            if (null != ButtonHelp)
            {
                ButtonHelp.mOnClickBtn -= this.OnButtonHelp;
                Transform t = PanelHelp.transform.FindChild("Button");
                if (null != t)
                {
                    UIButton but = t.GetComponent<UIButton>();
                    but.mOnClickBtn -= this.OnButtonHelp;
                }
            }

            if (FoodItems != null)
            {
                UIButton but = FoodItems.GetComponent<UIButton>();
                if (but != null)
                {
                    but.mOnClickBtn -= this.OnHideSelectedFoods;
                }
            }

            foreach (FoodItem foodItem in foodItems)
            {
                if (foodItem == null)
                {
                    continue;
                }

                if (foodItem.checkBoxButton != null)
                {
                    foodItem.checkBoxButton.mOnClickBtnEx -= OnButtonCheckBox;
                }

                if (foodItem.foodsButton != null)
                {
                    foreach (UIButton button in foodItem.foodsButton)
                    {
                        if (button == null)
                        {
                            continue;
                        }

                        button.mOnClickBtnEx -= this.OnButtonFood;
                    }
                }
            }

            Game.GetInstance().mServerCDCtrl.mkEventCtrl.UnSubscribeEvent(CDEvent.CDE_RemoveCD, OnCDTimeUp);
            Game.GetInstance().mServerCDCtrl.mkEventCtrl.UnSubscribeEvent(CDEvent.CDE_UpdateByServer, OnCDUpdateByServer);
        }

        public override void Update()
        {
			// Every frame, only the label color is updated, red when 30 or more minutes remain;
			// the countdown itself runs in UITimerHMS.
			CDInstance cdinstance = veltalix.Game.GetInstance().mServerCDCtrl.GetCDInstance((uint)CD_TYPE.CD_PET_FEED_TOOK_DOWN);
            if (cdinstance != null)
            {
                float time_left = (float) (cdinstance.life_time - cdinstance.time) * SFactor;
                LabelDigestTime.color = time_left >= 30 ? Color.red : Color.white;
            }
            else
            {
                LabelDigestTime.color = Color.white;
            }
        }

        void OnItemChanged()
        {
            // Any item change redraws the whole window, so food counts and selections follow the
            // inventory.
            ResetUI();
        }
    }
}
