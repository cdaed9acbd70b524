/*
 * Drives a drop that pops upward and then flies on a parabolic path toward the point under the
 * screen icon, reporting a pick when it arrives. Init finds the end point where the icon ray meets
 * a plane through the local player facing the camera. It then parents both objects to the camera
 * and attaches a rise tween, a fly component enabled after a delay, and a distance check. Update
 * shortens the flight duration as time passes, so the drop speeds up the longer it travels.
 */
using System;
using UnityEngine;

namespace ly
{
    public class ExperienceDropEntity : DropEntityBase
    {
        /// <summary>
        /// The distance check reports a pick once the drop is within 0.01 units of the end object.
        /// </summary>
        const float SPickedDis = 0.01f;

        // 向上抛一段距离
        static float SUpDis = 1.4f;
        // 向上抛的时间
        static float SUpDuration = 0.3f;
        // 移动到的时间
        static float SMoveDuration = 3;
        static float SMoveDurationMin = 0.01f;
        
        // 抛物线要用到的初速度
        static float SParabolicInitSpeed = 1.5f;

        static float SStayTime = 0.3f;

        /// <summary>
        /// 0.3 + 0.3 = 0.6 seconds: the fly component is enabled only after the rise and the stay
        /// have both passed.
        /// </summary>
        static float SPickingEnable = SUpDuration + SStayTime;

        GameObject mkEndObject;

        float mfStartTime;
        FlyToTargetLerpParabolicComponent mkFlyToLocalTargetLerpComponent;

        public ExperienceDropEntity(object kData)
            : base(kData)
        {

        }

        public override bool Init(GameObject kDisplay, Vector3 kPos, Vector3 kTargetOffset)
        {
            // Set before base.Init, so Update measures time even when Init later returns false.
            mfStartTime = Time.time;

            bool bRet = base.Init(kDisplay, kPos, kTargetOffset);
            if (!bRet)
            {
                return false;
            }

            mkTargetObject.name = "ExpObject";
            Actor kActor = Game.GetInstance().GetLocalPlayer();
            if (kActor == null)
            {
                return false;
            }

            Camera kCamera = Main.GetInstance().GetCamera();
            if (kCamera == null)
            {
                return false;
            }

            // The plane faces the camera and passes through the player, so the end point lies at
            // the player's depth as seen from the camera.
            Plane kPlane = new Plane(-kCamera.transform.forward, kActor.transform.position);

            float fDistance = 0.0f;
            Ray kRay = DropEntityManager.GetInstance().IconPointRay;
            if (!kPlane.Raycast(kRay, out fDistance))
            {
                return false;
            }

            // fDistance is how far along the ray the plane is hit, which makes this the world
            // point under the icon at that depth.
            Vector3 kEndPos = kRay.origin + kRay.direction * fDistance;
            
            mkEndObject = new GameObject("EndPos");
            mkEndObject.transform.position = kEndPos;

            // Both objects follow the camera from here on. The later code works in camera-local
            // coordinates.
            mkTargetObject.transform.parent = kCamera.transform;
            mkEndObject.transform.parent = kCamera.transform;

            /* 位置插值 */
            TweenPosition kTP = mkTargetObject.AddComponent<TweenPosition>();
            kTP.from = mkTargetObject.transform.localPosition;
            kTP.to = kTP.from + Vector3.up * SUpDis;
            kTP.duration = SUpDuration;
            kTP.style = UITweener.Style.Once;

            /* 飞行到终点 */
            mkFlyToLocalTargetLerpComponent = mkTargetObject.AddComponent<FlyToTargetLerpParabolicComponent>();
            mkFlyToLocalTargetLerpComponent.mfDuration = SMoveDuration;
            mkFlyToLocalTargetLerpComponent.mkTarget = mkEndObject;
            mkFlyToLocalTargetLerpComponent.mfInispeed = SParabolicInitSpeed;

            // In camera-local space, the negated position points toward the camera. Its cross
            // product with the direction to the end point is an axis perpendicular to both, which
            // is handed to the fly component.
            Vector3 kLocalDirection1 = -mkFlyToLocalTargetLerpComponent.transform.localPosition;
            kLocalDirection1.Normalize();
            Vector3 kLocalDirection2 = mkEndObject.transform.localPosition - mkFlyToLocalTargetLerpComponent.transform.localPosition;
            kLocalDirection2.Normalize();
            mkFlyToLocalTargetLerpComponent.mkUpdateDir = Vector3.Cross(kLocalDirection1, kLocalDirection2);

            // Stays off during the rise; the delay component below turns it on after
            // SPickingEnable.
            mkFlyToLocalTargetLerpComponent.enabled = false;

            /* 稍后启用 */
            BehaviourDelayEnableComponent kBDEC = mkTargetObject.AddComponent<BehaviourDelayEnableComponent>();
            kBDEC.Target = mkFlyToLocalTargetLerpComponent;
            kBDEC.SetEnable = true;
            kBDEC.DelayTime = SPickingEnable;

            TrailRenderer[] kTrailCompoents = kDisplay.GetComponentsInChildren<TrailRenderer>();
            foreach(TrailRenderer kTrailCom in kTrailCompoents)
            {
                kTrailCom.enabled = false;
            }

            // OnPlayerPicked is called once mkTargetObject comes within SPickedDis of mkEndObject.
            SimpleCheckObjectManager.GetInstance().AddDistanceCheck(mkTargetObject, mkEndObject, SPickedDis, SimpleCheckObjectManager.DisCheckType.DCT_3d, OnPlayerPicked, this);
            return true;
        }

        public override void Update()
        {
            // Example: 1.8 s after Init, fUsedTime is 1.5, so the duration is Lerp(3, 0.01, 0.5) ≈
            // 1.5. Mathf.Lerp clamps, so from 3.3 s on it stays at 0.01.
            float fDis = Time.time - mfStartTime;
            if (fDis > SStayTime)
            {
                if (mkFlyToLocalTargetLerpComponent != null)
                {
                    float fUsedTime = fDis - SStayTime;
                    mkFlyToLocalTargetLerpComponent.mfDuration = Mathf.Lerp(SMoveDuration, SMoveDurationMin, fUsedTime / SMoveDuration);
                }
            }
        }

        /// <summary>
        /// Reports the pick first, then removes the entity through the base class.
        /// </summary>
        void OnPlayerPicked(SimpleCheckComponent kCaller)
        {
            CallPicked();
            Destroy();
        }

        /// <summary>
        /// Destroys both the flying object and the end marker, since each is a separate object
        /// parented to the camera.
        /// </summary>
        public override void DoDestroy()
        {
            if (mkTargetObject != null)
                GameObject.Destroy(mkTargetObject);
            if (mkEndObject != null)
                GameObject.Destroy(mkEndObject);
        }
    }
}
