/*
 * Runs the pet star-advancement window. It shows the pet's growth value against the cap for its
 * current star level, lights one star icon per level, shows how many of the required item the
 * player holds against the amount needed, and displays a turned copy of the player's main pet in a
 * preview texture. InitUI fills the public fields from children named after them, then calls
 * UpdatePetInfo before UpdateComsumeItem, because the item step reads the star template that the
 * pet step loads. The confirm button checks the two "enough" flags and then sends the star-up
 * request. Item and pet-info events refresh their own parts of the window, and UnInitEvent removes
 * the handlers that InitEvent added.
 */
using System.Collections;
using System.Collections.Generic;
using zenvodor.app.item;
using UnityEngine;

namespace ly.ui
{
    public class UIPetAdvanceWindow : UIBaseWindow
    {
        public UIPreviewTexture CameraPreview;
        public UIButton ButtonClose;
        public UIButton ButtonEnsure;
        public UILabel LabelComsumeVal;
        public UILabel LabelIncrement;
        public UISlider SliderIncrement;
        public UIGrid StarRoot;
        public UITexture TextureComsumeItem;
        public Transform SpriteEffect;

        /// <summary>
        /// These flags are set by UpdatePetInfo and UpdateComsumeItem and read by OnButtonEnsure to
        /// decide whether the request is sent.
        /// </summary>
        private bool isComsumeItemEnough;
        private bool isIncementEnough;
        private bool isMaxPetStarLevel;
        /// <summary>
        /// This is a snapshot of the item id and count, so OnPropChange can tell whether the count
        /// really changed.
        /// </summary>
        private int itemCountBeforeAdvance;
        private uint itemIdBeforeAdvance;
        private DBPetStarTemplate.PetStarInfo petStarInfo;

        public UIPetAdvanceWindow()
        {
            mPrefabName = "UIPetAdvanceWindow";
        }

        /// <summary>
        /// The coroutine runs on ButtonEnsure's MonoBehaviour and shows the effect for the given
        /// number of seconds.
        /// </summary>
        public void StartPlayEffect(float duration)
        {
            ButtonEnsure.StartCoroutine(PlayEffect(duration));
        }

        public void StopPlayEffect()
        {
            // This runs PlayEffect with a zero duration, so the effect is switched on and then off
            // once the zero-second wait completes.
            ButtonEnsure.StartCoroutine(PlayEffect(0));
        }

        private IEnumerator PlayEffect(float duration)
        {
            SpriteEffect.gameObject.SetActive(true);
            yield return new WaitForSeconds(duration);
            SpriteEffect.gameObject.SetActive(false);
        }

        private void UpdatePetInfo()
        {
            var petManager = PetManager.GetInstance();
            var petStarDB = DBManager.GetInstance().GetDB<DBPetStarTemplate>();
            // The template is keyed by the current star level and gives the item id and count that
            // UpdateComsumeItem uses.
            petStarInfo = petStarDB.GetInfo(petManager.PetInfo.star_level);
            var petIncrementVal = petManager.PetInfo.increment_value;
            var petIncrementMax = petManager.PetMaxIncrement(petManager.PetInfo.star_level);
            // Clamping keeps the slider at or below 1. For example, a value of 150 with a cap of
            // 100 shows "100/100", sets the slider to 1.0 and sets isIncementEnough to true.
            if (petIncrementVal > petIncrementMax)
            {
                petIncrementVal = petIncrementMax;
            }
            SliderIncrement.sliderValue = (float)petIncrementVal/petIncrementMax;
            LabelIncrement.text = "成长值：" + petIncrementVal + "/" + petIncrementMax;
            isIncementEnough = petIncrementVal >= petIncrementMax;

            // Without a star grid the method returns here, so isMaxPetStarLevel and the confirm
            // button's visibility are not updated.
            if (StarRoot == null)
            {
                return;
            }
            byte starLevel = (byte)petManager.PetInfo.star_level;
            // Level 6 or higher counts as the maximum and hides the confirm button.
            isMaxPetStarLevel = starLevel >= 6;
            // Children are looked up as "Star0", "Star1" and so on, and star i is shown when i is
            // less than the level. At level 3, Star0 to Star2 are visible.
            for (int i = 0; i < StarRoot.transform.childCount; i++)
            {
                var star = StarRoot.transform.FindChild("Star" + i);
                if (star != null)
                {
                    star.gameObject.SetActive(i < starLevel);
                }
            }
            StarRoot.Reposition();
            ButtonEnsure.gameObject.SetActive(!isMaxPetStarLevel);
        }

        private void UpdateComsumeItem()
        {
            // The id and count are stored before any advancement so that later item-change events
            // can be compared against them.
            itemIdBeforeAdvance = petStarInfo.item_idx;
            var itemManager = ItemManager.GetInstance();
            var itemInfo = itemManager.GetItemInfoByID(petStarInfo.item_idx);
            itemCountBeforeAdvance = itemManager.GetItemCount(petStarInfo.item_idx);
            int comsumeCount = petStarInfo.item_count;
            isComsumeItemEnough = itemCountBeforeAdvance >= comsumeCount;
            // These are NGUI colour tags, and "[-]" ends the colour. Holding 2 of a required 5
            // shows the 2 in red, then "/5".
            string color = isComsumeItemEnough ? "[00ff00]" : "[ff0000]";
            LabelComsumeVal.text = itemInfo.name + ":" + color + itemCountBeforeAdvance + "[-]/" + comsumeCount;
            itemManager.GetItemIcon(TextureComsumeItem, itemInfo.icon);
        }

        public void OnButtonClose()
        {
            StopPlayEffect();
            Hide();            
        }

        public void OnButtonEnsure()
        {
            // The item check runs first. If it fails, notification id 8 is shown and the growth
            // check is skipped.
            if (!isComsumeItemEnough)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(8u); 
                return;
            }
            if (!isIncementEnough)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("成长值不足！");
            }
            else
            {
                // The effect starts as soon as the request is sent, without waiting for any reply.
                PetManager.GetInstance().SendStarUpPet();
                StartPlayEffect(0.3f);
            }
        }

        private void ChangePreview()
        {
            if (null != CameraPreview)
            {
                Pet playerPet = (ly.Game.GetInstance().GetLocalPlayer() as Player).MainPet;
                if (playerPet != null)
                {
                    // A copy of the pet's object is placed in the preview. Its Pet component is
                    // then destroyed, leaving the copied model in the preview.
                    GameObject CopyPet = Object.Instantiate(playerPet.gameObject) as GameObject;
                    CameraPreview.SetGameObject(CopyPet);
                    Pet p = CameraPreview.mGameObject.GetComponent<Pet>();
                    float dir = 1;
                    // An x position of exactly 100 turns the copy to -90 degrees about Y. Every
                    // other position gives +90 degrees.
                    if (p.transform.position.x == 100)
                    {
                        dir = -1;
                    }
                    else if (p.transform.position.x == 400)
                    {
                        dir = 1;
                    }
                    p.transform.rotation = Quaternion.AngleAxis(dir * 90, Vector3.up);

                    Object.Destroy(p);
                }
            }
        }

        public void OnPropChange()
        {
            var itemManager = ItemManager.GetInstance();
            // The item display is rebuilt only when the item manager reports a change and the
            // count of the tracked item differs from the snapshot.
            if (itemManager.IsPlayerItemChange
                && itemCountBeforeAdvance != itemManager.GetItemCount(itemIdBeforeAdvance))
            {
                UpdateComsumeItem();
            }
        }

        public void HandlePetBaseInfoChange(CEventBaseArgs args)
        {
            UpdatePetInfo();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn += OnButtonClose;
            }
            if (null != ButtonEnsure)
            {
                ButtonEnsure.mOnClickBtn += OnButtonEnsure;
            }
            ItemManager.GetInstance().OnPropChange += OnPropChange;
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, HandlePetBaseInfoChange);
        }

        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_Alpha;
            mFadeOutFlag = EFade.F_Alpha;
            if (null == mUIObject)
            {
                return;
            }
            Transform t = mUIObject.transform.FindChild("Panel");
            if (t == null)
            {
                return;
            }
            // Reflection visits the public fields and assigns to each one the component of that
            // field's type found on a child of "Panel" with the same name. Fields with no matching
            // child keep their current value.
            foreach (System.Reflection.FieldInfo item in GetType().GetFields())
            {
                Transform f = t.FindChild(item.Name);
                if (f != null)
                {
                    item.SetValue(this, f.GetComponent(item.FieldType));
                }
            }
            // Pet info must come first because UpdateComsumeItem reads petStarInfo.
            UpdatePetInfo();
            UpdateComsumeItem();
            // A "CameraPreview" child directly under the root replaces any value the Panel lookup
            // assigned.
            t = mUIObject.transform.FindChild("CameraPreview");
            if (t != null)
            {
                CameraPreview = t.GetComponent<UIPreviewTexture>();
            }
            ChangePreview();
        }

        protected override void ResetUI()
        {
            base.ResetUI();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= OnButtonClose;
            }
            if (null != ButtonEnsure)
            {
                ButtonEnsure.mOnClickBtn -= OnButtonEnsure;
            }
            ItemManager.GetInstance().OnPropChange -= OnPropChange;
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, HandlePetBaseInfoChange);
        }

        protected override void UnInitUI()
        {
            // The copied preview pet is destroyed before the base class tears down the UI.
            OnDestroy();
            base.UnInitUI();
        }

        void OnDestroy()
        {
            if (null != CameraPreview)
            {
                Object.Destroy(CameraPreview.mGameObject);
            }
        }
    }
}
