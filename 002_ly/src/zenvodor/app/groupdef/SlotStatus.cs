// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.groupdef
{
    // RoomInfo.slot_status (a byte); 0 is an empty slot.
    public static class SlotStatus
    {
        public const byte SS_SITTING = 1;
        public const byte SS_GAMING = 2;
    }
}
