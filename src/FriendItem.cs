/*
 * Holds one friend-list row (name, icon, score and rank) and raises a change notice through
 * SetProperty whenever a field is set.
 */
using Gravity.DataBinding;

/// <summary>
/// 好友条目
/// </summary>
public class FriendItem : BindableObject
{
    private string name;
    private string icon;
    private long score;
    private long rank;

    /// <summary>
    /// 玩家名字
    /// </summary>
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            this.SetProperty(ref this.name, value, "Name");
        }
    }
    /// <summary>
    /// 玩家的图标
    /// </summary>
    public string Icon
    {
        get
        {
            // A null or empty icon reads back as a fixed default image name. The field itself
            // keeps what was set, so the fallback applies again whenever the icon is cleared.
            if (string.IsNullOrEmpty(icon))
            {
                return "Icon_juese_touxiang_1";
            }
            return icon;
        }
        set
        {
            this.SetProperty(ref this.icon, value, "Icon");
        }
    }
    /// <summary>
    /// 玩家积分
    /// </summary>
    public long Score
    {
        get
        {
            return score;
        }
        set
        {
            this.SetProperty(ref this.score, value, "Score");
        }
    }
    /// <summary>
    /// 玩家的排名
    /// </summary>
    public long Rank
    {
        get
        {
            return rank;
        }
        set
        {
            this.SetProperty(ref this.rank, value, "Rank");
        }
    }
}
