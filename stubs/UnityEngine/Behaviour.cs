// Stand-in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		/// <summary>Awake has run (the object was active once since the component was added).</summary>
		internal bool mAwoken;
		/// <summary>OnEnable was delivered and OnDisable not yet: the behaviour takes part in the frame.</summary>
		internal bool mRunning;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (value == mEnabled) return;
				mEnabled = value;
				if (value && !mRunning && mAwoken && !mDestroyed && gameObject.activeInHierarchy) Enable();
				else if (!value && mRunning) Disable();
			}
		}

		public bool isActiveAndEnabled { get { return mEnabled && gameObject.activeInHierarchy; } }

		internal override void BecameActive()
		{
			if (!mAwoken)
			{
				mAwoken = true;
				OnAwake();
			}
			if (mEnabled && !mRunning && !mDestroyed && gameObject.activeInHierarchy) Enable();
		}

		internal override void BecameInactive()
		{
			if (mRunning) Disable();
		}

		void Enable()
		{
			mRunning = true;
			OnEnabled();
		}

		void Disable()
		{
			mRunning = false;
			OnDisabled();
		}

		internal virtual void OnAwake()
		{
		}

		internal virtual void OnEnabled()
		{
		}

		internal virtual void OnDisabled()
		{
		}
	}
}
