// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.godhood
{
    public enum EGodhoodLockStatus
    {
        GODHOODUNLOCKED = 0,
        GODHOODLOCKED = 1,
    }
}
