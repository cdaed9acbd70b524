namespace zenvodor.app.arena
{
    /// <summary>
    /// Plain holder. Nothing here checks that min_value is no greater than max_value.
    /// </summary>
    public class ArenaAreaRule
    {
        public uint min_value;
        public uint max_value;
        public uint range;    // 쉬이랭크에 따라 상대적으로 정해지는 약정된 값
    }   
}
