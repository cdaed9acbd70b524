/*
 * Mail attachment records that can be both read from and written to a ByteArray. In each class
 * ToBin writes the same fields in the same order FromBin reads them, so the two define one wire
 * layout and a change to one needs the same change in the other.
 */
using System;
using zenvodor.protocol;
using Net;

namespace zenvodor.app.mail
{
    public class MailItem
    {
        public uint item_idx;
        public UInt16 item_amount;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
        {
            bin.Get_(out item_idx);
            bin.Get_(out item_amount);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public byte[] ToBin()
        {
            // Builds a fresh buffer on each call and returns its bytes, so callers can append the
            // result into a larger packet.
            ByteArray tmp = new ByteArray();
            tmp.Put(item_idx);
            tmp.Put(item_amount);
            return tmp.GetData();
        }
    }

    public class MailModValue
    {
        public byte mod_idx;
        public uint mod_value;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
        {
            bin.Get_(out mod_idx);
            bin.Get_(out mod_value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public byte[] ToBin()
        {
            ByteArray tmp = new ByteArray();
            tmp.Put(mod_idx);
            tmp.Put(mod_value);
            return tmp.GetData();
        }
    }
}
