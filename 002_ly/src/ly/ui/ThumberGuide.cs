/*
 * Shows a finger-and-thumb hint animation under a child named ThumRoot, and starts or stops it
 * along with the base play state.
 */
#region
using UnityEngine;
#endregion

namespace ly.ui
{
	public class ThumberGuide : CustomGuideBase
	{
		private Transform mkRoot;
		private Transform mkFinger;

		private Transform mkThumber;

		private static readonly Vector3 SDefaluPos = new Vector3(0f, 0f, -1f);

		private void Awake()
		{
			// Init finds the child transforms and ends by calling StopGuide, so the guide starts
			// hidden and still.
			Init(null);
		}

		public override void PlayGuide()
		{
			base.PlayGuide();

			mkRoot.animation.enabled = true;
			mkRoot.animation.Play();
			mkRoot.localPosition = Vector3.zero;
			mkFinger.gameObject.SetActive(true);
			// Both play and stop reset the thumb to SDefaluPos, (0, 0, -1).
			mkThumber.localPosition = SDefaluPos;
		}

		public override void StopGuide()
		{
			base.StopGuide();
			mkRoot.animation.Stop();
			mkRoot.animation.enabled = false;
			mkRoot.localPosition = Vector3.zero;
			mkFinger.gameObject.SetActive(false);
			mkThumber.localPosition = SDefaluPos;
		}

		public override void Init(object kData)
		{
			base.Init(kData);

			mkRoot = transform.Find("ThumRoot");
			mkFinger = transform.Find("ThumRoot/Finger");
			mkThumber = transform.Find("ThumRoot/Thumb");

			StopGuide();
		}
	}
}
