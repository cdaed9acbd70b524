/*
 * Scrolls one label across a clipped panel, either horizontally or vertically, at ScrollSpeed
 * units per second. When the label has moved fully past the view, it fires FinishDisplayCallback.
 * ShowText resets the label to its start position and computes the end point, and Update moves the
 * label each frame while enable is set. The owner supplies the next text from the callback.
 */
namespace ly.ui
{
    using UnityEngine;

    /// <summary>
    /// 无缝公告滚动
    /// </summary>
    public class UINotifyScrollMessage : MonoBehaviour
    {
        public float ScrollSpeed = 60f;
        public EScrollType ScrollType;
        public deleFinishDisplay FinishDisplayCallback;
        private UILabel label = null;
        private UIPanel panel = null;
        /// <summary>
        /// True while a text is scrolling; the manager reads it to decide whether new text can
        /// start at once.
        /// </summary>
        public bool enable;
        private Vector3 dstPos = Vector3.zero;
        private Vector3 oriPos = Vector3.zero;
        private Vector2 ViewSize = Vector2.zero;
        private Vector3 curPos = Vector3.zero;

        /// <summary>
        /// Needs a UILabel child and a UIPanel on this object. The panel's clip width and height
        /// become the view size.
        /// </summary>
        public void Awake()
        {
            this.label = base.transform.GetComponentInChildren<UILabel>();
            this.panel = base.transform.GetComponent<UIPanel>();
            this.oriPos = this.label.transform.localPosition;
            this.dstPos = this.oriPos;
            this.ViewSize.x = this.panel.clipRange.z;
            this.ViewSize.y = this.panel.clipRange.w;
        }

        public void FinishDisplay()
        {
            if (this.FinishDisplayCallback != null)
            {
                this.FinishDisplayCallback();
            }
        }

        public void SetLocalPosition(Vector3 pos)
        {
            base.transform.localPosition = pos;
        }

        /// <summary>
        /// Horizontal example: a label 200 wide at scale 1 in a view 400 wide gives dstPos.x = -200
        /// - 200 = -400. The label then travels left from its original x until it passes -400.
        /// </summary>
        public void ShowText(string text)
        {
            base.gameObject.SetActive(true);
            if (this.label != null)
            {
                this.label.text = text;
            }
            Vector2 relativeSize = this.label.relativeSize;
            this.dstPos.x = -(relativeSize.x * this.label.transform.localScale.x) - (this.ViewSize.x / 2f);
            this.dstPos.y = (relativeSize.y * this.label.transform.localScale.y) + (this.ViewSize.y / 2f);
            this.curPos = this.oriPos;
            this.enable = true;
        }

        public void Update()
        {
            if (this.enable)
            {
                if (this.ScrollType == EScrollType.ST_HORIZONTAL)
                {
                    if (this.curPos.x > this.dstPos.x)
                    {
                        // The step does not depend on frame rate: at speed 60 the label moves 60
                        // units each second.
                        this.curPos.x -= Time.deltaTime * this.ScrollSpeed;
                    }
                    else
                    {
                        // Cleared before the callback so that the callback can call ShowText and
                        // start the next text.
                        this.enable = false;
                        this.FinishDisplay();
                    }
                }
                else if (this.ScrollType == EScrollType.ST_VERTICAL)
                {
                    // The vertical end point is computed as a positive y, so the label scrolls up
                    // until it reaches that point.
                    if (this.curPos.y < this.dstPos.y)
                    {
                        this.curPos.y += Time.deltaTime * this.ScrollSpeed;
                    }
                    else
                    {
                        this.enable = false;
                        this.FinishDisplay();
                    }
                }
                // Written on every enabled frame, including the last one.
                this.label.transform.localPosition = this.curPos;
            }
        }

        public enum EScrollType
        {
            ST_HORIZONTAL,
            ST_VERTICAL
        }

        public delegate void deleFinishDisplay();
    }
}
