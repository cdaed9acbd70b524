// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.activity
{
    // 0 is closed.
    public enum ActivityState
    {
        ACTIVITY_STATE_OPEN = 1,
    }
}
