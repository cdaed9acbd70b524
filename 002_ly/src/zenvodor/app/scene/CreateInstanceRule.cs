/*
 * Converts instance-creation settings to bytes with Net.ByteArray and reads them back. ToBin and
 * FromBin handle the same five fields in the same order, so a change to one must be matched in the
 * other.
 */
namespace zenvodor.app.scene
{
    public class CreateInstanceRule
    {
        public byte instance_rule_type = 0;
        public byte max_allow_player_count = 0;
        public uint challenge_obj_idx = 0;
        public byte cross_section = 0;
        public byte cross_area_idx = 0;

        public byte[] ToBin()
        {
            var tmp = new Net.ByteArray();
            // Put is picked by the argument's type, so the field widths follow their declarations:
            // byte, byte, uint, byte, byte.
            tmp.Put(instance_rule_type);
            tmp.Put(max_allow_player_count);
            tmp.Put(challenge_obj_idx);
            tmp.Put(cross_section);
            tmp.Put(cross_area_idx);

            return tmp.GetData();
        }

        /// <summary>
        /// Expects bin to sit at the first field that ToBin wrote, and reads into the fields in
        /// ToBin's order.
        /// </summary>
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out instance_rule_type);
            bin.Get_(out max_allow_player_count);
            bin.Get_(out challenge_obj_idx);
            bin.Get_(out cross_section);
            bin.Get_(out cross_area_idx);
        }
    }
}
