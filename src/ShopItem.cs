/*
 * Bindable shop entry whose icon name, name, description, price and buy command are plain settable
 * values. Each setter goes through SetProperty with the matching property name, so views bound to
 * that name get a change notice when a new value is set. Nothing here derives one value from
 * another.
 */
using Gravity.DataBinding;

public class ShopItem : BindableObject
{
    private string iconName;

    /// <value> The name of the icon.</value>
    public string IconName
    {
        get
        {
            return this.iconName;
        }

        set
        {
            this.SetProperty(ref this.iconName, value, "IconName");
        }
    }

    private string name;

    /// <value> The item's name.</value>
    public string Name
    {
        get
        {
            return this.name;
        }

        set
        {
            this.SetProperty(ref this.name, value, "Name");
        }
    }

    private string description;

    /// <value> The item's description.</value>
    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            this.SetProperty(ref this.description, value, "Description");
        }
    }

    private float price;

    /// <value> price.</value>
    public float Price
    {
        get
        {
            return this.price;
        }

        set
        {
            this.SetProperty(ref this.price, value, "Price");
        }
    }

    /// <summary>
    /// The class only stores this command; running it is left to whatever binds to BuyCommand.
    /// </summary>
    private ICommand buyCommand;

    /// <value> The command that execute when the button was pressed.</value>
    public ICommand BuyCommand
    {
        get
        {
            return this.buyCommand;
        }

        set
        {
            this.SetProperty(ref this.buyCommand, value, "BuyCommand");
        }
    }
}
