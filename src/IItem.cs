/*
 * Basic item identity and icon names, plus a settable click-icon command.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

public interface IItem
{
    ItemType ItemType { get; }

    string ItemID { get; }

    string IconName { get; }

    string Name { get; }

    string IconBgName { get; }

    ICommand ClickIconCommand { get; set; }
}
