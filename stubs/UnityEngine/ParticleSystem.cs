// Stand-in for the Unity engine: ParticleSystem. It keeps its settings and playing state; no particle exists.
// From Play it counts as playing, its time running on the frame clock, until Stop or, when it does not loop,
// until its duration has passed.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool mPlaying;
		float mStartedAt;
		float mTime;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public int particleCount { get { return 0; } }

		public bool isPlaying
		{
			get
			{
				if (mPlaying && !loop && Time.time - mStartedAt >= duration)
				{
					mTime = duration;
					mPlaying = false;
				}
				return mPlaying;
			}
		}

		/// <summary>Seconds since the start of the run (within the duration when looping).</summary>
		public float time
		{
			get
			{
				if (!isPlaying) return mTime;
				float t = Time.time - mStartedAt;
				return loop && duration > 0f ? t % duration : t;
			}
			set
			{
				mTime = value;
				mStartedAt = Time.time - value;
			}
		}

		internal override void BecameActive()
		{
			if (playOnAwake) Play();
		}

		/// <summary>Starts a run from time 0 unless one is going.</summary>
		public void Play()
		{
			if (isPlaying) return;
			mPlaying = true;
			mTime = 0f;
			mStartedAt = Time.time;
		}

		public void Stop()
		{
			mTime = time;
			mPlaying = false;
		}
	}
}
