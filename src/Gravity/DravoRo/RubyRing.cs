/*
 * Friend request outcomes and notification states; after None = 0 the states count up implicitly,
 * from Received 1 to Deleted 4.
 */
namespace Gravity.DravoRo
{
    public enum FriendResult
    {
        Success,
        Failed,
        InvalidFriendID,
        InvalidNotificationID,

        InvalidNotificationState,

        AlreadyBeenFriends,
    }

    public enum FriendNotificationState
    {
        None   = 0,
        Received,
        Accepted,
        Rejected,
        Deleted,
    }
}
