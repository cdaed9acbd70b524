namespace zenvodor.app.godhood
{
  public enum EChipType
  {
    GOGHOOD_TYPE_OTHER = 0,
    GOGHOOD_TYPE_CHIP = 1,
  }

  public enum EGodhoodStorageType
  {
    GODHOOD_STORAGE_TYPE_ANY = 0,
    GODHOOD_STORAGE_TYPE_CHAR_EQUIPMENT = 1,
    GODHOOD_STORAGE_TYPE_PET_EQUIPMENT = 2,
    GODHOOD_STORAGE_TYPE_INVENTORY = 3,
    /// <summary>
    /// MAX_ is one past the last storage type and matches MAX_CHARACTER_ITEM_STORAGE_TYPE in
    /// ItemStorageType.
    /// </summary>
    MAX_GODHOOD_STORAGE_TYPE = 4,
  }
}
