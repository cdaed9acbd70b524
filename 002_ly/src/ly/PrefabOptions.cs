/*
 * Unity component that holds an AnimationTrigger array set in the editor; its Start does nothing.
 */
using UnityEngine;

namespace ly
{
    public class PrefabOptions : MonoBehaviour
    {
        public AnimationTrigger[] AnimationTriggerSet;
        public void Start()
        {
        }
    }
}
