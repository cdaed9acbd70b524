// Stand-in for the widget library: the root of the interface, which scales it to a fixed virtual height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>The virtual screen height the interface is laid out for.</summary>
	public int activeHeight
	{
		get { return manualHeight; }
	}
}
