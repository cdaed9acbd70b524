/*
 * Group room records read from a Net.ByteArray: room members and GVE group summaries for the
 * client. A GVE group's identity is its table_number alone. Equals, GetHashCode and both operators
 * therefore treat two summaries with the same table number as the same group, even if their member
 * counts differ. This lets them be matched by table in dictionaries and list lookups.
 */
using System;
using System.Runtime.CompilerServices;
using zenvodor.app;


namespace zenvodor.app.groupdef
{
    public class MemberInfo
    {
        public UInt32 char_idx;
        public string char_name;
        public UInt32 type_idx;
        public byte slot_status;
        public UInt16 last_level;
        public byte slot_idx;
        public byte camp_idx;

        /// <summary>
        /// The name takes a fixed 25 bytes of the stream, read through GetStringData, between the
        /// id and type_idx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetStringData(25);
            bin.Get_(out this.type_idx);
            bin.Get_(out this.slot_status);
            bin.Get_(out this.last_level);
            bin.Get_(out this.slot_idx);
            bin.Get_(out this.camp_idx);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            this.char_idx = 0;
            this.char_name = "";
            this.type_idx = 0;
            this.slot_status = 0;
            this.last_level = 0;
            this.slot_idx = 0;
            this.camp_idx = 0;
        }


    }

    public class RoomTableInfo
    {
        byte room_idx;
        UInt16 table_number;
        UInt32 bind_instance_scene_type_idx;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RoomTableInfo()
        {
        }
    }

    public class RoomGVEGroupInfoForClient
    {
        public UInt16 table_number;
        public UInt32 bind_instance_scene_type_idx;


        public byte member_count;
        public byte max_allow_member_count;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out this.table_number);
            bin.Get_(out this.bind_instance_scene_type_idx);

            bin.Get_(out this.member_count);
            bin.Get_(out this.max_allow_member_count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Equal objects share a table_number, so using it as the hash keeps Equals and
            // GetHashCode consistent. For example, table 7 hashes to 7.
            return this.table_number;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            RoomGVEGroupInfoForClient otherRoom = obj as RoomGVEGroupInfoForClient;
            if (otherRoom == null)
                return false;
            return (this.table_number == otherRoom.table_number);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(RoomGVEGroupInfoForClient a, RoomGVEGroupInfoForClient b)
        {
            // Object.Equals is used for the null checks because writing a == null here would call
            // this operator again and recurse. Two nulls compare equal; one null against a
            // non-null compares unequal.
            if (Object.Equals(a, null) || (Object.Equals(b, null)))
                return Object.Equals(a, b);
            return a.Equals(b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(RoomGVEGroupInfoForClient a, RoomGVEGroupInfoForClient b)
        {
            return !(a == b);
        }
    }

    public class RoomPVPGroupInfoForClient
    {
        UInt16 table_number;
        byte member_count;
        byte max_member_count;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RoomPVPGroupInfoForClient()
        {
        }
    }
}
