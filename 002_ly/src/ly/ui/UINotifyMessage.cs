/*
 * A self-destroying floating message: ShowText sets the text, stops any running tweens, makes the
 * panel opaque and starts the timer. Once Update sees DisplayTime seconds pass, it starts a
 * 0.4-second fade to transparent and a 120-unit upward move. The alpha tween's finish callback
 * then destroys the game object.
 */
using UnityEngine;

namespace ly.ui {
    public class UINotifyMessage : MonoBehaviour {
        public float DisplayTime = 1.0f;
        private float mTime = 0.0f;
        private TweenAlpha alpha = null;
        private TweenScale scale = null;
        private TweenPosition pos = null;
        private UILabel label = null;
        private UIPanel panel = null;
        private Transform Root;

        private bool enable = false;

        public void Awake() {
            label = this.transform.GetComponentInChildren<UILabel>();
            alpha = this.transform.GetComponent<TweenAlpha>();
            scale = this.transform.GetComponent<TweenScale>();
            pos = this.transform.GetComponent<TweenPosition>();
            panel = this.transform.GetComponent<UIPanel>();
            Root = this.transform.Find("Root").transform;
            if (null != alpha) {
                // The alpha tween calls FinishDisplay by name on this object when it ends, which
                // is what removes the message.
                alpha.callWhenFinished = "FinishDisplay";
                alpha.eventReceiver = gameObject;
            }
        }

        public void Update() {
            if (!enable) {
                return;
            }
            // enable is cleared here so the fade and move start once; later frames return early
            // until ShowText is called again.
            if (mTime >= DisplayTime) {
                enable = false;
                if (null != alpha) {
                    alpha.Reset();
                    alpha.from = 1.0f;
                    alpha.to = 0.0f;
                    alpha.duration = 0.4f;
                    alpha.enabled = true;
                }
                if (null != pos) {
                    // Moves from the current position to 120 units higher over the same 0.4
                    // seconds as the fade.
                    pos.from = this.transform.localPosition;
                    pos.to = this.transform.localPosition;
                    pos.to.y += 120;
                    pos.duration = 0.4f;
                    pos.enabled = true;
                }
            }
            mTime += Time.deltaTime;
        }
        
        public void ShowText(string text) {
            if (null != label) {
                label.text = text;
            }
            if (null != alpha) {
                alpha.enabled = false;
            }
            if (null != pos) {
                pos.enabled = false;
            }
            if (null != panel) {
                // Restores full opacity in case an earlier fade had already started.
                panel.alpha = 1.0f;
            }
            // Restarting the timer lets a repeated ShowText keep the message up for a fresh
            // DisplayTime.
            mTime = 0.0f;
            enable = true;
            
        }

        public void SetLocalPosition(Vector3 pos) {
            this.transform.localPosition = pos;
        }
        // For animation call back
        public void FinishDisplay() {
            GameObject.Destroy(this.gameObject);
        }
    }
}
