namespace zenvodor.app
{
    // Where a character stands: the scene and the position in it (EnterScene, ActorInfo).
    public class Location
    {
        public uint scene_type_idx;
        public Position pos;

        public Location()
        {
            pos = new Position();
        }

        public void FromBin(Net.ByteArray bin)
        {
            bin.Get_(out scene_type_idx);
            pos.FromBin(bin);
        }

        public byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(scene_type_idx);
            bin.Put(pos.ToBin());
            return bin.GetData();
        }
    }
}
