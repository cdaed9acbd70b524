/*
 * Serializes a pet's skill ids as a one-byte count followed by that many uints. ToBin needs skills
 * to hold at least skill_count entries, which FromBin ensures by sizing the array from the count.
 */
using Net;

namespace zenvodor.app.unit
{
    public class PetSkills
    {
		public const int MAX_HAVE_SKILL_COUNT                    = 4;

		public byte		skill_count = 0;
		public uint[]		skills = null;
        
        public void FromBin(ByteArray bin)
        {
			bin.Get_(out skill_count);
			skills = new uint[skill_count];
			for (int i = 0; i < skill_count; ++i)
			{
				bin.Get_(out skills[i]);
			}
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
			bin.Put(skill_count);
			for (int i = 0; i < skill_count; ++i)
			{
				bin.Put(skills[i]);
			}
            return bin.GetData();
        }
    }
}
