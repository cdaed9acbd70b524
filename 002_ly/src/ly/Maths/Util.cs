using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly.Maths
{
    public class Util
    {
        /// <summary>Rolls against a chance between 0 and 1, in steps of 1/10000.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHitHelp(float fRate)
        {
            return IsHitHelp(fRate, 10000u);
        }

        /// <summary>
        /// Rolls against a chance between 0 and 1 in steps of 1/uiPrecision. The roll goes through
        /// Random_, so a replay gets the same result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHitHelp(float fRate, uint uiPrecision)
        {
            int iRoll = Random_.Range(0, (int)uiPrecision);
            return iRoll < fRate * uiPrecision;
        }

        /// <summary>
        /// True when the screen is narrower than the 1024x682 layout the UI was made for, so the
        /// layout keeps its width and grows in height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWideScreen()
        {
            return Screen.width * 682f < Screen.height * 1024f;
        }

        /// <summary>An amount as text; from ten thousand on it is counted in 万 (ten thousands).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakeItTenThousand(long lValue)
        {
            if (lValue >= 10000)
            {
                return (lValue / 10000) + "万";
            }
            return lValue.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SecondToDay(UInt32 uiSecond, out UInt32 uiDay, out UInt32 uiRemain)
        {
            uiDay = uiSecond / 86400;
            uiRemain = uiSecond % 86400;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SecondToHour(UInt32 uiSecond, out UInt32 uiHour, out UInt32 uiRemain)
        {
            uiHour = uiSecond / 3600;
            uiRemain = uiSecond % 3600;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SecondToMinute(UInt32 uiSecond, out UInt32 uiMinute, out UInt32 uiRemain)
        {
            uiMinute = uiSecond / 60;
            uiRemain = uiSecond % 60;
        }
    }

    /// <summary>A number of seconds split into hours, minutes and seconds.</summary>
    public class TimeTraslateHMS
    {
        public UInt32 Hour;
        public UInt32 Minute;
        public UInt32 Second;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitBySecond(UInt32 uiSecond)
        {
            Hour = uiSecond / 3600;
            Minute = uiSecond / 60 % 60;
            Second = uiSecond % 60;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Second2DHMS(UInt32 uiSecond, out UInt32 uiDay, out UInt32 uiHour, out UInt32 uiMinute, out UInt32 uiSec)
        {
            uiDay = uiSecond / 86400;
            uiHour = uiSecond / 3600 % 24;
            uiMinute = uiSecond / 60 % 60;
            uiSec = uiSecond % 60;
        }

        /// <summary>"HH:MM:SS".</summary>
        public override string ToString()
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", Hour, Minute, Second);
        }
    }
}
