/*
 * Declares four empty attribute classes that can only be placed on fields and derive from Unity's
 * PropertyAttribute, so a field can be tagged.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class AudioNamePropertyAttribute : PropertyAttribute 
{

}

[AttributeUsage(AttributeTargets.Field)]
public class AnimationNamePropertyAttribute : PropertyAttribute 
{

}

[AttributeUsage(AttributeTargets.Field)]
public class BoneNamePropertyAttribute : PropertyAttribute 
{
	
}

[AttributeUsage(AttributeTargets.Field)]
public class EffectNamePropertyAttribute : PropertyAttribute 
{
	
}
