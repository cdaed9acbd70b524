// Enums of the unit data model, with the members that the callers name. Values given by the code
// are kept (see the notes); the others count up from 0.
namespace zenvodor.app.unit
{
    // Which value a NotifyCharModification changes (DBActor). The values are the positions of
    // DBActor.mUnitModTypeName, which is indexed by them: its comments name rank .. tach_can_refresh_times,
    // its labels the others (honor is "战功" and stuff "魂石" as TeamManager shows them; flags "标记";
    // mp_max "魔力上限"); the first strength/intelligence/stunt labels are the attributes, the second
    // their backups. UIGoalWindow's type 1 list agrees (4 exp, 8 honor, 9 gold, 10 bind_gold, 11 silver).
    // The members that the array gives no label follow its end (52) in their own order.
    public enum UnitModType
    {
        UMT_INVALID = 0,
        UMT_vocation_type = 1,
        UMT_level = 3,
        UMT_exp = 4,
        UMT_hp = 5,
        UMT_hp_max = 6,
        UMT_vp = 7,
        UMT_honor = 8,
        UMT_gold = 9,
        UMT_bind_gold = 10,
        UMT_silver = 11,
        UMT_strength = 12,
        UMT_intelligence = 13,
        UMT_stunt = 14,
        UMT_strength_backup = 15,
        UMT_intelligence_backup = 16,
        UMT_stunt_backup = 17,
        UMT_physics_attack = 18,
        UMT_physics_defence = 19,
        UMT_magic_attack = 20,
        UMT_magic_defence = 21,
        UMT_stunt_attack = 22,
        UMT_stunt_defence = 23,
        UMT_critical = 24,
        UMT_tenacity = 25,
        UMT_block = 26,
        UMT_brokenarmour = 27,
        UMT_dodge = 28,
        UMT_hit = 29,
        UMT_rank = 30,
        UMT_continue_win = 31,
        UMT_win_count = 32,
        UMT_battle_count = 33,
        UMT_pay_challenge_times = 34,
        UMT_challenge_times = 35,
        UMT_tach_can_refresh_times = 36,
        UMT_flags = 39,
        UMT_stuff = 41,
        UMT_money_tree_times = 42,
        UMT_mp_max = 43,
        UMT_mp = 44,
        UMT_tach_can_finish_times = 45,
        UMT_star_stone = 52,
        UMT_vp_buy_times = 53,
        UMT_vip_level = 54,
        UMT_total_charge_gold = 55,
        UMT_account_charge_flag = 56,
        UMT_gvg_1v1_challenge_times = 57,
        UMT_gvg_2v2_challenge_times = 58,
        UMT_gvg_3v3_challenge_times = 59,
        UMT_gve_reward_times = 60,
        UMT_power_value = 61,
        UMT_lucly_raffle_times = 62,
        UMT_high_raffle_times = 63,
        UMT_star_level = 64,
        UMT_increment_value = 65,
    }

    // The attribute an aura changes; AURA_MOD_END sizes Actor.mAura.
    public enum AuraMods
    {
        AURA_MOD_INVALID = 0,
        AURA_MOD_STRENGTH = 1,
        AURA_MOD_INTELLIGENCE = 2,
        AURA_MOD_STUNT = 3,
        AURA_MOD_CRITICAL = 4,
        AURA_MOD_TENACITY = 5,
        AURA_MOD_BLOCK = 6,
        AURA_MOD_BROKENARMOUR = 7,
        AURA_MOD_DODGE = 8,
        AURA_MOD_HIT = 9,
        AURA_MOD_PHYSICS_ATTACK = 10,
        AURA_MOD_PHYSICS_DEFENCE = 11,
        AURA_MOD_MAGIC_ATTACK = 12,
        AURA_MOD_MAGIC_DEFENCE = 13,
        AURA_MOD_STUNT_ATTACK = 14,
        AURA_MOD_STUNT_DEFENCE = 15,
        AURA_MOD_HP_MAX = 16,
        AURA_MOD_DAMAGE_STRONG = 17,
        AURA_MOD_DAMAGE_DERATE = 18,
        AURA_MOD_SKILL_STUNT_ATTACK = 19,
        AURA_MOD_SUCK_BLOOD = 20,
        AURA_MOD_END = 21,
    }

    // How an aura value applies; TOTAL_VALUE is the last (Actor.mAura).
    public enum AuraModType
    {
        BASE_VALUE = 0,
        BASE_PCT = 1,
        TOTAL_PCT = 2,
        TOTAL_VALUE = 3,
    }

    // Aura effect types (DBAuraSev); twelve state types from EFFECT_TYPE_STATE_BEGIN.
    public enum EffectType
    {
        EFFECT_TYPE_STRENGTH_CHANGE = 1,
        EFFECT_TYPE_INTELLIGENCE_CHANGE = 2,
        EFFECT_TYPE_STUNT_CHANGE = 3,
        EFFECT_TYPE_CRITICAL_CHANGE = 4,
        EFFECT_TYPE_TENACITY_CHANGE = 5,
        EFFECT_TYPE_BLOCK_CHANGE = 6,
        EFFECT_TYPE_BROKENARMOUR_CHANGE = 7,
        EFFECT_TYPE_DODGE_CHANGE = 8,
        EFFECT_TYPE_HIT_CHANGE = 9,
        EFFECT_TYPE_PHYSICS_ATTAC_CHANGE = 10,
        EFFECT_TYPE_PHYSICS_DEFENC_CHANGE = 11,
        EFFECT_TYPE_MAGIC_ATTACK_CHANGE = 12,
        EFFECT_TYPE_MAGIC_DEFENCE_CHANGE = 13,
        EFFECT_TYPE_STUNT_ATTACK_CHANGE = 14,
        EFFECT_TYPE_STUNT_DEFENCE_CHANGE = 15,
        EFFECT_TYPE_HP_MAX_CHANGE = 16,
        EFFECT_TYPE_HP_CHANGE = 17,
        EFFECT_TYPE_MP_CHANGE = 18,
        EFFECT_TYPE_SKILL_STUNT_ATTACK_CHANGE = 19,
        EFFECT_TYPE_STATE_BEGIN = 20,
        EFFECT_TYPE_FREEZE = 21,
        EFFECT_TYPE_SILENT = 22,
        EFFECT_TYPE_SUPER_BODY_ONE = 23,
        EFFECT_TYPE_SUPER_BODY_TWO = 24,
        EFFECT_TYPE_SOUL = 25,
        EFFECT_TYPE_INVINCIBLE = 26,
        EFFECT_TYPE_INVISIBLE = 27,
        EFFECT_TYPE_FREEZE_EXCEPT_BOSS = 28,
        EFFECT_TYPE_DEFENCE_POSE = 29,
        EFFECT_TYPE_POISONED = 30,
        EFFECT_TYPE_SPECIAL_POISON = 31,
        EFFECT_TYPE_DAMAGE_DARATE = 32,
        EFFECT_TYPE_SUCK_BLOOD = 33,
        EFFECT_TYPE_VP_CHANGE = 34,
    }

    // Battle state bits; BST_Begin..BST_End is the range of state effect types (AuraCtrl).
    [System.Flags]
    public enum BattleStatusType
    {
        BATTLE_STATUS_TYPE_DIZZY = 1 << 0,
        BATTLE_STATUS_TYPE_FREEZE = 1 << 1,
        BATTLE_STATUS_TYPE_SILENT = 1 << 2,
        BATTLE_STATUS_TYPE_TRANSPARENCE = 1 << 5,
        FORBID_HITED = 1 << 6,
        BATTLE_STATUS_TYPE_INVISABLE = 1 << 7,
        BATTLE_STATUS_TYPE_WEAK = 1 << 8,
        BATTLE_STATUS_TYPE_DEFENCE = 1 << 9,
        BATTLE_STATUS_TYPE_ATTACK_DISABLE = 1 << 12,
        FORBID_MOTION_TO_UNDEF = 1 << 13,
        ABSOLUTE_SAFE = 1 << 14,
        DIE_HIDE_EFFECT = 1 << 15,
        BATTLE_STATUS_TYPE_END = 1 << 16,
        BST_Begin = (int)EffectType.EFFECT_TYPE_STATE_BEGIN,
        BST_End = (int)EffectType.EFFECT_TYPE_STATE_BEGIN + 11,
    }

    // UnitID.type; a player is 0 (UICreateActor, Game AVATAR_EQUIP_MODEL).
    public enum EUnitType
    {
        UNITTYPE_PLAYER = 0,
        UNITTYPE_MONSTER = 1,
        UNITTYPE_NPC = 2,
        UNITTYPE_OFFLINEPLAYER = 3,
        UNITTYPE_INVASION = 4,
        UNITTYPE_USER = 5,
        UNITTYPE_SYSTEM = 6,
    }

    public enum UnitType
    {
        UT_PLAYER = EUnitType.UNITTYPE_PLAYER,
        UT_MONSTER = EUnitType.UNITTYPE_MONSTER,
        UT_NPC = EUnitType.UNITTYPE_NPC,
    }

    public enum UNIT_TYPE
    {
        UNIT_TYPE_SELF = EUnitType.UNITTYPE_PLAYER,
        UT_PLAYER = EUnitType.UNITTYPE_PLAYER,
        UT_MONSTER = EUnitType.UNITTYPE_MONSTER,
    }

    public enum OBJ_TYPE
    {
        OBJ_TYPE_PLAYER = EUnitType.UNITTYPE_PLAYER,
    }

    public enum COMMON_OBJ_TYPE
    {
        COT_PET = 7,
    }

    // UnitEnterAOI: players and diggers carry the player layout.
    public enum UNIT_TYPES
    {
        PLAYER = EUnitType.UNITTYPE_PLAYER,
        DIGGER = 8,
    }

    public class Unit
    {
        public enum UnitType
        {
            UT_Player = EUnitType.UNITTYPE_PLAYER,
            UT_Monster = EUnitType.UNITTYPE_MONSTER,
            UT_OtherPlayer = EUnitType.UNITTYPE_OFFLINEPLAYER,
        }
    }

    public enum ActorState
    {
        ActorState_Dodge = 0,
        ActorState_Defend = 1,
        ActorState_BeattackLeft = 2,
        ActorState_BeattackRight = 3,
    }

    public enum ESharePlatform
    {
        SHARE_PLATFORM_SINA_WEIBO = 0,
        SHARE_PLATFORM_QQ_WEIBO = 1,
        SHARE_PLATFORM_WECHAT = 2,
    }

    // 0 is a card not yet opened.
    public enum CardStatus
    {
        CS_OPEN = 1,
        CS_ACTIVATED = 2,
    }

    // A role from the server, and its local copy played on this client (PlayingGVGState).
    public enum PlayerType
    {
        Role = EUnitType.UNITTYPE_PLAYER,
        Local = EUnitType.UNITTYPE_OFFLINEPLAYER,
    }

    public enum PetFosterType
    {
        Nomarl = 0,
        High = 1,
        Master = 2,
    }
}
