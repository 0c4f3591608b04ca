/*
 * Classifies levels as Normal (0, the default), Elite (1) or Boss (2).
 */
namespace Gravity.DravoRo
{
    public enum LevelCategory
    {
        Normal,
        Elite,
        Boss,
    }
}
