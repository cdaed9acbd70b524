// Stand-in for the Unity engine: a load that finishes later (a level load finishes at the end of its frame).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction, IWait
	{
		bool mDone;

		public bool isDone { get { return mDone; } }
		public float progress { get { return mDone ? 1f : 0f; } }
		bool IWait.Done { get { return mDone; } }

		internal void Finish()
		{
			mDone = true;
		}
	}
}
