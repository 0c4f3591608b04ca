/*
 * Result codes reported by an operation on a mail or mission.
 */
namespace Gravity.DravoRo
{
    /// <summary>
    /// 未领取，已领取，未达成 ，未解锁，领取失败
    /// </summary>
    public enum ResultForMailAndMission
    {
        /// <summary>
        /// As the first member it is 0, the default value.
        /// </summary>
        Unfinish,
        Success,
        Receive,
        NotExist,
        NotBelongToMe,
    }

}
