// Stand-in for the widget library: tweens the alpha from "from" to "to": the panel's on a panel, else that of every
// widget of the object and below it.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float alpha
	{
		get
		{
			UIPanel[] panels = GetComponents<UIPanel>();
			if (panels.Length > 0) return panels[0].alpha;
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			return widgets.Length > 0 ? widgets[0].alpha : 1f;
		}
		set
		{
			UIPanel[] panels = GetComponents<UIPanel>();
			if (panels.Length > 0)
			{
				panels[0].alpha = value;
				return;
			}
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		alpha = from * (1f - factor) + to * factor;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Prepare<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.Launch();
		return comp;
	}
}
