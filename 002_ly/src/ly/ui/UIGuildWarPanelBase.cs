/*
 * Base for the two guild-war sub-panels the window clones from templates: it holds the panel's
 * root transform, its type and a domain ID, and finds the title sprite under the root. The window
 * calls Init, then InitEvent, then Reset with each server reply, and finally Destroy, which
 * unhooks events before destroying the root.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIGuildWarPanelBase
    {
        public enum PanelType
        {
            PT_BidupWnd,
            PT_InvasionWnd,

            /// <summary>
            /// Count sentinel, not a panel: the window rejects types at or above it, and the values
            /// 0 and 1 double as template indexes.
            /// </summary>
            PT_Max,
        }

        protected PanelType mePanelType;

        protected Transform mkRootTrans;

        protected UISprite mkTitle;
        protected uint muiDomainID;

        #region Access

        public PanelType ThisPanelType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.mePanelType;
            }
        }

        public uint DomainID
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.muiDomainID;
            }
        }

        public Transform RootTrans 
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.mkRootTrans;
            }
        }

        #endregion

        #region Interface

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Init(Transform kTrans, PanelType eType)
        {
            // Root and type are stored before the null check, so a null transform still gives a
            // typed panel, but with no title sprite, and Destroy then skips the GameObject.
            this.mkRootTrans = kTrans;
            this.mePanelType = eType;
            if (null == kTrans)
            {
                return;
            }
            // Needs a child at TitleRoot/DomainName with a UISprite; SetTitle relies on it.
            this.mkTitle = kTrans.Find("TitleRoot/DomainName").GetComponent<UISprite>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void InitEvent() { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void UninitEvent() { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Reset(object kArgs) { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Destroy()
        {
            // UninitEvent runs while the widgets it unhooks still exist, before the root is
            // destroyed.
            this.UninitEvent();
            if (null != this.mkRootTrans)
            {
                GameObject.Destroy(this.mkRootTrans.gameObject);
            }
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void SetTitle(string strTitle) 
        {
            this.mkTitle.spriteName = strTitle;
            Vector3 kScale = this.mkTitle.transform.localScale;
            Rect kSprRect = this.mkTitle.atlas.GetSprite(strTitle).outer;
            // Scale is half the sprite's outer rect, floored: a 101×40 sprite gives 50×20, and z
            // keeps its current value.
            kScale.x = Mathf.Floor(kSprRect.width * 0.5f);
            kScale.y = Mathf.Floor(kSprRect.height * 0.5f);
            this.mkTitle.transform.localScale = kScale;
        }

    }
}
