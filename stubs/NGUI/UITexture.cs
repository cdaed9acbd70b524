// Stand-in for the widget library: a widget showing a whole texture. It keeps the texture and its uv rectangle;
// drawing does nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
