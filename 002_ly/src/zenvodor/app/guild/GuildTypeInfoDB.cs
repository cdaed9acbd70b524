using System;
using Net;

namespace zenvodor.app.guild
{
    /// <summary>
    /// Static table row for one guild level: what it costs to reach the next level, and the member
    /// cap.
    /// </summary>
    [Serializable]
    public class GuildTypeInfoDB
    {
        public byte level;
        ///< 다음레벨로 레벨업하기 위해 필요한 경험치.
        public int levelup_require_exp;
        ///< 다음레벨로 레벨업하기 위해 필요한 연맹자금.
        public int levelup_require_fund;
        ///< 이 레벨에 허용되는 최대 가입인원
        public UInt16 max_have_member_count;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildTypeInfoDB()
        {
        }
    }
}
