// Stand-in for the widget library: a slider. It holds a value from 0 to 1 and raises onValueChange when the value
// changes; the foreground is the part drawn up to the value (nothing is drawn).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public Transform foreground;
	public OnValueChange onValueChange;

	float mValue = 1f;

	void Awake()
	{
		if (foreground == null) foreground = transform.Find("Foreground");
	}

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (onValueChange != null) onValueChange(v);
		}
	}
}
