/*
 * Serializable record pairing an animation id with a time and a function name.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class AnimationTrigger
{
	public Actor.EAnimation id;

	public float time;

	public string function;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public AnimationTrigger()
	{
	}
}
