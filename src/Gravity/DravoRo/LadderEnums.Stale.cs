/*
 * Ladder tournament outcomes, rank query outcomes, group levels and group-up reward outcomes. Each
 * enum lists its success or base case first, making it the default 0.
 */
namespace Gravity.DravoRo
{
    public enum LadderTournamentResult
    {
        Success,

        InvalidIDFromClinet,
        InvalidTokenFromClient,
        InvalidTokenFromServer,

        InvalidGroup,

        ReceivingSuccessfully,

        NeedOnline,

        IllegalPlayerLevel,
    }

    public enum RankResult
    {
        Success,

        InvalidGroup,
    }

    public enum LadderTournamentGroup
    {
        NoGroup,
        First,
    }

    public enum LadderGroupUpResult
    {
        Success,

        AlreadyClaim,

        NotGroupUp,
    }
}
