/*
 * Maps a WeekDayDef to a Chinese weekday label by indexing Week with its value minus one.
 */
using UnityEngine;

namespace zenvodor.app.activity
{
    public class WeekDayString
    {
        private static string[] Week = new string[] { "周一", "周二", "周三", "周四", "周五", "周六", "周日" };

        public static string GetWeekString(WeekDayDef eDef)
        {
            return Week[(int)eDef - 1];
        }
    }    
}
