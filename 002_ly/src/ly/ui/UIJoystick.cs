/*
 * Turns touches on the left half of the screen into a joystick direction. Update looks for the
 * finger that owns the joystick, or lets a finger that is not touching UI claim it, and moves the
 * thumb to it with SetThumToPos, which clamps it to mfRadius. position reports the thumb's local
 * offset scaled by the inverse half size of the background, so a thumb at the background's edge
 * reads as 1 on that axis. Lifting the finger, cancelling the touch, moving the finger past
 * mid-screen or having no touches at all resets the thumb and releases the finger.
 */
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// Joystick for mobile.
    /// </summary>
    public class UIJoystick : MonoBehaviour
    {
        public Camera mUICamera;

        public UITexture mBackground;

        public UITexture mThumb;

        public float mTouchFingerAlhpa = 1f;

        public float mTouchAlhpa = 0.7f;

        /// <summary>
        /// Largest distance in local units that the thumb may move from the centre; Start squares
        /// it into mfRadiusSqr.
        /// </summary>
        public float mfRadius = 214f;

        private Vector3 mPosition = Vector3.zero;

        private Vector2 mThumbSize = Vector2.zero;

        private Vector2 mBackgroundSize = Vector2.zero;

        /// <summary>
        /// For example, a background 428 units wide gives 2/428 here, so a thumb at x = 214 makes
        /// position.x equal to 1.
        /// </summary>
        private Vector2 mBackgroundHalfSizeInv = Vector2.zero;

        private Rect mBackgroundRect = Rect.MinMaxRect(0f, 0f, 0f, 0f);

        /// <summary>
        /// Default is 214 × 214 = 45796; Start recomputes it from mfRadius so that an edited radius
        /// takes effect.
        /// </summary>
        private float mfRadiusSqr = 45796f;

        /// <summary>
        /// -1 means no finger owns the joystick.
        /// </summary>
        private int mLastFingerId = -1;

        public Vector2 position
        {
            get
            {
                return mPosition;
            }
        }

        private ThumberGuide mkThumberGuide;
        
        void Start()
        {
            if (mThumb == null)
            {
                Transform trans = transform.FindChild("ThumRoot/Thumb");
                if (trans != null)
                {
                    mThumb = trans.gameObject.GetComponent<UITexture>();
                }
            }
            if (mThumb == null)
            {
                Debug.LogError("Joystick error, no thumb.");
                return;
            }
            // Thumb and background sizes are read from localScale.
            mThumbSize = new Vector2(mThumb.transform.localScale.x, mThumb.transform.localScale.y);
            if (mBackground == null)
            {
                Transform trans = transform.FindChild("Background");
                if (trans != null)
                {
                    mBackground = trans.gameObject.GetComponent<UITexture>();
                }
            }
            if (mBackground == null)
            {
                Debug.LogError("Joystick error, no backgrund.");
            }
            mBackgroundSize = new Vector2(mBackground.transform.localScale.x, mBackground.transform.localScale.y);
            mBackgroundRect = Rect.MinMaxRect(-mBackgroundSize.x * 0.5f + mThumbSize.x * 0.5f,
                                     -mBackgroundSize.y * 0.5f + mThumbSize.y * 0.5f,
                                     mBackgroundSize.x * 0.5f - mThumbSize.x * 0.5f, 
                                    mBackgroundSize.y * 0.5f - mThumbSize.y * 0.5f);
            mBackgroundHalfSizeInv = new Vector2(2.0f / mBackgroundSize.x, 2.0f / mBackgroundSize.y);
            mfRadiusSqr = mfRadius * mfRadius;

            mkThumberGuide = GetComponent<ThumberGuide>();
        }


        /// <summary>
        /// Reset joystick.
        /// </summary>
        public void ResetJoystick()
        {
            // The thumb returns to the centre at z -1, turns to its idle alpha and drops its
            // finger.
            mPosition = Vector3.zero;
            mThumb.transform.localPosition = new Vector3(0f, 0f, -1f);
            mThumb.alpha = mTouchAlhpa;
            mLastFingerId = -1;
        }


        /// <summary>
        /// Determines whether touch.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance finger is down; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFingerDown()
        {
            return mLastFingerId != -1;
        }
        
        /// <summary>
        /// Sets the position of thumb.
        /// </summary>
        /// <param name='kScreenPos' >
        /// K screen position.
        /// </param>
        public void SetThumToPos(Vector2 kScreenPos)
        {
            // The touch is turned into a world point on the UI camera's near plane and then into
            // this object's local space.
            Vector3 kWorldPos = mUICamera.ScreenToWorldPoint(new Vector3(kScreenPos.x, kScreenPos.y, mUICamera.nearClipPlane));

            //直接改为Thumb位置，使用mfRadius控制范围
            Vector3 vLocalPos = this.transform.InverseTransformPoint(kWorldPos);
            Vector3 vPos = vLocalPos;
            float dis = vPos.x * vPos.x + vPos.y * vPos.y;
            // Example: local (300, 400) gives 250000, which is more than 45796, so the point
            // becomes direction (0.6, 0.8) × 214 = (128.4, 171.2). z is zeroed first so the
            // direction lies in the joystick's plane.
            if (dis > mfRadiusSqr)
            {
                vPos.z = 0f;
                Vector3 vDir = vPos.normalized;
                vPos = vDir * mfRadius;
            }
            // The same z of -1 that ResetJoystick uses.
            vPos.z = -1f;
            mThumb.transform.localPosition = vPos;
        }
        
        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {
            // Until the UI camera is found, the frame skips all touch handling and does not update
            // position.
            if (mUICamera == null)
            {
                if (UIManager.GetInstance().UIMain != null)
                {
                    mUICamera = UIManager.GetInstance().UIMain.MainCam;
                }
                return;
            }
            Vector3 boradPos = Vector3.zero;
            Vector3 insideEdgePos = Vector3.zero;
            Vector2 screenPos = Vector3.zero;
            int touchCount = Input.touchCount;
            if (touchCount == 0)
            {
                ResetJoystick();
            }
            else
            {
                for (int i = 0; i < touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    screenPos.x = touch.position.x;
                    screenPos.y = touch.position.y;
                    // Only an unowned joystick or the finger that already owns it may claim it
                    // here.
                    if (mLastFingerId == -1 || mLastFingerId == touch.fingerId)
                    {
                        //如果此手指没有按UI则获取Joykstick的权限
                        if (!UICamera.HasTouchUILayer())
                        {
                            mLastFingerId = touch.fingerId;
                        }
                    }
                    
                    if (mLastFingerId == touch.fingerId)
                    {
                        //barrier for multi-touch
                        if (screenPos.x > Screen.width * 0.5f)
                        {
                            ResetJoystick();
                        }
                        else
                        {
                            SetThumToPos(screenPos);
                            mThumb.alpha = mTouchFingerAlhpa;
                            
                            //stop guiding					
                            if (mkThumberGuide != null && mkThumberGuide.IsPlaying)
                            {
                                mkThumberGuide.StopGuide();
                            }
                        }

                        // A finger that ends or is cancelled releases the joystick in the same
                        // frame as its last move.
                        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        {
                            ResetJoystick();
                        }
                        // Only the owning finger is processed; later touches are ignored this
                        // frame.
                        break;
                    }                   
                }
            }
            // position is recomputed every frame from the thumb's local position, so it is zero
            // after any reset.
            mPosition.x = mThumb.transform.localPosition.x * mBackgroundHalfSizeInv.x;
            mPosition.y = mThumb.transform.localPosition.y * mBackgroundHalfSizeInv.y;
        }
    }
}
