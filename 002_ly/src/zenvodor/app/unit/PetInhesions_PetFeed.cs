/*
 * Serializes pet inhesion and pet feed data to and from Net.ByteArray buffers. Each FromBin reads
 * fields in the same order the matching ToBin writes them. PetInhesions reads six PetInhesion
 * records in a row. PetFeedInfos reads a one-byte count and then that many PetFeedObjectInfo
 * records of two uints each. PetFeedObjectInfo splits its type_idx into a type and a level by
 * decimal division.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace zenvodor.app.unit
{
    public class PetInhesions
    {
        public const int INHESIONS_INDEX_MAX_COUNT = 6;
        public PetInhesion[] pet_inhesions;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            // The array length comes from the constant while the loop bound is the literal 6, so
            // the two must change together. Each record is read straight after the previous one
            // from the same buffer.
            pet_inhesions = new PetInhesion[PetInhesions.INHESIONS_INDEX_MAX_COUNT];
            for (int i = 0; i < 6; i++)
            {
                pet_inhesions[i] = new PetInhesion();
                pet_inhesions[i].FromBin(bin);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();

            for (int i = 0; i < PetInhesions.INHESIONS_INDEX_MAX_COUNT; i++)
            {
                // Null slots are skipped, so the output holds one record for each non-null slot.
                if (pet_inhesions[i] != null)
                {
                    bin.Put(pet_inhesions[i].ToBin());
                }
            }

            return bin.GetData();
        }
    }

    public class PetFeedObjectInfo
    {
        public uint type_idx;
        public uint feed_exp;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out type_idx);
            bin.Get_(out feed_exp);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();

            bin.Put(type_idx);
            bin.Put(feed_exp);

            return bin.GetData();
        }

        /// <summary>
        /// Splits type_idx into its last three decimal digits and the rest. For example, 12034
        /// gives level 34 and type 12.
        /// </summary>
        public uint level
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return type_idx % 1000; }
        }
        public uint type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return type_idx / 1000; }
        }
    }

    public class PetFeedInfos
    {
        public const int MAX_PET_FEED_MOD_BONUS_COUNT = 4;
        public byte feed_count;
        public PetFeedObjectInfo[] feed_infos;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            // The count is a single byte, so at most 255 feed records are read.
            bin.Get_(out feed_count);
            feed_infos = new PetFeedObjectInfo[feed_count];
            for (int i = 0; i < feed_count; i++)
            {
                feed_infos[i] = new PetFeedObjectInfo();
                feed_infos[i].FromBin(bin);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();

            // feed_count is written unchanged. The loop then writes one record for each non-null
            // entry among the first feed_count slots.
            bin.Put(feed_count);

            for (int i = 0; i < feed_count; i++)
            {
                if (feed_infos[i] != null)
                {
                    bin.Put(feed_infos[i].ToBin());
                }
            }

            return bin.GetData();
        }
    }
}
