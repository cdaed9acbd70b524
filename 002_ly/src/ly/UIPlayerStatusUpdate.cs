/*
 * A component on each status bar that shows one actor's level, name, portrait, life and mana. The
 * Target setter binds an actor and resets the cached values. Update compares the actor's values
 * with those caches every frame and rewrites only the widgets whose values changed.
 */
namespace	ly

{
	using UnityEngine;
	using ly.ui;

	internal class UIPlayerStatusUpdate : MonoBehaviour
	{
		public Actor mTarget;
		
		private UISlider usLife;
		private UISlider usMana;
		
		private UISprite uspLife;
		private UISprite uspMana;
		
		private UILabel ulName;
		private UILabel ulLife;
		private UILabel ulMana;

		/// <summary>
		/// title圖標
		/// </summary>
		private UITexture ulImg;

		/// <summary>
		/// 值緩存，當且僅當值與緩存不一致時，界面元素才會被刷新
		/// </summary>
		private float mCurLife; //!< 當前生命
		private int mCurLv; //!< 當前等級
		private uint muiCurMP; //!< 當前法力
		private uint muiMaxMP; //!< 法力上限

		/// <summary>
		/// The reset values differ from typical actor values, so the next Update redraws life,
		/// name, portrait and mana.
		/// </summary>
		public Actor Target
		{
			set
			{
				mTarget = value;
				mCurLife = -10000;
				mCurLv = -10000;
				muiCurMP = uint.MaxValue;
				muiMaxMP = uint.MaxValue;
			}
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public void Awake()
		{
			// Each child widget is optional; any that is not found stays null, and Update skips
			// it.
			Transform tName = transform.FindChild( "Name" );
			if ( null != tName )
			{
				ulName = tName.GetComponent<UILabel>();
			}
			
			Transform tLifeBar = transform.FindChild( "LifeBar" );
			if ( null != tLifeBar )
			{
				usLife = tLifeBar.GetComponent<UISlider>();
				ulLife = tLifeBar.FindChild( "Label" ).GetComponent<UILabel>();
			}
			if ( null != usLife )
			{
				uspLife = usLife.foreground.GetComponent<UISprite>();
			}
			Transform tManaBar = transform.FindChild( "ManaBar" );
			if ( null != tManaBar )
			{
				usMana = tManaBar.GetComponent<UISlider>();
				ulMana = tManaBar.FindChild( "Label" ).GetComponent<UILabel>();
			}
			if ( null != usMana )
			{
				uspMana = usMana.foreground.GetComponent<UISprite>();
			}
			
			Transform img = transform.FindChild("PlayerImg");
			if (img != null)
			{
				ulImg = img.GetComponent<UITexture>();
			}
			// Same reset values as the Target setter, so a target assigned before Awake still gets
			// a full redraw.
			mCurLife = -10000;
			mCurLv = -10000;
			muiCurMP = uint.MaxValue;
			muiMaxMP = uint.MaxValue;
		}
		
		public void Update()
		{
			if ( null == mTarget )
			{
				return;
			}
			
			if ( mCurLife != mTarget.CurLife )
			{
				mCurLife = mTarget.CurLife;
				if ( null != uspLife && null != usLife )
				{
					// The slider shows the life fraction: 50 of 200 gives 0.25, and the label
					// reads "50/200".
					usLife.sliderValue = mCurLife / mTarget.FullLife;
				}
				
				if ( null != ulLife )
				{
					ulLife.text = string.Format( "{0}/{1}", mCurLife, mTarget.FullLife );
				}
			}
			
			if ( mCurLv != mTarget.Level )
			{
				mCurLv = mTarget.Level;
				if ( null != ulName )
				{
					// UserName is preferred; an actor with a null or empty UserName falls back to
					// Name.
					if ( null != mTarget.UserName && "" != mTarget.UserName )
					{
						ulName.text = string.Format( "Lv{0}:{1}", mCurLv, mTarget.UserName );
					}
					else
					{
						ulName.text = string.Format( "Lv{0}:{1}", mCurLv, mTarget.Name );
					}
				}
				
				///頭像
				if(ulImg != null)
				{
					// The portrait is refreshed only when the level changes, using the icon column
					// of the actor's TypeIdx row.
					DBActor db = DBManager.GetInstance().GetDB<DBActor> ();
					string index = db.Table.Select(mTarget.TypeIdx.ToString(), "icon");
					ItemManager.GetInstance().GetItemIcon(ulImg, index);
				}
			}
			
			// A change in either current or maximum MP triggers a redraw.
			if ( mTarget.ActorAttribute.mp != muiCurMP || mTarget.ActorAttribute.mp_max != muiMaxMP )
			{
				SetMP(mTarget.ActorAttribute.mp, mTarget.ActorAttribute.mp_max);
			}
		}
		
		private void SetMP( int uiCurMP, int uiMPMax )
		{
			// The values are cached as uint for the comparison in Update. The slider gets cur/max
			// as floats, so 30 of 120 gives 0.25.
			muiCurMP = (uint)uiCurMP;
			muiMaxMP = (uint)uiMPMax;
			if ( null != usMana )
			{
				usMana.sliderValue = (float)muiCurMP/(float)muiMaxMP;
			}
			if ( null != ulMana )
			{
				ulMana.text = string.Format( "{0}/{1}", uiCurMP, uiMPMax );
			}
		}
	}
}
