/*
 * Holds serializable playback settings for one animation, keyed by an Actor.EAnimation id. A new
 * instance starts with an empty name, a 0.2 fade-in time and StopAll play mode.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class AnimationOptions
{
	public Actor.EAnimation id;

	[HideInInspector]
	public string name;

	[HideInInspector]
	public float speed;

	[HideInInspector]
	public AnimationState clip;

	public float stdSpeed;

	public float fadeInTime;

	public float animationSpeed;

	public PlayMode playMode;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public AnimationOptions()
	{
		name = "";
		fadeInTime = 0.2f;
		playMode = PlayMode.StopAll;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Clone(AnimationOptions src)
	{
		id = src.id;
		name = src.name;
		speed = src.speed;
		clip = src.clip;
		stdSpeed = src.stdSpeed;
		fadeInTime = src.fadeInTime;
		animationSpeed = src.animationSpeed;
		playMode = src.playMode;
	}
}
