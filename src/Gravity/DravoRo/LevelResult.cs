/*
 * Lists level request outcomes by position, from Success (0) to NotUsePayForUnlock (16). Its
 * NotEnoughGold (14) and NotEnoughRuble (15) match InventoryResult's names but not its values 8
 * and 9, so convert between the two by name.
 */
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    [IgnoreEnumValidation]
    public enum LevelResult
    {
        Success,
        InvalidLevelID,
        InvalidCount,
        LockedLevelChapter,
        LockedLevel,
        NotEnoughChallengeCount,
        NotEnoughHeart,
        NotEnoughStarNumber,
        NotEnoughLevelTicket,
        NotStarted,
        ChallengeCountReachMax,
        ResetChallengeCountReachUpperLimit,
        ALreadyUnlockChapter,
        InvalidChapterID,
        NotEnoughGold,
        NotEnoughRuble,
        NotUsePayForUnlock
    }
}
