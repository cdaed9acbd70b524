/*
 * Creates a guide driver on InitUI, and has it refresh its guide group on every reset and whenever
 * the guide manager reports that a window became active.
 */
using UnityEngine;

using ly;
using ly.ui;

namespace ly.ui
{
	public class UIGuideWindow : UIBaseWindow 
	{
		public UIWindowGuideDriver mkGuideDriver;

		protected override void InitUI()
		{
			base.InitUI();

			mkGuideDriver = UIWindowGuideDriver.CreateDriver(this);
		}

		protected override void ResetUI()
		{
			base.ResetUI();

			if (null != mkGuideDriver)
			{
				mkGuideDriver.UpdateGuideGroup();

				// Added on every reset and removed in Hide.
				WindowGuideManager.GetInstance().mkOnWindowActive += OnWindowActive;
			}
		}

		public override void Hide()
		{
			base.Hide();

			if (null != mkGuideDriver)
			{
				WindowGuideManager.GetInstance().mkOnWindowActive -= OnWindowActive;
			}
		}

		private void OnWindowActive()
		{
			if (null != mkGuideDriver)
			{
				mkGuideDriver.UpdateGuideGroup();
			}
		}
	}
}
