/*
 * Serializable plain data record for one activity: its id, style and type codes, name, required
 * level, icon, time, description, reward and UI text.
 */
using System;

namespace ly
{
    /// <summary>
    /// 活动信息
    /// </summary>
    [Serializable]
    public class ActivityInfo
    {
        public uint id;
        public ushort style;
        public ushort type;
        public string name;
        public int needLevel;
        public string icon;
        public string time;
        public string description;
        public string reward;
        public string UI;
    }
}
