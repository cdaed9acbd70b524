using Net;

namespace zenvodor.app.unit
{
    /// 玩家战斗属性 (PlayerAttr.battle_attr): the level and the combat stats, in the order of ActorInfo's stat block.
    public class PlayerBattleAttr
    {
        public short        level;
        public int          strength;
        public int          intelligence;
        public int          stunt;
        public int          hp;
        public int          hp_max;
        public int          mp;
        public int          mp_max;
        public int          critical;
        public int          tenacity;
        public int          block;
        public int          brokenarmour;
        public int          dodge;
        public int          hit;
        public int          physics_attack;
        public int          physics_defence;
        public int          magic_attack;
        public int          magic_defence;
        public int          stunt_attack;
        public int          stunt_defence;

        public void FromBin(ByteArray bin)
        {
            bin.Get_(out level);
            bin.Get_(out strength);
            bin.Get_(out intelligence);
            bin.Get_(out stunt);
            bin.Get_(out hp);
            bin.Get_(out hp_max);
            bin.Get_(out mp);
            bin.Get_(out mp_max);
            bin.Get_(out critical);
            bin.Get_(out tenacity);
            bin.Get_(out block);
            bin.Get_(out brokenarmour);
            bin.Get_(out dodge);
            bin.Get_(out hit);
            bin.Get_(out physics_attack);
            bin.Get_(out physics_defence);
            bin.Get_(out magic_attack);
            bin.Get_(out magic_defence);
            bin.Get_(out stunt_attack);
            bin.Get_(out stunt_defence);
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(level);
            bin.Put(strength);
            bin.Put(intelligence);
            bin.Put(stunt);
            bin.Put(hp);
            bin.Put(hp_max);
            bin.Put(mp);
            bin.Put(mp_max);
            bin.Put(critical);
            bin.Put(tenacity);
            bin.Put(block);
            bin.Put(brokenarmour);
            bin.Put(dodge);
            bin.Put(hit);
            bin.Put(physics_attack);
            bin.Put(physics_defence);
            bin.Put(magic_attack);
            bin.Put(magic_defence);
            bin.Put(stunt_attack);
            bin.Put(stunt_defence);
            return bin.GetData();
        }
    }
}
