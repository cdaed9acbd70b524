/*
 * Serializes one pet avatar entry as two uints, avatar_idx followed by expire_time; FromBin and
 * ToBin must keep this order.
 */
using Net;

namespace zenvodor.app.unit
{
    public class PetAvatarObjectInfo
    {
		public uint		avatar_idx = 0;
		public uint		expire_time = 0;
        
        public void FromBin(ByteArray bin)
        {
			bin.Get_(out avatar_idx);
			bin.Get_(out expire_time);
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
			bin.Put(avatar_idx);
			bin.Put(expire_time);
            return bin.GetData();
        }
    }
}
