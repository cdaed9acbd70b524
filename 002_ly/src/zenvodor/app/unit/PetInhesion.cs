/*
 * Serializes one pet inhesion record in the fixed order byte mod_id, int mod_value, byte
 * star_level, an order FromBin and ToBin must share.
 */
using Net;

namespace zenvodor.app.unit
{
    public class PetInhesion
    {
		public byte		mod_id = 0;
		public int		mod_value = 0;
		public byte		star_level = 0;
        
        public void FromBin(ByteArray bin)
        {
			bin.Get_(out mod_id);
			bin.Get_(out mod_value);
			bin.Get_(out star_level);
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
			bin.Put(mod_id);
			bin.Put(mod_value);
			bin.Put(star_level);
            return bin.GetData();
        }
    }
}
