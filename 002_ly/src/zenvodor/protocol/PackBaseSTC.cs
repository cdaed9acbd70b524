/*
 * Base for server-to-client packets: it extends PacketBase with a ClientUID made of two ids,
 * placed after the base packet's own fields. FromBin and ToBin handle the base part first and then
 * fepsrv_uid and fepsession_uid, so subclasses that chain to these share the same prefix.
 */
using Net;
using zenvodor.app;

namespace zenvodor.protocol
{
    public class PackBaseSTC : PacketBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PackBaseSTC()
        {
            this.client_uid = new ClientUID();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PackBaseSTC(ushort h) :
            base(h)
        {
            this.client_uid = new ClientUID();
        }

        public ClientUID client_uid;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            // client_uid is created in both constructors, so these reads always have an object to
            // fill.
            bin.Get_(out client_uid.fepsrv_uid);
            bin.Get_(out client_uid.fepsession_uid);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            // Writes the base packet's bytes first so the layout mirrors FromBin, which reads the
            // base part before the two ids.
            bin.Put(base.ToBin());
            bin.Put(this.client_uid.fepsrv_uid);
            bin.Put(this.client_uid.fepsession_uid);

            return bin.GetData();
        }
    }
}
