/*
 * Components polled by SimpleCheckObjectManager that call a hit callback when a condition holds.
 * Check skips disabled components, and OnDestroy unregisters the component from the manager. The
 * distance checks compare the squared distance from this object to the target plus offset against
 * mfCheckRange. They measure either on the X/Z plane or in full 3D.
 */
using UnityEngine;

namespace ly
{
    public class SimpleCheckComponent : MonoBehaviour
    {
        protected SimpleCheckObjectManager.delOnHitTarget mkOnHit = null;
        public object mkData = null;

        public void SetHitCB(SimpleCheckObjectManager.delOnHitTarget kOnHit)
        {
            mkOnHit = kOnHit;
        }

        public void Check()
        {
            if (!enabled)
                return;

            DoCheck();
        }

        protected virtual void DoCheck()
        {
        }

        protected void CallHit()
        {
            // Fires on each poll while the condition holds, until the component is disabled or
            // destroyed.
            if (mkOnHit != null)
                mkOnHit(this);
        }

		void OnDestroy()
		{
            SimpleCheckObjectManager.GetInstance().RemoveFlyToTargetObj(this);
		}
    }

    public class DistanceCheck : SimpleCheckComponent
    {
        public GameObject mkTarget = null;
        /// <summary>
        /// Holds a squared distance, which is compared directly with sqrMagnitude.
        /// </summary>
        public float mfCheckRange;
        public Vector3 mkTargetOffset;

        public DistanceCheck()
        {
            mkTargetOffset = Vector3.zero;
        }

        public void SetCheckRange(float fCheckRange)
        {
            mfCheckRange = fCheckRange;
        }
    }

    public class DistanceCheck2D : DistanceCheck
    {
        protected override void DoCheck()
        {
            if (mkTarget == null)
            {
                // A missing or destroyed target counts as a hit, the same as being in range.
                CallHit();
                return;
            }

            Vector3 kSrcPos = transform.position;
            Vector3 kTarPos = mkTarget.transform.position + mkTargetOffset;
            // Height is ignored. For example, a source at (0,5,0) and a target at (1,0,1) give 2,
            // which is within a range of 4.
            Vector2 kVecSub = new Vector2((kTarPos.x - kSrcPos.x), (kTarPos.z - kSrcPos.z));
            if (kVecSub.sqrMagnitude <= mfCheckRange)
            {
                CallHit();
            }
        }
    }

    public class DistanceCheck3D : DistanceCheck
    {
        protected override void DoCheck()
        {
            if (mkTarget == null || (mkTarget.transform.position + mkTargetOffset - transform.position).sqrMagnitude <= mfCheckRange)
            {
                CallHit();
            }
        }
    }
}
