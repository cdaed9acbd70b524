/*
 * Wraps one mail entry shown in the UI. Create instantiates a prefab under a parent and binds its
 * subject label, body label and receive button, after which the Subject and body properties read
 * and write those labels directly. Before Create, or when a label is not found, the getters return
 * an empty string and the setters do nothing. Clicking the receive button asks MailManager to take
 * the item of the stored MailID.
 */
using UnityEngine;
using System;



namespace ly.ui
{
    public class UIMailItem
    {
        private ulong mMailID;					// 服务器dec INT64
        private UILabel mLabelSubject = null;
        private UILabel mlabelBody = null;
        private GameObject mUIObject;
        
        public string Subject
        {
            get
            {
                if (mLabelSubject != null)
                {
                    return mLabelSubject.text;
                }
                return "";
            }
            set
            {
                if (mLabelSubject != null)
                {
                    mLabelSubject.text = value;
                }
            }
        }
        
        public string body
        {
            get
            {
                if (mlabelBody != null)
                {
                    return mlabelBody.text;
                }
                return "";
            }
            set
            {
                if (mlabelBody != null)
                {
                    mlabelBody.text = value;
                }
            }
        }

        public ulong MailID
        {
            get
            {
                return mMailID;
            }

            set
            {
                mMailID = value;
            }
        }

        public UIMailItem()
        {
        }

        public void Create(UnityEngine.Object prefab, Transform parent)
        {
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
            go.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
            mUIObject = go;
            // Label_Subject is searched through the whole hierarchy, while Label_Body and Btn_Recv
            // are looked up only among direct children, so moving those two deeper in the prefab
            // leaves them unbound.
            Transform child = UIManager.FindChildInHierarchy(go.transform, "Label_Subject");
            if (child != null)
            {
                mLabelSubject = child.GetComponent<UILabel>();
            }
            child = go.transform.FindChild("Label_Body");
            if (child != null)
            {
                mlabelBody = child.GetComponent<UILabel>();
            }
            child = go.transform.FindChild("Btn_Recv");
            if (child != null)
            {
                UIButton btn = child.GetComponent<UIButton>();
                // OnClickRecvItem reads mMailID when clicked, so a MailID set after Create is
                // still the one sent.
                btn.mOnClickBtn += OnClickRecvItem;
            }
        }

        public GameObject GameObject
        {
            get { return mUIObject; }
        }

        void OnClickRecvItem()
        {
            MailManager.GetInstance().ReqTakeItem(mMailID);
        }
    }
}
