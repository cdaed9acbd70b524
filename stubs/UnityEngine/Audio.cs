// Stand-in for the Unity engine: audio. Nothing is heard. A source keeps its settings and counts as playing from
// Play until Stop, or, when it does not loop, until its clip's length has passed on the frame clock (a blank clip
// from Resources has length 0 and so ends at once).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool mPlaying;
		float mPlayedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		internal override void OnEnabled()
		{
			if (playOnAwake) Play();
		}

		internal override void OnDisabled()
		{
			mPlaying = false;
		}

		public bool isPlaying
		{
			get
			{
				if (mPlaying && !loop && (clip == null || Time.time - mPlayedAt >= clip.length)) mPlaying = false;
				return mPlaying;
			}
		}

		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			mPlaying = true;
			mPlayedAt = Time.time;
		}

		public void Stop()
		{
			mPlaying = false;
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
