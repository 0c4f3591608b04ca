/*
 * Codes a ladder tournament outcome as Success (0), Failed (1), InvalidToken (2) or NoScore (3).
 */
namespace Gravity.DravoRo
{
    public enum LadderTournamentResult
    {
        Success,
        Failed,
        InvalidToken,
        NoScore
    }
}
