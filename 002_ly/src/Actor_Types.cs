/*
 * Nested types used by the Actor component: event, state, animation and faction enums, a skill
 * cast record, an effect-binding helper, and MoveImpl, which owns the actor's physics shape and
 * moves it over the scene terrain. MoveImpl's constructor copies the size of any
 * CharacterController, destroys that controller, and leaves the actor with a CapsuleCollider and a
 * Rigidbody. Its SetPosition, SetPositionOnFloor and Move methods clamp positions to the scene and
 * snap them to ground height through the game's main interface, keeping the grounded flag current.
 * Bind2SelfEffectInfo loads an effect on CreateInstance, runs its callbacks once the object
 * arrives, and is re-armed by DestroyInstance.
 */
using UnityEngine;
using System;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.app.item;
using ly;
using ly.ui;

public partial class Actor : MonoBehaviour, IControlDelegate
{
	public enum ActorEvent
	{
		AE_Destroy,
		AE_Enable,
		AE_Disable,
		AE_SwitchModel,
		AE_SwitchWeapon,					
		AE_PetChange,	//重置模型的pet
		AE_EnterFreezeState,//进入/离开 冰冻状态
		AE_EnterStunState, //进入/离开 眩晕状态
	};

	// UnitID.type of the actor kinds (a player is 0).
	public enum ActorType
	{
		AT_MAINPLAYER = 0,
	}

	#region embed struction

	public enum EWalkMode
	{
		EWM_Uninit,
		EWM_Dst,
		EWM_Dir
	}

	[Serializable]
	public enum EVocationType
	{
		EVT_NONE = 0,

		EVT_WARRIOR,  // 武僧
		EVT_SWORDMAN, // 武士
		EVT_MAGE,     // 法师
		EVT_ARCHER    // 侍卫长
	}

	public enum   EAnimation
	{
		idle = 0,
		walk,
		run,
		jump,
		moveto,
		falling,
		beAtk_Backward,
		beAtk_BendBack,
		beAtk_FallDown,
		attack,
		death,
		floating,
		standup,
			
		normal_Falling,
		normal_Grounded,

		war_idle,

		count
	}

	private class ColorInfo
	{
		public string name;
		public Color  color;
	}

	public class SkillCastInfo
	{
		public uint muiID;
		public byte mbtCastRate;

		public SkillCastInfo(uint uiID, byte btCastRate)
		{
			this.muiID = uiID;
			this.mbtCastRate = btCastRate;
		}

		public static implicit operator uint(SkillCastInfo kInfo)
		{
			// Converting a null record yields UInt32.MaxValue instead of throwing a
			// NullReferenceException.
			if (kInfo == null) return UInt32.MaxValue;
			return kInfo.muiID;
		}
	}

	public class Bind2SelfEffectInfo
	{
		public ly.EffectEmitter.InitFunc mkFunc;
		public ly.EffectEmitter.InitFunc onFinished;
		public ly.EffectEmitter mkEmitter = null;
		public GameObject mkEffectObject = null;
		private string mstrPrefab = "";
		public bool mbIsDestroy = true;
		public string mstrAudio = string.Empty;

		public Bind2SelfEffectInfo(string strPrefab, string strAudio)
		{
			mstrPrefab = strPrefab;
			mstrAudio = strAudio;

			// The emitter is looked up only for a non-empty prefab name; otherwise mkEmitter stays
			// null and CreateInstance goes straight to OnEffectLoaded(null).
			if (!String.IsNullOrEmpty(mstrPrefab))
			{
				mkEmitter = ly.EffectManager.GetInstance().GetEffectEmitter(mstrPrefab);
			}
		}

		/// <summary>
		/// 创建类实例
		/// </summary>
		public void CreateInstance()
		{
			// mbIsDestroy starts true, so the first call proceeds. Clearing it before loading
			// makes later calls do nothing until DestroyInstance sets it again.
			if(mbIsDestroy)
			{
				mbIsDestroy = false;
				if (mkEmitter != null)
				{
					mkEmitter.CreateInstance(OnEffectLoaded);
				}
				else
				{
					OnEffectLoaded(null);
				}
			}
		}

		private void OnEffectLoaded(GameObject kObj)
		{
			// With no loaded object but an audio name, an empty GameObject is created so the audio
			// has something to bind to. With neither, both callbacks receive null and no audio is
			// bound.
			if (kObj == null && mstrAudio != string.Empty)
			{
				kObj = new GameObject();
			}

			// mkFunc runs before onFinished, and both run before the audio is bound.
			if (this.mkFunc != null)
			{
				this.mkFunc(kObj);
			}
			if (this.onFinished != null)
			{
				this.onFinished(kObj);
			}

			if (kObj != null)
			{
				ly.EffectManager.BindAudio(new ly.EffectManager.AudioData(kObj, mstrAudio, false));
			}
		}

		/// <summary>
		/// 销毁类实例
		/// </summary>
		public void DestroyInstance()
		{
			mbIsDestroy = true;
			// Only mkEffectObject is destroyed here. This class never sets that public field, so a
			// callback must store the object in it for it to be cleaned up.
			if (mkEffectObject != null)
			{
				GameObject.Destroy(mkEffectObject);
				mkEffectObject = null;
			}
		}
	}

	/// <summary>
	/// 和Actor相关的UI的触发事件
	/// </summary>
	public enum EFSMEvent
	{
		DE_Walk,
		DE_Run,
		DE_Jump,
		DE_Victory,
		DE_ReachDst,
		DE_Stop,
		DE_Attack,
		DE_BeAtkThrowAway,
		DE_BeAtkBackward,
		DE_BeAtkBendBack,
		DE_BeAtkFallDown,
		DE_Death,
		DE_Relive,
		DE_NFalling,
		DE_NGrounded,
		DE_NormalAttack,
		DE_JumpAttack,
		DE_MoveAttack,
		DE_DefendBack,
	}

	public enum EFSMState
	{
		DS_NULL			= 0,
		DS_Normal		= 1,	
		DS_Attacking	= 2,	
		DS_BeAttacking	= 3,
		DS_Death		= 4,
		DS_Idle			= 5,
		DS_Walking		= 6,
		DS_Running		= 7,
		DS_Jumping		= 8,
		DS_Victory		= 9,
		DS_BeAtkThrowAway	= 10,
		DS_BeAtkBackward	= 11,
		DS_BeAtkBendBack	= 12,
		DS_BeAtkFallDown	= 13,
		DS_NormalFalling	= 14,
		DS_NormalGrounded	= 15,
		DS_NormalAttack		= 16,
		DS_JumpAttack		= 17,
		DS_MoveAttack		= 18,
		DS_DefendBack       = 19,
	}

	/// <summary>
	/// 表示Actor的不同阵营
	/// </summary>
	public enum EActorGroup : int
	{
		EAG_GroupNone = -1,
		EAG_Group0 = 0,//玩家
		EAG_Group1 = 1,//敌人
	}
	#endregion

	#region Member

    /// <summary>
    /// 被冰冻监听者
    /// </summary>
    public delegate void FuncFreezeListener( uint uiUpdateFlag );
    /// <summary>
    /// 不被冰冻的监听者
    /// </summary>
    public delegate void FuncUnfreezeListener( uint uiUpdateFlag );

	private delegate void UpdateFunc();

    #endregion

	#region Method

	private static void EmptyEffectCallback(GameObject kGameObject)
	{
	}

	public class MoveImpl
	{
		private bool mIsGround;

		private Actor mOwner;
		private float mCharacterHeight;
		private float mCharacterRadius;
		private Vector3 mCharacterCenter = Vector3.zero;

		public float CharacterHeight
		{
			get
			{
				return this.mCharacterHeight;
			}
			set
			{
				mCharacterHeight = value;

				// Each size setter also pushes the value into the owner's CapsuleCollider, when
				// one exists, so the cached size and the physics shape stay in step.
				var helper = mOwner.gameObject.GetComponent<CapsuleCollider>();
				if (helper != null)
				{
					helper.height = value;
				}
			}
		}

		public float CharacterRadius
		{
			get
			{
				return this.mCharacterRadius;
			}
			set
			{
				mCharacterRadius = value;

				var helper = mOwner.gameObject.GetComponent<CapsuleCollider>();
				if (helper != null)
				{
					helper.radius = value;
				}
			}
		}

		public Vector3 CharacterCenter
		{
			get
			{
				return this.mCharacterCenter;
			}
			set
			{
				mCharacterCenter = value;

				var helper = mOwner.gameObject.GetComponent<CapsuleCollider>();
				if (helper != null)
				{
					helper.center = value;
				}
			}
		}

		private int mLayerAirWall=0;

		private Rigidbody mRigidbody;
		private CapsuleCollider mCollider;

		/// <summary>
		/// mCollider is assigned in the constructor, so this works on any constructed instance.
		/// </summary>
		public Vector3 GetBoundCenter() { return mCollider.bounds.center; }

		public bool IsGrounded
		{
			get
			{
				return this.mIsGround;
			}
		}

		public MoveImpl(Actor actor)
		{
			this.mOwner = actor;

			mLayerAirWall = LayerMask.NameToLayer("AirWall");

			// CharacterController
			var rigidbody = mOwner.GetComponent<CharacterController>();
			// Despite its name, this variable holds the CharacterController. Its dimensions are
			// copied before it is destroyed; without one, the defaults are height 1.8, radius 0.3
			// and a zero center.
			if (rigidbody != null)
			{
				this.mCharacterHeight = rigidbody.height;
				this.mCharacterRadius = rigidbody.radius;
				this.mCharacterCenter = rigidbody.center;

				UnityEngine.Object.Destroy(rigidbody);
			}
			else
			{
				this.mCharacterHeight = 1.8f;
				this.mCharacterRadius = 0.3f;
				this.mCharacterCenter = Vector3.zero;
			}

			var helper = mOwner.gameObject.GetComponent<CapsuleCollider>();
			// An existing CapsuleCollider wins: its dimensions overwrite whatever was taken from
			// the CharacterController or the defaults.
			if (helper == null)
			{
				helper = mOwner.gameObject.AddComponent<CapsuleCollider>();
				helper.height = this.mCharacterHeight;
				helper.radius = this.mCharacterRadius;
				helper.center = this.mCharacterCenter;
				helper.isTrigger = false;
			}
			else
			{
				this.mCharacterHeight = helper.height;
				this.mCharacterRadius = helper.radius;
				this.mCharacterCenter = helper.center;
			}
			mCollider = helper;

			// Rigidbody
			var rb = mOwner.gameObject.GetComponent<Rigidbody>();
			// An added Rigidbody is kinematic and ignores gravity, so the actor moves only through
			// the transform writes in this class. An existing Rigidbody is kept as it is.
			if (rb == null)
			{
				rb = mOwner.gameObject.AddComponent<Rigidbody>();
				rb.useGravity = false;
				rb.isKinematic = true;
			}
			this.mRigidbody = rb;

			var mainInterface = ly.Game.GetInstance().MainInterface;
			var height = mainInterface.GetHeight(
				mOwner.transform.position.x, mOwner.transform.position.z);
			// Being within DBActor.MinDisToGround of the terrain height counts as grounded. Unlike
			// SetPosition, this check does not snap y.
			if (mOwner.transform.position.y < height + DBActor.MinDisToGround)
			{
				this.mIsGround = true;
			}
			else
			{
				this.mIsGround = false;
			}
		}

		public void SetPosition(Vector3 pos)
		{
			var pos2 = pos;
			var mainInterface = ly.Game.GetInstance().MainInterface;
			if (mainInterface != null)
			{
				pos2 = mainInterface.ClampScenePosition(pos2);

				var height = mainInterface.GetHeight(
					pos2.x, pos2.z);
				// Positions below the terrain, or slightly above it, are put on it. With a height
				// of 10 and a margin of 0.2, a y of 10.15 becomes 10 and is grounded, while a y of
				// 10.3 stays and is airborne.
				if (pos2.y < height + DBActor.MinDisToGround)
				{
					this.mIsGround = true;
					pos2.y = height;
				}
				else
				{
					this.mIsGround = false;
				}
			}

			mOwner.transform.position = pos2;
		}

		public void SetPositionOnFloor(Vector3 pos)
		{
			var pos2 = pos;
			var mainInterface = ly.Game.GetInstance().MainInterface;
			if (mainInterface != null)
			{
				pos2 = mainInterface.ClampScenePosition(pos2);

				// The given y is ignored and the actor is pinned to the terrain. Without a main
				// interface, the position is applied unchanged and the grounded flag is left as it
				// was.
				pos2.y = mainInterface.GetHeight(pos2.x, pos2.z);
				this.mIsGround = true;
			}

			mOwner.transform.position = pos2;
		}

		public void Move(Vector3 offset)
		{
			var newPos = mOwner.transform.position + offset;

			var mainInterface = ly.Game.GetInstance().MainInterface; 
			if (mainInterface != null)
			{
				newPos = mainInterface.ClampScenePosition(newPos);

				var height = mainInterface.GetHeight(newPos.x, newPos.z);

				if (newPos.y < height + DBActor.MinDisToGround)
				{
					this.mIsGround = true;
					newPos.y = height;
				}
				else
				{
					this.mIsGround = false;
				}
			}

			// dir is the real displacement after clamping and snapping. Its vertical part is set
			// aside so that the raycast tests only horizontal motion.
			var dir = newPos - mOwner.transform.position;
			var layer = mLayerAirWall;
			var layer2 = mOwner.gameObject.layer;
			var directionY = dir.y;
			dir.y = 0;

			var pos = mOwner.transform.position;
			// The ray starts at half the character height above the transform position. Its reach
			// is the move length plus the radius, so the capsule's edge is counted.
			pos.y += this.CharacterHeight * 0.5f;
			// Only Player actors are blocked by the AirWall layer. A hit zeroes only x and keeps z
			// and the vertical change: a blocked offset of (1, dy, 1) becomes (0, dy, 1).
			if (mOwner is Player && Physics.Raycast(pos, dir.normalized, dir.magnitude + CharacterRadius, (1 << layer)))
			{
				dir.x = 0;
				dir.y = directionY;
				newPos = mOwner.transform.position + dir;
			}

			mOwner.transform.position = newPos;
		}
	}

	#endregion
}
