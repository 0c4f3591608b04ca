/*
 * Daily reward outcomes with Success as 0, and the two reward kinds A and B.
 */
namespace Gravity.DravoRo
{
    public enum DailyRewardResult
    {
        Success,
        AlreadyClaimed,

        SignBroken,

        TypeBSuccess,

        NeedOnline,
    }

    public enum DailyRewardType
    {
        DailyReward_A,
        DailyReward_B,
    }
}
