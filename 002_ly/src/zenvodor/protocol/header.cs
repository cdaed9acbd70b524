/*
 * Defines the packet header base class and a client-to-server variant that carries a ClientUID.
 * Serialization writes the two-byte header first and, for the client variant, the two uid fields
 * after it. FromBin reads them back in the same order. Both PackBaseCTS constructors create the
 * ClientUID and zero its fields.
 */
using System;
using Net;
using zenvodor.app;

namespace zenvodor.protocol
{
    public class PacketBase
    {
        // dispatch은 받는 루틴에서 header만 읽고 dispatch, 그리고 그 메시지 처리 루틴에서(그 루틴에서 별도로 스트림을 만든다.)
        // 스트림을 __PacketBase__ 타입의 클래스 포인터로 보고 이후의 데이터를 읽어 들인다.
        public ushort header;

        public PacketBase() { }
        public PacketBase(ushort h) { header = h; }

        public byte[] ToBin()
        {
            // BitConverter emits two bytes in the machine's byte order.
            return BitConverter.GetBytes(header);
        }

        public virtual void FromBin(ByteArray bin)
        {
            bin.Get_(out header);
        }
    }


    public class PackBaseCTS : PacketBase
    {
        public ClientUID client_uid;

        public PackBaseCTS()
        {
            client_uid = new ClientUID();
            client_uid.fepsrv_uid = 0;
            client_uid.fepsession_uid = 0;
        }

        public PackBaseCTS(UInt16 h) : base(h)
        {
            client_uid = new ClientUID();
            client_uid.fepsrv_uid = 0;
            client_uid.fepsession_uid = 0;
        }

        /// <summary>
        /// This FromBin is not an override. A call through a PacketBase reference runs only the
        /// header read and skips the uid fields.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out client_uid.fepsrv_uid);
            bin.Get_(out client_uid.fepsession_uid);
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            // The write order of header, fepsrv_uid and fepsession_uid mirrors FromBin above.
            bin.Put(base.ToBin());
            bin.Put(client_uid.fepsrv_uid);
            bin.Put(client_uid.fepsession_uid);
            return (bin.GetData());
        }
    }
}
