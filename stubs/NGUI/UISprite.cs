// Stand-in for the widget library: a sprite from an atlas. It keeps the sprite name, fill type, direction and amount;
// drawing does nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	public UIAtlas atlas;
	public string spriteName;
	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;

	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
