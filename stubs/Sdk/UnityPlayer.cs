// Stand-in for the Unity player's Java class com.unity3d.player.UnityPlayer, through which a Java SDK
// calls back into the game: UnitySendMessage sends the message to the game object of that name.
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static void UnitySendMessage(string gameObject, string methodName, string message)
		{
			GameObject target = GameObject.Find(gameObject);
			if (target != null)
				target.SendMessage(methodName, message);
		}
	}
}
