// Stand-in for the widget library: a sprite atlas, a material and the named rectangles of the sprites on it.
// Atlases come from prefabs that are not in the repo, so a blank one holds no sprites and stands for the missing
// art: it answers any name with a blank sprite.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name;
		public Rect outer;
	}

	public Material spriteMaterial;
	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary>The sprite of that name, or null; of a blank atlas, a blank sprite.</summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
		{
			if (s.name == name) return s;
		}
		return spriteList.Count == 0 ? new Sprite { name = name } : null;
	}
}
