namespace ly
{
    /// <summary>
    /// Instance types of the training dungeons, which run offline (see LocalPlayer.InitCtrl). They
    /// come in Game.CurInstanceType like the instance rule types, and lie apart from them.
    /// </summary>
    public enum eDungeonType : byte
    {
        Train = 200,
        SceneTrain = 201,
        BtTrain = 202,
    }
}
