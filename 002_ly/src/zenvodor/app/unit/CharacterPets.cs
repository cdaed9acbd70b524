/*
 * Reads and writes a character's pet list as a ushort count, then that many CharacterPetInfo
 * records, then 16 reserved chars, so both directions must keep this order. FromBin replaces the
 * array with exactly pet_count new entries.
 */
using Net;

namespace zenvodor.app.unit
{
    public class CharacterPets
    {
		public const int MAX_CHARACTER_HAVE_PET_COUNT                         = 1;

		public ushort		pet_count = 0;
		public CharacterPetInfo[]		pet_obj_ids = null;
		private char[]		reserve = new char[16];
        
        public void FromBin(ByteArray bin)
        {
			bin.Get_(out pet_count);
			pet_obj_ids = new CharacterPetInfo[pet_count];
			for (int i = 0; i < pet_count; ++i)
			{
				pet_obj_ids[i] = new CharacterPetInfo();
				pet_obj_ids[i].FromBin(bin);
			}
			for (int i = 0; i < 16; ++i)
			{
				 bin.Get_(out reserve[i]);
			}
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
			bin.Put(pet_count);
			// Writes pet_count as stored, followed by each non-null entry.
			for (int i = 0; i < pet_count; ++i)
			{
				if (null != pet_obj_ids[i])
				{
					bin.Put(pet_obj_ids[i].ToBin());
				}
				
			}
			bin.Put(reserve);
            return bin.GetData();
        }

    }
}
