/*
 * Daily mission kinds, playable characters, ad item states and begin-game popup flags.
 */
namespace Gravity.DravoRo
{

    public enum DailyMissionType
    {
        Run,
        Kill,
        Collect,
        Shop,
        Level,
    }

    public enum CharacterEnum
    {
        None = 0,
        //暂时用名字的拼音缩写
        MC_ZGL = 1,
        MC_ZWJ = 2,
        MC_ST = 3,
        MC_YQH = 4,
        MC_SXB = 5,
    }

    public enum AdsItemSate
    {
        CountDown,
        CountDownComplete,
        Finish,
    }


    /// <summary>
    /// The bits combine: VIPPopItem | SignInPopItem is 5, and None (0) means no popup.
    /// </summary>
    [System.Flags]
    public enum BeginGamePopItem
    {
        None = 0,
        VIPPopItem = 1,
        NoticePopItem = 2,
        SignInPopItem = 4,
    }

}
