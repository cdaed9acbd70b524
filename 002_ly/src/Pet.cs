/*
 * Makes a pet object trail its owner actor, holding a point DisToActor units behind the owner
 * along x. Update recomputes that point every frame. When the point moves, a ReactionTime timer is
 * started, and only when it fires does the pet take the new point as its target, so it follows
 * with a short lag. Owner events destroy, show or hide the pet, and OnDestroy unsubscribes them.
 */
using UnityEngine;
using ly;
using zenvodor.app.unit;

//玩家跟随宠物脚本
public class Pet : MonoBehaviour
{
	private const float ReactionTime = 0.3f;
	private const float DisToActor = 1.2f;
	private Actor mkOwner;//拥有着
	private float mfMoveSpeed;//移动速度
	private bool mbIsMoving;//是否在自动移动
	private bool mbIsWaitingFindPos;//是否等待寻找新的目标位置
	private Vector3 mkPurposePos;//目标位置
	private float fHeight;//宠物高度
	private SingleTimer mkSingleTimer;
	public bool UpdatePos = true;//是否更新位置
	private Vector3 mkOwnerLastPos;
	/// <summary>
	/// 初始化
	/// </summary>
	public void Init(UnitID kPlayer)
	{
		// Init must run before the first Update, because Update reads mkOwner and the timer
		// without checks; an unknown owner destroys the pet at once.
		mkOwner = Game.GetInstance().MainInterface.GetActor(kPlayer);
		if (mkOwner == null)
		{
			Destroy(gameObject);
			return;
		}
		mkSingleTimer = new SingleTimer(OnWatiTimeHit, null);
		mkOwner.MainPet = this;//设置roleCtrl对宠物的引用
		mkOwner.SubscribeActorEvent(Actor.ActorEvent.AE_Destroy, OnOwnerDestroy);
		mkOwner.SubscribeActorEvent(Actor.ActorEvent.AE_Enable, OnOwnerEnable);
		mkOwner.SubscribeActorEvent(Actor.ActorEvent.AE_Disable, OnOwnerDisable);
		fHeight = mkOwner.MoveImplement.CharacterHeight;
		InitPosDir();

		// On the main map, another player's pet obeys the HidePlayers setting; the local player's
		// pet stays visible.
		if (Game.GetInstance().IsInMainmap() && !(mkOwner is LocalPlayer))
		{
			gameObject.SetActive(!GlobalSettings.GetInstance().HidePlayers);
		}
	}
	
	public void InitPosDir()
	{
		var dir = mkOwner.GetActorDir();
		TurnDir(dir);
		//initPos
		mkOwnerLastPos = mkOwner.transform.position - dir * DisToActor * Vector3.right;
		// The start height is set to the pet height alone, not added to the owner's y as Update
		// does for a grounded owner.
		mkOwnerLastPos.y = fHeight;
		mkPurposePos = mkOwnerLastPos;
		transform.position = mkPurposePos;
		mbIsWaitingFindPos = false;
	}

	public void OnEnable()
	{
		// Puts the pet back behind the owner each time it is reactivated, for example after
		// OnOwnerEnable.
		if (enabled && mkOwner)
		{
			InitPosDir();
		}
	}

	private void TurnDir(sbyte b)
	{
		//set dir
		var scale = transform.localScale;
		// Facing +x negates the x scale; the magnitude is kept, so repeated calls do not flip the
		// pet back.
		scale.x = Mathf.Abs(scale.x) * (b > 0 ? -1 : 1);
		transform.localScale = scale;
		transform.forward = Vector3.right *  b;
	}

	public void TurnDir(Vector3 dir)
	{
		// Movement with near-zero x, such as purely vertical, leaves the facing unchanged.
		if (Mathf.Abs(dir.x) > 1e-06f)
		{
			TurnDir(dir.x > 1e-06f ? (sbyte) 1 : (sbyte) -1);
		}
	}
	
	private void Update()
	{
		mkOwnerLastPos = mkOwner.transform.position - mkOwner.GetActorDir() * DisToActor * Vector3.right;
		if (mkOwner.IsGrounded())
		{
			mkOwnerLastPos.y += fHeight;
		}
		else
		{
			// While the owner is airborne, the target height is kept, so the pet does not copy
			// jumps.
			mkOwnerLastPos.y = mkPurposePos.y;
		}
		//更新目标位置
		if (mkOwnerLastPos != mkPurposePos && !mbIsWaitingFindPos)
		{
			WaitToFindPurpose();
		}

		//是否达到目标位置
		if (transform.position == mkPurposePos)
		{
			// After arrival, the pet turns to match the owner, unless a new wait has already
			// begun.
			if (mbIsMoving && !mbIsWaitingFindPos)
			{
				TurnDir(mkOwner.GetActorDir());
				mbIsMoving = false;
			}
		}
		else
		{
			if (mbIsMoving)
			{
				var _vPuslePos = mkPurposePos - transform.position;
				TurnDir(_vPuslePos);
				var _fMoveDelta = mfMoveSpeed*Time.deltaTime;
				var _fMagtitude = _vPuslePos.sqrMagnitude;
				// Squared values are compared to avoid a square root: speed 4 and dt 0.02 give a
				// step of 0.08, so the pet snaps when the squared distance is below 0.0064.
				if (_fMagtitude < _fMoveDelta*_fMoveDelta)
				{
					//达到
					transform.position = mkPurposePos;
				}
				else
				{
					_fMagtitude = Mathf.Sqrt(_fMagtitude);
					_vPuslePos.x /= _fMagtitude;
					_vPuslePos.y /= _fMagtitude;
					_vPuslePos.z /= _fMagtitude;
					//移动
					transform.position += _vPuslePos*_fMoveDelta;
				}
			}
		}
		//计时器更新
		if (mkSingleTimer != null)
		{
			mkSingleTimer.Update(Time.deltaTime);
		}
	}
	/// <summary>
	/// 等待寻找目标位置
	/// </summary>
	private void WaitToFindPurpose()
	{
		mbIsWaitingFindPos = true;
		mfMoveSpeed = mkOwner.MoveSpeed;
		// The speed is fixed when the wait starts, kept between the owner's walk and run speeds.
		mfMoveSpeed = Mathf.Clamp(mfMoveSpeed, mkOwner.GetMoveSpeed(Actor.EAnimation.walk), mkOwner.GetMoveSpeed(Actor.EAnimation.run));
		if (mkSingleTimer != null)
		{
			mkSingleTimer.Reset(ReactionTime);
		}
	}
	/// <summary>
	/// 等待时间到，更新目标位置
	/// </summary>
	/// <param name="kArgs"></param>
	private void OnWatiTimeHit(SingleTimer kArgs)
	{
		mbIsWaitingFindPos = false;
		UpdateNewMoveInfo();
	}
	/// <summary>
	/// 更新位置
	/// </summary>
	private void UpdateNewMoveInfo()
	{
		mbIsMoving = true;
		mkPurposePos = mkOwnerLastPos;
	}

	private void OnOwnerDestroy(CEventBaseArgs kArgs)
	{
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (mkOwner != null)
		{
			mkOwner.UnsubscribeActorEvent(Actor.ActorEvent.AE_Destroy, OnOwnerDestroy);
			mkOwner.UnsubscribeActorEvent(Actor.ActorEvent.AE_Enable, OnOwnerEnable);
			mkOwner.UnsubscribeActorEvent(Actor.ActorEvent.AE_Disable, OnOwnerDisable);
		}
	}

	private void OnOwnerDisable(CEventBaseArgs kArgs)
	{
		gameObject.SetActive(false);
	}
	private void OnOwnerEnable(CEventBaseArgs kArgs)
	{
		gameObject.SetActive(true);
	}
}
