/*
 * A money drop that the local player collects in two stages. Init adds a 2D distance check around
 * the drop, but leaves it disabled until BehaviourDelayEnableComponent turns it on after
 * SDelayEnable seconds. When the player comes within range, OnPlayerPicking removes that check,
 * adds a lerp toward the player plus the offset, and adds a tight 3D check. When that 3D check
 * fires, OnPlayerPicked reports the pickup and destroys the entity.
 */
using UnityEngine;

namespace ly
{
    public class MoneyDropEntity : DropEntityBase
    {
        /// <summary>
        /// The distance checks compare these values against squared distances. So SPickDis of 4
        /// means 2 units on the ground plane, and SPickedDis means about 0.1 units.
        /// </summary>
        const float SPickDis = 4.0f;
        const float SDelayEnable = 0.8f;
        const float SFlyDuration = 0.2f;
        const float SPickedDis = 0.010000001f;

        DistanceCheck mkSimpleCheckComponent = null;
        Vector3 mkOffsetPos;

        public MoneyDropEntity(object kData)
            : base(kData)
        {
            mkOffsetPos = Vector3.zero;
        }

        public override bool Init(GameObject kDisplay, Vector3 kPos, Vector3 kTargetOffset)
        {
            bool bRetVal = base.Init(kDisplay, kPos, kTargetOffset);
            if (!bRetVal)
                return false;

            Actor kPlayer = Game.GetInstance().GetLocalPlayer();
            if (kPlayer == null)
                return false;

            mkTargetObject.name = "MoneyObject";
            mkSimpleCheckComponent = SimpleCheckObjectManager.GetInstance().AddDistanceCheck(
                mkTargetObject, 
                kPlayer.gameObject, 
                SPickDis, 
                SimpleCheckObjectManager.DisCheckType.DCT_2d, 
                OnPlayerPicking, 
                this);
            
            if (mkSimpleCheckComponent == null)
                return false;
            
            // The check is disabled at once because Check returns early on disabled components, so
            // nothing can be picked during the delay.
            mkSimpleCheckComponent.enabled = false;
            
            BehaviourDelayEnableComponent kDelayEnableComponent = mkTargetObject.AddComponent<BehaviourDelayEnableComponent>();
            kDelayEnableComponent.Target = mkSimpleCheckComponent;
            kDelayEnableComponent.DelayTime = SDelayEnable;
            kDelayEnableComponent.SetEnable = true;
            mkOffsetPos = kTargetOffset;

            return true;
        }

        void OnPlayerPicking(SimpleCheckComponent kCaller)
        {
            Actor kPlayer = Game.GetInstance().GetLocalPlayer();
            if (kPlayer == null)
                return;

            if (mkTargetObject == null)
                return;

            if (mkSimpleCheckComponent != null)
            {
                // Destroying the 2D check runs its OnDestroy, which removes it from the manager's
                // poll list, so it stops firing.
                Object.Destroy(mkSimpleCheckComponent);
            }

            FlyToTargetLerpComponent kFlyComponent = mkTargetObject.AddComponent<FlyToTargetLerpComponent>();
            kFlyComponent.mfDuration = SFlyDuration;
            kFlyComponent.mkTarget = kPlayer.gameObject;
            kFlyComponent.mkOffsetPos = mkOffsetPos;

            DistanceCheck kDisCheck = SimpleCheckObjectManager.GetInstance().AddDistanceCheck(
                mkTargetObject,
                kPlayer.gameObject,
                SPickedDis,
                SimpleCheckObjectManager.DisCheckType.DCT_3d,
                OnPlayerPicked,
                this);

            // This offset makes the 3D check measure to the same point the fly component aims at.
            // The check fires once the money arrives there, about SFlyDuration seconds later.
            kDisCheck.mkTargetOffset = mkOffsetPos;
        }

        void OnPlayerPicked(SimpleCheckComponent kCaller)
        {
            CallPicked();

            // Destroy unregisters the entity and destroys the root object together with all the
            // components added above.
            Destroy();
        }


        public void SetPickDistance(float fDis)
        {
            if (mkSimpleCheckComponent != null)
            {
                mkSimpleCheckComponent.SetCheckRange(fDis);
            }
        }

    }
}
