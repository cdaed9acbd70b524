/*
 * Holds actor statistics in two forms: a small tree of integer attributes that pushes changes from
 * parent to children, and flat records of actor, battle and pet values. Setting Attribute.Value
 * stores the number and then walks the child list depth first. During that walk each child
 * recomputes its own value from its parent through the overridable OnParentChanged. ActorAttribute
 * keeps every stat as a SafeInteger and is filled by one of three Copy overloads: from another
 * ActorAttribute, from an ActorInfo, or from a PlayerBattleAttr that carries only level and combat
 * stats. PetAttribute is a plain set of unsigned fields with no behaviour.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using zenvodor.app.unit;

namespace ly
{
    /// <summary>
    /// Node in a value tree: a subclass derives its own value from its parent's by overriding
    /// OnParentChanged, and any change travels down to its children.
    /// </summary>
    public class Attribute
    {
        /// <summary>
        /// Current value, converted to and from int by the Value property, OnParentChanged and the
        /// constructor.
        /// </summary>
        SafeInteger mValue;

        /// <summary>
        /// Dependants that Transmit visits whenever this node's value is set or recomputed; the
        /// constructor creates it empty.
        /// </summary>
        List<Attribute> mChildren;

        public int Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (int)mValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mValue = value;

                // Passing null means this node keeps the value just stored and only pushes it
                // downwards; each child is then recomputed with this node as its parent.
                Transmit(null);
            }
        }

        /// <summary>
        /// Hook for a child to compute its new value from its parent; the base version returns the
        /// current value, so a plain Attribute child keeps its number and only forwards the walk to
        /// its own children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual int OnParentChanged(Attribute parent)
        {
            return (int)mValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Attribute()
        {
            mValue = 0;

            mChildren = new List<Attribute>();
        }

        /// <summary>
        /// Depth-first propagation: with a parent, first replace this value by OnParentChanged's
        /// result, then recurse into every child with this node as the parent. Example: A has child
        /// B, which has child C; setting A.Value = 5 leaves A at 5, sets B to B.OnParentChanged(A),
        /// then sets C to C.OnParentChanged(B) using B's new value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Transmit(Attribute parent)
        {
            if (parent != null)
            {
                int new_value = OnParentChanged(parent);

                mValue = new_value;
            }

            foreach (var child in mChildren)
            {
                child.Transmit(this);
            }
        }
    }

    /// <summary>
    /// Flat snapshot of a player's account, currency, progression and combat stats, each held as a
    /// SafeInteger so it can be assigned from plain numbers.
    /// </summary>
    public class ActorAttribute
    {
        public SafeInteger vocation_type;
        public SafeInteger level;
        public SafeInteger exp;
        public SafeInteger exp_offline;
        public SafeInteger gold;
        public SafeInteger bind_gold;
        public SafeInteger silver;
        public SafeInteger vp;
        public SafeInteger vp_buy_times;
        public SafeInteger lucly_raffle_times;
        public SafeInteger high_raffle_times;
        public SafeInteger honor;
        public SafeInteger vip_level;
        public SafeInteger total_charge_gold;
        public SafeInteger account_charge_flag;
        public SafeInteger stuff;
        public SafeInteger star_stone;
        public SafeInteger money_tree_times;
        public SafeInteger power_value;
        public SafeInteger strength;
        public SafeInteger intelligence;
        public SafeInteger stunt;
        public SafeInteger hp;
        public SafeInteger hp_max;
        public SafeInteger critical;
        public SafeInteger tenacity;
        public SafeInteger block;
        public SafeInteger brokenarmour;
        public SafeInteger dodge;
        public SafeInteger hit;
        public SafeInteger physics_attack;
        public SafeInteger physics_defence;
        public SafeInteger magic_attack;
        public SafeInteger magic_defence;
        public SafeInteger stunt_attack;
        public SafeInteger stunt_defence;
        public SafeInteger tach_can_refresh_times;
        public SafeInteger tach_can_finish_times;
        public SafeInteger gvg_1v1_challenge_times;
        public SafeInteger gvg_2v2_challenge_times;
        public SafeInteger gvg_3v3_challenge_times;
        public SafeInteger gve_reward_times;
        public SafeInteger mp;
        public SafeInteger mp_max;
        public SafeInteger rank;
        public SafeInteger continue_win;
        public SafeInteger win_count;
        public SafeInteger battle_count;
        public SafeInteger challenge_times;
        public SafeInteger pay_challenge_times;
        public SafeInteger account_age;
        public SafeInteger battle_state;
        public SafeInteger flag;

        /// <summary>
        /// Assigns each field from another ActorAttribute, including flag; battle_state is the one
        /// field not assigned, so this object's battle_state stays as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Copy(ActorAttribute at)
        {
            vocation_type = at.vocation_type;
            level = at.level;
            exp = at.exp;
            exp_offline = at.exp_offline;
            gold = at.gold;
            bind_gold = at.bind_gold;
            silver = at.silver;
            vp = at.vp;
            vp_buy_times = at.vp_buy_times;
            lucly_raffle_times = at.lucly_raffle_times;
            high_raffle_times = at.high_raffle_times;
            honor = at.honor;
            vip_level = at.vip_level;
            total_charge_gold = at.total_charge_gold;
            account_charge_flag = at.account_charge_flag;
            stuff = at.stuff;
            star_stone = at.star_stone;
            money_tree_times = at.money_tree_times;
            power_value = at.power_value;
            strength = at.strength;
            intelligence = at.intelligence;
            stunt = at.stunt;
            hp = at.hp;
            hp_max = at.hp_max;
            critical = at.critical;
            tenacity = at.tenacity;
            block = at.block;
            brokenarmour = at.brokenarmour;
            dodge = at.dodge;
            hit = at.hit;
            physics_attack = at.physics_attack;
            physics_defence = at.physics_defence;
            magic_attack = at.magic_attack;
            magic_defence = at.magic_defence;
            stunt_attack = at.stunt_attack;
            stunt_defence = at.stunt_defence;
            tach_can_finish_times = at.tach_can_finish_times;
            tach_can_refresh_times = at.tach_can_refresh_times;
            gvg_1v1_challenge_times = at.gvg_1v1_challenge_times;
            gvg_2v2_challenge_times = at.gvg_2v2_challenge_times;
            gvg_3v3_challenge_times = at.gvg_3v3_challenge_times;
            gve_reward_times = at.gve_reward_times;
            mp = at.mp;
            mp_max = at.mp_max;
            rank = at.rank;
            continue_win = at.continue_win;
            win_count = at.win_count;
            battle_count = at.battle_count;
            challenge_times = at.challenge_times;
            pay_challenge_times = at.pay_challenge_times;
            account_age = at.account_age;

            flag = at.flag;
        }

        /// <summary>
        /// Fills the stats from an ActorInfo; values written with (int) are cast explicitly before
        /// being stored as SafeInteger, the rest are assigned as they come. battle_state is not
        /// touched, and flag comes from info.flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Copy(ActorInfo info)
        {
            vocation_type = (int)info.vocation_type;
            level = (int)info.level;
            exp = info.exp;
            exp_offline = info.exp_offline;
            gold = info.gold;
            bind_gold = info.bind_gold;
            silver = info.silver;
            vp = (int)info.vp;
            vp_buy_times = (int)info.vp_buy_times;
            lucly_raffle_times = info.lucly_raffle_times;
            high_raffle_times = info.high_raffle_times;
            honor = info.honor;
            power_value = info.power_value;
            stuff = info.stuff;
            star_stone = info.star_stone;
            vip_level = (int)info.vip_level;
            total_charge_gold = info.total_charge_gold;
            account_charge_flag = (int)info.account_charge_flag;
            money_tree_times = (int)info.money_tree_times;
            strength = info.strength;
            intelligence = info.intelligence;
            stunt = info.stunt;
            hp = info.hp;
            hp_max = info.hp_max;
            mp = info.mp;
            mp_max = info.mp_max;
            critical = info.critical;
            tenacity = info.tenacity;
            block = info.block;
            brokenarmour = info.brokenarmour;
            dodge = info.dodge;
            hit = info.hit;
            physics_attack = info.physics_attack;
            physics_defence = info.physics_defence;
            magic_attack = info.magic_attack;
            magic_defence = info.magic_defence;
            stunt_attack = info.stunt_attack;
            stunt_defence = info.stunt_defence;
            tach_can_finish_times = (int)info.tach_can_finish_times;
            tach_can_refresh_times = (int)info.tach_can_refresh_times;
            gvg_1v1_challenge_times = (int)info.gvg_1v1_challenge_times;
            gvg_2v2_challenge_times = (int)info.gvg_2v2_challenge_times;
            gvg_3v3_challenge_times = (int)info.gvg_3v3_challenge_times;
            gve_reward_times = (int)info.gve_reward_times;
            rank = (int)info.rank;
            continue_win = (int)info.continue_win;
            win_count = (int)info.win_count;
            battle_count = (int)info.battle_count;
            challenge_times = (int)info.challenge_times;
            pay_challenge_times = (int)info.pay_challenge_times;
            account_age = (int)info.account_age;

            flag = (int)info.flags;
        }

        /// <summary>
        /// Overlays only level and the combat stats (primary attributes, hp, mp and the attack and
        /// defence values) from a battle record. Currencies, counters, rank and flag keep their
        /// current values, so this can be applied on top of a full ActorInfo copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Copy(PlayerBattleAttr attr)
        {
            level = (int)attr.level;

            strength = attr.strength;
            intelligence = attr.intelligence;
            stunt = attr.stunt;

            hp = attr.hp;
            hp_max = attr.hp_max;

            mp = attr.mp;
            mp_max = attr.mp_max;

            critical = attr.critical;
            tenacity = attr.tenacity;

            block = attr.block;
            brokenarmour = attr.brokenarmour;

            dodge = attr.dodge;
            hit = attr.hit;

            physics_attack = attr.physics_attack;
            physics_defence = attr.physics_defence;
            magic_attack = attr.magic_attack;
            magic_defence = attr.magic_defence;
            stunt_attack = attr.stunt_attack;
            stunt_defence = attr.stunt_defence;
        }

        /// <summary>
        /// Starts the main stats, currencies and combat values at zero. Fields not listed here keep
        /// whatever a default SafeInteger holds, for example exp_offline, star_stone, rank and the
        /// win and battle counters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActorAttribute()
        {
            vocation_type = 0;
            level = 0;
            exp = 0;
            gold = 0;
            bind_gold = 0;
            silver = 0;
            vp = 0;

            honor = 0;
            vip_level = 0;
            stuff = 0;
            money_tree_times = 0;
            power_value = 0;

            strength = 0;
            intelligence = 0;
            stunt = 0;

            hp = 0;
            hp_max = 0;

            critical = 0;
            tenacity = 0;

            block = 0;
            brokenarmour = 0;

            dodge = 0;
            hit = 0;

            physics_attack = 0;
            physics_defence = 0;
            magic_attack = 0;
            magic_defence = 0;
            stunt_attack = 0;
            stunt_defence = 0;

            tach_can_refresh_times = 0;
            tach_can_finish_times = 0;
            gvg_1v1_challenge_times = 0;
            gvg_2v2_challenge_times = 0;
            gvg_3v3_challenge_times = 0;
            gve_reward_times = 0;
            mp = 0;
            mp_max = 0;
            battle_state = 0;

            flag = 0;
        }
    };

    /// <summary>
    /// Plain unsigned stat record for a pet; the empty constructor leaves every field at 0, the C#
    /// default for uint.
    /// </summary>
    public class PetAttribute
    {
        public uint proportion;

        public uint hp;
        public uint hp_max;
        public uint strength;
        public uint intelligence;
        public uint stunt;
        public uint physics_attack;
        public uint physics_defence;
        public uint magic_attack;
        public uint magic_defence;
        public uint stunt_attack;
        public uint stunt_defence;
        public uint critical;
        public uint tenacity;
        public uint block;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PetAttribute()
        {
            
        }
    };
}
