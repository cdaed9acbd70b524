using Net;

namespace zenvodor.protocol.c2ls
{
    // Deletes a character of the account; the login server answers ls2c.RepDeleteCharacter.
    public class ReqDeleteCharacter : PackBaseCTS
    {
        // After 3001 (character list) and 3002 (create character) that the client sends raw.
        public const ushort ID = 3003;
        public uint char_idx;

        public ReqDeleteCharacter() : base(ID) { }

        public new byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(base.ToBin());
            bin.Put(char_idx);
            return bin.GetData();
        }

        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out char_idx);
        }
    }
}
