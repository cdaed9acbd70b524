// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.relation
{
    public enum RelatoinType
    {
        RELATION_TYPE_FRIEND = 1,
    }
}
