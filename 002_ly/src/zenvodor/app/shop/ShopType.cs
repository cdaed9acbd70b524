// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.shop
{
    // Which shop a ware belongs to.
    public enum ShopType
    {
        SHOPTYPE_GODHOOD = 1,
    }
}
