/*
 * Keeps the open or closed state of the growth panel's tabs as bindable flags and switches between
 * them through commands. Start builds the three commands and registers this object with
 * BindingManager under "GrothUpInfo". It also registers BagManager under "GameBagManager" when no
 * source by that name exists yet, and remembers that it did so. Each command forwards to an Open
 * method that returns early if its tab is already shown; otherwise it clears the tab flags through
 * CloseAllTabs and sets its own. OnDestroy removes this source, and removes the bag manager source
 * only when the flag says so.
 */
using UnityEngine;
using Gravity.DataBinding;
using Gravity.DravoRo;

// 培养
public class GrothUpViewModel : BindableMonoBehaviour
{
    private const string GrothUpInfoString = "GrothUpInfo";

    private bool roleEnable = false;

    private bool weaponEnable = false;

    private bool equipmentEnable = false;

    private bool vehicleEnable = false;

    private bool propEnable = false;

    /// <summary>
    /// Set in Start once the bag manager registration succeeds, and cleared again after OnDestroy
    /// has removed it.
    /// </summary>
    private bool addedBagManagerSource = false;

    public bool isDebug = false;

    public Rect windowRect = new Rect(20f, 20f, 220f, 300f);

    #region 绑定字段；

    // 角色

    public bool RoleEnable
    {
        get
        {
            return this.roleEnable;
        }
        set
        {
            // SetProperty takes the property name as text, so renaming this property means
            // changing the string too; the same holds for the other flags.
            this.SetProperty(ref this.roleEnable, value, "RoleEnable");
        }
    }

    // 武器

    public bool WeaponEnable
    {
        get
        {
            return this.weaponEnable;
        }
        set
        {
            this.SetProperty(ref this.weaponEnable, value, "WeaponEnable");
        }
    }

    // 装备
    public bool EquipmentEnable
    {
        get
        {
            return this.equipmentEnable;
        }
        set
        {
            this.SetProperty(ref this.equipmentEnable, value, "EquipmentEnable");
        }
    }

    // 宠物

    public bool VehicleEnable
    {
        get
        {
            return this.vehicleEnable;
        }
        set
        {
            this.SetProperty(ref this.vehicleEnable, value, "VehicleEnable");
        }
    }

    // 道具
    public bool PropEnable
    {
        get
        {
            return this.propEnable;
        }
        set
        {
            this.SetProperty(ref this.propEnable, value, "PropEnable");
        }
    }

    #endregion

    #region 绑定命令



    public ICommand RoleEnableCommond { get; private set; }

    public ICommand EquipmentEnableCommond { get; private set; }

    public ICommand VehicleEnableCommond { get; private set; }

    #endregion

    private void Start()
    {
        // Commands are assigned before the view model is added as a binding source, so they are
        // already set when bindings can see it.
        this.RoleEnableCommond = new RelayCommand(this.DelayOpenRole);
        this.EquipmentEnableCommond = new RelayCommand(this.DelayOpenEquipment);
        this.VehicleEnableCommond = new RelayCommand(this.DelayOpenPet);

        var BindingMgr = Gravity.DataBinding.BindingManager.Instance;
        if (BindingMgr != null)
        {
            BindingMgr.AddSource(this, GrothUpViewModel.GrothUpInfoString);
            // Checking GetSource first avoids registering the shared bag manager a second time
            // when another screen has already added it.
            if (BagManager.Instance != null && BindingMgr.GetSource("GameBagManager") == null)
            {
                BindingMgr.AddSource(BagManager.Instance, "GameBagManager");
                this.addedBagManagerSource = true;
            }
        }

        var ScreenManger = ScreenManagerEx.Instance;
    }

    private void OnDestroy()
    {
        var BindingMgr = Gravity.DataBinding.BindingManager.Instance;
        if (BindingMgr != null)
        {
            // The bag manager is removed here only when this view model registered it, so another
            // screen keeps the "GameBagManager" source.
            BindingMgr.RemoveSource(this);
            if (this.addedBagManagerSource && BagManager.Instance != null)
            {
                BindingMgr.RemoveSource(BagManager.Instance);
                this.addedBagManagerSource = false;
            }
        }

        var ScreenManger = ScreenManagerEx.Instance;
    }

    #region 成长进入相关函数
    private void EnterGrowUpPanel()
    {
        CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
        OpenSetting();
    }
    /// <summary>
    /// Tabs are closed before the camera effect toward the main menu starts. The custom-character
    /// rotation reset is skipped when no CharacterCustomManager exists.
    /// </summary>
    private void ExitGrowUpPanel()
    {
        CloseAllTabs();
        MainMenuCameraGroupManager MCGM = MainMenuCameraGroupManager.GetInstance();
        CharacterCustomManager CCM = CharacterCustomManager.GetInstance();
        DisableViewModelList();
        if (CCM != null) CCM.ResetCurrentRoleRotation();

        CameraEffectManager.GetInstance().StartEffect("MoveToTargetEffect", MCGM.enterMainMenuArgs);
    }
    #endregion

    #region 培养子面板切换函数

    private void OpenSetting()
    {
    }

    private void DisableViewModelList()
    {
    }

    /// <summary>
    /// Each flag is cleared through its property so bindings get the change; WeaponEnable is not
    /// touched here.
    /// </summary>
    private void CloseAllTabs()
    {
        this.RoleEnable = false;
        this.EquipmentEnable = false;
        this.VehicleEnable = false;
        this.PropEnable = false;
    }

    /// <summary>
    /// The early return means that choosing the tab already shown does nothing. With RoleEnable
    /// true, a second press leaves every flag as it is and raises no change.
    /// </summary>
    private void OpenRole()
    {
        if (this.roleEnable)
        {
            return;
        }

        this.DisableViewModelList();
        this.CloseAllTabs();
        this.RoleEnable = true;
    }

    /// <summary>
    /// Target of RoleEnableCommond; it only forwards to OpenRole.
    /// </summary>
    private void DelayOpenRole()
    {
        this.OpenRole();
    }
    private void OpenEquipment()
    {
        if (this.equipmentEnable)
        {
            return;
        }

        this.DisableViewModelList();
        this.CloseAllTabs();
        this.EquipmentEnable = true;
    }

    private void DelayOpenEquipment()
    {
        this.OpenEquipment();
    }

    

    private void OpenVehicle()
    {
        if (this.VehicleEnable)
        {
            return;
        }

        this.DisableViewModelList();
        this.CloseAllTabs();
        this.VehicleEnable = true;
    }
    /// <summary>
    /// Target of VehicleEnableCommond; it opens the vehicle tab.
    /// </summary>
    private void DelayOpenPet()
    {
        this.OpenVehicle();
    }

    #endregion
}
