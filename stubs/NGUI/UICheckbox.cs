// Stand-in for the widget library: a checkbox, or a radio button when radioButtonRoot is set. A tap (OnClick, see
// UICamera) toggles it; a radio button that is checked stays checked. Checking a radio button unchecks the others
// under the same root. Each change raises onStateChange, with UICheckbox.current set to the box that changed.
// SetChecked and Param are members our copy of the library added: SetChecked changes the state (and the radio
// group) without raising onStateChange. A checkbox with no radio root is a plain checkbox, as the library's is: a tap
// on a checked one unchecks it. The radio root names another object (a tab group's parent), which a missing prefab's
// placeholder does not hold, so it is a property, which the placeholder does not fill with a blank child of its own.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	/// <summary>The checkbox whose onStateChange is running.</summary>
	public static UICheckbox current;

	public OnStateChange onStateChange;
	public Transform radioButtonRoot { get; set; }
	public object Param;

	bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value, true); }
	}

	public bool SetChecked
	{
		set { Set(value, false); }
	}

	void OnClick()
	{
		if (!enabled) return;
		if (radioButtonRoot != null && mChecked) return;
		isChecked = !mChecked;
	}

	void Set(bool state, bool notify)
	{
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
			{
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false, notify);
			}
		}
		if (mChecked == state) return;
		mChecked = state;
		if (notify && onStateChange != null)
		{
			UICheckbox previous = current;
			current = this;
			onStateChange(state);
			current = previous;
		}
	}
}
