/*
 * Smooths a character's movement along positions sent by the server. Each received walk-begin or
 * walk-end message appends the base class's mCurStep to a queue of steps. UpdateWalk consumes the
 * head of that queue each tick, snapping, turning, walking or standing the owner. When new steps
 * have arrived or the head is reached, SpeedUpAlong sets the move speed from the total distance
 * left, or teleports the owner to the last step when it is too far behind. Access to the queue is
 * guarded by the inherited mutex, which the receive path also takes.
 */
using UnityEngine;
using System;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using System.Collections.Generic;
namespace ly
{
    /// <summary>
    /// 玩家移动轨迹管理
    /// </summary>
    class MoveTrackCtrl : MoveCtrl
    {
        /// <summary>
        /// 人物当前方向和需要去的方向偏差在这个角度以内的，都认为能在这个方向上到达下一个位置点
        /// </summary>
        public float MinErrorAngle = 5f;

        /// <summary>
        /// 待执行的移动步骤
        /// </summary>
        protected List<ActorStep> mActorStepList = new List<ActorStep>();

        public MoveTrackCtrl(Actor owner):base(owner)
        {

        }


        /// <summary>
        /// 获得人物当前距离要去的最终位置还有多远
        /// </summary>
        public float GetDisFromCurPosToLastDst()
        {
            // The queue keeps a rule: every step after the head stores in distance its gap to the
            // step before it, while the head's distance is kept at 0 because its gap is measured
            // from the owner's live position.
            int Count = mActorStepList.Count;
            if (0 == Count)
            {
                return 0f;
            }

            // Example: with the owner at (0,0,0), the head step at (3,0,4) and one more step whose
            // distance is 6, the result is 5 + 6 = 11.
            float dis = 0f;
            if (Count >= 1)
            {
                Vector3 pos = mOwner.Trans.position;
                // Height is dropped from the owner's position so that only the horizontal gap
                // counts.
                pos.y = 0f;

                dis = Vector3.Distance(pos, mActorStepList[0].pos);
            }

            for (int i = 1; i < Count; i++)
            {
                dis += mActorStepList[i].distance;
            }

            return dis;
        }
        /// <summary>
        /// 计算最后2个位置点的距离
        /// </summary>
        public void CalculateLastTwoPosDis()
        {
            int count = mActorStepList.Count;
            if (count >= 2)
            {
                // This runs right after an append, so only the new tail needs its gap to the
                // previous step; with a single step nothing is set.
                mActorStepList[count - 1].distance = Vector3.Distance(mActorStepList[count - 1].pos, mActorStepList[count - 2].pos);
            }
        }

        /// <summary>
        /// 删除头一个步骤
        /// </summary>
        protected void RemoveFirstStep()
        {
            if (0 == mActorStepList.Count)
            {
                return;
            }
            

            mActorStepList.RemoveAt(0);

            if (mActorStepList.Count >= 1)
            {
                // The new head's gap is now measured from the owner, so its stored distance is
                // cleared to avoid counting that stretch twice.
                mActorStepList[0].distance = 0f;
            }
        }
        /// <summary>
        /// 删除除了最后一个步骤之外的所有步骤
        /// </summary>
        protected void RemoveAllStepsExceptLastOne()
        {
            int Count = mActorStepList.Count;
            if (0 == Count)
            {
                return;
            }

            // Keeps only the final destination; UpdateWalk calls this after a teleport has placed
            // the owner there.
            mActorStepList.RemoveRange(0, Count - 1);
            mActorStepList[0].distance = 0f;
        }
       
        /// <summary>
        /// 判断人物是否能沿着当前方向到达目标点
        /// </summary>
        public bool CanReachPos(Vector3 pos)
        {
            Vector3 dir = mOwner.Direction;
            // An owner that is stopped, or has no horizontal heading, cannot reach anything by
            // carrying on.
            if (0f == mOwner.MoveSpeed)
            {
                return false;
            }

            Vector3 ownerPos = mOwner.Trans.position;
            if (0f == dir.x && 0f == dir.z)
            {
                return false;
            }

            //没有高度差
            pos.y = 0f;
            dir.y = 0f;
            ownerPos.y = 0f;

            //目标点
            Vector3 targetDir = pos - ownerPos;
            //目标方向和当前方向偏差小于MinErrorAngle度时，认为可以到达
            if (Vector3.Angle(targetDir, dir) >= MinErrorAngle)
            {
                // The angle is taken between the flattened vectors, and a target MinErrorAngle
                // degrees or more off the heading counts as unreachable.
                return false;
            }

            // Rejects targets already passed along x: moving toward +x with the owner beyond the
            // target's x, or moving toward -x with the owner short of it.
            if (dir.x > 0f)
            {
                if (ownerPos.x > pos.x)
                {
                    return false;
                }
            }

            if (dir.x < 0f)
            {
                if (ownerPos.x < pos.x)
                {
                    return false;
                }
            }

            if (dir.y > 0f)
            {
                if (ownerPos.z > pos.z)
                {
                    return false;
                }
            }

            if (dir.y < 0f)
            {
                if (ownerPos.z < pos.z)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 移动更新
        /// 1、如果当前有位置数据
        ///     a、如果服务器强制位置同步,特殊处理
        ///     b、如果到指定位置
        ///         1、移动指令
        ///              a、如果方向或者速度改变，设置位置，方向，方向移动
        ///              b、如果方向，速度没有变化，根据服务器速度在客户端的移动计算出位置,设置位置，方向，方向移动
        ///         2、停止移动指令
        ///              a、删除这个指令
        ///              b、设置位置，方向，站立
        ///     b、如果还没有到这个位置
        ///         1、如果是移动指令,继续朝前移动
        ///         2、如果是停止移动指令,继续走向这个位置
        /// </summary>
        protected override void UpdateWalk()
        {
            int stepCount = mActorStepList.Count;
            if (0 == stepCount)
            {
                return;
            }

            ActorStep step = new ActorStep();
            bool bReachedPos;
            bool bLogicPosSync;

            // The whole update holds mutex so that receive handlers cannot append while the head
            // is being read or removed. SpeedUpAlong's own lock on the same object re-enters
            // freely because Monitor locks are reentrant.
            lock (mutex)
            {
                step = mActorStepList[0];//步骤
                bReachedPos = HasReachedPos(step.pos);//角色当前位置是否已经到达要求的位置
                // Speed is re-evaluated only when new steps have arrived (mbDirty) or the head was
                // reached, and a teleport leaves just the last step.
                if (mbDirty || bReachedPos)
                {
                    mbDirty = false;
                    bLogicPosSync = SpeedUpAlong();
                    if (bLogicPosSync)
                    {
                        RemoveAllStepsExceptLastOne();
                    }
                }

                // The head is read again because SpeedUpAlong may have trimmed the list and moved
                // the owner.
                step = mActorStepList[0];
                bReachedPos = HasReachedPos(step.pos);
                //到达指定位置
                if (bReachedPos)
                {
                    //设置这个指定位置为人物当前位置
                    mOwner.SetActorPositionXZ(step.pos);
                    // Turns to mCurStep.dir, the step held by the base class, not to the head
                    // step's own direction.
                    mOwner.TurnDir(mCurStep.dir);
                    //移动指令 继续朝前走
                    if (EActorStepType.AT_WALK_BEGIN == step.type)
                    {
                        // For a walk-begin step, the owner carries on in that step's direction and
                        // the step is dropped.
                        mOwner.WalkAlong(step.dir);
                        RemoveFirstStep();
                    }
                    //停止指令
                    else if (EActorStepType.AT_WALK_END == step.type)
                    {
                        // A walk-end step is dropped and the owner stands.
                        RemoveFirstStep();
                        mOwner.Stand();
                    }
                }
                //还没有到指定位置
                else
                {
                    //移动指令 继续朝前走
                    if (EActorStepType.AT_WALK_BEGIN == step.type)
                    {
                        // If carrying on along the current heading would miss the point, the owner
                        // is snapped onto it instead of drifting off the track.
                        if (!CanReachPos(step.pos))
                        {
                            //设置这个指定位置为人物当前位置
                            mOwner.SetActorPositionXZ(step.pos);
                            mOwner.TurnDir(mCurStep.dir);
                        }
                    }
                    //停止指令 继续走到这个点
                    else if (EActorStepType.AT_WALK_END == step.type)
                    {
                        // A pending stop keeps walking toward its point until HasReachedPos
                        // reports arrival.
                        mOwner.WalkTo(step.pos);
                    }
                }
            }            
        }

        /// <summary>
        /// 当前位置到目标位置还有好远
        /// 1、路程小，就匀速跑过去
        /// 2、路程大，就瞬移过去
        /// 3、瞬时加速变速运动 time = V0*t + 1/2*a*t*t
        /// </summary>
        public bool SpeedUpAlong()
        {
            int stepCount = 0;
            ActorStep stepLast = null;
            float disLeft = 0f;
            lock(mutex)
            {
                // Count, tail and remaining distance are read under one lock, so they come from a
                // single consistent view of the queue.
                stepCount = mActorStepList.Count;
                if (stepCount > 0)
                {
                    stepLast = mActorStepList[stepCount - 1];
                }
                //当前位置到目标位置还要走过的距离
                disLeft = GetDisFromCurPosToLastDst();
            }            
           
            if (0 == stepCount)
            {
                return false;
            }

            AnimationOptions walkOption = mOwner.GetAnimationOptions(Actor.EAnimation.walk);
            float walkSpeed = stepLast.speed;
            // The speed comes from the last step's server speed, except when that step is a stop,
            // in which case the walk animation's speed is used.
            if (stepLast.type == EActorStepType.AT_WALK_END)
            {
                walkSpeed = walkOption.speed;
            }

            bool bLogicPosChanged = false;

            //估算一个速度
            if (disLeft < DBActor.SpeedUpMinDis)
            {
                // Below SpeedUpMinDis, the plain walk speed is used.
                mOwner.MoveSpeed = walkSpeed;
            }
            //瞬移
            else if (disLeft > DBActor.SpeedUpMaxDis)
            {
                // Beyond SpeedUpMaxDis, the owner is placed straight on the last step's point, and
                // returning true tells the caller to drop the earlier steps.
                mOwner.MoveSpeed = walkSpeed;
                mOwner.SetActorPositionXZ(stepLast.pos);
                mOwner.TurnDir(mCurStep.dir);
                bLogicPosChanged = true;
            }
            //瞬时加速 
            else
            {
                // Between the two limits, speed is raised so that the remaining distance plus
                // SpeedUpMinDis is covered in the time a walk over SpeedUpMinDis would take.
                // Example: with SpeedUpMinDis 1, walk speed 4 and 3 left, the time is 0.25 and the
                // speed becomes 4 / 0.25 = 16.
                disLeft += DBActor.SpeedUpMinDis;
                float time = DBActor.SpeedUpMinDis / walkSpeed;
                mOwner.MoveSpeed =  disLeft / time;
            }

            return bLogicPosChanged;
        }
      
        /// <summary>
        /// 接收走
        /// </summary>
        public override void ReceiveWalkBegin(RepWalk walk)
        {
            // The base handler runs first, and the step queued here is mCurStep as it stands
            // afterwards.
            base.ReceiveWalkBegin(walk);
            ActorStep step = new ActorStep();
            step = mCurStep;
            
            lock(mutex)
            {
                mActorStepList.Add(step);
                // The append and the new tail's gap are done under one lock, so UpdateWalk never
                // sees a tail without its distance.
                CalculateLastTwoPosDis();
            }
        }

        /// <summary>
        /// 收到停止走
        /// </summary>
        public override void ReceiveWalkEnd(RepWalkStop walk)
        {
            base.ReceiveWalkEnd(walk);
            ActorStep step = new ActorStep();
            step = mCurStep;

            lock (mutex)
            {
                // Stop steps are queued the same way, so UpdateWalk handles them in order of
                // arrival.
                mActorStepList.Add(step);
                CalculateLastTwoPosDis();
            }
        }
    }
}
