using System;
using csv;
using Net;
using ly;

namespace zenvodor.app
{
    public class GoalObjectInfo
    {
        public UInt32 goal_idx;
        public UInt32 cur_value;
        public byte goal_stat;
        public byte reward_stat;
        public GoalTemplateInfo infoDB;

        /// <summary>
        /// Field order and widths (two UInt32, then two bytes) must match the server's encoding
        /// exactly.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out goal_idx);
            bin.Get_(out cur_value);
            bin.Get_(out goal_stat);
            bin.Get_(out reward_stat);
        }
    }
}
