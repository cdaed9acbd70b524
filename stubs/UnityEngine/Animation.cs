// Stand-in for the Unity engine: the legacy Animation component, its states, clips and events.
// Nothing moves. The component keeps its clips and one state per clip. A state's time changes only when it is set
// (the game's AnimationController drives it by hand). A played state counts as playing until Stop, or, when it
// neither loops nor clamps forever, until its length (at its speed) has passed on the frame clock.
// On a placeholder model (a prefab that is not in the repo) a clip looked up by name grows: a blank clip of
// PlaceholderClipLength seconds, so that code waiting for its end sees time pass.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		public const float PlaceholderClipLength = 1f;

		List<AnimationState> mStates = new List<AnimationState>();
		// States waiting for the playing ones to end (CrossFadeQueued).
		List<AnimationState> mQueued = new List<AnimationState>();

		/// <summary>The default clip (the first one added), played by Play().</summary>
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		/// <summary>The states of this component (a copy made by Instantiate gets states of its own).</summary>
		List<AnimationState> States
		{
			get
			{
				for (int i = 0; i < mStates.Count; i++)
				{
					if (mStates[i].mAnimation != this) mStates[i] = mStates[i].CopyFor(this);
				}
				mQueued.RemoveAll(s => s.mAnimation != this);
				return mStates;
			}
		}

		AnimationState Find(string name)
		{
			AnimationState found = States.Find(s => s.name == name);
			if (found == null && name != null && gameObject.mPlaceholder)
			{
				AnimationClip blank = new AnimationClip();
				blank.name = name;
				blank.length = PlaceholderClipLength;
				AddClip(blank, name);
				found = States.Find(s => s.name == name);
			}
			return found;
		}

		public AnimationState this[string name] { get { return Find(name); } }

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s == null ? null : s.clip;
		}

		public void AddClip(AnimationClip newClip, string newName)
		{
			RemoveClip(newName);
			States.Add(new AnimationState(this, newClip, newName));
			if (clip == null) clip = newClip;
		}

		public void RemoveClip(string name)
		{
			States.RemoveAll(s => s.name == name);
		}

		public bool isPlaying
		{
			get
			{
				Promote();
				return States.Exists(s => s.enabled);
			}
		}

		public bool IsPlaying(string name)
		{
			Promote();
			AnimationState s = States.Find(x => x.name == name);
			return s != null && s.enabled;
		}

		public bool Play()
		{
			AnimationClip c = clip;
			AnimationState s = c == null ? null : States.Find(x => x.clip == c);
			return s != null && Play(s.name);
		}

		/// <summary>Starts the state (from its start unless it is already playing) and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in States)
			{
				if (o != s) o.Halt();
			}
			mQueued.Clear();
			s.Start();
			return true;
		}

		/// <summary>As Play: the fade itself is not shown, the others stop at once.</summary>
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		/// <summary>Plays the state once the playing ones have ended (at once when none plays).</summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			AnimationState s = Find(animation);
			if (s == null) return null;
			Promote();
			if (!States.Exists(x => x.enabled)) Play(animation);
			else if (!mQueued.Contains(s)) mQueued.Add(s);
			return s;
		}

		/// <summary>Starts the first queued state once nothing else plays.</summary>
		void Promote()
		{
			if (mQueued.Count == 0 || States.Exists(s => s.enabled)) return;
			AnimationState next = mQueued[0];
			mQueued.RemoveAt(0);
			next.Start();
		}

		public void Stop()
		{
			mQueued.Clear();
			foreach (AnimationState s in States) s.Halt();
		}
	}

	public class AnimationState
	{
		internal Animation mAnimation;
		float mPlayedAt;
		bool mEnabled;
		float mSpeed = 1f;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			mAnimation = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		internal AnimationState CopyFor(Animation owner)
		{
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.mAnimation = owner;
			return copy;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }

		/// <summary>Changing the speed keeps the part of the clip already played.</summary>
		public float speed
		{
			get { return mSpeed; }
			set
			{
				if (mEnabled && Ends && mSpeed != 0f && value != 0f) mPlayedAt = Time.time - (Time.time - mPlayedAt) * mSpeed / value;
				mSpeed = value;
			}
		}

		/// <summary>Playing: started and not stopped, and not yet past its end when it does not loop or clamp forever.</summary>
		public bool enabled
		{
			get
			{
				if (mEnabled && Ends && mSpeed != 0f && Time.time >= mPlayedAt + length / Mathf.Abs(mSpeed)) mEnabled = false;
				return mEnabled;
			}
			set
			{
				if (value) Start();
				else mEnabled = false;
			}
		}

		bool Ends
		{
			get { return wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong && wrapMode != WrapMode.ClampForever; }
		}

		internal void Start()
		{
			if (enabled) return;
			mEnabled = true;
			time = 0f;
			mPlayedAt = Time.time;
		}

		internal void Halt()
		{
			mEnabled = false;
		}
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		/// <summary>Kept with the clip; with no model playing, events are not sent.</summary>
		public void AddEvent(AnimationEvent evt)
		{
			mEvents.Add(evt);
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}
}
