/*
 * Each frame, moves this UI object to where a world target appears on screen and destroys itself
 * once the target is null.
 */
using UnityEngine;

namespace ly
{
    public class TrackWorldTargetInUI : MonoBehaviour 
    {
        public Transform target;
        public Vector3 Offset = Vector3.zero;
        public Vector3 Size = Vector3.one;

        public void Update()
        {
            if (null != target)
            {
                var wpos = Game.GetInstance().MainInterface.GetCamera().WorldToScreenPoint(target.position + Offset);
                // Keeps the top edge on screen. For example, with a screen height of 720 and
                // Size.y of 40, y is clamped to 680.
                if (wpos.y + Size.y > Screen.height)
                {
                    wpos.y = Screen.height - Size.y;
                }
                var pos = ly.ui.UIManager.GetInstance().UIMain.MainCam.ScreenToWorldPoint(wpos);
                transform.position = pos;
                pos = transform.localPosition;
                // For example, a target at world z 5 gives a local z of 15.
                pos.z = 20.0f - target.position.z;
                transform.localPosition = pos;
            }
            else
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
