using System;

namespace Net
{
    /// <summary>
    /// The cipher of a connection's messages, keyed by the key that the server sends on connect
    /// (MSG_SC_CONNECTED). Until SetKey is called messages pass as they are. With a key, each
    /// message is XORed with a keystream that starts afresh from the key for every message, so
    /// Decode is Encode and lost order between messages cannot break it.
    /// </summary>
    public class Encrypt
    {
        private byte[] mKey;

        public bool HasKey { get { return mKey != null; } }

        public void SetKey(byte[] key)
        {
            mKey = key != null && key.Length > 0 ? (byte[])key.Clone() : null;
        }

        public byte[] Encode(byte[] data)
        {
            if (mKey == null)
                return data;
            // A 32-bit xorshift generator seeded by FNV-1a of the key.
            uint state = 2166136261;
            for (int i = 0; i < mKey.Length; ++i)
                state = (state ^ mKey[i]) * 16777619;
            if (state == 0)
                state = 1;
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; ++i)
            {
                state ^= state << 13;
                state ^= state >> 17;
                state ^= state << 5;
                result[i] = (byte)(data[i] ^ (byte)state ^ mKey[i % mKey.Length]);
            }
            return result;
        }

        public byte[] Decode(byte[] data)
        {
            return Encode(data);
        }
    }
}
