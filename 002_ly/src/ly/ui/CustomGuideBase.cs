/*
 * Base component for on-screen guides. It stores the data passed to Init and tracks the playing
 * state, which subclasses update by calling the base PlayGuide and StopGuide.
 */
#region
using UnityEngine;

#endregion

namespace ly.ui
{
    public class CustomGuideBase : MonoBehaviour
    {
        protected object mkData;
        protected bool mbIsPlaying;

        public bool IsPlaying
        {
            get { return mbIsPlaying; }
        }

        public virtual void PlayGuide()
        {
            mbIsPlaying = true;
        }

        public virtual void StopGuide()
        {
            mbIsPlaying = false;
        }

        public virtual void Init(object kData)
        {
            mkData = kData;
        }
    }
}
