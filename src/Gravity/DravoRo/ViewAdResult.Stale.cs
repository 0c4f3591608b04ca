// Stale copies of protocol enums, moved out of AdCategory.cs: the live copies stand in ErrorCode.cs.
// This file stays out of the build (see README).
namespace Gravity.DravoRo
{
    public enum ViewAdResult
    {
        Success,
        NotValidCount,
    }
}
