// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.groupdef
{
    // 0 is an empty slot.
    public enum SlotStatus
    {
        SS_SITTING = 1,
        SS_GAMING = 2,
    }
}
