using System;
using System.Text;

namespace Net
{
    /// <summary>
    /// The byte buffer of every message's ToBin / FromBin. Put appends a value, Get_ reads the
    /// next one; values go through BitConverter (the platform's byte order), as PacketBase.ToBin
    /// writes the header. Strings are fixed-size fields of UTF-8 bytes padded with zeros.
    /// </summary>
    public class ByteArray
    {
        private byte[] mBuffer;
        private int mLength;
        private int mPos;

        public ByteArray()
        {
            mBuffer = new byte[64];
        }

        // Reads the received bytes from the start.
        public ByteArray(byte[] data)
        {
            mBuffer = data != null ? data : new byte[0];
            mLength = mBuffer.Length;
        }

        public int Length { get { return mLength; } }
        public int Position { get { return mPos; } }

        private void Append(byte[] bytes, int count)
        {
            if (mLength + count > mBuffer.Length)
                Array.Resize(ref mBuffer, Math.Max(mBuffer.Length * 2, mLength + count));
            Array.Copy(bytes, 0, mBuffer, mLength, count);
            mLength += count;
        }

        private int Take(int count)
        {
            if (count < 0 || mPos + count > mLength)
                throw new IndexOutOfRangeException("ByteArray: read of " + count + " bytes at " + mPos + " past the end " + mLength);
            int at = mPos;
            mPos += count;
            return at;
        }

        public void Put(byte v)
        {
            if (mLength == mBuffer.Length)
                Array.Resize(ref mBuffer, mBuffer.Length * 2 + 16);
            mBuffer[mLength++] = v;
        }
        public void Put(sbyte v) { Put((byte)v); }
        public void Put(bool v) { Put((byte)(v ? 1 : 0)); }
        // A char of the wire is one byte.
        public void Put(char v) { Put((byte)v); }
        public void Put(char[] v) { foreach (char c in v) Put((byte)c); }
        public void Put(short v) { Append(BitConverter.GetBytes(v), 2); }
        public void Put(ushort v) { Append(BitConverter.GetBytes(v), 2); }
        public void Put(int v) { Append(BitConverter.GetBytes(v), 4); }
        public void Put(uint v) { Append(BitConverter.GetBytes(v), 4); }
        public void Put(long v) { Append(BitConverter.GetBytes(v), 8); }
        public void Put(ulong v) { Append(BitConverter.GetBytes(v), 8); }
        public void Put(float v) { Append(BitConverter.GetBytes(v), 4); }
        public void Put(double v) { Append(BitConverter.GetBytes(v), 8); }
        // The bytes as they are, with no length before them.
        public void Put(byte[] v) { Append(v, v.Length); }

        // A string as a field of size bytes: its UTF-8 bytes, cut or padded with zeros.
        public void Put(string v, int size)
        {
            byte[] field = new byte[size];
            byte[] bytes = Encoding.UTF8.GetBytes(v != null ? v : "");
            Array.Copy(bytes, field, Math.Min(bytes.Length, size));
            Append(field, size);
        }

        public void Get_(out byte v) { v = mBuffer[Take(1)]; }
        public void Get_(out sbyte v) { v = (sbyte)mBuffer[Take(1)]; }
        public void Get_(out bool v) { v = mBuffer[Take(1)] != 0; }
        public void Get_(out char v) { v = (char)mBuffer[Take(1)]; }
        public void Get_(out short v) { v = BitConverter.ToInt16(mBuffer, Take(2)); }
        public void Get_(out ushort v) { v = BitConverter.ToUInt16(mBuffer, Take(2)); }
        public void Get_(out int v) { v = BitConverter.ToInt32(mBuffer, Take(4)); }
        public void Get_(out uint v) { v = BitConverter.ToUInt32(mBuffer, Take(4)); }
        public void Get_(out long v) { v = BitConverter.ToInt64(mBuffer, Take(8)); }
        public void Get_(out ulong v) { v = BitConverter.ToUInt64(mBuffer, Take(8)); }
        public void Get_(out float v) { v = BitConverter.ToSingle(mBuffer, Take(4)); }
        public void Get_(out double v) { v = BitConverter.ToDouble(mBuffer, Take(8)); }

        // Reads the value at offset without moving the read position (e.g. a message's header).
        public void Get(out byte v, int offset) { v = mBuffer[offset]; }
        public void Get(out ushort v, int offset) { v = BitConverter.ToUInt16(mBuffer, offset); }
        public void Get(out int v, int offset) { v = BitConverter.ToInt32(mBuffer, offset); }
        public void Get(out uint v, int offset) { v = BitConverter.ToUInt32(mBuffer, offset); }

        // The next size bytes.
        public byte[] GetByteArray_(int size)
        {
            byte[] v = new byte[size];
            Array.Copy(mBuffer, Take(size), v, 0, size);
            return v;
        }

        // The next size bytes as a string field: UTF-8 up to the first zero byte.
        public string GetStringData(int size)
        {
            int at = Take(size);
            int end = Array.IndexOf(mBuffer, (byte)0, at, size);
            return Encoding.UTF8.GetString(mBuffer, at, (end < 0 ? at + size : end) - at);
        }

        // count bytes from offset, whatever the read position.
        public byte[] GetRange(int offset, int count)
        {
            if (offset < 0 || count < 0 || offset + count > mLength)
                throw new IndexOutOfRangeException("ByteArray: range " + offset + "+" + count + " past the end " + mLength);
            byte[] v = new byte[count];
            Array.Copy(mBuffer, offset, v, 0, count);
            return v;
        }

        // All bytes put (or received).
        public byte[] GetData()
        {
            byte[] v = new byte[mLength];
            Array.Copy(mBuffer, v, mLength);
            return v;
        }

        public static void ArraySet(byte[] array, byte value)
        {
            ArraySet<byte>(array, value);
        }

        public static void ArraySet<T>(T[] array, T value)
        {
            for (int i = 0; i < array.Length; ++i)
                array[i] = value;
        }
    }
}
