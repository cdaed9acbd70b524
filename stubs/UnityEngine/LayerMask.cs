// Stand-in for the Unity engine: LayerMask and the project's layer names.
// The layer table of the project settings is not in the repo; the engine's built-in layers keep
// their numbers, the layers our code names by string get the free numbers from 8 up, and the camp
// trigger layers sit at 28-31, where Skill.CaculateCamp's masks and Game.BaseLayer put them.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] sNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Monster", "Npc", "AirWall", "Invasion", "UIPreview", "PhysicsBone", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "PlayerGroup0", "MonsterGroup0", "PlayerGroup1", "MonsterGroup1",
		};

		int mMask;

		public static implicit operator int(LayerMask mask) { return mask.mMask; }
		public static implicit operator LayerMask(int mask) { LayerMask m; m.mMask = mask; return m; }

		/// <summary>The layer's number, or -1 for a name that no layer has.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(sNames, layerName);
		}
	}
}
