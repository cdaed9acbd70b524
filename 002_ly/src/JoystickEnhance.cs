using System;
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class JoystickEnhance : MonoBehaviour
{
    class Boundary
    {
        public Vector2 min;
        public Vector2 max;

        public Boundary()
        {
            min = Vector2.zero;
            max = Vector2.zero;
        }
    }

    static bool enumeratedJoysticks = false;
    static float tapTimeDelta = 0.3f;

    public bool touchPad;
    public float touchAlpha;
    public float touchFingerAlpha;
    public Rect touchZone;

    public Vector2 deadZone = Vector2.zero;
    public bool normalize;
    public Vector2 position;
    public int tapCount;
    public GUITexture BkGUI;

    private GUITexture thumbGUI;

    private int lastFingerId = -1;
    private float tapTimeWindow;

    private Vector2 fingerDownPos;
    private float fingerDownTime;
    private Rect defaultRect;

    private Boundary guiBoundary = new Boundary();
    private Vector2 guiTouchOffset;
    private Vector2 guiCenter;

    void Start()
    {
        if (this.touchAlpha == 0.0f)
        {
            this.touchAlpha = 0.37f;
        }
        if (this.touchFingerAlpha == 0.0f)
        {
            this.touchFingerAlpha = 0.8f;
        }
        thumbGUI = GetComponent<GUITexture>();
        // Sizes are authored for a 768-pixel-high screen; on a 1536-high screen scale is 2, so a
        // 64x64 inset at (10,20) becomes 128x128 at (20,40).
        float scale = UnityEngine.Screen.height / 768f;

        // Chs: 换算角色状态图标的大小和位置
        // Cht: 換算角色狀態圖標的大小和位置
        // Eng: conversion role status icon size and location
        defaultRect = thumbGUI.pixelInset;
        defaultRect.width *= scale;
        defaultRect.height *= scale;
        defaultRect.x *= scale;
        defaultRect.y *= scale;
        thumbGUI.pixelInset = defaultRect;

        // BkGUI is scaled by the same factor so the background stays aligned with the thumb; it
        // must be assigned in the inspector or this line throws.
        Rect rectBk = BkGUI.pixelInset;
        rectBk.width *= scale;
        rectBk.height *= scale;
        rectBk.x *= scale; ;
        rectBk.y *= scale;
        BkGUI.pixelInset = rectBk;
        // Chs: 换算角色状态图标的大小和位置
        // Cht: 換算角色狀態圖標的大小和位置
        // Eng: conversion role status icon size and location

        transform.position = new Vector3(0.0f, 0.0f, transform.position.z);

        // In touch-pad mode the whole scaled inset is the touch zone; with no texture Start
        // returns early and touchZone keeps its inspector value.
        if (touchPad)
        {
            if (!thumbGUI.texture)
            {
                return;
            }

            touchZone = defaultRect;
        }
        else
        {
            // Half the thumb size is both the offset from touch point to inset corner and the
            // travel limit; a 128-wide thumb gives offset 64, so x may range from defaultRect.x -
            // 64 to defaultRect.x + 64.
            guiTouchOffset.x = defaultRect.width * 0.5f;
            guiTouchOffset.y = defaultRect.height * 0.5f;

            guiCenter.x = defaultRect.x + guiTouchOffset.x;
            guiCenter.y = defaultRect.y + guiTouchOffset.y;

            guiBoundary.min.x = defaultRect.x - guiTouchOffset.x;
            guiBoundary.max.x = defaultRect.x + guiTouchOffset.x;
            guiBoundary.min.y = defaultRect.y - guiTouchOffset.y;
            guiBoundary.max.y = defaultRect.y + guiTouchOffset.y;
        }
    }

    
    void Update()
    {
        if (!enumeratedJoysticks)
        {
            enumeratedJoysticks = true;
        }

        int count = Input.touchCount;
        // tapTimeWindow counts down every frame; once it runs out the tap count resets to zero
        // even if a finger is still down.
        if (tapTimeWindow > 0)
            tapTimeWindow -= Time.deltaTime;
        else
            tapCount = 0;

        // With no touches at all the thumb snaps back and position becomes zero.
        if (count == 0)
        {
            ResetJoystick();
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                Touch touch = Input.GetTouch(i);

                // Subtracting the half-size offset turns the finger point into the inset's
                // lower-left corner, so the thumb is drawn centred under the finger.
                Vector2 guiTouchPos = touch.position - guiTouchOffset;
                bool shouldLatchFinger = false;
                if (touchPad)
                {
                    if (touchZone.Contains(touch.position))
                        shouldLatchFinger = true;
                }
                 else
                 {
                    shouldLatchFinger = true;
                 }

                // Latch the finger if this is a new touch.
                if (touch.position.x > Screen.width * 0.5f && lastFingerId != touch.fingerId)
                {
                    // Unlatched touches on the right half of the screen are ignored, leaving that
                    // side for other input; they cannot latch the stick.
                    continue;
                }
                    
                if (shouldLatchFinger)
                {
                    // Only a free stick (-1) may latch; a second
                    // finger on the left half is ignored while the first is down.
                    if (lastFingerId == -1)
                        // Chs: 处理动态UI, 火候未到
                        // Cht: 處理動態UI, 火候未到
                        // Eng: Process the dynamic UI, not ready
                        if (!UICamera.HasTouchUILayer())
                        {
                            // Raising alpha to touchFingerAlpha marks the stick as held;
                            // ResetJoystick lowers it back to touchAlpha.
                            thumbGUI.color = new Color(thumbGUI.color.r, thumbGUI.color.g, thumbGUI.color.b, touchFingerAlpha);
                            lastFingerId = touch.fingerId;
                            fingerDownPos = touch.position;
                            fingerDownTime = Time.time;

                            lastFingerId = touch.fingerId;

                            // A new latch inside the window counts as a repeat tap; otherwise it
                            // starts a new window of tapTimeDelta seconds with a count of one.
                            if (tapTimeWindow > 0)
                                tapCount++;
                            else
                            {
                                tapCount = 1;
                                tapTimeWindow = tapTimeDelta;
                            }
                        }
                }

                // Reached on every frame the latched finger is present, not only when it first
                // touches.
                if (lastFingerId == touch.fingerId)
                {
                    // Override the tap count with what the iPhone SDK reports if it is greater.
                    // This is a workaround, since the iPhone SDK does not currently track taps
                    // for multiple touches.
                    if (touch.tapCount > tapCount)
                        tapCount = touch.tapCount;

                    if (touchPad)
                    {
                        // Chs: 调整了图标接点位置
                        // Cht: 調整了图标接点位置
                        // Eng: Adjusted locus icon position
                        position.x = Mathf.Clamp(((touch.position.x - defaultRect.center.x) / (defaultRect.width / 2)), -1, 1);
                        // Offset from the inset centre divided by the half-size, clamped to [-1,
                        // 1]; a touch 32 px right of centre on a 128-wide zone gives x = 0.5.
                        position.y = Mathf.Clamp(((touch.position.y - defaultRect.center.y) / (defaultRect.height / 2)), -1, 1);
                    }
                    else
                    {
                        
                        float clampedX = Mathf.Clamp(guiTouchPos.x, guiBoundary.min.x, guiBoundary.max.x);
                        float clampedY = Mathf.Clamp(guiTouchPos.y, guiBoundary.min.y, guiBoundary.max.y);
                        // Only the corner moves; width and height keep the scaled size.
                        thumbGUI.pixelInset = new Rect(clampedX, clampedY, thumbGUI.pixelInset.width,  thumbGUI.pixelInset.height);
                    }

                    // Lifting or cancelling the latched finger frees the stick for the next touch.
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        ResetJoystick();
                }
            }
        }

        if (!touchPad)
        {
            // Thumb displacement from its centre as a fraction of the half-size; at the boundary
            // edge this is exactly -1 or 1.
            position.x = (thumbGUI.pixelInset.x + guiTouchOffset.x - guiCenter.x) / guiTouchOffset.x;
            position.y = (thumbGUI.pixelInset.y + guiTouchOffset.y - guiCenter.y) / guiTouchOffset.y;
        }

        #region FIX POSITION

        // Chs: 摇杆的灵敏度
        // Cht: 摇杆的靈敏度
        // Eng: rocker sensitivity
        float absoluteX = Mathf.Abs(position.x);
        float absoluteY = Mathf.Abs(position.y);

        // Each axis is tested against its own dead-zone value, so a diagonal can zero one axis and
        // keep the other.
        if (absoluteX < deadZone.x)
        {
            // Report the joystick as being at the center if it is within the dead zone.
            position.x = 0;
        }
        else if (normalize)
        {
            // Rescale the output after taking the dead zone into account.
            position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);
        }


        if (absoluteY < deadZone.y)
        {
            // Report the joystick as being at the center if it is within the dead zone.
            position.y = 0;
        }
        else if (normalize)
        {
            // Rescale the output after taking the dead zone into account.
            position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);
        }

        #endregion
    }

    void Disable()
    {
        gameObject.SetActive(false);
        // Clearing the shared static affects every joystick instance, since the flag is static.
        enumeratedJoysticks = false;
    }

    void ResetJoystick()
    {
        // Restores the scaled rest inset computed in Start, not the inspector value.
        thumbGUI.pixelInset = defaultRect;
        lastFingerId = -1;
        position = Vector2.zero;
        fingerDownPos = Vector2.zero;

        thumbGUI.color = new Color(thumbGUI.color.r, thumbGUI.color.g, thumbGUI.color.b, touchAlpha);
    }

    public bool IsFingerDown()
    {
        // -1 is the only "no finger" value; any latched id counts as down.
        return (lastFingerId != -1);
    }

    void LatchedFinger(int fingerId)
    {
        if (lastFingerId == fingerId)
            ResetJoystick();
    }
}
