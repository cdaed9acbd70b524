/*
 * Serializes a single pet object index as one ulong, read and written in the same order.
 */
using Net;

namespace zenvodor.app.unit
{
    public class CharacterPetInfo
    {
		public ulong		pet_obj_idx = 0;
        
        public void FromBin(ByteArray bin)
        {
			bin.Get_(out pet_obj_idx);
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
			bin.Put(pet_obj_idx);
            return bin.GetData();
        }
    }
}
