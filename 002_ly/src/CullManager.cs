using System.Collections.Generic;
using UnityEngine;
using ly;

/// <summary>
/// Keeps the other actors that are on screen and shows only the nearest SMaxVisible of them in the
/// main map (or none when the player hides other players), so a crowded map stays cheap to draw.
/// </summary>
public class CullManager
{
	public const int SMaxVisible = 20;

	static CullManager mInstance;

	List<Actor> mkOnScreen = new List<Actor>();

	public static CullManager GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = new CullManager();
		}
		return mInstance;
	}

	/// <summary>
	/// The on-screen reports come from the actors themselves; no server message is needed.
	/// </summary>
	public void RigisterAllMessage()
	{
	}

	public void Clear()
	{
		mkOnScreen.Clear();
	}

	public void OnVisible(Actor kActor)
	{
		if (!mkOnScreen.Contains(kActor))
		{
			mkOnScreen.Add(kActor);
		}
		Sort();
	}

	public void OnInVisible(Actor kActor)
	{
		mkOnScreen.Remove(kActor);
		Sort();
	}

	public void Sort()
	{
		mkOnScreen.RemoveAll(a => a == null);
		Actor kLocal = Game.GetInstance().GetLocalPlayer();
		if (kLocal != null)
		{
			Vector3 kPos = kLocal.transform.position;
			mkOnScreen.Sort((a, b) => (a.transform.position - kPos).sqrMagnitude.CompareTo((b.transform.position - kPos).sqrMagnitude));
		}
		bool bHide = GlobalSettings.GetInstance().HidePlayers;
		for (int i = 0; i < mkOnScreen.Count; ++i)
		{
			mkOnScreen[i].ActorVisible(!bHide && i < SMaxVisible);
		}
	}
}
