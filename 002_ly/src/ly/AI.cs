/*
 * Base for periodic AI: subclasses override Active, which Update calls at most once per Delta
 * seconds while enabled. The Enabled setter calls OnEnable or OnDisabel only when the value really
 * changes.
 */
using UnityEngine;


namespace ly
{
	public class AI
	{
		public static bool SAllEnable = true;
		protected float mTime = 0;
		private bool mEnabled = false;
		public float Delta;

		public AI()
		{
			mTime = 0;
			mEnabled = false;
		}

		public virtual void Update()
		{
			if (!mEnabled || !SAllEnable)
			{
				return;
			}
			mTime += Time.deltaTime;
			// Leftover time is discarded on reset. With a Delta of 0.5 and frames of 0.3 seconds,
			// Active fires every second frame.
			if (mTime < Delta)
			{
				return;
			}
			mTime = 0f;
			Active();
		}

		public bool Enabled
		{
			get
			{
				return mEnabled;
			}
			set
			{
				if (mEnabled != value)
				{
					mEnabled = value;
					if (mEnabled)
					{
						OnEnable();
					}
					else
					{
						OnDisabel();
					}
				}
			}
		}

		public virtual void OnEnable()
		{
		}

		public virtual void OnDisabel()
		{
		}

		public virtual void Active()
		{
		}
		public virtual void BeAttack(Skill.Damage dam)
		{
		}
	}
}
