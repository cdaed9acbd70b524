/*
 * Moves a Transform back and forth along a direction with a decaying amplitude, one step per
 * Update, and puts it back at its start position when the shake dies out or is stopped.
 * ShakeManager ticks a list of shakes and drops each one once IsOver reports true. DBShake holds
 * the default values that the ShakeDir constructor reads, plus three preset axis shakes that only
 * get their own settings when Init is called. A shake's state is captured lazily on its first
 * Update, so Target must be assigned before that call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly.Maths
{
    public class ShakeManager
    {
        private List<ShakeDir> mList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add( ShakeDir sh)
        {
            mList.Add( sh);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // Removing at i and then decrementing i keeps the element that shifts into slot i from
            // being skipped. A shake that ends inside its own Update is removed on the next call.
            for (int i=0; i<mList.Count; ++i)
            {
                if (!mList[i].IsOver())
                {
                    mList[i].Update();
                }
                else
                {
                    mList.RemoveAt( i);
                    --i;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShakeManager()
        {
            mList = new List<ShakeDir>();
        }
    }

    public class DBShake
    {
        public static float MinDiffOfAmplitude = 0.0001f;                    // 当当前振幅与最大振幅之差小于$(MinDiffOfAmplitude)时，认为它和最大振幅相等
        public static float DefMaxAmplitude = 0.25f;                         // 最大振幅的预设值
        public static float DefAttenuation0 = 0.01f;                        // 最大振幅衰减系数的预设值，线性衰减参数
        public static float DefAttenuation1 = 0.003f;                       // 最大振幅衰减系数的预设值，指数衰减参数
        public static float DefSpeed = 4.5f;                                 // 震动的速度的预设值
        public static float SpeedFactor = 0.2f;                             // 震动时的基础速度比率
        public static Vector3 DefDir = Vector3.forward;                      // 震动的预设方向
        public static ShakeDir DS_XShake = new ShakeDir();                  // X轴向的预设震动
        public static ShakeDir DS_YShake = new ShakeDir();                  // Y方向的预设震动
        public static ShakeDir DS_ZShake = new ShakeDir();                  // Z轴向的预设震动
        public static Vector3 INVALID_POS = new Vector3( float.MaxValue, float.MaxValue, float.MaxValue);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            // Until Init runs, the three presets still hold the constructor defaults. The Y preset
            // has Attenuation1 at 0, so its peaks shrink linearly: 0.15, 0.11, 0.07, 0.03, then
            // below zero, which clamps to 0 and ends the shake after four reversals.
            DS_XShake.MaxAmplitude = 0.15f;
            DS_XShake.Attenuation0 = 0.04f;
            DS_XShake.Attenuation1 = 0.003f;
            DS_XShake.Speed = 6.5f;
            DS_XShake.Dir = Vector3.right;
            DS_XShake.SpeedFactor = 0.7f;

            DS_YShake.MaxAmplitude = 0.15f;
            DS_YShake.Attenuation0 = 0.04f;
            DS_YShake.Attenuation1 = 0.0f;
            DS_YShake.Speed = 6.0f;
            DS_YShake.Dir = Vector3.up;
            DS_YShake.SpeedFactor = 0.5f;

            DS_ZShake.MaxAmplitude = 0.15f;
            DS_ZShake.Attenuation0 = 0.04f;
            DS_ZShake.Attenuation1 = 0.003f;
            DS_ZShake.Speed = 5.5f;
            DS_ZShake.Dir = Vector3.forward;
            DS_ZShake.SpeedFactor = 0.6f;
        }
    }

    public class ShakeDir
    {
        public Vector3 Dir;                                 // 震动的方向
        public float MaxAmplitude;                          // 震动的最大振幅
        public float Attenuation0;                          // 最大振幅衰减系数，用于控制线性衰减效果
        public float Attenuation1;                          // 最大振幅衰减系数，用于控制指数衰减效果
        public float Speed;                                 // 震动的速度
        public float SpeedFactor;                           // 震动时的基础速度比率
        public UnityEngine.Transform Target;                // 发生震动的对象的Transform
        public Vector3 initPos;                             // 震动开始时的位置
        private Vector3 mCurPos;                            // 当前的位置
        private float mCurAmplitude;                        // 当前的振幅
        private float mCurMaxAmplitude;                     // 当前的最大振幅
        private float mCurSpeed;                            // 当前的震动速度
        private uint mCount;                                // 计数器
        private bool mbInit = false;                        // 纪录是否进行过一次初始化
        private bool mbOver = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShakeDir()
        {
            Dir = DBShake.DefDir;
            MaxAmplitude = DBShake.DefMaxAmplitude;
            Attenuation0 = DBShake.DefAttenuation0;
            Attenuation1 = DBShake.DefAttenuation1;
            Speed = DBShake.DefSpeed;
            SpeedFactor = DBShake.SpeedFactor;
            initPos = DBShake.INVALID_POS;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone( ShakeDir sh)
        {
            // Copies only the configuration. Target, initPos and the running state such as mCount
            // and mbInit stay as they are on this instance.
            Dir = sh.Dir;
            MaxAmplitude = sh.MaxAmplitude;
            Attenuation0 = sh.Attenuation0;
            Attenuation1 = sh.Attenuation1;
            Speed = sh.Speed;
            SpeedFactor = sh.SpeedFactor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            mbOver = true;
            // INVALID_POS marks a start position that was never captured; in that case Target is
            // not moved.
            if (initPos.x != float.MaxValue
                && initPos.y != float.MaxValue
                && initPos.z != float.MaxValue)
            {
                Target.position = initPos;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOver()
        {
            return mbOver;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void _Init()
        {
            mbInit = true;
            // Takes Target's current position as the rest point. Dir is normalized so that
            // amplitude is a world-space distance along it.
            initPos = Target.position;
            mCurPos = initPos;
            mCurAmplitude = 0.0f;
            mCurMaxAmplitude = MaxAmplitude;
            mCurSpeed = Speed;

            Dir.Normalize();
        }

        //需要注意的是这里直接修改了物体在world space的位置
        //要求这个Shake需要在物体Update后，被Camera执行LastUpdate前被执行
        //因此建议将Shake执行的Update方法放到Camera的Update中执行

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Update()
        {
            if (mbOver)
                return;

            if (!mbInit)
                _Init();

            // A zero speed would never reach the peak, so it ends the shake at once, as a missing
            // Target does.
            if (null == Target || 0.0f == mCurSpeed)
            {
                mbOver = true;
                return;
            }

            if (_reachCurMaxAmplitude())                        // 如果已到达当前振幅最大值
            {
                ++mCount;                                       // 累计震动次数
                // The speed is negated before _getNextMaxAmplitude runs, so the new peak takes the
                // sign of the new direction. This frame does not move Target.
                mCurSpeed = -mCurSpeed;                         // 将当前振动速度的方向变为相反方向
                mCurAmplitude = mCurMaxAmplitude;               // 强制当前振幅为上次的最大值
                mCurMaxAmplitude = _getNextMaxAmplitude();      // 获得下次震动的最大值

                if (_reachMiniAmplitude())                      // 如果下次震动的最大值已经小于最低震幅
                {
                    mCurPos = initPos;                          // 则将物体位置值重置为初始位置值
                    Target.position = mCurPos;                  // 并让物体还原初始位置
                    mbOver = true;                              // 将本震动标志为已经结束
                    return;                                     // 返回
                }
            }
            else                                                // 否则
            {
                mCurAmplitude += _getAmplitudeStep();           // 获得当前最新振幅值

                // Clamps against the configured MaxAmplitude, not the decayed peak.
                if (Mathf.Abs( mCurAmplitude) > MaxAmplitude)   // 如果当前振幅的绝对值大于允许值
                {
                    if (mCurAmplitude > 0.0f)
                        mCurAmplitude = MaxAmplitude;
                    else
                        mCurAmplitude = -MaxAmplitude;
                }

                mCurPos = _getPos();                            // 获得当前的位置信息
                Target.position = mCurPos;                      // 将目标移动到当期位置

                mCurSpeed = _getNextSpeed();                    // 得到下次震动的速度
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool _reachCurMaxAmplitude()
        {
            if (mCurMaxAmplitude >= 0.0f)                       // 如果当前最大振幅为正值
                return mCurAmplitude >= mCurMaxAmplitude;       // 判断出当前振幅大于当前最大振幅
            else                                                // 否则
                return mCurAmplitude <= mCurMaxAmplitude;       // 判断出当前振幅小于当前最大振幅
        }

        /// <summary>
        /// 获得下次震动的振幅步长值
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected float _getAmplitudeStep()
        {
            return mCurSpeed * Time.deltaTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected float _getNextMaxAmplitude()
        {
            float max = MaxAmplitude;
            // mCount counts reversals. With the defaults (0.25, 0.01, 0.003), the first reversal
            // gives 0.25 − 0.01 − 0.003 = 0.237 and the second gives 0.25 − 0.02 − 0.012 = 0.218;
            // the result is clamped at 0 and never goes negative before the sign is applied.
            max -= mCount * Attenuation0;
            max -= ( mCount * mCount) * Attenuation1;
            if (max < 0.0f) max = 0.0f;
            if (mCurSpeed < 0.0f) max = -max;
            return max;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Vector3 _getPos()
        {
            return ( initPos + mCurAmplitude * Dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool _reachMiniAmplitude()
        {
            return ( Mathf.Abs( mCurMaxAmplitude) <= DBShake.MinDiffOfAmplitude);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected float _getNextSpeed()
        {
            // The speed eases from Speed at the rest point down to Speed × SpeedFactor at the
            // peak. With Speed 6 and SpeedFactor 0.5, half the peak gives a ratio of 0.5 and a
            // speed of 6 × (0.5 + 0.5 × 0.5) = 4.5.
            float curAmplitude = Mathf.Abs( mCurAmplitude) > Mathf.Abs( mCurMaxAmplitude) ? 1.0f : Mathf.Abs( mCurAmplitude / mCurMaxAmplitude);
            curAmplitude = 1.0f - curAmplitude;
            curAmplitude = curAmplitude * (1.0f - SpeedFactor);

            float speed = Speed * (SpeedFactor + curAmplitude);
            // Keeps the current direction of travel, since the formula above only yields a
            // magnitude.
            if (mCurSpeed < 0.0f)
                speed = -speed;

            return speed;
        }
    }

}
