using Net;

namespace zenvodor.protocol.fep2c
{
    // The front-end server's timing check: the client answers after delay_time milliseconds (Game).
    public class ReqSpeedHackCheck : PackBaseSTC
    {
        public const ushort ID = 6003;
        public uint check_sn;
        public uint delay_time;
        public uint param0;
        public uint param1;
        public uint param2;
        public uint param3;

        public ReqSpeedHackCheck() : base(ID) { }

        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out check_sn);
            bin.Get_(out delay_time);
            bin.Get_(out param0);
            bin.Get_(out param1);
            bin.Get_(out param2);
            bin.Get_(out param3);
        }

        public new byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(base.ToBin());
            bin.Put(check_sn);
            bin.Put(delay_time);
            bin.Put(param0);
            bin.Put(param1);
            bin.Put(param2);
            bin.Put(param3);
            return bin.GetData();
        }
    }
}
