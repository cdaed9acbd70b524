// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.item
{
    // An item's main type, as ItemMainType numbers it.
    public enum ItemType
    {
        EQUIPMENT_ROLE = ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT,
        EQUIPMENT_PET = ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT,
        CONSUMBLE = ItemMainType.ITEM_MAIN_TYPE_EXPENDABLE,
        GEM = ItemMainType.ITEM_MAIN_TYPE_GEM,
        BADGE = ItemMainType.ITEM_MAIN_TYPE_BADGE,
    }

    // Sub types of an expendable item.
    public enum ConsumableType
    {
        SCROLL = ItemSubType_Expendable.ITEM_SUNTYPE_EXPENDABLE_SKILL_BOOK,
        RAFFLEDRAW = ItemSubType_Expendable.ITEM_SUBTYPE_EXPENDABLE_RAFFLE,
        PET_CULTURE = 3,
        COMPOSE = 4,
    }

    // The character's equipment slots (EquipTargetSlot 0..7).
    public enum eEquipSubType
    {
        EST_Weapon = 0,
        EST_Armor = 1,
        EST_Armet = 2,
        EST_Boot = 3,
        EST_Necklace = 4,
        EST_Ring_Right1 = 5,
        EST_Ring_Right2 = 6,
    }

    public enum MaterialSubType
    {
        MaterialType_1 = 1,
        MaterialType_3 = 3,
    }

    public enum CHAR_WEAR_ITEM
    {
        CHAR_WEAR_ITEM_MAX = EquipTargetSlot.CHAR_EQUIP_SLOT_END,
    }
}
