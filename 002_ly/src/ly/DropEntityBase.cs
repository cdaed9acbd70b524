/*
 * Base for dropped items. Init creates an empty root GameObject at the drop position and parents
 * the optional display object under it. Subclasses report a pickup through CallPicked, which
 * invokes the single callback set by SetPickedCB. Destroy unregisters the entity from
 * DropEntityManager and then destroys the root object.
 */
using UnityEngine;

namespace ly
{
    public class DropEntityBase
    {
        public delegate void delPicked(DropEntityBase kEntity);

        public object mkData = null;
        protected GameObject mkTargetObject = null;
        protected delPicked mkOnPicked = null;

        public DropEntityBase(object kData)
        {
            mkData = kData;
        }

        public virtual bool Init(GameObject kDisplay, Vector3 kPos, Vector3 kTargetOffset)
        {
            mkTargetObject = new GameObject();
            mkTargetObject.transform.position = kPos;

            if (kDisplay != null)
            {
                // The local transform is reset after parenting so the display sits exactly at the
                // root's origin, with unit scale and no rotation.
                kDisplay.transform.parent = mkTargetObject.transform;
                kDisplay.transform.localPosition = Vector3.zero;
                kDisplay.transform.localScale = Vector3.one;
                kDisplay.transform.localRotation = Quaternion.identity;
            }

            return true;
        }

        public virtual void Update()
        {
        }

        public void Destroy()
        {
            DropEntityManager.GetInstance().RemoveDropEntity(this);

            DoDestroy();
        }

        public virtual void DoDestroy()
        {
            // If Init was never called, there is no root object and nothing is destroyed.
            if (mkTargetObject != null)
                Object.Destroy(mkTargetObject);
        }

        protected void CallPicked()
        {
            if (mkOnPicked != null)
                mkOnPicked(this);
        }

        public void SetPickedCB(delPicked kOnPicked)
        {
            mkOnPicked = kOnPicked;
        }
    }
}
