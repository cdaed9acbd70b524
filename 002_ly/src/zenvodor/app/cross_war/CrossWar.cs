/*
 * Reads cross-war records sent over the network: winners, room players, strong players and
 * guesses, each filled from a Net.ByteArray by its own FromBin. Every FromBin pulls fields
 * strictly in declaration order, with no tags or length prefixes, so the reads must match the
 * sender's layout exactly. Moving one read shifts every later field. Each constructor allocates a
 * 25-byte char_name buffer, and FromBin uses that buffer's length as the name size, so the buffer
 * must exist before FromBin is called.
 */
using System;
using System.Runtime.CompilerServices;
using zenvodor.app;

namespace zenvodor.app.cross_war
{
    public class WinnerInfo
    {
        public UInt32 char_idx;
        public byte[] char_name;
        public UInt32 vocation_type;
        public UInt32 type_idx;
        public UInt32 weapon_idx;
        public UInt32 loricae_idx;
        public byte area;

        /// <summary>
        /// Reads the name as a block of char_name.Length bytes, which is 25 after construction,
        /// between the id and the vocation. It then replaces the buffer with the returned array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetByteArray_(this.char_name.Length);
            bin.Get_(out this.vocation_type);
            bin.Get_(out this.type_idx);
            bin.Get_(out this.weapon_idx);
            bin.Get_(out this.loricae_idx);
            bin.Get_(out this.area);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WinnerInfo()
        {
            this.char_name = new byte[25];
        }
    }

    public class RoomPlayerInfo
    {
        public UInt32 char_idx;
        public byte[] char_name;
        public UInt32 vocation_type;
        public UInt32 type_idx;
        public UInt32 weapon_idx;
        public UInt32 loricae_idx;
        public byte area;
        public byte camp;
        public UInt32 encourage;
        public Int32 score;
        public UInt16 level;

        /// <summary>
        /// Starts with the same layout as WinnerInfo. After the area byte come camp, encourage, a
        /// signed score and a 16-bit level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetByteArray_(this.char_name.Length);
            bin.Get_(out this.vocation_type);
            bin.Get_(out this.type_idx);
            bin.Get_(out this.weapon_idx);
            bin.Get_(out this.loricae_idx);
            bin.Get_(out this.area);
            bin.Get_(out this.camp);
            bin.Get_(out this.encourage);
            bin.Get_(out this.score);
            bin.Get_(out this.level);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RoomPlayerInfo()
        {
            this.char_name = new byte[25];
        }
    }

    public class StrongInfo
    {
        public UInt32 char_idx;
        public byte[] char_name;
        public UInt32 type_idx;
        public UInt32 weapon_idx;
        public UInt32 loricae_idx;

        /// <summary>
        /// Unlike WinnerInfo, no vocation_type sits between the name and type_idx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetByteArray_(this.char_name.Length);
            bin.Get_(out this.type_idx);
            bin.Get_(out this.weapon_idx);
            bin.Get_(out this.loricae_idx);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrongInfo()
        {
            this.char_name = new byte[25];
        }
    }

    public class GuessInfo
    {
        public UInt32 char_idx;
        public byte[] char_name;
        public byte camp;
        public UInt32 score;

        /// <summary>
        /// Reads only the id, the 25-byte name, camp and score. Here score is declared UInt32,
        /// whereas RoomPlayerInfo declares it Int32.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetByteArray_(this.char_name.Length);
            bin.Get_(out this.camp);
            bin.Get_(out this.score);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GuessInfo()
        {
            this.char_name = new byte[25];
        }
    }
}
