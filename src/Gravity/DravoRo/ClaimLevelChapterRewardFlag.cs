/*
 * Bit flags, one per level A through H in bits 0 to 7, so LevelA | LevelC equals 5.
 */
namespace Gravity.DravoRo
{
    [System.Flags]
    public enum ClaimLevelChapterRewardFlag
    {
        None = 0,
        LevelA = 1 << 0,
        LevelB = 1 << 1,
        LevelC = 1 << 2,
        LevelD = 1 << 3,
        LevelE = 1 << 4,
        LevelF = 1 << 5,
        LevelG = 1 << 6,
        LevelH = 1 << 7,
    }
}
