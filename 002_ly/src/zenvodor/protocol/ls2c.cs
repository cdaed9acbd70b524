/*
 * Reply packets sent to the client: message id constants plus one nested packet class per reply.
 * Each reply's FromBin reads the PackBaseSTC prefix through base.FromBin and then its own fields,
 * and its ToBin writes them in the same order after base.ToBin. These FromBin methods hide rather
 * than override the base one, so a call through a PackBaseSTC or PacketBase reference reads only
 * the shared prefix; the concrete reply type must be known before reading.
 */
using Net;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using zenvodor.app;
using zenvodor.app.unit;

namespace zenvodor.protocol
{
    public class ls2c
    {
        /// <summary>
        /// Ids placed in header by the RepCreateCharacter and RepDeleteCharacter constructors.
        /// </summary>
        public const ushort kMSGIDX_REP_CHARACTER_LIST = 15001;
        public const ushort kMSGIDX_REP_CREATE_CHARACTER = 15002;
        public const ushort kMSGIDX_REP_DELETE_CHARACTER = 15003;
        public const ushort kMSGIDX_REP_FORCE_OUT_CHARACTER = 15004;
 
[MethodImpl(MethodImplOptions.NoInlining)]public ls2c()
        {
        }
		public class RepCharacterList : PackBaseSTC
        {
            public uint account_idx;
            public byte count;
            public byte last_sel_idx;
            public List<CharacterBaseEx> data;

            [MethodImpl(MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out account_idx);
                bin.Get_(out count);
                bin.Get_(out last_sel_idx);
                for (int i = 0; i < count; ++i)
                {
                    CharacterBaseEx element = new CharacterBaseEx();
                    element.FromBin(bin);
                    data.Add(element);
                }
                return;
            }

            // Writes count records from data, in the order FromBin reads them.
            public new byte[] ToBin()
            {
                // count, not data.Count, sets how many records are written, so count must not
                // exceed the list's length.
                ByteArray bin = new ByteArray();
                bin.Put(base.ToBin());
                bin.Put(account_idx);
                bin.Put(count);
                bin.Put(last_sel_idx);
                for (int i = 0; i < count; ++i)
                {
                    bin.Put(data[i].ToBin());
                }
                return bin.GetData();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]public RepCharacterList()
            {
                // Creates the list that FromBin appends to.
                data = new List<CharacterBaseEx>();
            }
        }
		public class RepCreateCharacter : PackBaseSTC
        {
            /// <summary>
            /// Holds an EResult value as a plain int; compare after casting, e.g. (EResult)e_result
            /// == EResult.E_SUCCESS.
            /// </summary>
            public int e_result;
            public uint charidx_created;

            [MethodImpl(MethodImplOptions.NoInlining)]public RepCreateCharacter()
            {
                this.header = ls2c.kMSGIDX_REP_CREATE_CHARACTER;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out e_result);
                bin.Get_(out charidx_created);
            }

            public new byte[] ToBin()
            {
                ByteArray bin = new ByteArray();
                bin.Put(base.ToBin());
                bin.Put(e_result);
                bin.Put(charidx_created);
                return bin.GetData();
            }
			/// <summary>
			/// Success is 1, not 0, so a reply whose e_result was never read shows
			/// E_FAILED_COMMONERROR.
			/// </summary>
			public enum EResult : int
            {
                E_FAILED_COMMONERROR = 0,
                E_SUCCESS = 1,
                E_FAILED_REACHLIMIT = 2,
                E_FAILED_INVALIDPARAM = 3,
                E_FAILED_INALIDNAME = 4,
                E_FAILED_REPEATEDNAME = 5,
            }
        }
		public class RepDeleteCharacter : PackBaseSTC
        {
            public int e_result;

            [MethodImpl(MethodImplOptions.NoInlining)]public RepDeleteCharacter()
            {
                this.header = ls2c.kMSGIDX_REP_DELETE_CHARACTER;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out e_result);
            }

            public new byte[] ToBin()
            {
                ByteArray bin = new ByteArray();
                bin.Put(base.ToBin());
                bin.Put(e_result);
                return bin.GetData();
            }
			/// <summary>
			/// Same convention as RepCreateCharacter: 1 is success, and 0, the default, is the
			/// common failure.
			/// </summary>
			public enum EResult : int
            {
                E_FAILED_COMMONERROR = 0,
                E_SUCCESS = 1,
                E_FAILED = 2,
            }
        }
    }
}
