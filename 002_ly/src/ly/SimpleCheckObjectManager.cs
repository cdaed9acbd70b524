/*
 * Singleton registry that creates distance-check components and polls them. GetInstance returns
 * null until InitInstance has run. AddDistanceCheck attaches a 2D or 3D check to the source object
 * and registers it, and components remove themselves when destroyed. Update checks only one
 * component per call, cycling round-robin, so with N entries each one is checked every N calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ly
{
    public class SimpleCheckObjectManager
    {
        public enum DisCheckType
        {
            DCT_NONE,
            DCT_2d,
            DCT_3d,
        }


        public delegate void delOnHitTarget(SimpleCheckComponent kCaller);

        List<SimpleCheckComponent> mkAllObjects;

        /// <summary>
        /// Index of the last polled component. It starts at -1 so that the first Update checks
        /// index 0.
        /// </summary>
        public int miCheckIdx;

        static SimpleCheckObjectManager SInstance = null;

        public SimpleCheckObjectManager()
        {
            mkAllObjects = new List<SimpleCheckComponent>();
            miCheckIdx = -1;
        }
                                
		public static void InitInstance()
		{
			if(SInstance == null)
			{
                SInstance = new SimpleCheckObjectManager();
                SInstance.Init();
			}
		}
        
    	public static SimpleCheckObjectManager GetInstance()
		{
            return SInstance;
		}

		void Init()
		{
		}

        /// <summary>
        /// fSqrCheckDis is a squared distance. Returns null for a null object or for DCT_NONE, and
        /// in that case nothing is registered.
        /// </summary>
        public DistanceCheck AddDistanceCheck(GameObject kSrcObject, GameObject kTarObject, float fSqrCheckDis, DisCheckType eType, delOnHitTarget kHitCB, object kData)
        {
            if (kSrcObject == null || kTarObject == null)
                return null;

            DistanceCheck kRetVal = null;
            switch (eType)
            {
                case DisCheckType.DCT_2d:
                    kRetVal = kSrcObject.AddComponent<DistanceCheck2D>();
                    break;
                case DisCheckType.DCT_3d:
                    kRetVal = kSrcObject.AddComponent<DistanceCheck3D>();
                    break;
            }

            if (kRetVal != null)
            {
                kRetVal.mkTarget = kTarObject;
                kRetVal.SetHitCB(kHitCB);
                kRetVal.mkData = kData;

                kRetVal.SetCheckRange(fSqrCheckDis);

                mkAllObjects.Add(kRetVal);
            }

            return kRetVal;
        }

        public bool RemoveFlyToTargetObj(SimpleCheckComponent kComponent)
        {
            return mkAllObjects.Remove(kComponent);
        }

        public void Update()
        {
            if (mkAllObjects.Count <= 0)
                return;
            
            // The modulo keeps the index valid after removals shrink the list. For example, an
            // index of 4 with 3 entries wraps to 2.
            miCheckIdx = (miCheckIdx + 1) % mkAllObjects.Count;

            SimpleCheckComponent kComponent = mkAllObjects[miCheckIdx];
            // Unity makes a destroyed component compare equal to null, so such an entry is
            // skipped.
            if (kComponent != null)
            {
                kComponent.Check();
            }
        }
    }
}
