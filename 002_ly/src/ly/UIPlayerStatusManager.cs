/*
 * Drives the friend and enemy status bars around the local player. Init finds PanelFriend and
 * PanelEnemy and hides all their children. It takes FStatusBar0 as the local player's panel, the
 * other FStatusBarN as friend slots and EStatusBarN as enemy slots, then subscribes to level and
 * section change events. Add and Del sort actors into a friend or enemy list by comparing Group
 * with the local player's. UpdateFriendLink and UpdateEnemyLink bind each list entry, in order, to
 * one slot's UIPlayerStatusUpdate. The level and section IDs from the events decide whether the
 * enemy bar shows only the boss.
 */
namespace ly
{
	using UnityEngine;
	using ly.ui;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	
	/// <summary>
	/// class UIPlayerStatusManager
	/// </summary>
	public class UIPlayerStatusManager
	{
		/// <summary>
		/// Counts slot 0, which becomes the local player's panel, so a value of 4 gives at most 3
		/// entries in mListL.
		/// </summary>
		public static uint FriendMaxNum = 4;	//!< 游戏中的友方人数上限
		public static uint EnemyMaxNum = 1;		//!< 游戏中的敌方人数上限
		
		public void Init()
		{
			// Emptying the slot lists lets Init run again after UnInit without adding the same
			// bars twice.
			mListL.Clear();
			mListR.Clear();

			mDb = DBManager.GetInstance().GetDB(typeof(DBInstance).Name) as DBInstance;

			UIManager manager = UIManager.GetInstance();
			Transform tFriend = manager.FindChildInHierarchy("PanelFriend");
			Transform tEnemy = manager.FindChildInHierarchy("PanelEnemy");

			// Returning here leaves mbInit false, so the next Add calls Init again.
			if (null == tFriend || null == tEnemy)
			{
				return;
			}

			tFriend.gameObject.SetActive(true);
			tEnemy.gameObject.SetActive(true);
			
			for ( int i = 0; i < (int)tFriend.transform.childCount; i++ )
			{
				tFriend.transform.GetChild( i ).gameObject.SetActive( false );
			}

			for ( uint i = 0; i < FriendMaxNum; i++ )
			{
				string strName = "FStatusBar" + i;
				Transform tStatus = tFriend.transform.FindChild( strName );
				if ( null != tStatus )
				{
					GameObject objStatus = tStatus.gameObject;
					// Because index 0 is kept out of mListL, mListL[0] is FStatusBar1 when every
					// bar exists; a missing bar shifts the later ones down.
					if ( 0 == i )
					{
						mLocalPlayerPanel = objStatus;
					}
					else
					{
						mListL.Add( objStatus );
					}
					objStatus.SetActive( false );
				}
			}
			
			for ( int i = 0; i < (int)tEnemy.transform.childCount; i++ )
			{
				tEnemy.transform.GetChild( i ).gameObject.SetActive( false );
			}
			
			for ( uint i = 0; i < EnemyMaxNum; i++ )
			{
				string strName = "EStatusBar" + i;
				Transform tStatus = tEnemy.transform.FindChild( strName );
				if ( null != tStatus )
				{
					GameObject objStatus = tStatus.gameObject;
					mListR.Add( objStatus );
					objStatus.SetActive( false );
				}
			}
		
			mbInit = true;

			// Subscriptions happen only after a successful init; UnInit removes them.
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_CHANGE, new ClientEventMgr.ClientEventFunc(OnInstanceLevelUpdate));
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_SECTION_CHANGE, new ClientEventMgr.ClientEventFunc(OnInstanceLevelSectionUpdate));
		}
		
		public void Add( Actor actor )
		{
			if ( null == actor )
			{
				return;
			}
			
			if ( !mbInit )
			{
				Init();
			}
			
			if ( !mbInit )
			{
				return;
			}

			// The local player is matched by obj_idx and goes only to the top panel, never into
			// the friend list.
			if ( actor.UID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx )
			{
				UpdateLocalPlayerLink();
				return;
			}

			Actor local = Game.GetInstance().GetLocalPlayer();
			if( local == null )
			{
				return;
			}

			if ( actor.Group == local.Group )
			{
				if ( !mFriendList.Contains( actor ) )
				{
					mFriendList.Add( actor );
					UpdateFriendLink();
				}
				
				// An actor that moved into the local group is also dropped from the enemy bars.
				if ( mEnemyList.Contains( actor ) )
				{
					mEnemyList.Remove( actor );
					UpdateEnemyLink();
				}
			}
			else
			{
				// The enemy list is emptied on every enemy Add, so it holds at most the most
				// recently added enemy, matching EnemyMaxNum of 1.
				mEnemyList.Clear();
				uint typeid = Game.GetInstance().CurSceneTypeID;
				DBInstance.Instance instance = null;
				mDb.Instances.TryGetValue(typeid, out instance);
				if (instance != null)
				{
					// Only the first difficulty entry is read; with pass_type 2 and its boss in
					// the current section's monsters, only a boss actor is listed.
					DBInstance.Instance.Hard hard = instance.mHards[0];

					var monsters = mDb.GeSectionMonsterTypeIDs(typeid, mCurInstanceLevelID, mCurInstanceLevelSectionID);

					// BOSS section
					if (hard.pass_type == 2 && monsters.Contains(hard.boss))
					{
						// A non-boss actor in a boss section leaves the list empty, but
						// UpdateEnemyLink then skips hiding slots, so the bar keeps its previous
						// target.
						if (actor.IsBoss)
						{
							mbIsBossSection = true;
							mEnemyList.Add(actor);
						}
					}
					else
					{
						mEnemyList.Add(actor);
					}
				}
				else
				{
					mEnemyList.Add(actor);
				}

				UpdateEnemyLink();
				
				if ( mFriendList.Contains( actor ) )
				{
					mFriendList.Remove( actor );
					UpdateFriendLink();
				}
			}
		}
		
		public void Del( Actor actor )
		{
			if ( !mbInit || null == actor )
			{
				return;
			}
			
			if ( mFriendList.Contains( actor ) )
			{
				mFriendList.Remove( actor );
				UpdateFriendLink();
			}
			else if ( mEnemyList.Contains( actor ) )
			{
				// In a boss section a deleted enemy stays listed, so its bar stays bound.
				if (!mbIsBossSection)
				{
					mEnemyList.Remove( actor );
				}
				UpdateEnemyLink();
			}
		}
		
		/// <summary>
		/// Pairs mFriendList[i] with mListL[i]. For example, with 3 slots and 1 friend, slot 0 is
		/// bound and shown and slots 1 and 2 are hidden. Friends beyond the slot count get no bar.
		/// </summary>
		public void UpdateFriendLink()
		{
			if ( mListL.Count < 1 )
			{
				return;
			}
			int i = 0;
			for ( ; i < mFriendList.Count; i++ )
			{
				if ( i >= mListL.Count )
				{
					break;
				}

				// A null slot is skipped but still uses up its index, so the friend at that index
				// has no bar.
				if ( null != mListL[i] )
				{
					UIPlayerStatusUpdate pUIPlayerStatusUpdate = mListL[i].GetComponent<UIPlayerStatusUpdate>();
					if ( null != pUIPlayerStatusUpdate )
					{
						pUIPlayerStatusUpdate.Target = mFriendList[i];
					}
					
					mListL[i].SetActive( true );
				}
			}
			
			for ( ; i < mListL.Count; i++ )
			{
				if ( null != mListL[i] )
				{
					mListL[i].SetActive( false );
				}
			}
		}
		
		public void UpdateEnemyLink()
		{
			if ( mListR.Count < 1 )
			{
				return;
			}
			
			int i = 0;
			for ( ; i < mEnemyList.Count; i++ )
			{
				if ( i >= mListR.Count )
				{
					break;
				}
				
				if ( null != mListR[i] )
				{
					UIPlayerStatusUpdate pUIPlayerStatusUpdate = mListR[i].GetComponent<UIPlayerStatusUpdate>();
					if ( null != pUIPlayerStatusUpdate )
					{
						pUIPlayerStatusUpdate.Target = mEnemyList[i];
					}
					
					mListR[i].SetActive( true );
				}
			}
			
			for ( ; i < mListR.Count; i++ )
			{
				// While mbIsBossSection is set, surplus enemy slots are left visible.
				if ( null != mListR[i] && !mbIsBossSection)
				{
					mListR[i].SetActive( false );
				}
			}
		}

		public void UpdateLocalPlayerLink()
		{
			// Shows the top panel bound to the current local player, or hides it when there is
			// none.
			Actor pMainChar = Game.GetInstance().GetLocalPlayer();
			if ( null != pMainChar )
			{
				UIPlayerStatusUpdate pUIPlayerStatusUpdate = mLocalPlayerPanel.GetComponent<UIPlayerStatusUpdate>();
				if ( null != pUIPlayerStatusUpdate )
				{
					pUIPlayerStatusUpdate.Target = pMainChar;
				}
				
				mLocalPlayerPanel.SetActive( true );
				return;
			}
			mLocalPlayerPanel.SetActive( false );
		}
		
		public void UnInit()
		{
			mbInit = false;
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_CHANGE, new ClientEventMgr.ClientEventFunc(OnInstanceLevelUpdate));
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_SECTION_CHANGE, new ClientEventMgr.ClientEventFunc(OnInstanceLevelSectionUpdate));
		}

		private void OnInstanceLevelUpdate(CEventBaseArgs kArgs)
		{
			// The level and section IDs stored here are read by Add to look up the current
			// section's monsters.
			mCurInstanceLevelID = (int)kArgs.arg;
		}
		private void OnInstanceLevelSectionUpdate(CEventBaseArgs kArgs)
		{
			mCurInstanceLevelSectionID = (int)kArgs.arg;
		}
		
		/// <summary>
		/// 友方名字下的信息数组
		/// </summary>
		private List<Actor> mFriendList = new List<Actor>();
		
		/// <summary>
		/// 敌方名字下的信息数组
		/// </summary>
		private List<Actor> mEnemyList = new List<Actor>();
		
		/// <summary>
		/// 左状态条panel状态列表
		/// </summary>
		private List<GameObject> mListL = new List<GameObject>();

		/// <summary>
		/// 右状态条panel状态列表
		/// </summary>
		private List<GameObject> mListR = new List<GameObject>();
		
		/// <summary>
		/// 顶部（近）状态条panel状态
		/// </summary>
		private GameObject mLocalPlayerPanel;

		private bool mbInit = false;

		private bool mbIsBossSection = false;

		private DBInstance mDb;

		private int mCurInstanceLevelID = 0;
		private int mCurInstanceLevelSectionID = 0;
	}
}
