/*
 * Drags a UI item. A press fades it to 0.3 alpha and disables its collider. The first drag event
 * only zeroes its local z, and later drag events add the delta to its local position. Release
 * re-enables the collider and fades it back to full alpha.
 */
using UnityEngine;

public class DragableItem : MonoBehaviour
{
    private Transform mTrans;
    private bool mIsDragging = false;

    void Drop()
    {
        TweenAlpha.Begin(gameObject, 0.5F, 1.0F);
    }

    void Awake()
    {
        mTrans = transform;
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && UICamera.currentTouchID > -2)
        {
            if (!mIsDragging)
			{
				mIsDragging = true;

				Vector3 p = mTrans.localPosition;
				p.z = 0.0f;
				mTrans.localPosition = p;
            }
            else
                mTrans.localPosition += (Vector3)delta;
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            mIsDragging = false;
            Collider col = collider;
            if (col != null) col.enabled = !isPressed;
            if (!isPressed)
            {
                Drop();
            }
            else
            {

                TweenAlpha.Begin(gameObject, 0.5F, 0.3f);
            }
        }
    }
}
