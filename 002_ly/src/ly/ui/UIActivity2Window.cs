/*
 * Window that lists the activity messages held by Activity2Manager as clickable items and shows
 * the image and action button of the selected message. InitUI binds the public fields to child
 * objects by name and lays out one item per message. InitEvent tags each item with its child
 * index. A click stores that index and calls ResetUI, which starts a coroutine that downloads the
 * message's image. When the image arrives, the action button gets the message's text and event
 * string, and OnButtonEvent parses that string when the button is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ly.ui
{
    public class UIActivity2Window : UIBaseWindow
    {
        public Transform Activity;
        public Transform Items;

        public UIImageButton ButtonClose;
        public UIImageButton ButtonEvent;

        public UITexture TextureContent;
        public UILabel LabelButtonEvent;
        public UILabel LabelLoading;

        /// <summary>
        /// Index into Activity2Manager.Instance.Activitys2Show; it starts at the first message.
        /// </summary>
        private int selectedItem = 0;
        /// <summary>
        /// Kept so the previous download can be destroyed when a new image replaces it.
        /// </summary>
        private Texture2D loadedTexture;

        public UIActivity2Window()
        {
            this.mPrefabName = "UIActivity2Window";
        }

        public void OnButtonClose()
        {
            Hide();
        }

        public void OnButtonEvent()
        {
            // The event string has the form key|value. link with a URL after the bar opens that
            // URL, charge opens a UIPayWindow as a child window, and close hides this window.
            string parmams = ButtonEvent.Param as string;
            string[] pair = parmams.Split('|');
            if (pair.Length > 0)
            {
                string eventKey = pair[0];

                switch (eventKey)
                {
                    case "link":
                        if (pair.Length > 1)
                        {
                            Application.OpenURL(pair[1]);
                        }
                        break;
                    case "charge":
                        var wnd = UIManager.GetInstance().CreateWindow<UIPayWindow>();
                        AddChildWindow(wnd);
                        wnd.Show();
                        break;
                    case "close":
                        OnButtonClose();
                        break;
                }
            }

            // Runs after every key, including unrecognised ones, so pressing the action button
            // always hides this window.
            OnButtonClose();
        }

        public void OnItemClicked(UIImageButton btn)
        {
            selectedItem = (int)btn.Param;
            ResetUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            ButtonClose.mOnClickBtn += OnButtonClose;
            ButtonEvent.mOnClickBtn += OnButtonEvent;

            for (int i=0, count=Items.childCount; i<count; i++)
            {
                Transform item = Items.GetChild(i);
                if (item != null)
                {
                    UIImageButton button = item.GetComponent<UIImageButton>();
                    if (button != null)
                    {
                        // Param holds the child index. InitUI appends cloned items after the
                        // existing ones, so child i shows message i; OnItemClicked casts Param
                        // back to int.
                        button.Param = i;
                        button.mOnClickBtnEx = OnItemClicked;
                    }
                }
            }
        }

        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            // 查找所有ui
            FieldInfo[] fields = GetType().GetFields();
            // Reflection over the public fields: each field whose name matches a child of the
            // window root gets that child's component of the field's type. Fields with no matching
            // child keep their value.
            foreach (FieldInfo field in fields)
            {
                Transform tran = mUIObject.transform.Find(field.Name);
                if (null == tran)
                {
                    continue;
                }

                field.SetValue(this, tran.GetComponent(field.FieldType));
            }

            // These three sit deeper in the hierarchy, so they are looked up explicitly under
            // Activity and ButtonEvent.
            TextureContent = Activity.Find("TextureContent").GetComponent<UITexture>();
            LabelLoading = Activity.Find("LabelLoading").GetComponent<UILabel>();
            LabelButtonEvent = ButtonEvent.transform.FindChild("Label").GetComponent<UILabel>();

            // The action button stays hidden until an image has loaded.
            ButtonEvent.gameObject.SetActive(false);
            LabelLoading.gameObject.SetActive(true);
            
            // 生成items
            if (null != Items)
            {
                int i = 0;
                for (; i < ly.Activity2Manager.Instance.Activitys2Show.Count; ++i)
                {
                    // Existing children are reused first. When there are more messages than
                    // children, child 0 is cloned and appended: 5 messages and 2 children give 3
                    // clones, while 3 messages and 5 children leave children 3 and 4 to be hidden
                    // by the next loop.
                    Transform it3m = i < Items.childCount ? Items.GetChild(i) : null;
                    if (null == it3m)
                    {
                        GameObject obj = UnityEngine.Object.Instantiate(Items.GetChild(0).gameObject) as GameObject;
                        it3m = obj.transform;
                        it3m.parent = Items;
                    }

                    it3m.name = string.Format("Item {0:D}",i);
                    it3m.gameObject.SetActive(true);

                    // 更新文本
                    var activity = ly.Activity2Manager.Instance.Activitys2Show[i];
                    it3m.GetComponentInChildren<UILabel>().text = activity.caption;
                }

                // i continues from the message count, so only the leftover children are hidden.
                for (; i < Items.childCount; ++i)
                {
                    Items.GetChild(i).gameObject.SetActive(false);
                }

                // reposition
                Items.GetComponent<UIGrid>().Reposition();

            }

        }

        IEnumerator LoadActivityTexture()
        {
            // An out-of-range index, including any index when the list is empty, loads nothing.
            if(selectedItem >= 0 && selectedItem < ly.Activity2Manager.Instance.Activitys2Show.Count)
            {
                var msg = ly.Activity2Manager.Instance.Activitys2Show[selectedItem];

                WWW www = new WWW(msg.image_path);
                yield return www;

                // On failure the loading label shows the error text and the action button is
                // hidden.
                if (null != www.error)
                {
                    ButtonEvent.gameObject.SetActive(false);
                    LabelLoading.text = www.error;
                    Debug.LogError("LoadActivityTexture: " + www.error);
                }
                else
                {
                    LabelLoading.gameObject.SetActive(false);
                    Texture2D tex = www.texture;
                    // The previous texture is destroyed before it is replaced, so the window holds
                    // only one downloaded texture at a time.
                    if (null != loadedTexture)
                    {
                        UnityEngine.Object.Destroy(loadedTexture);
                    }
                    loadedTexture = tex;
                    TextureContent.mainTexture = tex;

                    // Scales the texture widget to the image's pixel size: a 512x256 image gives a
                    // localScale of x 512 and y 256, and z is kept.
                    Vector3 scale = TextureContent.transform.localScale;
                    scale.x = tex.width;
                    scale.y = tex.height;
                    TextureContent.transform.localScale = scale;

                    ButtonEvent.gameObject.SetActive(true);
                    LabelButtonEvent.text = msg.button_text;
                    ButtonEvent.Param = msg.button_event;
                }
            }
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            if (!this.IsShow)
                return;

            // The coroutine runs on the AssetManager instance, not on this window, and it is
            // skipped while the window is hidden.
            AssetManager.GetInstance().StartCoroutine(LoadActivityTexture());
        }

        protected override void UnInitEvent()
        {
            ButtonClose.mOnClickBtn -= OnButtonClose;
            ButtonEvent.mOnClickBtn -= OnButtonEvent;

            for (int i = 0, count = Items.childCount; i < count; i++)
            {
                Transform item = Items.GetChild(i);
                if (item != null)
                {
                    UIImageButton button = item.GetComponent<UIImageButton>();
                    if (button != null)
                    {
                        button.mOnClickBtn = null;
                    }
                }
            }

            base.UnInitEvent();
        }
    }
}
