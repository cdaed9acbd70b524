/*
 * A Unity camera controller with two modes: free mode moves the camera from keyboard axes, the
 * scroll wheel or an on-screen joystick, and game mode follows a target transform along x while
 * easing z and field of view toward values derived from the zoom level. Setting Target snaps the
 * camera onto the target and resets zoom. The Zoom setter computes the far plane, a target field
 * of view and a maximum z, which LateUpdate approaches frame by frame. Start must run first, since
 * Target and Zoom use the transform and camera it caches. Update turns a click or short tap on an
 * Npc-layer object into a click-player event.
 */
using UnityEngine;
using ly;
using ly.Maths;
public class CameraControl : MonoBehaviour
{
    private Vector3 mInitPos;
    private Quaternion mInitRot;
    public float MinX;
    public float MaxX;
    /// <summary>
    /// In game mode LateUpdate recomputes both bounds every frame; Start only seeds them from MinX
    /// and MaxX while they are still zero.
    /// </summary>
    private float realMinX;//用MinX计算得来的
    private float realMaxX;//用MaxX计算得来的
    public Vector3 InitPos { get { return mInitPos; } }

    public Quaternion InitRot { get { return mInitRot; } }

    private Transform mTarget;
    public float MoveSpeed = 1f;
    public float ZoomScale = 1f;
    public enum EMode
    {
        CM_Free,
        CM_Game
    }
    public EMode Mode = EMode.CM_Game;
    public bool mInputEnable = true;

    /// <summary>
    /// The first assignment records the current z as the standard maximum z; later assignments put
    /// the camera back at that z. Zoom is then reset to 1, which sets the far plane to its standard
    /// value and the field of view target to the standard field of view.
    /// </summary>
    public Transform Target
    {
        get { return mTarget; }

        set
        {
            mTarget = value;
            if (mTarget != null)
            {
                Vector3 pos = mCamera.position;
                pos.x = mTarget.position.x;
                pos.x = Mathf.Clamp(pos.x, MinX, MaxX);
                mCamera.position = pos;

                float height = Game.GetInstance().MainInterface.MapSizeMax.y - Game.GetInstance().MainInterface.MapSizeMin.y;

                // Zero is treated as not recorded yet, so a camera sitting at z 0 is captured
                // again on the next assignment.
                if (mMaxCameraZStd == 0)
                {
                    mMaxCameraZStd = mCamera.position.z;
                }
                else
                {
                    mCamera.position = new Vector3(pos.x, pos.y, mMaxCameraZStd);
                }
                mMaxCameraZ = mMaxCameraZStd;

                // Offset from target z to camera z; for example a maximum z of -10 and
                // MapSizeMax.y of 20 give -10 - (20 - 6) = -24.
                mKeepDistanceZ = mMaxCameraZ - (Game.GetInstance().MainInterface.MapSizeMax.y - 6);
                Zoom = 1;

                // pos.z is the z the camera had before the restore above.
                mDistanceToSceneBottom = pos.z - height;
            }
        }
    }


    protected Transform mCamera;
    private Camera mRealCamera;
    protected ShakeDir mShake;
    public LayerMask ColliderMask = -1;
    private float mKeepDistanceZ;
    /// <summary>
    /// Static, so every instance shares one zoom level, and it keeps its value between targets.
    /// </summary>
    private static float msZoom = 1;
    private float mMaxCameraZ;
    private float mMaxCameraZStd;
    private float mFieldOfViewStd;
    private float mFieldOfView;
    private float mFarStd;
    private float mDistanceToSceneBottom = 1;
    public float Zoom
    {
        get { return msZoom; }
        set
        {
            // Zoom lives in [0.1, 1]. With a standard field of view of 60, zoom 0.5 gives a 30
            // degree target and a far plane of 1.5 times the standard.
            msZoom = Mathf.Clamp(value, 0.1f, 1);
            mFieldOfView = mFieldOfViewStd * msZoom;
            mRealCamera.far = mFarStd * (2 - msZoom);

            //基本方案：缩小fOV，就相当于往后拉镜头，反之相当于往前推镜头。
            //通过下面的计算使镜头在推拉时候的中心视野范围尽可能居中，避免出现镜头往前推时，人一下子跑到视野边缘。
            //fieldOfView就是摄影机的视野范围，它除以2的范围就是半视野范围，那么： fieldOfView *0.5 ，就可以近似认为镜头中心视野范围到屏幕顶部的夹角。
            //下面以fieldOfView的一半夹角为基准

            //当值小于1时候镜头是往远处移动
            if (msZoom < 1)
            {
                //主相机朝向和世界坐标中垂直于镜头的平面法线(世界坐标正前方)的夹角
                float cos = Vector3.Dot(mCamera.forward, new Vector3(0, 0, -1));
                // Camera forward and world -z are both unit length, so the dot product is the
                // cosine of the tilt.
                float angle = Mathf.Acos(cos) * Mathf.Rad2Deg;
                //镜头中心线，渐变前，镜头中心视野边缘到主角所在平面的距离
                float angle0 = angle + mFieldOfView * 0.5f;
                // Worked case: tilt 30, target field of view 30 gives angle0 45; at height 10 the
                // distance is 10 / tan 45 = 10.
                float distanceOld = mCamera.position.y / Mathf.Tan(angle0 * Mathf.Deg2Rad);

                //镜头中心线，渐变后，镜头中心视野边缘到主角所在平面的距离
                //实际渐变后镜头中心视野边缘往下移了 (mFieldOfViewStd - mFieldOfView) * 0.5 度，相对于主角所在平面的向下俯视角度：
                float angle1 = angle0 + (mFieldOfViewStd - mFieldOfView) * 0.5f;
                // Continuing: angle1 = 45 + (60 - 30) * 0.5 = 60, so the distance is 10 / tan 60 ≈
                // 5.77.
                float distanceNow = mCamera.position.y / Mathf.Tan(angle1 * Mathf.Deg2Rad);
                float addDistanceZ = distanceOld - distanceNow;
                // The difference, about 4.23, is added to the standard maximum z.
                float newMaxZ = addDistanceZ + mMaxCameraZStd;

                mMaxCameraZ = newMaxZ;
            }
            else
            {
                mMaxCameraZ = mMaxCameraZStd;
            }

            // The follow offset is rebuilt from the new maximum so LateUpdate's cap and offset
            // stay consistent.
            mKeepDistanceZ = mMaxCameraZ - (Game.GetInstance().MainInterface.MapSizeMax.y - 6);
        }
    }

    // Use this for initialization
    void Start()
    {
        mCamera = GetComponent<Transform>();
        // The inspector value of ColliderMask is replaced here, so clicks only hit the Npc layer.
        ColliderMask = 1 << LayerMask.NameToLayer("Npc");

        Transform transform = this.transform;
        mInitPos = transform.position;
        mInitRot = transform.rotation;

        mRealCamera = GetComponent<Camera>();
        mFieldOfViewStd = mRealCamera.fieldOfView;
        mFarStd = mRealCamera.far;
        if (realMinX == 0)
            realMinX = MinX;
        if (realMaxX == 0)
            realMaxX = MaxX;
    }

    /// <summary>
    /// Returns the camera to the pose captured in Start.
    /// </summary>
    public void ResetInitTrans()
    {
        Transform transform = this.transform;
        transform.position = mInitPos;
        transform.rotation = mInitRot;
    }

    public void ShakeX()
    {
        // Each shake method stops any running shake first, so only one is active at a time.
        StopShake();
        mShake = new ShakeDir();
        mShake.Clone(DBShake.DS_XShake);
        mShake.Target = mCamera;
    }

    public void ShakeY()
    {
        StopShake();
        mShake = new ShakeDir();
        mShake.Clone(DBShake.DS_YShake);
        mShake.Target = mCamera;
    }

    public void Shake(float maxAmplitude, float attenuation0, float attenuation1, float speed, float speedFactor, Vector3 dir)
    {
        StopShake();
        mShake = new ShakeDir();
        // Starts from the Y preset, then overrides every tuning value; the direction is normalized
        // so only its orientation matters.
        mShake.Clone(DBShake.DS_YShake);
        mShake.MaxAmplitude = maxAmplitude;
        mShake.Attenuation0 = attenuation0;
        mShake.Attenuation1 = attenuation1;
        mShake.Speed = speed;
        mShake.SpeedFactor = speedFactor;
        mShake.Dir = dir.normalized;
        mShake.Target = mCamera;
    }

    public void ShakeZ()
    {
        StopShake();
        mShake = new ShakeDir();
        mShake.Clone(DBShake.DS_ZShake);
        mShake.Target = mCamera;
    }

    public void StopShake()
    {
        if (mShake == null)
            return;
        mShake.Stop();
        mShake = null;
    }

    /// <summary>
    /// A finished shake is dropped. This is only called from game-mode LateUpdate, so shakes do not
    /// advance in free mode.
    /// </summary>
    public void UpdateShake()
    {
        if (mShake == null)
            return;
        if (!mShake.IsOver())
        {
            mShake.Update();
        }
        else
        {
            mShake = null;
        }
    }

    public void SetCameraModeToFree()
    {
        Mode = EMode.CM_Free;
    }

    public void SetInputEnable(bool enable)
    {
        mInputEnable = enable;
    }

    public void SetCameraModeToGame()
    {
        Mode = EMode.CM_Game;
    }

    void LateUpdate()
    {
        if (Mode == EMode.CM_Free)
        {
            if (!mInputEnable)
                return;

            float dt = Time.deltaTime;
            // Translate moves in the camera's own local axes, scaled by MoveSpeed per second.
            float sp = MoveSpeed * dt;
            if(!Game.GetInstance().MainInterface.UseSimJoyStick)
            {
                float v = Input.GetAxis("Vertical");
                float h = Input.GetAxis("Horizontal");
                float m = Input.GetAxis("Mouse ScrollWheel");//m>1代表前进;m<1代表后退
                if (v != 0.0f || h != 0.0f || m != 0.0f)
                {
                    mCamera.Translate(h * sp, v * sp, (m * ZoomScale) * sp);
                }

            }
            else
            {
                float v = Game.GetInstance().MainInterface.GetJoyStick().position.y;
                float h = Game.GetInstance().MainInterface.GetJoyStick().position.x;
                // The joystick gives no zoom axis, so it only pans.
                float m = 0;//m>1代表前进;m<1代表后退
                if (v != 0.0f || h != 0.0f || m != 0.0f)
                {
                    mCamera.Translate(h * sp, v * sp, (m * ZoomScale) * sp);
                }

            }
        }
        else
        {
            if (Target == null)
            {
                return;
            }

            Vector3 newTarg = Target.position;
            Vector3 oldPos = mCamera.position;
            Vector3 newPos = oldPos;
            // Camera z follows the target at the keep distance but never exceeds the zoom-derived
            // maximum.
            float setZ = Mathf.Min(mTarget.position.z + mKeepDistanceZ, mMaxCameraZ);
            float distanceZ = setZ - mCamera.position.z;
            int zz = distanceZ > 0 ? 1 : -1;
            float lerpDistanceZ = zz * 0.3f;
            // The fraction equals 0.3 / |distanceZ|, so z moves a fixed 0.3 units per frame: a gap
            // of 3 gives 0.1, moving 0.3. Once the gap is under 0.3 the fraction exceeds 1, and
            // Mathf.Lerp clamps it, snapping to setZ.
            float lerpValue = lerpDistanceZ / distanceZ;
            newPos.z = Mathf.Lerp(mCamera.position.z, setZ, lerpValue);

            // The same fraction is used so the field of view and z arrive together.
            mRealCamera.fieldOfView = Mathf.Lerp(mRealCamera.fieldOfView, mFieldOfView, lerpValue);

            // 0 at the standard field of view, rising as it narrows. At 30 of 60 it is 0.5,
            // placing each x bound halfway between MinX or MaxX and the map edge.
            float fieldOfViewValue = (mFieldOfViewStd - mRealCamera.fieldOfView) / mFieldOfViewStd;
            realMaxX = Mathf.Lerp(MaxX, Game.GetInstance().MainInterface.MapSizeMax.x, fieldOfViewValue);
            realMinX = Mathf.Lerp(MinX, Game.GetInstance().MainInterface.MapSizeMin.x, fieldOfViewValue);
            newTarg.x = Mathf.Clamp(newTarg.x, realMinX, realMaxX);

            float cameraSpeed = 0;
            // Follow speed is 1.2 times the target Player's MoveSpeed, or the local player's if
            // the target has none; it falls back to 5.5 if that is zero.
            Player targetPlayer = Target.GetComponent<Player>();
            if (targetPlayer != null)
                cameraSpeed = targetPlayer.MoveSpeed * 1.2f;
            else
            {
                if (Game.GetInstance().MainInterface.GetLocalPlayer() != null)
                    cameraSpeed = Game.GetInstance().MainInterface.GetLocalPlayer().MoveSpeed * 1.2f;
            }

            if (cameraSpeed < 0) cameraSpeed *= -1f;
            if (cameraSpeed == 0) cameraSpeed = 5.5f;

            lerpDistanceZ = cameraSpeed * Time.deltaTime;
            Vector3 newLerpDir = newTarg - oldPos;
            // If the x gap fits within one frame's step, snap; otherwise step by the speed. After
            // zeroing y and z, normalizing leaves x at plus or minus 1.
            if (Mathf.Abs(newLerpDir.x) <= Mathf.Abs(lerpDistanceZ))
            {
                newPos.x = newTarg.x;
            }
            else
            {
                newLerpDir.y = 0f;
                newLerpDir.z = 0f;
                newLerpDir.Normalize();
                float adv = newLerpDir.x * lerpDistanceZ;
                newPos.x = newPos.x + adv;
            }
            // Only x and z change; y is kept.
            mCamera.position = newPos;

            UpdateShake();
        }
    }

    void Update()
    {
        // Mobile platforms use touches, all others the mouse.
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            ProcessTouches();
        }
        else
        {
            ProcessMouse();
        }
    }

    public bool Raycast(Vector3 inPos, ref RaycastHit hit, int mask)
    {
        // Rejects a disabled camera or any point outside the viewport's 0 to 1 range. The ray
        // length is the span between the near and far clip planes.
        Camera cam = this.gameObject.GetComponent<Camera>();
        if (cam == null || !cam.enabled)
            return false;
        Vector3 pos = cam.ScreenToViewportPoint(inPos);
        if (pos.x < 0.0f || pos.x > 1.0f || pos.y < 0.0f || pos.y > 1.0f)
            return false;
        Ray ray = cam.ScreenPointToRay(inPos);
        float dis = cam.farClipPlane - cam.nearClipPlane;
        if (Physics.Raycast(ray, out hit, dis, mask))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Holds the object hit when the current touch began and its screen position.
    /// </summary>
    private class CurrentTouch
    {
        public GameObject pressed;
        public Vector2 pressedPos;
    }

    public void ProcessMouse()
    {
        #region PC
        // 鼠标
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit = new RaycastHit();
            GameObject obj = Raycast(Input.mousePosition, ref hit, ColliderMask) ? hit.collider.gameObject : null;
            // The event fires on press, and only when no UI layer is under the pointer.
            if (obj != null && !UICamera.HasTouchUILayer())
            {
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CLICKPLAYER, new CEventBaseArgs(obj));
            }
        }
        #endregion
    }

    private CurrentTouch currentTouch = new CurrentTouch();

    public void ProcessTouches()
    {
        if (Input.touchCount < 1)
        {
            return;
        }
        // Only the first touch is considered.
        Touch t = Input.GetTouch(0);

        bool btouchDown = t.phase == TouchPhase.Began;
        bool btouchUp = t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended;

        float kMaxDistance = 40.0f;
        //按下
        if (btouchDown)
        {
            RaycastHit hit = new RaycastHit();
            GameObject obj = Raycast(t.position, ref hit, ColliderMask) ? hit.collider.gameObject : null;
            // Stored even when nothing is hit, so a miss clears the previous press.
            currentTouch.pressed = obj;
            currentTouch.pressedPos = t.position;
        }
        //释放
        if (btouchUp && currentTouch.pressed != null)
        {
            float dis = (t.position - currentTouch.pressedPos).magnitude;
            // A release within 40 pixels of the press counts as a tap.
            if (dis < kMaxDistance && !UICamera.HasTouchUILayer())
            {
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CLICKPLAYER, new CEventBaseArgs(currentTouch.pressed));
            }
        }    
    }
}
