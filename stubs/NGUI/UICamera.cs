// Stand-in for the widget library: the camera component that turns touches on widgets into messages sent to their
// objects (OnPress, OnClick, OnSelect, OnInput ...). There is no ray cast: the start program and the tests name the
// object that is touched, through these entry points:
//   UICamera.Press(go, true/false)  press or release the object (a press also selects it)
//   UICamera.Click(go)              a tap: OnPress(true), OnPress(false), then OnClick
//   UICamera.Type(go, text)         select the input and type text into it (OnInput; UIInput appends it)
//   UICamera.Submit(go)             select the object and press Return (OnInput "\n"; UIInput submits)
// A touch on an inactive object, or on one whose colliders are all switched off, reaches nothing.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Our copy of the library: while false, drag and drop messages are not delivered.</summary>
	public static bool enableDragdrop = true;

	/// <summary>Receives a copy of every message; OnClick comes with the clicked object's name.</summary>
	public static GameObject genericEventHandler;

	/// <summary>-1 is the left mouse button (the only touch the stand-in makes).</summary>
	public static int currentTouchID = -1;

	/// <summary>The object under the touch (the pressed one, while pressed).</summary>
	public static GameObject hoveredObject;

	static GameObject mSelected;
	static GameObject mPressed;

	public bool stickyPress = true;
	public float rangeDistance = -1f;

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	/// <summary>The selected object; a change sends OnSelect(false) to the old one and OnSelect(true) to the new.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>Whether a touch is on a widget now.</summary>
	public static bool HasTouchUILayer()
	{
		return mPressed != null;
	}

	/// <summary>The UI camera that draws the layer, or null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		foreach (UICamera uc in FindObjectsOfType<UICamera>())
		{
			Camera cam = uc.GetComponent<Camera>();
			if (cam != null && (cam.cullingMask & (1 << layer)) != 0) return uc;
		}
		return null;
	}

	/// <summary>Sends a message to the object and a copy to the generic event handler.</summary>
	internal static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (!enableDragdrop && (funcName == "OnDrag" || funcName == "OnDrop")) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go)
			genericEventHandler.SendMessage(funcName, obj ?? go.name, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Whether a touch can reach the object: it is active and has no collider, or one that is on.</summary>
	internal static bool IsTouchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length == 0) return true;
		foreach (Collider c in colliders)
		{
			if (c.enabled) return true;
		}
		return false;
	}

	public static void Press(GameObject go, bool pressed)
	{
		if (pressed)
		{
			if (!IsTouchable(go)) return;
			mPressed = go;
			hoveredObject = go;
			selectedObject = go;
			Notify(go, "OnPress", true);
		}
		else
		{
			if (mPressed != go) return;
			mPressed = null;
			Notify(go, "OnPress", false);
			hoveredObject = null;
		}
	}

	public static void Click(GameObject go)
	{
		if (!IsTouchable(go)) return;
		Press(go, true);
		Press(go, false);
		Notify(go, "OnClick", null);
	}

	public static void Type(GameObject go, string text)
	{
		if (!IsTouchable(go) || go.GetComponent<UIInput>() == null) return;
		selectedObject = go;
		Notify(go, "OnInput", text);
	}

	public static void Submit(GameObject go)
	{
		Type(go, "\n");
	}
}
