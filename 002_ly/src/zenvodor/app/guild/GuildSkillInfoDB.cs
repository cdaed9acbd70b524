using System;
using Net;

namespace zenvodor.app.guild
{
    /// <summary>
    /// Static table row for one guild skill; next_skill_idx links the skills into a research chain.
    /// </summary>
    [Serializable]
    public class GuildSkillInfoDB
    {
        public uint skill_idx;
        // 연구에 필요한 연맹자금
        public uint research_require_fund;
        // 연구 가능 연맹레벨
        public uint research_require_level;
        // 학습에 필요한 길드는 없지만, 누군가는 충당해야하는 돈
        public uint learn_require_silver;
        // 학습에 필요한 개인 기여도
        public uint learn_require_contribute;
        // 학습에 필요한 명예
        public uint learn_require_honor;
        // 다음 스킬 연구 인덱스
        public uint next_skill_idx;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildSkillInfoDB()
        {
        }
    }
}
