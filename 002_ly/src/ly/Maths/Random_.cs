/*
 * Game randomness goes through here so that, outside replay mode, every value drawn is pushed to
 * GameInput, and in replay mode the value is read back from GameInput's Random_. The integer
 * overload and insideUnitCircle both go through the float Range, so each draw they make is also
 * pushed.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly.Maths
{
    public class Random_
    {
        public static Vector2 insideUnitCircle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Vector2 v2 = Vector2.zero;

                // Two draws per call, radius first and angle second, each pushed separately. For
                // example r = 0.5 and a draw of 0.25 give the angle π/2 and the point (0, 0.5).
                float r = Random_.Range(0f, 1f);
                float a = Random_.Range(0f, 1f) * 2.0f * Mathf.PI;

                v2.x = Mathf.Cos(a) * r;
                v2.y = Mathf.Sin(a) * r;

                return v2;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Range( float min, float max)
        {
            // In replay mode min and max are ignored and the stored value is returned as it is.
            if (Game.GetInstance().IsReplayMode())
            {
                return GameInput.GetInstance().Random_;
            }

            float r = UnityEngine.Random.Range(min, max);

            GameInput.GetInstance().PushRandom(r);

            return r;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Range(int min, int max)
        {
            // The float result is cast back, which truncates toward zero; Range(0, 3) yields 0, 1
            // or 2 unless the float draw is exactly 3.
            return (int)Range((float)min, (float)max);
        }
    }
}
