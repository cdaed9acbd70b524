namespace zenvodor.app.cross_war
{
    /// <summary>
    /// The stages of the cross-server tournament, in order, as NotifyCrossWarStateChange.cross_war_state
    /// (a byte) carries them.
    /// </summary>
    public static class state
    {
        public const byte PRELIMINARIES64_PK = 1;
        public const byte PRELIMINARIES64_STTS = 2;
        public const byte PRELIMINARIES32_TIP = 3;
        public const byte PRELIMINARIES32_TIP_END = 4;
        public const byte PRELIMINARIES16_PK = 5;
        public const byte PRELIMINARIES16_STTS = 6;
        public const byte PRELIMINARIES16_TIP = 7;
        public const byte FINAL_TIP = 8;
        public const byte FINAL_PK = 9;
        public const byte FINAL_STTS = 10;
        public const byte SUPER_FINAL_TIP = 11;
        public const byte SUPER_FINAL_PK = 12;
    }
}
