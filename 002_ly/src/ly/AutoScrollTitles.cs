/*
 * Shows an actor's titles on up to three Sprite3D slots named Title0 to Title2, rotating the
 * starting title every Duration seconds once there are more than three. Title effects load
 * asynchronously through TitleManager and are cached per type_idx in mEffects, while mEffectReq
 * records ids already requested. OnEffectLoaded stores the result and attaches it to whichever
 * slot currently shows that title. AddTitle and DelTitle reset the start index and redraw.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace ly
{
	public class AutoScrollTitles : MonoBehaviour
	{
		public float		Duration = 5f;
		public global::Actor	Owner;
		
		/// <summary>
		/// Effect objects keyed by title type_idx; an entry may hold null and is then treated as
		/// not loaded.
		/// </summary>
		private Dictionary<uint, GameObject> mEffects = new Dictionary<uint, GameObject>();
		private List<zenvodor.app.title.TitleTypeInfo> mTitles = new List<zenvodor.app.title.TitleTypeInfo>();

		Sprite3D[] sp3d = new Sprite3D[3];
		GameObject[] effects = new GameObject[3];
		/// <summary>
		/// Once added, an id is never removed here, so each title type's effect is requested at
		/// most once per component.
		/// </summary>
		private Dictionary<uint, bool> mEffectReq = new Dictionary<uint, bool>();
		private int mFirstIndex;
		private float time = 0;

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Awake()
		{
			// A missing child leaves that slot null and its rendering untouched.
			for(int i=0; i<3; ++i)
			{
				Transform tm = this.transform.Find("Title"+i);
				if(null != tm)
				{
					sp3d[i] = tm.GetComponent<Sprite3D>();
					sp3d[i].RenderEnable = false;
				}
			}
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Update()
		{
			// With three or fewer titles everything fits, so no rotation timer runs.
			if(mTitles.Count <= 3)
				return;

			if(time < Duration)
			{
				time += UnityEngine.Time.deltaTime;
				return;
			}

			if( mTitles.Count==0 )
				return;

			time = 0;

			// Advances the window by one and wraps, e.g. five titles with start 4 go to start 0.
			this.mFirstIndex = (this.mFirstIndex+1)%this.mTitles.Count;


			UpdateTitles();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void AddTitle(uint id)
		{
			zenvodor.app.title.TitleTypeInfo info = TitleManager.GetInstance().GetTitleTypeInfo(id);
			if(null != info)
			{
				this.mTitles.Add(info);
			}

			this.mFirstIndex = 0;
			UpdateTitles();
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public void DelTitle(uint id)
		{
			zenvodor.app.title.TitleTypeInfo info = TitleManager.GetInstance().GetTitleTypeInfo(id);
			if(null != info)
			{
				this.mTitles.Remove(info);
				if(mEffects.ContainsKey(info.type_idx) && null != mEffects[info.type_idx])
					mEffects[info.type_idx].SetActive(false);
			}

			this.mFirstIndex = 0;
			UpdateTitles();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void UpdateTitles()
		{
			if( mTitles.Count==0 )
			{
				for(int i=0; i<3; ++i)
				{
					if(null!=sp3d[i])
						sp3d[i].SetTexute(null);
				}
				return;
			}

			// The loop covers at least three slots and at least every title, so slots beyond the
			// title count are cleared and titles beyond the third have their effects hidden.
			int num = 3;

			if( num<mTitles.Count )
				num = mTitles.Count;

			for(int i=0; i<num; ++i)
			{
				// With start 2 and five titles the slots show indices 2, 3, 4, and iterations 3
				// and 4 hide the effects of titles 0 and 1.
				int index = (mFirstIndex + i)%mTitles.Count;

				string effecticon = mTitles[index].effect;
				uint type_idx = mTitles[index].type_idx;

				if(i<mTitles.Count && i<3)
				{
					sp3d[i].Scale = 1.4f;

					ItemManager.GetInstance().GetItemIcon(sp3d[i], mTitles[index].icon);
					if(""!=mTitles[index].effect)
					{
						if(mEffects.ContainsKey(type_idx) && null != mEffects[type_idx])
						{
							// The effect moves under the slot sprite, slightly in front at local z
							// -0.1.
							mEffects[type_idx].transform.parent = sp3d[i].transform;
							mEffects[type_idx].SetActive(true);
							mEffects[type_idx].transform.localPosition = new Vector3(0, 0, -0.1f);
							mEffects[type_idx].transform.localScale = Vector3.one;
						}
						else
						{
							// A null cached entry is dropped so the load callback adds a fresh
							// one.
							mEffects.Remove(type_idx);
							if(!this.mEffectReq.ContainsKey(type_idx))
							{
								this.mEffectReq.Add(type_idx, false);
								TitleManager.GetInstance().GetTitleEffect(mTitles[index], this.OnEffectLoaded);
							}
						}
					}
				
				}
				else
				{
					if(i<3 && null!=sp3d[i])
					{
						sp3d[i].SetTexute(null);
					}

					if(i<mTitles.Count && mEffects.ContainsKey(type_idx) && null != mEffects[type_idx])
					{
						mEffects[type_idx].SetActive(false);
					}
				}
			}
		}


		[MethodImpl (MethodImplOptions.NoInlining)]
		protected void UpdateTitleEffect(uint type_idx)
		{			
			for(int i=0; i<3; ++i)
			{
				if(i<mTitles.Count)
				{									
					int index = (mFirstIndex + i)%mTitles.Count;						
					string effecticon = mTitles[index].effect;
					uint idx = mTitles[index].type_idx;

					if(idx == type_idx)
					{
						if(mEffects.ContainsKey(idx) && null != mEffects[idx])
						{
							mEffects[idx].transform.parent = sp3d[i].transform;
							mEffects[idx].SetActive(true);
							mEffects[idx].transform.localPosition = new Vector3(0, 0, -0.1f);
							mEffects[idx].transform.localScale = Vector3.one;
						}					
					}
				}
			}	
		}

		/// <summary>
		/// Replaces any existing effect object for the type by destroying it, stores the new one
		/// inactive and lets UpdateTitleEffect activate it only if a slot currently shows that
		/// title.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected void OnEffectLoaded(zenvodor.app.title.TitleTypeInfo info, GameObject obj)
		{
			if(mEffects.ContainsKey(info.type_idx))
			{
				if(null!=mEffects[info.type_idx])
					GameObject.DestroyObject(mEffects[info.type_idx]);
				
				mEffects[info.type_idx] = obj;
			}
			else
			{
				mEffects.Add(info.type_idx, obj);
			}


			mEffects[info.type_idx].name = "effect "+info.type_idx;
			mEffects[info.type_idx].SetActive(false);

			this.UpdateTitleEffect(info.type_idx);
		}
	}
}
