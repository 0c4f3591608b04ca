/*
 * Drives the player detail screen. It exposes rank, best score and a level count read from shared
 * singletons, plus four tab flags; each tab click sets exactly one of them true. Start wires the
 * commands, registers this object and any missing bag, game state and player sources under fixed
 * names, and listens to player message changes. OnDestroy removes only what Start added. The
 * equipment and pet tabs also work out whether their bag list is empty. Entering the panel selects
 * the role tab and, after delayTime seconds, turns on the detail camera group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Gravity.DataBinding;
using UnityEngine;
using SimpleFramework;

public class PlayerDetailInfoViewModel : BindableMonoBehaviour
{
    public const string GamePlayerDetailViewModel = "GamePlayerDetailViewModel";

    private bool enableStampTab = false;
    private bool enableRoleTab = false;
    private bool enableEquipmentTab = false;
    private bool enablePetTab = false;
    private bool isEmptyForStamp = false;
    private bool isEmptyForRole = false;
    private bool isEmptyForEquipment = false;
    private bool isEmptyForPet = false;
    /// <summary>
    /// These three flags record which shared sources Start registered, so OnDestroy removes only
    /// those sources.
    /// </summary>
    private bool addedBagSource = false;
    private bool addedGameStateSource = false;
    private bool addedPlayerSource = false;

    /// <summary>
    /// Public, so Unity can serialize it and set it in the inspector. It is the wait in seconds
    /// before the detail camera group is activated.
    /// </summary>
    public float delayTime = 0.1f;

    public PlayerDetailInfoViewModel()
    {
    }

    public string Rank
    {
        get { { return PlayerCharacter.Instance.ladderRank; } }
    }

    public long BestScore
    {
        get { return PlayerCharacter.Instance.PlayerMsg.EndlessScore; }
    }

    public int GameLevelCount
    {
        // Clamped at zero: UnlockedLevels 5 gives 4, and 1 or 0 gives 0 rather than -1.
        get { return Mathf.Max(GameStateManager.Instance.StateMsg.UnlockedLevels - 1, 0); }
    }

    public bool EnableStampTab
    {
        get { return this.enableStampTab; }
        set { this.SetProperty(ref this.enableStampTab, value, "EnableStampTab"); }
    }

    public bool EnableRoleTab
    {
        get { return this.enableRoleTab; }
        set { this.SetProperty(ref this.enableRoleTab, value, "EnableRoleTab"); }
    }

    public bool EnableEquipmentTab
    {
        get { return this.enableEquipmentTab; }
        set { this.SetProperty(ref this.enableEquipmentTab, value, "EnableEquipmentTab"); }
    }

    public bool EnablePetTab
    {
        get { return this.enablePetTab; }
        set { this.SetProperty(ref this.enablePetTab, value, "EnablePetTab"); }
    }

    public bool IsEmptyForStamp
    {
        get { return this.isEmptyForStamp; }
        set { this.SetProperty(ref this.isEmptyForStamp, value, "IsEmptyForStamp"); }
    }

    public bool IsEmptyForRole
    {
        get { return this.isEmptyForRole; }
        set { this.SetProperty(ref this.isEmptyForRole, value, "IsEmptyForRole"); }
    }

    public bool IsEmptyForEquipment
    {
        get { return this.isEmptyForEquipment; }
        set { this.SetProperty(ref this.isEmptyForEquipment, value, "IsEmptyForEquipment"); }
    }

    public bool IsEmptyForPet
    {
        get { return this.isEmptyForPet; }
        set { this.SetProperty(ref this.isEmptyForPet, value, "IsEmptyForPet"); }
    }

    public ICommand EnterCommand
    {
        get;
        private set;
    }

    public ICommand ExistCommand
    {
        get;
        private set;
    }

    public ICommand EnableStampTabCommand
    {
        get;
        private set;
    }

    public ICommand EnableRoleTabCommand
    {
        get;
        private set;
    }

    public ICommand EnableEquipmentTabCommand
    {
        get;
        private set;
    }

    public ICommand EnablePetTabCommand
    {
        get;
        private set;
    }

    public ICommand ChangeNameCommand
    {
        get;
        private set;
    }

    public ICommand ChangeAvaterCommand
    {
        get;
        private set;
    }

    private void Start()
    {
        this.EnterCommand = new RelayCommand(()=>
        {
        });
        this.ExistCommand = new RelayCommand(()=>
        {
            // Leaves the screen by popping the current state from the screen manager.
            ScreenManagerEx.Instance.PopState();
        });

        this.EnableStampTabCommand = new RelayCommand(this.ClickStampTab);
        this.EnableRoleTabCommand = new RelayCommand(this.ClickRoleTab);
        this.EnableEquipmentTabCommand = new RelayCommand(this.ClickEquipmentTab);
        this.EnablePetTabCommand = new RelayCommand(this.ClickPetTab);
        this.ChangeNameCommand = new RelayCommand(() =>
        {
        });
        this.ChangeAvaterCommand = new RelayCommand(this.ChangeAvaterHandler);

        BindingManager bindingManager = BindingManager.Instance;
        if (null != bindingManager)
        {
            bindingManager.AddSource(this, PlayerDetailInfoViewModel.GamePlayerDetailViewModel);

            // The bag source is added only when BagManager exists and no "GameBagManager" source
            // is registered yet.
            if (null != BagManager.Instance && null == bindingManager.GetSource("GameBagManager"))
            {
                bindingManager.AddSource(BagManager.Instance, "GameBagManager");
                this.addedBagSource = true;
            }

            if (null == bindingManager.GetSource("GameStateManager"))
            {
                bindingManager.AddSource(GameStateManager.Instance, "GameStateManager");
                this.addedGameStateSource = true;
            }

            if (null == bindingManager.GetSource("PlayerInfo"))
            {
                bindingManager.AddSource(PlayerCharacter.Instance, "PlayerInfo");
                this.addedPlayerSource = true;
            }
        }

        if (null != PlayerCharacter.Instance)
        {
            // Subscribed here and removed in OnDestroy, so this handler stops firing once the
            // screen is destroyed.
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged += PlayerMsg_PropertyChanged;
        }
    }

    private void OnDestroy()
    {
        BindingManager bindingManager = BindingManager.Instance;
        if (null != bindingManager)
        {
            bindingManager.RemoveSource(this);

            // Removes only the shared sources this screen registered.
            if (this.addedBagSource && null != BagManager.Instance)
            {
                bindingManager.RemoveSource(BagManager.Instance);
            }

            if (this.addedGameStateSource && null != GameStateManager.Instance)
            {
                bindingManager.RemoveSource(GameStateManager.Instance);
            }

            if (this.addedPlayerSource && null != PlayerCharacter.Instance)
            {
                bindingManager.RemoveSource(PlayerCharacter.Instance);
            }
        }

        if (null != PlayerCharacter.Instance)
        {
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= PlayerMsg_PropertyChanged;
        }
    }

    private void EnterPlayerDetailPanel()
    {
        this.ClickRoleTab();
        // The camera is switched on through a coroutine, so it activates delayTime seconds later
        // rather than in the same frame as the tab change.
        this.StartCoroutine(this.DelayExe());
    }

    private IEnumerator DelayExe()
    {
        yield return new WaitForSeconds(this.delayTime);
        this.ActiveCharacterModel();
    }

    private void ActiveCharacterModel()
    {
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        if (null != cameraManager)
        {
            cameraManager.SetCameraGroupActive("PlayerDetailInfoCamera", true);
        }
    }

    private void ExistPlayerDetailPanel()
    {
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        if (null != cameraManager)
        {
            cameraManager.SetCameraGroupActive("PlayerDetailInfoCamera", false);
        }
    }

    private void EnterAction()
    {
        this.EnterPlayerDetailPanel();
    }

    private void ExistAction()
    {
        this.ExistPlayerDetailPanel();
    }

    private void PlayerMsg_PropertyChanged(object obj, string propertyName)
    {
        // A change to Experience or Level raises a notification named "ExprienceProgress" on this
        // object, so bindings to that name refresh.
        if ("Experience" == propertyName || "Level" == propertyName)
        {
            this.NotifyPropertyChanged("ExprienceProgress");
        }
    }

    private void ChangeAvaterHandler()
    {
    }

    private void ClickStampTab()
    {
        this.EnableStampTab = true;
        this.EnableRoleTab = false;
        this.EnableEquipmentTab = false;
        this.EnablePetTab = false;
    }

    private void ClickRoleTab()
    {
        this.EnableStampTab = false;
        this.EnableRoleTab = true;
        this.EnableEquipmentTab = false;
        this.EnablePetTab = false;
    }

    private void ClickEquipmentTab()
    {
        this.EnableStampTab = false;
        this.EnableRoleTab = false;
        this.EnableEquipmentTab = true;
        this.EnablePetTab = false;
        // ShouldShowEmptyTip clears all four empty flags before it returns, and only then is the
        // result stored here. The equipment flag is therefore the only one that can end up true.
        this.IsEmptyForEquipment = this.ShouldShowEmptyTip(BagManager.Instance.WeaponItemList);
    }

    private void ClickPetTab()
    {
        this.EnableStampTab = false;
        this.EnableRoleTab = false;
        this.EnableEquipmentTab = false;
        this.EnablePetTab = true;
        this.IsEmptyForPet = this.ShouldShowEmptyTip(BagManager.Instance.OwnedPetItemList);
    }

    /// <summary>
    /// Clears every tab's empty flag as a side effect, then reports whether the list has no
    /// entries. An empty list returns true and one with a single item returns false.
    /// </summary>
    private bool ShouldShowEmptyTip<T>(IList<T> list)
    {
        this.IsEmptyForStamp = false;
        this.IsEmptyForRole = false;
        this.IsEmptyForEquipment = false;
        this.IsEmptyForPet = false;
        return list.Count < 1;
    }
}
