/*
 * Holds one relation entry and fills it from a Net.ByteArray, reading the fields in a fixed order.
 */
using System;

namespace zenvodor.app.relation
{
    public class RelationInfoForClient
    {
        public byte relation_type;
        public uint obj_id;
        public String name = "";
        public ushort level;
        public uint vocation_type;
        public byte is_online;

		public void FromBin(Net.ByteArray bin)
		{
            bin.Get_( out relation_type);
            bin.Get_( out obj_id);
			// Reads name as a fixed-size string field of 24 + 1 between obj_id and level, so the
			// reads must stay in this order.
			name = bin.GetStringData(24 + 1);
            bin.Get_( out level);
            bin.Get_( out vocation_type);
            bin.Get_( out is_online);
		}
    }
}
