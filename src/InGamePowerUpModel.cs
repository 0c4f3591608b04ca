/*
 * Bindable view model for one in-game power-up button, wrapping either a shop power-up item or a
 * package item. The constructor overload chosen sets isPackage, which then decides how IconName,
 * OwnCount and EnableCount read the wrapped data. SelectCommand runs SelectItem. An owned power-up
 * is consumed when the effect manager allows it, while a package or an empty power-up opens the
 * new-player bundle popup. The popup's enter and exit callbacks go to the actions given by the
 * owner, and the exit call also carries the remembered package category.
 */
using Gravity.DravoRo;
using Gravity.DravoRo.Model;
using Gravity.DravoRo.ToolKit.Platform;
using Gravity.DataBinding;
using System;
using UnityEngine;

public class InGamePowerUpModel : BindableObject
{
    internal bool isPackage;
    private AnimatorTrigger flyEvent = new AnimatorTrigger();
    private PackageCategoryFlag currentPackageCategoryFlag;
    private Action EnterAction;
    private Action<PackageCategoryFlag, bool> ExitAction;
    private bool enableHand;
    private bool enableFx;
    private GameShopItemModel nestItemData;

    public InGamePowerUpModel(GameShopPowerUpItemModel data, Action enter, Action<PackageCategoryFlag, bool> exit)
    {
        this.nestItemData = (GameShopItemModel)data;
        this.isPackage = false;
        this.SelectCommand = (ICommand)new RelayCommand(new Action(this.SelectItem), (Func<bool>)null);
        // Only power-up items are watched. A change to OwnCount is raised again as OwnCount and
        // EnableCount so bound views refresh the counter.
        data.PropertyChanged += new Action<object, string>(this.data_PropertyChanged);
        this.EnterAction = enter;
        this.ExitAction = exit;
    }

    public InGamePowerUpModel(GamePackageItemModel data, Action enter, Action<PackageCategoryFlag, bool> exit)
    {
        this.nestItemData = (GameShopItemModel)data;
        this.isPackage = true;
        this.SelectCommand = (ICommand)new RelayCommand(new Action(this.SelectItem), (Func<bool>)null);
        this.EnterAction = enter;
        this.ExitAction = exit;
        // Packages start with effects shown and never get a count badge.
        this.EnableFx = true;
    }

    public AnimatorTrigger FlyEvent
    {
        get
        {
            return this.flyEvent;
        }
        set
        {
            this.flyEvent = value;
        }
    }

    public bool EnableFx
    {
        get
        {
            return this.enableFx;
        }
        set
        {
            this.SetProperty<bool>(ref this.enableFx, value, "EnableFx");
        }
    }

    public bool EnableHand
    {
        get
        {
            return this.enableHand;
        }
        set
        {
            this.SetProperty<bool>(ref this.enableHand, value, "EnableHand");
        }
    }

    public bool EnableCount
    {
        get
        {
            // Example: a power-up with OwnCount 3 shows its count, one with 0 hides it, and a
            // package always hides it.
            if (!this.isPackage)
                return this.OwnCount > 0;
            return false;
        }
    }

    public string IconName
    {
        get
        {
            if (this.isPackage)
                return (this.nestItemData as GamePackageItemModel).IconName;
            return (this.nestItemData as GameShopPowerUpItemModel).IconName;
        }
    }

    public int OwnCount
    {
        get
        {
            if (this.isPackage)
                return 0;
            return (this.nestItemData as GameShopPowerUpItemModel).OwnCount;
        }
    }

    public ICommand SelectCommand { get; private set; }

    private void data_PropertyChanged(object arg1, string arg2)
    {
        if (!(arg2 == "OwnCount"))
            return;
        this.NotifyPropertyChanged("OwnCount");
        this.NotifyPropertyChanged("EnableCount");
    }

    private void SelectItem()
    {
        // The hand hint is cleared on any tap, before either branch runs.
        this.EnableHand = false;
        if (!this.isPackage && this.OwnCount > 0)
        {
            // If the effect manager rejects this ability type in the current state, the item is
            // kept and nothing else happens.
            if (!ItemEffectManager.Instance.CheckStateValid((this.nestItemData as GameShopPowerUpItemModel).NestPowerUpItemData.AbilityType))
                return;
            GameShopPowerUpItemModel data = this.nestItemData as GameShopPowerUpItemModel;
            // One unit is taken from the bag before the effect is applied and the fly animation is
            // triggered.
            BagManager.Instance.UsePowerUpItem(data, 1);
            GamePropManager.Instance.UseProp(data);
            this.FlyEvent.SetTrigger();
        }
        else
        {
            PopManager.Instance.PopItemWithNoramlState(PackageCategoryFlag.NewPlayerBundle, new Action(this.EnterPopItem), new Action<bool>(this.ExitPopItem));
            // Remembered so that ExitPopItem can tell the owner which bundle category the purchase
            // came from.
            this.currentPackageCategoryFlag = PackageCategoryFlag.NewPlayerBundle;
        }
    }

    private void ExitPopItem(bool isBuySuccess)
    {
        if (this.ExitAction == null)
            return;
        // The owner's exit action gets the category together with whether the purchase succeeded.
        // A missing action is skipped.
        this.ExitAction(this.currentPackageCategoryFlag, isBuySuccess);
    }

    private void EnterPopItem()
    {
        if (this.EnterAction == null)
            return;
        this.EnterAction();
    }
}
