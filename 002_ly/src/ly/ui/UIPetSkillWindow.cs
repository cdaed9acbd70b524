/*
 * Drives a pet talent window in which six rows each show one talent's name, bonus, cap and pending
 * change, while buttons let the player roll a paid foster of all talents, keep or discard the
 * result, and upgrade a capped talent's star level. InitUI binds widgets by reflection, builds the
 * rows from PetManager.PetInfo and shows the three foster tiers; InitEvent then wires the buttons
 * and three PetManager events, and UnInitEvent removes that same set. A foster request swaps the
 * tier buttons for Ensure and Giveup, the foster data event fills each row's delta, and Ensure
 * copies the rolled values into PetInfo before ResetUI redraws. Advancing a talent goes through a
 * notice dialog whose confirm callback sends the upgrade for the button remembered on click.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using ly;
using zenvodor.app.item;
using zenvodor.app.unit;
using static zenvodor.protocol.ss2c;
using System;

namespace ly.ui
{
    /// <summary>
    /// Public widget fields are filled by name in InitUI, so each must match a child of the "Panel"
    /// object; a field with no matching child keeps its earlier value, which is null at first.
    /// </summary>
    public class UIPetSkillWindow : UIBaseWindow
    {
        /// <summary>
        /// One talent row; its public widget fields are bound to same-named children of the row's
        /// transform, and _inhesion holds the talent last drawn so foster deltas can be computed
        /// against it.
        /// </summary>
        class InhesionItem
        {
            public Transform Root;
            public UIButton ButtonAdvance;
            public UILabel LabelName;
            public UILabel LabelEffect;
            public UILabel LabelValue;
            public UILabel LabelValueMax;
            public PetInhesion _inhesion;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Init(Transform kRoot)
            {
                this.Root = kRoot;
                // GetFields lists this type's public fields, and each field whose name matches a
                // child gets that child's component of the field's type; a field without such a
                // child is left as it is.
                foreach (System.Reflection.FieldInfo kField in base.GetType().GetFields())
                {
                    Transform kTransform = this.Root.FindChild(kField.Name);
                    if (!(kTransform == null))
                    {
                        kField.SetValue(this, kTransform.GetComponent(kField.FieldType));
                    }
                }
                // The advance button starts hidden, and SetInhesion later decides whether the
                // talent has reached its cap.
                if (ButtonAdvance!=null)
                {
                    ButtonAdvance.gameObject.SetActive(false);
                }
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Show(bool bShow)
            {
                this.Root.gameObject.SetActive(bShow);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetInhesion(PetInhesion inhesion)
            {
                // If the config table or the entry for this mod_id is missing, it returns before
                // touching any label, so the row keeps its earlier text and its earlier _inhesion.
                DBManager dbmanager = DBManager.GetInstance();
                DBPetInhesion pet_inhesion = dbmanager.GetDB<DBPetInhesion>();
                if (pet_inhesion == null)
                {
                    return;
                }
                DBPetInhesion.PetInhesionInfo pet_inhesion_info = pet_inhesion.GetInfo(inhesion.mod_id);
                DBPetStarTemplate pet_star_template = dbmanager.GetDB<DBPetStarTemplate>();
                if (pet_inhesion_info == null)
                {
                    return;
                }

                // The name depends on the star level, and the same star level picks the
                // item-quality color; the trailing [-] closes the color tag opened before the
                // name.
                string name = pet_inhesion_info.name(inhesion.star_level);
                string name_color = ItemManager.GetInstance().GetItemNameColorByQuality(inhesion.star_level);
                string end = "[-]";
                this.LabelName.text = name_color + name + end;

                int value = inhesion.mod_value;

                string aura_name = ItemManager.GetAuraName(inhesion.mod_id);
                // The effect reads as the aura name plus the current value, so a value of 35 gives
                // the name followed by +35.
                this.LabelEffect.text = aura_name + "+" + value;

                uint max_value = PetManager.GetInstance().MaxValue4Inhesion(inhesion.mod_id, inhesion.star_level);
                this.LabelValueMax.text = ""+ max_value;
                // The advance button appears only once the value has reached the cap: a value of
                // 100 with a cap of 100 shows it, and 99 hides it.
                bool bAdvanceVisible = value >= max_value;
                this.ButtonAdvance.gameObject.SetActive(bAdvanceVisible);
                this.ButtonAdvance.Param = inhesion; // 在onclick方法里面，_inhesion已经指向其他物品了，所以提前保存下来。

                // Cached for HandlePetFosterDataChanged, which subtracts this object's mod_value
                // from the rolled value.
                this._inhesion = inhesion;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetFosterValue(int foster_value, bool displayed)
            {
                // Gains are green, while zero and losses are red: 5 gives [00ff00]5[-], -3 gives
                // [ff0000]-3[-], and 0 is also red. The text is written even when displayed is
                // false, and only the label's visibility changes.
                string color = foster_value > 0 ? "[00ff00]" : "[ff0000]";
                this.LabelValue.text = color + foster_value + "[-]";
                this.LabelValue.gameObject.SetActive(displayed);
            }
        }

        /// <summary>
        /// Row count, used for the row array and for the loops in InitUI and ResetUI.
        /// </summary>
        private const byte SInhesionMax = 6;
        private static UIPetSkillWindow SInstance;

        /// <summary>
        /// Slot i holds the row built from the grid child "Item i"; a slot stays null when that
        /// child is absent, so every loop over the array checks for null.
        /// </summary>
        InhesionItem[] mkAllInhesionItems = new InhesionItem[SInhesionMax];

        public UIButton ButtonClose;
        public UIButton ButtonHelp;        
        public UIButton ButtonBest;
        public UIButton ButtonBetter;
        public UIButton ButtonNormal;
        public UIButton ButtonEnsure;
        public UIButton ButtonGiveup;

        /// <summary>
        /// Cost labels for the normal, high and master tiers, in that order.
        /// </summary>
        public UILabel LabelComsume0;
        public UILabel LabelComsume1;
        public UILabel LabelComsume2;

        public UIGrid InhesionItems;

        public UIPanel PanelHelp;

        /// <summary>
        /// Set by OnButtonAdvance before the confirm dialog opens; EnsureAdvance reads it and then
        /// clears it.
        /// </summary>
        private UIButton clickedAdvanceButton;


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitUI()
        {
            // Without a UI object nothing is bound, and base.InitUI is not called either.
            if (this.mUIObject == null)
            {
                return;
            }
            base.InitUI();
            SInstance = this;
            this.mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
            this.mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;

            // Widgets are searched only under the "Panel" child, by matching each public field
            // name of the runtime type to a child name.
            Transform kPanel = this.mUIObject.transform.Find(@"Panel");
            foreach (System.Reflection.FieldInfo kField in base.GetType().GetFields())
            {
                Transform kTransform = kPanel.FindChild(kField.Name);
                if (!(kTransform == null))
                {
                    kField.SetValue(this, kTransform.GetComponent(kField.FieldType));
                }
            }


            PetManager pet_manager = PetManager.GetInstance();

            
            // Rows are built from the grid children "Item 0" to "Item 5" and filled with the
            // talent at the same index of PetInfo.
            for (int i = 0; i < SInhesionMax; ++i)
            {
                Transform kItem = InhesionItems.transform.FindChild("Item " + i);

                if (kItem == null)
                {
                    continue;
                }

                this.mkAllInhesionItems[i] = new InhesionItem();
                this.mkAllInhesionItems[i].Init(kItem);
                this.mkAllInhesionItems[i].Show(true);

                PetInhesion inhesion = pet_manager.PetInfo.bin_inhesions.pet_inhesions[i];
                this.mkAllInhesionItems[i].SetInhesion(inhesion);
            }

            // Each cost label reads its price from foster_cost_value, indexed by the tier's enum
            // value; the normal tier is checked against silver and the other two against bind gold
            // in RequsterFosterInhesion.
            LabelComsume0.text = "消耗" + "[FFFF99]" + PetDef.foster_cost_value[(int)PetFosterType.Nomarl] + "[-]" + "银币";
            LabelComsume1.text = "消耗" + "[FFFF99]" + PetDef.foster_cost_value[(int)PetFosterType.High] + "[-]" + "绑定金币";
            LabelComsume2.text = "消耗" + "[FFFF99]" + PetDef.foster_cost_value[(int)PetFosterType.Master] + "[-]" + "绑定金币";

            // The window opens in the tier-choice state: tier buttons and costs are shown, and
            // Ensure and Giveup are hidden.
            this.ShowFosterControllers();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowFosterControllers()
        {
            // Tier buttons and cost labels take visible while Ensure and Giveup take its opposite,
            // so in both of these methods the two groups are never shown together.
            bool visible = true;

            this.ButtonBest.gameObject.SetActive(visible);
            this.ButtonBetter.gameObject.SetActive(visible);
            this.ButtonNormal.gameObject.SetActive(visible);
            this.LabelComsume0.gameObject.SetActive(visible);
            this.LabelComsume1.gameObject.SetActive(visible);
            this.LabelComsume2.gameObject.SetActive(visible);
            this.ButtonEnsure.gameObject.SetActive(!visible);
            this.ButtonGiveup.gameObject.SetActive(!visible);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideFosterControllers()
        {
            // The inverse of ShowFosterControllers, called after a foster request is sent so the
            // player can only keep or discard the result.
            bool visible = false;

            this.ButtonBest.gameObject.SetActive(visible);
            this.ButtonBetter.gameObject.SetActive(visible);
            this.ButtonNormal.gameObject.SetActive(visible);
            this.LabelComsume0.gameObject.SetActive(visible);
            this.LabelComsume1.gameObject.SetActive(visible);
            this.LabelComsume2.gameObject.SetActive(visible);
            this.ButtonEnsure.gameObject.SetActive(!visible);
            this.ButtonGiveup.gameObject.SetActive(!visible);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SwitchHelp()
        {
            bool visible = this.PanelHelp.gameObject.activeSelf;
            this.PanelHelp.gameObject.SetActive(!visible);
        } // end of SwitchHelp


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequsterFosterInhesion(PetFosterType type)
        {
            // The flag ends true when at least one talent's value differs from its cap; only when
            // every talent equals its cap does the method show a message and stop. With caps of
            // 100 and values of 100 and 80, the request goes ahead.
            bool bAllInhesionFull = false;
            PetInfoForClient kPetInfo = PetManager.GetInstance().PetInfo;
            for (int i=0; i<kPetInfo.bin_inhesions.pet_inhesions.Length; ++i)
            {
                byte id = kPetInfo.bin_inhesions.pet_inhesions[i].mod_id;
                int value = kPetInfo.bin_inhesions.pet_inhesions[i].mod_value;
                byte star_level = kPetInfo.bin_inhesions.pet_inhesions[i].star_level;
                uint max_value = PetManager.GetInstance().MaxValue4Inhesion(id, star_level);
                if (value != max_value)
                {
                    bAllInhesionFull = true;
                }
            }
            if (!bAllInhesionFull)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("培养值已满");
                return;
            }


            // The local player is used only for the two bind-gold tiers.
            LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (type == PetFosterType.Nomarl)
            {
                // The normal tier compares silver with the price directly. On success the request
                // is sent and the window switches to the Ensure/Giveup state; otherwise message 1
                // is shown and the state stays.
                if (DBActor.LocalActorInfo.silver >= PetDef.foster_cost_value[(int)PetFosterType.Nomarl])
                {
                    PetManager.GetInstance().SendFosterPet((byte)type);
                    this.HideFosterControllers();
                }
                else
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(1u);
                }
            }
            else if (type == PetFosterType.High)
            {
                // The high and master tiers differ only in price: each asks the local player
                // whether bind gold covers it and shows message 34 when it does not.
                if (kLocalPlayer.IsBindGoldEnough(PetDef.foster_cost_value[(int)PetFosterType.High]))
                {
                    PetManager.GetInstance().SendFosterPet((byte)type);
                    this.HideFosterControllers();
                }
                else
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(34u);
                }
            }
            else if (type == PetFosterType.Master)
            {
                if (kLocalPlayer.IsBindGoldEnough(PetDef.foster_cost_value[(int)PetFosterType.Master]))
                {
                    PetManager.GetInstance().SendFosterPet((byte)type);
                    this.HideFosterControllers();
                }
                else
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(34u);
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnButtonClose()
        {
            // Hides the help panel first, so it is closed when the window is next shown, then
            // passes this window to the auto-align window's SwitchWindow.
            this.PanelHelp.gameObject.SetActive(false);
            UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(this);
        }

        /// <summary>
        /// The three tier buttons only forward their own tier to RequsterFosterInhesion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonNormal()
        {
            this.RequsterFosterInhesion(PetFosterType.Nomarl);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonBetter()
        {
            this.RequsterFosterInhesion(PetFosterType.High);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonBest()
        {
            this.RequsterFosterInhesion(PetFosterType.Master);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonEnsure()
        {
            // Without pending foster data the click does nothing, and no confirmation is sent.
            NotifyPetFosterInfo fosterinfo = PetManager.GetInstance().PetFosterInfo;
            if (fosterinfo == null)
            {
                return;
            }
            // Confirms the roll with argument 1, then writes each talent's rolled value into
            // PetInfo by mod_id, so ResetUI redraws the rows with the kept values and hides the
            // deltas.
            ShowFosterControllers();
            PetManager.GetInstance().SendFosterMakeSure(1);

            PetInfoForClient petinfo = PetManager.GetInstance().PetInfo;
            for (int i = 0; i < petinfo.bin_inhesions.pet_inhesions.Length; ++i)
            {
                byte id = petinfo.bin_inhesions.pet_inhesions[i].mod_id;
                int value = fosterinfo.ValueOf(id);
                petinfo.bin_inhesions.pet_inhesions[i].mod_value = value;
            }
            this.ResetUI();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonGiveup()
        {
            // Sends 0 to discard the roll; PetInfo is left unchanged, so ResetUI redraws the old
            // values and clears the deltas.
            this.ShowFosterControllers();
            PetManager.GetInstance().SendFosterMakeSure(0);
            this.ResetUI();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonHelp()
        {
            this.SwitchHelp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnsureAdvance(System.Object obj)
        {
            // Acts only for a button stored by OnButtonAdvance, and the stored button is cleared
            // at the end whatever the outcome, so a repeated confirm without a new click does
            // nothing.
            if (this.clickedAdvanceButton == null)
            {
                return;
            }
            PetInhesion inhesion = this.clickedAdvanceButton.Param as PetInhesion;
            if (inhesion != null)
            {
                PetManager kPetManager = PetManager.GetInstance();
                byte mod_id = inhesion.mod_id;
                byte star_level = inhesion.star_level;
                uint max_value = kPetManager.MaxValue4Inhesion(mod_id, star_level);
                // Repeats the cap check that decided the button's visibility; below the cap the
                // confirm sends nothing.
                if (inhesion.mod_value >= max_value)
                {
                    DBPetStarTemplate.PetStarInfo kStarInfo = PetManager.GetStarInfo(inhesion.star_level);
                    // Needs at least inhesion_item_count of the star level's item in the bag, and
                    // shows message 8 otherwise.
                    if (ItemManager.GetInstance().GetItemCount(kStarInfo.item_idx) >= kStarInfo.inhesion_item_count)
                    {
                        // The index sent is mod_id minus 4, so mod_id 6 sends 2. The button then
                        // stays hidden until SetInhesion runs again for the row.
                        byte idx = (byte)(inhesion.mod_id - 4);
                        PetManager.GetInstance().SendLevelupPetInhesion(idx);
                        this.clickedAdvanceButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(8u);
                    }
                }
            }
            this.clickedAdvanceButton = null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelAdvance(System.Object obj)
        {
            // Only closes the notice dialog; the argument is ignored.
            UIManager.GetInstance().HideNoticeDlg();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnButtonAdvance(UIButton button)
        {
            // The button is stored even when the star check below fails, and the next click
            // overwrites it.
            clickedAdvanceButton = button;
            PetInhesion inhesion = button.Param as PetInhesion;
            // A talent can advance only while its star level is below the pet's: a pet at star 3
            // allows a talent at 2 but not one at 3.
            if (inhesion.star_level >= PetManager.GetInstance().PetInfo.star_level)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("宠物星级不足，无法进行天赋进阶");
                return;
            }

            // The cost comes from the star table at the talent's current star level; the dialog
            // shows the count and item name, sends confirm to EnsureAdvance and sends cancel to
            // CancelAdvance.
            DBPetStarTemplate.PetStarInfo kStarInfo = PetManager.GetStarInfo(inhesion.star_level);
            ItemTypeInfo kItemInfo = ItemManager.GetInstance().GetItemInfoByID(kStarInfo.item_idx);
            UIManager.GetInstance().ShowNoticeDlg(
                    @"本次进阶需要消耗" + @"[c8c800]" + kStarInfo.inhesion_item_count + @"[-]" + kItemInfo.name,
                    EnsureAdvance,
                    CancelAdvance);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandlePetFosterDataChanged(CEventBaseArgs args)
        {
            // For each built row with a cached talent, shows the rolled value minus the current
            // one: cached 40 and rolled 47 show a green 7, and a rolled 38 shows a red -2. Nothing
            // changes without foster data.
            NotifyPetFosterInfo fosterinfo = PetManager.GetInstance().PetFosterInfo;
            if (fosterinfo != null)
            {
                for (int i = 0; i < this.mkAllInhesionItems.Length; ++i)
                {
                    PetInhesion inhesion = this.mkAllInhesionItems[i] == null ? null : this.mkAllInhesionItems[i]._inhesion;
                    if (inhesion == null)
                    {
                        continue;
                    }
                    int OldValue = inhesion.mod_value;
                    int NewValue = fosterinfo.ValueOf(inhesion.mod_id);
                    int fosterValue = NewValue - OldValue;
                    this.mkAllInhesionItems[i].SetFosterValue(fosterValue, true);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandlePetStarLevelChange(CEventBaseArgs args)
        {
            PetInfoForClient petinfo = PetManager.GetInstance().PetInfo;
            if (petinfo != null)
            {
                for (int i = 0; i < this.mkAllInhesionItems.Length; ++i)
                {
                    // This indexes the pet's talent array by the row count, which is 6, so it
                    // assumes the server always sends at least six talents. A row whose slot was
                    // not found in InitUI is null and skipped.
                    PetInhesion inhesion = petinfo.bin_inhesions.pet_inhesions[i];
                    if (inhesion == null || this.mkAllInhesionItems[i] == null)
                    {
                        continue;
                    }
                    // Redraws the row from PetInfo but leaves its delta label as it was.
                    this.mkAllInhesionItems[i].SetInhesion(inhesion);
                }
            }   
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandlePetBaseInfoChange(CEventBaseArgs args)
        {
            // Does the same redraw as HandlePetStarLevelChange, in response to base info changes.
            PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
            if (petInfo != null)
            {
                for (int i = 0; i < this.mkAllInhesionItems.Length; ++i)
                {
                    PetInhesion inhesion = petInfo.bin_inhesions.pet_inhesions[i];
                    if (inhesion == null || this.mkAllInhesionItems[i] == null)
                    {
                        continue;
                    }
                    this.mkAllInhesionItems[i].SetInhesion(inhesion);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitEvent()
        {
            // Each handler is added with Delegate.Combine. UnInitEvent removes the same pairs with
            // Delegate.Remove, which matches delegates by target and method, so new delegate
            // objects work there.
            if (null != ButtonClose)
            {
                UIButton kButton = ButtonClose;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonClose));
            }

            if (null != ButtonNormal)
            {
                UIButton kButton = ButtonNormal;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonNormal));
            }

            if (null != ButtonBetter)
            {
                UIButton kButton = ButtonBetter;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonBetter));
            }

            if (null != ButtonBest)
            {
                UIButton kButton = ButtonBest;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonBest));
            }

            if (null != ButtonEnsure)
            {
                UIButton kButton = ButtonEnsure;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonEnsure));
            }

            if (null != ButtonGiveup)
            {
                UIButton kButton = ButtonGiveup;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonGiveup));
            }

            if (null != ButtonHelp)
            {
                UIButton kButton = ButtonHelp;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonHelp));
                // The "Button" child of the help panel also toggles the panel, so help can be
                // closed from inside it.
                Transform kButtonHelp = this.PanelHelp.transform.FindChild("Button");
                if (null != kButtonHelp)
                {
                    UIButton kButtonHelpSub = kButtonHelp.GetComponent<UIButton>();
                    kButtonHelpSub.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Combine(kButtonHelpSub.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonHelp));
                }
            }

            // Advance buttons use the extended click delegate, which passes the button itself;
            // that is how OnButtonAdvance reads the talent from Param. Rows not built by InitUI
            // are skipped, so InitUI has to run first.
            foreach (InhesionItem item in mkAllInhesionItems)
            {
                if (item != null && item.ButtonAdvance != null)
                {
                    UIButton kButton = item.ButtonAdvance;
                    kButton.mOnClickBtnEx = (UIButton.OnClickBtnEx)System.Delegate.Combine(kButton.mOnClickBtnEx, new UIButton.OnClickBtnEx(this.OnButtonAdvance));
                }
            }
            
            // Registers the events that drive the foster deltas and the row redraws; each
            // registration has a matching UnregisterEvent in UnInitEvent.
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetInhensionFosterData, new EventCtrl.EventProcessFunc(this.HandlePetFosterDataChanged));
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, new EventCtrl.EventProcessFunc(this.HandlePetBaseInfoChange));
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetStarLevelChange, new EventCtrl.EventProcessFunc(this.HandlePetStarLevelChange));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitEvent()
        {

            // Mirrors InitEvent step by step, so a button or event added there needs its removal
            // added here too.
            if (null != ButtonClose)
            {
                UIButton kButton = ButtonClose;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonClose));
            }

            if (null != ButtonNormal)
            {
                UIButton kButton = ButtonNormal;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonNormal));
            }

            if (null != ButtonBetter)
            {
                UIButton kButton = ButtonBetter;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonBetter));
            }

            if (null != ButtonBest)
            {
                UIButton kButton = ButtonBest;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonBest));
            }

            if (null != ButtonEnsure)
            {
                UIButton kButton = ButtonEnsure;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonEnsure));
            }

            if (null != ButtonGiveup)
            {
                UIButton kButton = ButtonGiveup;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonGiveup));
            }

            if (null != ButtonHelp)
            {
                UIButton kButton = ButtonHelp;
                kButton.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButton.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonHelp));
                Transform kButtonHelp = this.PanelHelp.transform.FindChild("Button");
                if (null != kButtonHelp)
                {
                    UIButton kButtonHelpSub = kButtonHelp.GetComponent<UIButton>();
                    kButtonHelpSub.mOnClickBtn = (UIButton.OnClickBtn)System.Delegate.Remove(kButtonHelpSub.mOnClickBtn, new UIButton.OnClickBtn(this.OnButtonHelp));
                }
            }

            foreach (InhesionItem item in mkAllInhesionItems)
            {
                if (item != null && item.ButtonAdvance != null)
                {
                    UIButton kButton = item.ButtonAdvance;
                    kButton.mOnClickBtnEx = (UIButton.OnClickBtnEx)System.Delegate.Remove(kButton.mOnClickBtnEx, new UIButton.OnClickBtnEx(this.OnButtonAdvance));
                }
            }
            
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetInhensionFosterData, new EventCtrl.EventProcessFunc(this.HandlePetFosterDataChanged));
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, new EventCtrl.EventProcessFunc(this.HandlePetBaseInfoChange));
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetStarLevelChange, new EventCtrl.EventProcessFunc(this.HandlePetStarLevelChange));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetUI()
        {
            // Runs the base reset, then redraws each built row from PetInfo and hides its delta
            // label by passing 0 with displayed set to false.
            base.ResetUI();

            PetManager pet_manager = PetManager.GetInstance();


            for (int i = 0; i < SInhesionMax; ++i)
            {
                InhesionItem item = this.mkAllInhesionItems[i];
                if (item == null)
                {
                    continue;
                }

                PetInhesion inhesion = pet_manager.PetInfo.bin_inhesions.pet_inhesions[i];
                this.mkAllInhesionItems[i].SetInhesion(inhesion);
                this.mkAllInhesionItems[i].SetFosterValue(0, false);
            }
        }
    }
}
