/*
 * Reports a group-up outcome as Success (0) or Failed (1).
 */
namespace Gravity.DravoRo
{
    public enum LadderGroupUpResult
    {
        Success,
        Failed
    }
}
