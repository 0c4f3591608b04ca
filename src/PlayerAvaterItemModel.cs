/*
 * Wraps one avatar data entry for data binding. It exposes the entry's icon name as read-only,
 * plus a settable select command and selection flag. The change-avatar view model assigns the
 * command and flips the flag as the selection moves.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

public class PlayerAvaterItemModel : BindableObject
{
    /// <summary>
    /// Set once in the constructor and never replaced, so IconName always reads from the same data
    /// entry.
    /// </summary>
    private PlayerAvaterItemData itemData;
    private ICommand selectCommand;
    private bool isSelect;

    public PlayerAvaterItemModel(PlayerAvaterItemData data) : base()
    {
        this.itemData = data;
    }

    public string IconName
    {
        get
        {
            return this.itemData.iconName;
        }
    }

    public ICommand SelectCommand
    {
        get
        {
            return this.selectCommand;
        }
        set
        {
            this.SetProperty(ref this.selectCommand, value, "SelectCommand");
        }
    }

    public bool IsSelect
    {
        get
        {
            return this.isSelect;
        }
        set
        {
            this.SetProperty(ref this.isSelect, value, "IsSelect");
        }
    }
}
