/*
 * Serializes a pet's avatar list as a one-byte count followed by that many PetAvatarObjectInfo
 * records, so the count field allows at most 255 entries. FromBin allocates a fresh array sized by
 * the count.
 */
using Net;

namespace zenvodor.app.unit
{
    public class PetAvatars
    {
		public const int MAX_PET_AVATAR_COUNT                 = 30;

		public byte		avatar_count = 0;
		public PetAvatarObjectInfo[]		avatars = null;
        
        public void FromBin(ByteArray bin)
        {
			bin.Get_(out avatar_count);
			avatars = new PetAvatarObjectInfo[avatar_count];
			for (int i = 0; i < avatar_count; ++i)
			{
				avatars[i] = new PetAvatarObjectInfo();
				avatars[i].FromBin(bin);
			}
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
			bin.Put(avatar_count);
			for (int i = 0; i < avatar_count; ++i)
			{
				if (null != avatars[i])
				{
					bin.Put(avatars[i].ToBin());
				}
				
			}
            return bin.GetData();
        }
    }
}
