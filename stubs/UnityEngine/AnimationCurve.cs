// Stand-in for the Unity engine: AnimationCurve, a curve through keys evaluated with cubic Hermite segments.
// Keys get smooth tangents: the slope between their neighbours, flat at the ends.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationCurve
	{
		struct Key
		{
			internal float mTime, mValue, mTangent;
		}

		readonly List<Key> mKeys = new List<Key>();

		/// <summary>The key's index, or -1 when a key already stands at that time.</summary>
		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < mKeys.Count && mKeys[i].mTime < time) i++;
			if (i < mKeys.Count && mKeys[i].mTime == time) return -1;
			mKeys.Insert(i, new Key { mTime = time, mValue = value });
			for (int j = 0; j < mKeys.Count; j++)
			{
				Key k = mKeys[j];
				k.mTangent = j == 0 || j == mKeys.Count - 1 ? 0f
					: (mKeys[j + 1].mValue - mKeys[j - 1].mValue) / (mKeys[j + 1].mTime - mKeys[j - 1].mTime);
				mKeys[j] = k;
			}
			return i;
		}

		/// <summary>The curve's value at time (the end keys' values outside them).</summary>
		public float Evaluate(float time)
		{
			if (mKeys.Count == 0) return 0f;
			if (time <= mKeys[0].mTime) return mKeys[0].mValue;
			Key last = mKeys[mKeys.Count - 1];
			if (time >= last.mTime) return last.mValue;
			int i = 1;
			while (mKeys[i].mTime < time) i++;
			Key a = mKeys[i - 1], b = mKeys[i];
			float dt = b.mTime - a.mTime;
			float s = (time - a.mTime) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.mValue + (s3 - 2f * s2 + s) * dt * a.mTangent
				+ (-2f * s3 + 3f * s2) * b.mValue + (s3 - s2) * dt * b.mTangent;
		}
	}
}
