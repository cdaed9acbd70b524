namespace zenvodor.data
{
    // ReqTeamHandleApply.handle_type: 0 refuses, 1 accepts (c2ws).
    public enum TeamHandleType
    {
        THT_refuse = 0,
        THT_agree = 1,
    }
}
