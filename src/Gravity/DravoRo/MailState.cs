/*
 * Tracks a mail as Unread (0, the default), Read (1) or RewardClaimed (2).
 */
namespace Gravity.DravoRo
{
    public enum MailState
    {
        Unread,
        Read,
        RewardClaimed,
    }
}
