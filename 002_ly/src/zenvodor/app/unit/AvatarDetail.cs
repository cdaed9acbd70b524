/*
 * Describes a player's full character sheet as sent by the server and decodes it from a
 * Net.ByteArray. ActorInfo extends CharacterBase: its FromBin reads the base id, name and model
 * type, then the location, then currencies and counters, the combat attributes, daily limits and
 * arena statistics, and last the 64-byte client settings block. The sequence of Get_ calls is the
 * wire layout, so a field can only be added or moved in step with the sender.
 * EnoughBindGoldAndGold checks a price against each currency pool separately. ActorLevels is a
 * plain row of the level-up table with no decoding of its own.
 */
using Net;
using UnityEngine;

namespace zenvodor.app.unit
{
    /// 角色详细属性
    public class ActorInfo : CharacterBase
    {
		// An icon type of UIManager.GetPlayerIcon (0 head, 1 half-length, 3 number).
		public enum TYPE
		{
			TYPE_MONSTER = 1,
		}

		public Location		loc;			//角色位置
		public uint			vocation_type;			//职业类型
		public short		level;					// 等级
        public int 	        exp;                	// 角色待分配金钱经验
        public int 	        exp_offline;         	// 角色待领取经验
        public int			gold;             		// 角色绑定金币
        public int			bind_gold;				// 角色未绑定金币  先扣未绑定gold，后扣绑定bind_gold
        public int 	        silver;               	// 角色积分   
		public short 		vp;						// vp
		public short 		vp_buy_times;           // 当日剩余已购买次数
        public int 	        lucly_raffle_times;     // 当前剩余幸运抽奖次数
        public int 	        high_raffle_times;     	// 当前剩余高级抽奖次数
		public int 			honor;					// 荣誉值
		public byte			vip_level;              // VIP等级
		public int 	 		total_charge_gold;      // vip总充值量
		public uint 	 	account_charge_flag;    // vip充值标记
		public int 	 		stuff;                  // 材料 目前主要为铸造技能使用
		public int 	 		star_stone;             // 升星石
		public short		money_tree_times;       // 可摇钱树次数

		public int			power_value;			/// 战斗力
		public int			strength;				/// [属性]力量
		public int			intelligence;			/// [属性]智力
		public int			stunt;					/// [属性]绝技
		public int			hp;						/// [属性]当前生命
        public int			hp_max;					/// [属性]生命
		public int			mp;						/// [属性]当前魔法
		public int			mp_max;					/// [属性]魔法
        public int			critical;				/// [属性]暴击
        public int			tenacity;				/// [属性]韧性
        public int			block;					/// [属性]格挡
        public int			brokenarmour;			/// [属性]破甲
        public int			dodge;					/// [属性]闪避
        public int			hit;					/// [属性]命中
        public int			physics_attack;			/// [属性]物攻
        public int			physics_defence;		/// [属性]物防
        public int			magic_attack;			/// [属性]魔攻
        public int			magic_defence;			/// [属性]魔防
		public int			stunt_attack;			/// [属性]绝技攻击
		public int			stunt_defence;			/// [属性]绝技防御
		/// 其他状态
		public byte			tach_can_refresh_times;	// 每日可刷新狩猎列表次数
		public byte			tach_can_finish_times;	// 每日可完成狩猎次数
		public byte			gvg_1v1_challenge_times;		/// gvg次数
		public byte			gvg_2v2_challenge_times;		/// gvg次数
		public byte			gvg_3v3_challenge_times;		/// gvg次数
		public byte			gve_reward_times;		/// gve每日撤退获得礼包次数
		public uint			rank;					// 排名
		public ushort		continue_win;			// 连胜场次
		public ushort		win_count;				// 胜利次数
		public ushort		battle_count;			// 挑战次数
		public byte			challenge_times;		// 已挑战次数
		public byte			pay_challenge_times;	// 已付费挑战次数
		public uint			flags;					// 标记按位解码 eGS_FLAG
		public byte			first_login_flag;		// 是否是第一次登录
		public uint			account_age;			// 帐户年龄
		/// <summary>
		/// Created at declaration so FromBin can fill it in place as its final step.
		/// </summary>
		public CharacterClientSettings bin_client_settings = new CharacterClientSettings();

        /// <summary>
        /// Allocates loc because FromBin fills the existing Location rather than creating one.
        /// </summary>
        public ActorInfo()
        {
            loc = new Location();
        }

        /// 检查角色金币数量是否足够
        public bool     EnoughBindGoldAndGold(int price)
        {
            if ((bind_gold < price) && (gold < price))
                return false;
            return true;
        }



        /// 反序列化
        public new void     FromBin(ByteArray bin)
        {
			base.FromBin(bin);
			// The location follows directly after the base fields and is decoded by the Location
			// object itself.
			loc.FromBin(bin);
            bin.Get_(out vocation_type);
			bin.Get_(out level);
            bin.Get_(out exp);
            bin.Get_(out exp_offline);
			bin.Get_(out gold);
            bin.Get_(out bind_gold);
            bin.Get_(out silver);
			bin.Get_(out vp);
			bin.Get_(out vp_buy_times);
			bin.Get_(out lucly_raffle_times);
			bin.Get_(out high_raffle_times);
			bin.Get_(out honor);
			bin.Get_(out vip_level);
			bin.Get_(out total_charge_gold);
			bin.Get_(out account_charge_flag);
			bin.Get_(out stuff);
			bin.Get_(out star_stone);
			bin.Get_(out money_tree_times);

			// Combat attributes start here, all ints, read in the same order the fields are
			// declared.
			bin.Get_(out power_value);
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

			// Daily limits and arena counters follow, mostly single bytes with a few uint and
			// ushort fields mixed in, so each read's width comes from the field's declared type.
			bin.Get_(out tach_can_refresh_times);
			bin.Get_(out tach_can_finish_times);
			bin.Get_(out gvg_1v1_challenge_times);
			bin.Get_(out gvg_2v2_challenge_times);
			bin.Get_(out gvg_3v3_challenge_times);
			bin.Get_(out gve_reward_times);
			bin.Get_(out rank);
			bin.Get_(out continue_win);
			bin.Get_(out win_count);
			bin.Get_(out battle_count);
			bin.Get_(out challenge_times);
			bin.Get_(out pay_challenge_times);
			bin.Get_(out flags);
			bin.Get_(out first_login_flag);
			bin.Get_(out account_age);
			// Consumes the final 64 bytes of the record into the settings object.
			bin_client_settings.FromBin(bin);
        }
    }
    //角色升级表
    public class ActorLevels
    {
		public short level;//等级
		public uint require_exp; //升到该级需要经验
		public uint require_exp_count;//该级累计要达到经验
		public uint pet_require_exp; //升到该级宠物需要经验
		public uint pet_require_exp_count;//宠物该级累计要达到经验
    }
}
