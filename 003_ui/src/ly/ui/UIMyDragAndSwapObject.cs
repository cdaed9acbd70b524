/*
 * Lets an item either drag itself or pass the drag on to its original target, depending on how
 * long it was held before the first drag compared with time. Pos is the item's home slot, taken
 * from its local position in Awake. An OnDrop between two such items swaps their parents and home
 * slots, and SpringPosition animates both into place. A release after a drag without a drop
 * springs the item back to Pos.
 */
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// 可拖拽交换物件
    /// </summary>
    public class UIMyDragAndSwapObject : UIDragObject
    {
        public float time = 0.3f;
        public Vector3 Pos = Vector3.zero;

        protected void OnDrag(Vector2 delta)
        {
            Debug.LogError("OnDrag");
            
            // Dragging stops the hold timer, so mPressTime keeps the time from press to first
            // drag.
            mbPressed = false;

            mbDraged = true;
            if (mPressTime >= time)
            {
                target = transform;
                Debug.LogError("Drag MySelf");
            }
            else
            {
                target = mTarget;
            }

            base.OnDrag(delta);
        }

        protected void OnClick()
        {
            Debug.LogError("OnClick");
        }

        protected void OnDrop(GameObject obj)
        {
            var other = obj.GetComponent<UIMyDragAndSwapObject>();
            if (null == other) { Debug.LogError(string.Format("OnDrop Error [{0}] need Component UIMyDragObject", obj.name)); return; }

            var sp = obj.GetComponent<SpringPosition>();
            if (null == sp)
            {
                sp = obj.AddComponent<SpringPosition>();
            }

            // Marks the drop so that this object's release does not spring it back to its old
            // slot.
            mbDroped = true;

            var preParent = transform.parent;

            // The local position is read before reparenting, because assigning transform.parent
            // keeps the world position and so changes localPosition.
            var preLocal = transform.localPosition;

            transform.parent = obj.transform.parent;            
            mSp.target = other.Pos;
            mSp.enabled = true;
            Pos = other.Pos;

            obj.transform.parent = preParent;
            sp.target = preLocal;
            sp.enabled = true;
            other.Pos = preLocal;

            Debug.LogError("OnDrop");
        }

        private float mPressTime;
        private bool mbPressed;
        private bool mbDraged;
        private bool mbDroped;

        public void Awake()
        {
            mTarget = target;
            mPreParent = transform.parent;
            Pos = transform.localPosition;

            mSp = gameObject.GetComponent<SpringPosition>();
            if (null == mSp)
            {
                mSp = gameObject.AddComponent<SpringPosition>();
            }

            mSp.enabled = false;

            mBc = gameObject.GetComponent<BoxCollider>();
            if (null == mBc)
            {
                mBc = gameObject.AddComponent<BoxCollider>();
            }
        }

        public void Start()
        {
        }

        public void OnPress(bool press)
        {
            mPressTime = 0f;
            mbPressed = press;
            // While pressed, the collider is off, so pointer hits pass to whatever lies beneath
            // this object.
            if (press)
            {
                mBc.enabled = false;                
            }
            else
            {
                // Only a drag that ended without a drop springs back to Pos; both flags then reset
                // for the next gesture.
                if (mbDraged && !mbDroped)
                {                    
                    mSp.target = Pos;
                    mSp.enabled = true;
                }
                mBc.enabled = true;
            }
            mbDraged = false;
            mbDroped = false;

            Debug.LogError("OnPress:" + press);
        }

        public void Update()
        {
            if (mbPressed)
            {
                mPressTime += Time.deltaTime;
            }
        }

        private Transform mTarget;
        private Transform mPreParent;

        private SpringPosition mSp;

        private BoxCollider    mBc;
    }
}
