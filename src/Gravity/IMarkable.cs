/*
 * Exposes a readable and writable int holding dirty flags.
 */
namespace Gravity
{
    public interface IMarkable
    {
        int DirtyFlags { get; set; }
    }
}
