namespace VOConfigureNamespace
{
    /// <summary>
    /// The character levels (the skill table's require_level) at which the second and third rock
    /// skills of a vocation are learned; UIInstanceWindow's combo guides look them up with
    /// DBSkillSev.GetInitSkillByVocationLv.
    /// </summary>
    public enum ConstSkillLevel
    {
        SecondRockVal = 5,
        ThirdRockVal = 10,
    }
}
