/*
 * Builds a click mask around a guide hint rectangle. SetCollider turns the hint's screen centre
 * and size into this object's local space. It sizes and places the centre collider over that
 * rectangle, then scales four strips to cover the rest of a virtual screen. The strips and BackUI
 * are shown only when the hint is locked. Awake and SetCollider register this object as UICamera's
 * generic event handler. OnClick compares a clicked object's name with the current guide's widget
 * and fires CE_CLICKUIHINT when the click is accepted.
 */
using UnityEngine;
using System;
using ly;
using ly.ui;

public class HintCollider : MonoBehaviour {

    /// <summary>
    /// Hint centre, in the same coordinates that SetCollider converts with InverseTransformPoint.
    /// </summary>
    public Vector2 HintPos = new Vector2(0,0);

    /// <summary>
    /// Full width and height of the hint rectangle; SetCollider halves each to find the edges.
    /// </summary>
    public Vector2 HintSize = new Vector2(0, 0);
    
    Transform cacheTransform;

    Transform leftTransform;
    Transform rightTransform;
    Transform topTransform;
    Transform bottomTransform;
    Transform backUITransform;

    /// <summary>
    /// Collider laid over the hint rectangle. Awake finds it at the child path Hint/CenterCollider.
    /// </summary>
    public Transform centerTransform;

    /// <summary>
    /// The default of -1 sets every layer bit, so Raycast can hit colliders on any layer.
    /// </summary>
    public LayerMask ColliderMask = -1;

    /// <summary>
    /// Holds the object hit when a touch began and where it began.
    /// </summary>
    class CurrentTouch
    {
        public GameObject pressed;

        public Vector2 pressedPos;
    }

    // Holds the current touch data
    CurrentTouch currentTouch = new CurrentTouch();

    /// <summary>
    /// Cached camera of the UICamera for this object's layer. Awake, SetCollider and Raycast each
    /// try to fill it when it is still null.
    /// </summary>
    Camera currentCamera;
    #region UNITYCALL

    void Awake()
    {
        cacheTransform = transform;
        // Child names are fixed. SetCollider uses these transforms without null checks, so each
        // child must exist.
        leftTransform = cacheTransform.FindChild("LeftCollider");
        rightTransform = cacheTransform.FindChild("RightCollider");
        topTransform = cacheTransform.FindChild("TopCollider");
        bottomTransform = cacheTransform.FindChild("BottomCollider");
        centerTransform = cacheTransform.FindChild("Hint/CenterCollider");
        backUITransform = cacheTransform.FindChild("BackUI");

        UICamera uicamera = UICamera.FindCameraForLayer(gameObject.layer) as UICamera;
        if (uicamera != null)
        {
            // Routes UICamera's events for every object to this game object.
            UICamera.genericEventHandler = this.gameObject;
            currentCamera = uicamera.GetComponent<Camera>();
        } 
     }

    #endregion

    #region INTERFACECALL
    /// <summary>
    /// Stores the hint, then sizes the mask. If no UICamera exists for this layer yet, it returns
    /// after storing HintPos and HintSize and before any collider changes. isLock only switches the
    /// four strips and BackUI; the centre collider is always turned on.
    /// </summary>
    public void SetCollider(Vector2 hintpos, Vector2 hintsize, bool isLock)
    {
        HintPos = hintpos;
        HintSize = hintsize;

        if (currentCamera == null)
        {
            UICamera uicamera = UICamera.FindCameraForLayer(gameObject.layer) as UICamera;
            if (uicamera != null)
            {
                UICamera.genericEventHandler = this.gameObject;
                currentCamera = uicamera.GetComponent<Camera>();
            }  
            else
            {
                return;
            }
        }

        // 坐标转换
        float ColliderLeftX = HintPos.x - HintSize.x / 2;
        float ColliderRightX = HintPos.x + HintSize.x / 2;
        float ColliderTopY = HintPos.y + HintSize.y / 2;
        float ColliderBottomY = HintPos.y - HintSize.y / 2;

        // Each edge is converted with the other axis set to 0, so only the x of the left and right
        // results and the y of the top and bottom results are used below.
        Vector3 ColliderLeft = this.transform.InverseTransformPoint(ColliderLeftX, 0, 0);
        Vector3 ColliderRight = this.transform.InverseTransformPoint(ColliderRightX, 0, 0);
        Vector3 ColliderTop = this.transform.InverseTransformPoint(0, ColliderTopY, 0);
        Vector3 ColliderBottom = this.transform.InverseTransformPoint(0, ColliderBottomY, 0);

        if (ColliderLeftX <= 0f) ColliderLeftX = 0.001f;
        if (ColliderRightX <= 0f) ColliderRightX = 0.001f;
        if (ColliderTopY <= 0f) ColliderTopY = 0.001f;
        if (ColliderBottomY <= 0f) ColliderBottomY = 0.001f;

        Vector3 scale = centerTransform.localScale;
        // Centre collider is 5% larger than the hint. Example with an identity transform, HintPos
        // (100,50) and HintSize (40,20): the edges are 80, 120, 60 and 40, giving a scale of 42 by
        // 21 and a position of (100,50).
        scale.x = (ColliderRight.x - ColliderLeft.x) * 1.05f;
        scale.y = (ColliderTop.y - ColliderBottom.y) * 1.05f;
        centerTransform.localScale = scale;

        Vector3 pos = centerTransform.localPosition;
        pos.x = (ColliderLeft.x + ColliderRight.x) / 2;
        pos.y = (ColliderTop.y + ColliderBottom.y) / 2;
        centerTransform.localPosition = pos;

        float centerHalfWidth = scale.x * 0.5f;
        float centerHalfHeight = scale.y * 0.5f;

        // Virtual screen size. One side stays at 1024 or 682 and the other follows the real aspect
        // ratio, so the strips can span the whole visible area.
        float width = 1024.0f;
        float height = 682.0f;
        if (ly.Maths.Util.IsWideScreen())
        {
            height = (1024f * Screen.height) / Screen.width;
        } 
        else
        {
            width = (682f * Screen.width) / Screen.height;
        }

        // The strip sizes assume local x and y run from minus half to plus half of the virtual
        // screen. Adding half the width or height turns a centre-based position into a distance
        // from the left or bottom edge.
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;

        Vector3 tempPos = leftTransform.localScale;
        // Left strip width is the distance from the screen's left edge to the collider's left
        // edge, never below 0. Continuing the example at width 1024: 100 - 21 + 512 = 591.
        tempPos.x = Mathf.Max(pos.x - (centerHalfWidth) + halfWidth, 0.0f);
        tempPos.y = height;
        leftTransform.localScale = tempPos;
        
        tempPos = rightTransform.localScale;
        // Right strip width is the space past the collider's right edge: 1024 - min(633, 1024) =
        // 391. The strips and collider then add up to the full width: 591 + 42 + 391 = 1024.
        tempPos.x = width - (Mathf.Min((pos.x + (centerHalfWidth) + halfWidth), width));
        tempPos.y = height;
        rightTransform.localScale = tempPos;
        
        tempPos = topTransform.localScale;
        tempPos.x = width;
        // Same split on y at height 682: the top strip is 682 - min(50 + 10.5 + 341, 682) = 280.5,
        // and the bottom strip is 50 - 10.5 + 341 = 380.5.
        tempPos.y = height - (Mathf.Min((pos.y + (centerHalfHeight) + halfHeight), height));
        topTransform.localScale = tempPos;

        tempPos = bottomTransform.localScale;
        tempPos.x = width;
        tempPos.y = Mathf.Max((pos.y - (centerHalfHeight) + halfHeight), 0.0f);
        bottomTransform.localScale = tempPos;


        centerTransform.gameObject.SetActive(true);
        
        if (isLock)
        {
            leftTransform.gameObject.SetActive(true);
            rightTransform.gameObject.SetActive(true);
            topTransform.gameObject.SetActive(true);
            bottomTransform.gameObject.SetActive(true);
            backUITransform.gameObject.SetActive(true);
        }
        else
        {
            leftTransform.gameObject.SetActive(false);
            rightTransform.gameObject.SetActive(false);
            topTransform.gameObject.SetActive(false);
            bottomTransform.gameObject.SetActive(false);
            backUITransform.gameObject.SetActive(false);
        }

    }
    #endregion

    #region HELPERCALL

    /// <summary>
    /// Casts from a screen point through the UICamera's camera. It returns false when no enabled
    /// UICamera is found, when the point falls outside the viewport, or when nothing on the mask is
    /// hit.
    /// </summary>
    private bool Raycast(Vector3 inPos, ref RaycastHit hit, int mask)
    {
        UICamera uicamera = null;
        if (currentCamera == null)
        {
            uicamera = UICamera.FindCameraForLayer(gameObject.layer) as UICamera;

            if (uicamera == null || !uicamera.enabled)
            {
                return false;
            }

            // Cache the camera
            currentCamera = uicamera.GetComponent<Camera>();

            if (currentCamera == null)
            {
                return false;
            }
        }
        else
        {
            // With a cached camera, the UICamera must sit on that same object, because its
            // rangeDistance sets the ray length below.
            uicamera = currentCamera.GetComponent<UICamera>() as UICamera;
            if (uicamera == null)
            { 
                return false;
            }
        }

        // Convert the X/Y position using the camera's viewport handling
        Vector3 pos = currentCamera.ScreenToViewportPoint(inPos);

        // Point is outside of the camera's view -- no need to go further
        if (pos.x < 0f || pos.x > 1f || pos.y < 0f || pos.y > 1f) return false;

        // Calculate the ray
        Ray ray = currentCamera.ScreenPointToRay(inPos);

        // Only calculate the distance if necessary
        float rayDistance = (uicamera.rangeDistance > 0f) ? uicamera.rangeDistance :
            currentCamera.farClipPlane - currentCamera.nearClipPlane;

        // Perform the raycast
        if (Physics.Raycast(ray, out hit, rayDistance, mask))
        {
            return true;
        }
        return false;
    }

    void ProcessMouse()
    {
        if (Input.GetMouseButtonUp(0))
        {
            RaycastHit hit = new RaycastHit();
            if (!Raycast(Input.mousePosition, ref hit, ColliderMask))
            {
                return;
            }
            GameObject go = hit.collider.gameObject;
        }
    }

    void ProcessTouches()
    {
        // Only the first touch is tracked.
        if (Input.touchCount < 1) return;
        Touch touch = Input.GetTouch(0);
        bool pressed = touch.phase == TouchPhase.Began;
        bool unpressed = touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended;

        float pressThreshold = 40f;

        if (pressed)
        {
            // Raycast into the screen
            RaycastHit hit = new RaycastHit();
            // Remembers what the touch began on. If the ray misses, pressed stays null and the
            // release check below is skipped.
            GameObject go = Raycast(touch.position, ref hit, ColliderMask) ? hit.collider.gameObject : null;

            currentTouch.pressed = go;
            currentTouch.pressedPos = touch.position;
        }

        if (unpressed && currentTouch.pressed != null)
        {
            float delta = (touch.position - currentTouch.pressedPos).magnitude;
        }
    }

    /// <summary>
    /// Accepts or rejects a click on the guide. If the guide names a widget, only that name passes.
    /// Otherwise, clicks on the mask's own colliders or on this object are ignored and any other
    /// name passes. The call returns early when the hint window or its guide is missing.
    /// </summary>
    void OnClick(string uiObjName)
    {
        UIHintWindow hintWindow = UIManager.GetInstance().GetWindow("UIHintWindow") as UIHintWindow ;
        if (hintWindow == null) 
        {
            Debug.LogError("Get HintWindow failed in HintCollider.");
            return;
        }

        DBGuide.Guide guide = hintWindow.GetGuide();
        if (guide == null)
        {
            return;
        }

        // Logs each click name at error level, but only while the main interface's showGuideSprite
        // flag is set.
        if (Game.GetInstance().MainInterface.showGuideSprite)
        {
            Debug.LogError("OnClick:" + uiObjName);
        }

        if (guide.actual_widget != "")
        {
            if (uiObjName != guide.actual_widget)
            {
                return;
            }

        }
        else if(uiObjName == "BottomCollider" ||
           uiObjName == "TopCollider" ||
           uiObjName == "CenterCollider" ||
           uiObjName == "LeftCollider" ||
           uiObjName == "RightCollider" ||
           uiObjName == this.name)
        return;

        // An accepted click hides the centre collider before other listeners react to
        // CE_CLICKUIHINT.
        centerTransform.gameObject.SetActive(false);
        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CLICKUIHINT, new CEventBaseArgs());
    }

    #endregion
}
