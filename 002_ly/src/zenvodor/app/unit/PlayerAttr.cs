/*
 * Holds one player's full state in a battle and round-trips it through Net.ByteArray. The
 * constructor must run first: it allocates the unit id, the battle attribute block and the
 * nine-slot skills array that FromBin fills in place. FromBin and ToBin walk the same field order:
 * owner and equipment ids, the unit id, a 25-byte name, camp and position, battle counters, the
 * nested PlayerBattleAttr, then the skill count and the skill slots. The unit id, name, camp and
 * position are private and exposed only through read-only properties, so FromBin is what sets
 * them.
 */
using Net;
using UnityEngine;
using System;
using System.Text;

namespace zenvodor.app.unit
{
/// 玩家完整属性数据
public class PlayerAttr
{
    public uint				creater_idx;                // 所属玩家索引
	public byte				is_creater_online;          // 是否在线
    public uint				type_idx;                   // 角色ID
    public uint				weapon_idx;					// 武器ID
    public uint				loricae_idx;				// 战袍ID
    public byte				weapon_face_level;			// 门面等级
    public uint				pet_avatar_idx;             // 宠物
    private UnitID			unit_idx;                   // 对象唯一编号
    private string			name;						// 玩家名
    private byte			camp;                       // 玩家派别
    private byte			pos;                        // 玩家位置
    public int				x, y;						/// 当前场景位置
    public int				max_combo_count;			/// 最大连击数
    public int				under_attack_count;			/// 被攻击次数
    public sbyte			is_over;					/// 是否战斗结束撤退
    public int				battle_buy_life_count;		/// 战地购买复活或血
	public byte				is_dead;					/// 是否阵亡

    /// 完整战斗属性
    public PlayerBattleAttr battle_attr;

    public ushort           skill_count;                // 技能数量
    public uint[]			skills;                     // 技能索引

    public UnitID   UID
    {
        get { return unit_idx; }
    }
    public byte     Pos
    {
        get { return pos; }
    }
    public byte     Camp
    {
        get { return camp; }
    }
    public string   Name
    {
        get { return name; }
    }


    /// 反序列化
    public void     FromBin( ByteArray bin)
    {
        bin.Get_(out creater_idx);
        bin.Get_(out is_creater_online);
        bin.Get_(out type_idx);
		bin.Get_(out weapon_idx);
		bin.Get_(out loricae_idx);
		bin.Get_(out weapon_face_level);
		bin.Get_(out pet_avatar_idx);
        // The unit id decodes itself from the buffer, in place, at this point in the sequence.
        unit_idx.FromBin(bin);
        name = bin.GetStringData(25);
        bin.Get_(out camp);
        bin.Get_(out pos);
        bin.Get_(out x);
        bin.Get_(out y);
        bin.Get_(out max_combo_count);
        bin.Get_(out under_attack_count);
        bin.Get_(out is_over);
        bin.Get_(out battle_buy_life_count);
		bin.Get_(out is_dead);
        battle_attr.FromBin(bin);
        // Exactly nine skill slots follow on the wire whatever skill_count holds, so the loop
        // bound is fixed at nine and writes into the constructor's nine-slot array.
        bin.Get_(out skill_count);
        for(int i = 0; i < 9; ++i)
        {
            bin.Get_(out skills[i]);
        }
    }
    public byte[]   ToBin()
    {
        ByteArray       bin = new ByteArray();
        bin.Put(creater_idx);
        bin.Put(is_creater_online);
        bin.Put(type_idx);
		bin.Put(weapon_idx);
		bin.Put(loricae_idx);
		bin.Put(weapon_face_level);
		bin.Put(pet_avatar_idx);
        bin.Put(unit_idx.ToBin());
        // Builds the fixed 25-byte name field by hand: a zeroed buffer filled with the UTF-8 bytes
        // of name, cut at 25 bytes. A four-letter ASCII name gives 4 bytes followed by 21 zeros; a
        // name encoding to 30 bytes keeps only its first 25.
        byte[]      tmpData = new byte[25];
        ByteArray.ArraySet(tmpData, 0);
        byte[]      utf8bin = Encoding.UTF8.GetBytes(name);
        Array.Copy(utf8bin, tmpData, Mathf.Min(utf8bin.Length, tmpData.Length));
         bin.Put(tmpData);
        bin.Put(camp);
        bin.Put(pos);
        bin.Put(x);
        bin.Put(y);
        bin.Put(max_combo_count);
        bin.Put(under_attack_count);
        bin.Put(is_over);
        bin.Put(battle_buy_life_count);
        bin.Put(is_dead);
        // The nested battle attributes are serialised by their own ToBin and inserted here,
        // matching where FromBin reads them.
        bin.Put(battle_attr.ToBin());
        // With no skills array the count 0 is written and no skill slots follow.
        if (null == skills)
        {
            skill_count = 0;
            bin.Put(skill_count);
        }
        else
        {
            // The count sent is the array's length, while nine entries are written in any case;
            // with the constructor's array both are nine.
            skill_count = (ushort)skills.GetLength(0);
            bin.Put(skill_count);
            for (int i = 0; i < 9; ++i)
            {
                bin.Put(skills[i]);
            }
        }
        return bin.GetData();
    }

    public PlayerAttr()
    {
        unit_idx = new UnitID();
        // Starting with an empty name lets ToBin encode the name even before any FromBin call.
        name = "";
        battle_attr = new PlayerBattleAttr();
        skills = new uint[9];
    }
};
}
