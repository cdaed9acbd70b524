/*
 * Holds a character's basic identity and its client-side settings, and converts both to and from
 * the Net.ByteArray wire format. CharacterBase writes the id, a 25-byte name and the model type;
 * CharacterBaseEx appends level and three equipment ids after that block, in the same order in
 * both directions. CharacterClientSettings carries an opaque 64-byte block unchanged.
 */
using Net;

namespace zenvodor.app.unit
{
    ///玩家角色基本信息

    public class CharacterBase
    {
        public const int LIMIT_NAME_STR_LENGTH=24;

		public uint			obj_id;					// 角色id
		public string		name;					// 角色名
		public uint			type_id;                // 模型类型
       


        public void FromBin(ByteArray bin)
        {
            bin.Get_(out obj_id);            
			name		= bin.GetStringData(25);
			bin.Get_( out 	type_id );
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(obj_id);
            bin.Put(name, 25);
            bin.Put(type_id);
            return bin.GetData();
        }
    }

	///玩家角色附加信息
	public class CharacterBaseEx : CharacterBase
	{
		public short level;
		public uint weapon_idx; //武器ID
		public uint loricae_idx;//战袍ID
		public uint clothing_idx;//披风ID

		/// <summary>
		/// Declared with new, so it hides the base method instead of overriding it: a call through
		/// a CharacterBase reference reads only the three base fields and leaves level and the ids
		/// unread.
		/// </summary>
		public new void FromBin(ByteArray bin)
		{
			base.FromBin(bin);
			bin.Get_(out level);
			bin.Get_(out weapon_idx);
			bin.Get_(out loricae_idx);
			bin.Get_(out clothing_idx);
		}

		public new byte[] ToBin()
		{
			ByteArray bin = new ByteArray();
			// The base record's bytes come first so the layout matches FromBin, which reads base
			// fields before level.
			bin.Put(base.ToBin());
			bin.Put(level);
			bin.Put(weapon_idx);
			bin.Put(loricae_idx);
			bin.Put(clothing_idx);
			return bin.GetData();
		}
	}

	public class CharacterClientSettings
	{
		public const int SSettingSize = 64;
		public byte[] reserved;

		public CharacterClientSettings()
		{
			reserved = new byte[SSettingSize];
		}

		public void FromBin(ByteArray bin)
		{
			// Replaces the array allocated by the constructor with the 64 bytes read from the
			// buffer.
			reserved    = bin.GetByteArray_( SSettingSize );
		}

		public byte[] ToBin()
		{
			ByteArray bin	= new ByteArray();		
			bin.Put(reserved);
			return bin.GetData();
		}
	}
}
