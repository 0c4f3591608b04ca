/*
 * Wraps one leaderboard entry for data binding and turns its raw fields into display values: a
 * fallback icon name when the entry has none, a trophy icon name or a number for the rank, and a
 * combined rank-and-name string. SetLeaderboardEntry swaps the entry and raises change
 * notifications for every property so bound views redraw. Reading Rank also sets UseRankCrown as a
 * side effect, so that flag is only current after Rank has been read.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

public class LeaderboardItemModel : BindableObject {
    private LeaderboardEntry nestEntry;

    public LeaderboardItemModel() {
    }

    public LeaderboardItemModel(LeaderboardEntry entry) {
        nestEntry = entry;
    }

    public string UserID {
        get { return nestEntry.userID; }
    }

    public string UserName {
        get { return nestEntry.userName; }
    }

    public string UserIcon {
        get {
            // A null or empty icon falls back to a fixed default icon name.
            if (string.IsNullOrEmpty(nestEntry.icon)) {
                return "Icon_juese_touxiang_1";
            }
            return nestEntry.icon;
        }
    }

    private bool useRankCrown;
    public bool UseRankCrown {
        get { return useRankCrown; }
        set { SetProperty(ref useRankCrown, value); }
    }

    public string Rank {
        get {
            // Zero or negative ranks show as a fixed overflow text instead of a number.
            if (nestEntry.rank <= 0) {
                return "999+";
            }

            long rankValue = nestEntry.rank;
            // Ranks 1 to 3 map to icon names in reverse suffix order, and each turns the crown
            // flag on: rank 1 gives suffix 3 and rank 3 gives suffix 1. Rank 4 falls through,
            // clears the flag and returns "4".
            if (rankValue >= 1 && rankValue <= 3) {
                switch ((rankValue - 1)) {
                    case 0:
                        UseRankCrown = true;
                        return "Icon_jiangbei_3";
                    case 1:
                        UseRankCrown = true;
                        return "Icon_jiangbei_2";
                    case 2:
                        UseRankCrown = true;
                        return "Icon_jiangbei_1";
                }

            }
            UseRankCrown = false;
            return nestEntry.rank.ToString();
        }
    }

    public string RankAndUserName {
        get {
            // When the ID and the name are equal, a fixed label goes between the rank and the
            // name; otherwise rank 5 with name "ab" yields "5.ab".
            if (nestEntry.userID == nestEntry.userName) {
                return nestEntry.rank + ".游客" + nestEntry.userName;
            } else {
                return nestEntry.rank + "." + nestEntry.userName;
            }
        }
    }

    public long Score {
        get { return nestEntry.score; }
    }

    public bool IsSelf {
        get {
            return PlayerCharacter.Instance.PlayerMsg.UserID == nestEntry.userID;
        }
    }

    /// <summary>
    /// 设置玩家心跳榜对象
    /// </summary>
    /// <param name="entry"></param>
    public void SetLeaderboardEntry(LeaderboardEntry entry) {
        nestEntry = entry;
        NotifyAllPropertiesChanged();
    }
}
