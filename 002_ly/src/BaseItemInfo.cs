using System.Collections.Generic;

/// <summary>
/// The extra values an item type carries beside its table columns, keyed by what they are for
/// (e.g. the colour strings of a team badge's effect).
/// </summary>
public class BaseItemInfo
{
    public enum PKExtraInfoLKey
    {
        EIF_BADGE_EFFECT_COLOR,
    }

    public Dictionary<PKExtraInfoLKey, List<object>> pkExtraInfoL = new Dictionary<PKExtraInfoLKey, List<object>>();
}
