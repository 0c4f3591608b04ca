/*
 * Holds display state for one minion panel as a bindable object. Each setter goes through
 * SetProperty with the property's own name, so bound views hear of every change. The class loads
 * nothing and has no logic of its own; callers fill in the fields and supply EquipCommand.
 */
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class MinionInfoViewModel : BindableObject {

    private string name;
    private string description;
    private string iconName;
    private int starNumber;
    private bool equipped;
    private MinionItem.Category minionCategory;
    private ICommand equipCommand;

    /// <summary>
    /// Created up front so the panel trigger is never null before a caller replaces it.
    /// </summary>
    private AnimatorTrigger animatePanelEvent = new AnimatorTrigger();


    public MinionInfoViewModel() {
        
    }

    public MinionItem.Category MinionCategory {
        get { return minionCategory; }
        set { SetProperty(ref minionCategory, value, "MinionCategory"); }
    }
    public string Name {
        get { return name; }
        set { SetProperty(ref name, value, "Name"); }
    }
    public string Description {
        get { return description; }
        set { SetProperty(ref description, value, "Description"); }
    }
    public string IconName {
        get { return iconName; }
        set { SetProperty(ref iconName, value, "IconName"); }
    }
    public int StarNumber {
        get { return starNumber; }
        set { SetProperty(ref starNumber, value, "StarNumber"); }
    }
    public bool Equipped {
        get { return equipped; }
        set { SetProperty(ref equipped, value, "Equipped"); }
    }
    public AnimatorTrigger AnimatePanelEvent {
        get { return animatePanelEvent; }
        set { SetProperty(ref animatePanelEvent, value, "AnimatePanelEvent"); }
    }

    /// <summary>
    /// Set by the caller; this class never creates or runs a command itself.
    /// </summary>
    public ICommand EquipCommand {
        get { return equipCommand; }
        set { SetProperty(ref equipCommand, value, "EquipCommand"); }
    }

}
