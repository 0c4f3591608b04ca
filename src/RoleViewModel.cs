/*
 * Drives the main menu's role panel as a bindable view model: it shows the stats of the selected
 * CharacterItemModel through read-only properties and sends button commands to the server. Start
 * takes the bag's character list, gives each item its own select command, creates the commands,
 * registers the binding source and hooks screen-state callbacks, so that EnterPanel and ExitPanel
 * run as the panel is shown and left. Selecting an item marks it, refreshes every bound property
 * and asks the server to equip it. Server replies for select, buy and upgrade then update the
 * models, the command state and the effects. selectedItem is the shared state that nearly every
 * member reads.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using System.Collections;
using UnityEngine;
using Argment = MoveToTargetEffect.MoveToTargetTargetArgs;

public class RoleViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Decides which action button the view shows for the selected item: Buy for a locked item,
    /// Upgrade for an unlocked one below its level cap, and MaxLevel once the cap is reached.
    /// </summary>
    public enum SelectCommandState
    {
        Buy,
        Upgrade,
        MaxLevel
    }

    /// <summary>
    /// Name under which Start adds this object as a binding source.
    /// </summary>
    private const string bindName = "RoleViewModel";

    /// <summary>
    /// Fired on each successful upgrade reply to play the upgrade effect in the bound view.
    /// </summary>
    AnimatorTrigger upgradeFxEvent = new AnimatorTrigger();

    BagManager bgm = null;

    /// <summary>
    /// Holds the same list as the bag's CharacterItemList once Start has run; the left and right
    /// selection and the team-panel toggle walk it by each item's Index.
    /// </summary>
    ObservableList<CharacterItemModel> characterItemList;
    /// <summary>
    /// The item whose stats the bindable properties report. ExitPanel clears it to null, and
    /// EnterPanel sets it again before notifying the view.
    /// </summary>
    CharacterItemModel selectedItem = null;
    /// <summary>
    /// Updated when an unlocked item is equipped locally or the server confirms a selection, so it
    /// can differ from selectedItem while a locked item is only being previewed.
    /// </summary>
    CharacterItemModel equipItem = null;
    SelectCommandState commandState = SelectCommandState.Buy;

    /// <summary>
    /// Set only through CollectionView, so that the sort comparer can be moved from the old view to
    /// the new one.
    /// </summary>
    ICollectionView collectionView = null;

    /// <summary>
    /// Kept at zero between presses; UpgradeCharacterAction raises it to one and drops it back so
    /// that bindings see the value change and return.
    /// </summary>
    int upgradeButton = 0;

    /// <summary>
    /// 模型每次旋转的角度
    /// </summary>
    public float rotateStep = 10;

   
    /// <summary>
    /// Same pulse pattern as upgradeButton, driven by BackPanel.
    /// </summary>
    int exitButton = 0;

    bool enableTalkView = false;

    bool enableTeamPanel = false;

    public bool EnableTeamPanel
    {
        get { return enableTeamPanel; }
        // Pushes the new flag to every item in characterItemList, so the list must already be
        // assigned, which Start does before commands can run.
        set
        {
            SetProperty(ref enableTeamPanel, value);
            foreach (var item in characterItemList)
            {
                item.EnableSecondSelect = enableTeamPanel;
            }
        }
    }

    public bool EnableTalkView
    {
        get { return enableTalkView; }
        set { SetProperty(ref enableTalkView, value); }
    }

    public int ExitButton
    {
        get { return exitButton; }
        set { SetProperty(ref exitButton, value); }
    }

    public int UpgradeButton
    {
        get { return upgradeButton; }
        set { SetProperty(ref upgradeButton, value); }
    }

    public AnimatorTrigger UpgradeFxEvent
    {
        get { return upgradeFxEvent; }
        set { SetProperty(ref upgradeFxEvent, value); }
    }

    #region Command
    /// <summary>
    /// 退出角色面板命令
    /// </summary>
    public ICommand BackCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 装备命令
    /// </summary>
    public ICommand EquipCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 购买命令
    /// </summary>
    public ICommand BuyCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 升级命令
    /// </summary>
    public ICommand UpgradeCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 一键升级命令
    /// </summary>
    public ICommand FinalUpgradeCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 进化命令
    /// </summary>
    public ICommand EvolutionCommand
    {
        get;

        private set;
    }

    /// <summary>
    /// 技能预览命令
    /// </summary>
    public ICommand SkillPreviewCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 攻击预览命令
    /// </summary>
    public ICommand AttackPreviewCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 左旋转模型命令
    /// </summary>
    public ICommand LeftRotateModelCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 右旋转模型命令
    /// </summary>
    public ICommand RightRotateModelCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 选择左边模型命令
    /// </summary>
    public ICommand LeftSelectedCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 选择右边模型命令
    /// </summary>
    public ICommand RightSelectedCommand
    {
        get;
        private set;
    }
    #endregion

    #region Property
    /// <summary>
    /// 成长项列表
    /// </summary>
    public ObservableList<CharacterItemModel> CharacterItemList
    {
        get { return characterItemList; }
        set { SetProperty(ref characterItemList, value); }
    }

    /// <summary>
    /// Write-only, because the setter has to unhook the sort from the previous view before it
    /// attaches SortItem to the new one.
    /// </summary>
    public ICollectionView CollectionView
    {
        set { SetCollectionView(value); }
    }
    /// <summary>
    /// 选中项
    /// </summary>
    public CharacterItemModel SelectedItem
    {
        get { return selectedItem; }
    }

    /// <summary>
    /// 装备项
    /// <para>装备项是用来保存上一次选中项</para>
    /// </summary>
    public CharacterItemModel EquipItem
    {
        get { return equipItem; }
    }

    /// <summary>
    /// Set from ClickGrothItem, EnterPanel and the buy and upgrade reply handlers, each using the
    /// lock and level-cap rules described on SelectCommandState.
    /// </summary>
    public SelectCommandState CommandState
    {
        get { return commandState; }
        set { SetProperty(ref commandState, value); }
    }
    #endregion

    #region BindableProperty
    /// <summary>
    /// 角色名称
    /// </summary>
    public String RoleName { get { return selectedItem.Name; } }

    /// <summary>
    /// 品格图片名
    /// </summary>
	public string GradeImageName { get { return selectedItem.GradeImageName; } }
	
    /// <summary>
    /// 技能图标
    /// </summary>
	public String SkillIcon { get { return selectedItem.SkillIconName; } }

    /// <summary>
    /// 技能名称
    /// </summary>
    public String SkillName { get { return selectedItem.SkillName; } }

    /// <summary>
    /// 技能描述
    /// </summary>
    public String SkillDesc { get { return selectedItem.SkillBasicDesc; } }

    /// <summary>
    /// 当前技能冷却时长
    /// </summary>
    public float CurrentSkillCoolDown { get { return selectedItem.CoolDownTime; } }

    /// <summary>
    /// 下一级技能冷却时长
    /// </summary>
    public float NextSkillCoolDown { get { return selectedItem.NextCoolDownTime; } }

    /// <summary>
    /// 角色最大等级
    /// </summary>
	public int RoleMaxLevel { get { return selectedItem.MaxLevel; } }

    /// <summary>
    /// 等级
    /// </summary>
    public int Level { get { return selectedItem.IsOwnItem ? selectedItem.Level : selectedItem.MaxLevel; } }

    /// <summary>
    /// 战力
    /// </summary>
    public int FightingCapacity { get { return selectedItem.IsOwnItem ? selectedItem.FightingCapacity : selectedItem.NestCharacterItemUpgradeData.MaxFightingCapacity; } }

    /// <summary>
    /// 生命值
    /// </summary>
    public int HP { get { return selectedItem.IsOwnItem ? selectedItem.HP : selectedItem.MaxHP; } }

    /// <summary>
    /// 最大生命值
    /// </summary>
    public int MaxHP { get { return selectedItem.MaxHP; } }

    /// <summary>
    /// 拾取道具强化最大持续时间
    /// </summary>
    public float MaxPowerUpDuration { get { return selectedItem.MaxPowerUpDuration; } }

    /// <summary>
    /// 能力图标名
    /// </summary>
    public string PowerUpIconName { get { return selectedItem.PowerUpIconName; } }

    /// <summary>
    /// 当前的拾取的道具额外属性值
    /// </summary>
    public float PowerUpDuration { get { return selectedItem.CurrentValue; } }
	
    /// <summary>
    /// 下一级的拾取的道具额外属性值
    /// </summary>
    public float NextPowerUpDuration { get { return selectedItem.SelectValue; } }

    /// <summary>
    /// 能力名称
    /// </summary>
	public String AbilityName { get { return selectedItem.AbilityName; } }

    /// <summary>
    /// 购买货币图标
    /// </summary>
	public string BuyCharacterIconName { get { return selectedItem.BuyCharacterIconName; } }

    /// <summary>
    /// 购买品格花费
    /// </summary>
	public String BuyCharacterCost {
        // The BtnBuyEmojiText hint is used as a format template, with the currency icon name as
        // argument 0 and the price as argument 1.
        get
        {
            var value = selectedItem.BuyCostPrice;
            string costText = String.Format("{0}", value);
            string newHintText = GameDataSet.GetHintText("BtnBuyEmojiText");
            return String.Format(newHintText, selectedItem.BuyCharacterIconName, costText);
        }
    }

    /// <summary>
    /// 升级花费金币
    /// </summary>
    public String UpgradeCost
    {
        // Built the same way as BuyCharacterCost, but it uses the upgrade currency icon and the
        // per-level upgrade cost.
        get
        {
            var value = selectedItem.UpgradeLevelCost;
            string rubleCoin = String.Format("{0}", value);
            string newHintText = GameDataSet.GetHintText("BtnBuyEmojiText");
            return String.Format(newHintText, selectedItem.UpgradeLevelCostIconName, rubleCoin);
        }
    }

    /// <summary>
    /// 升级货币图标
    /// </summary>
    public string UpgradeCostIconName { get { return selectedItem.UpgradeLevelCostIconName; } }

    /// <summary>
    /// 一键升级花费金币
    /// </summary>
    public String FinalUpgradeCost
    {
        // A CNY payment is shown as the icon name followed directly by the price, with no
        // template. Any other currency goes through the BtnBuyEmojiText template, in the same way
        // as the other cost strings.
        get
        {
            if(selectedItem.NestCharacterItemUpgradeData.FinalUpgradePayment.Currency == CurrencyType.CNY)
            {
                return string.Format("{0}{1}", selectedItem.FinalUpgradeIconName, selectedItem.FinalUpgradePrice);
            }
            var value = selectedItem.FinalUpgradePrice;
            string rubleCoin = String.Format("{0}", value);
            string newHintText = GameDataSet.GetHintText("BtnBuyEmojiText");
            return String.Format(newHintText, selectedItem.FinalUpgradeIconName, rubleCoin);
        }
    }

    /// <summary>
    /// 说话内容
    /// </summary>
	public String Phrase { get { return selectedItem.Phrase; } }

    /// <summary>
    /// 是否达到等级上限
    /// </summary>
    public bool IsLevelMax { get { return selectedItem.IsOwnItem ? selectedItem.IsLevelMax : true; } }

    /// <summary>
    /// 是否达到生命值上限
    /// </summary>
    public bool IsHPMax { get { return selectedItem.IsOwnItem ? selectedItem.IsHPMax : true; } }

    /// <summary>
    /// 是否达到持续时间上限
    /// </summary>
    public bool IsPowerUpDurationMax { get { return selectedItem.IsOwnItem ? selectedItem.IsPowerUpDurationMax : true; } }

    /// <summary>
    /// 被动技能名称
    /// </summary>
	public string PassivitySkillName { get { return selectedItem.PassivityName; } }

    /// <summary>
    /// 被动技能图标名称
    /// </summary>
	public string PassivitySkillIconName { get { return selectedItem.PassivityIconName; } }

    /// <summary>
    /// 被动技能描述
    /// </summary>
	public string PassivitySkillDesc { get { return selectedItem.PassivityDesc; } }

    /// <summary>
    /// Not-owned items show the active skill's maximum scale, while owned items show their current
    /// value.
    /// </summary>
    public float SkillAttackScale { get { return selectedItem.IsOwnItem ? selectedItem.SkillAttackScale : selectedItem.ActiveSkill.MaxSkillPara; } }

    public float NextSkillAttackScale { get { return selectedItem.NextSkillAttackScale; } }

    /// <summary>
    /// Not-owned items show the active skill's maximum cooldown time.
    /// </summary>
    public float CoolDownTime { get { return selectedItem.IsOwnItem ? selectedItem.CoolDownTime : selectedItem.ActiveSkill.MaxCoolDownTime; } }

    public float NextCoolDownTime { get { return selectedItem.NextCoolDownTime; } }

    public bool IsSkillAttackScaleMax { get { return selectedItem.IsOwnItem ? selectedItem.IsSkillAttackScaleMax : true; } }

    public bool IsCoolDownTimeMax { get { return selectedItem.IsOwnItem ? selectedItem.IsCoolDownTimeMax : true; } }

    /// <summary>
    /// Gives "level/max level". An owned item at level 12 with a cap of 30 shows "12/30". A
    /// not-owned item reports its cap for both numbers, for example "30/30".
    /// </summary>
    public string LevelInfo
    {
        get
        {
            if(selectedItem.IsOwnItem)
            {
                return string.Format("{0}/{1}", Level, RoleMaxLevel);
            }
            return string.Format("{0}/{1}", Level, selectedItem.MaxLevel);
        }
    }

    /// <summary>
    /// 下一级的最大生命值
    /// </summary>
    public int NextHP { get { return selectedItem.NextHP; } }

    /// <summary>
    /// 是否拥有解锁
    /// </summary>
    public bool IsUnlock { get { return selectedItem.IsOwnItem; } }
    #endregion    

    /// <summary>
    /// Order matters here: the list must be assigned before LoadData attaches the select commands.
    /// The commands are created before the object is added as a binding source. The screen-state
    /// hooks come last, so EnterPanel can rely on bgm and the commands.
    /// </summary>
    private void Start()
    {
        bgm = BagManager.Instance;
        // Refreshes the pickup extra values in the bag before the list is bound.
        bgm.UpdatePickUpCurrentExtraValue();
        CharacterItemList = bgm.CharacterItemList;
        LoadData();

        RegisterClientService();
        RegisterCommand();
        BindUtility.AddSource(this, bindName);

        // EnterPanel and ExitPanel run when the RoleMenuPanel state is entered or left.
        // RestorePanel runs when that state is restored from a memento.
        ScreenStates.RegisterStateEvent("RoleMenuPanel", EnterPanel, ExitPanel);
        ScreenStates.RegisterMementoStateEvent("RoleMenuPanel", RestorePanel);
    }

    /// <summary>
    /// Undoes Start's registrations. The buy and upgrade reply handlers are removed in ExitPanel
    /// instead, since they are only attached while the panel is shown.
    /// </summary>
    private void OnDestroy()
    {
        UnregisterClientService();
        BindUtility.RemoveSource(this);

        ScreenStates.UnregisterMementoStateEvent("RoleMenuPanel", RestorePanel);
        ScreenStates.UnregisterStateEvent("RoleMenuPanel", EnterPanel, ExitPanel);
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    private void LoadData()
    {
        // Clears every item's selection mark and gives each item a RelayCommand bound to that
        // item. It calls ClickGrothItem and is enabled only while the item's CanSelectItem allows
        // it.
        foreach (var item in bgm.CharacterItemList)
        {
            item.IsSelect = false;
            CharacterItemModel curItem = item;
            curItem.SelectCommand = new RelayCommand(() => ClickGrothItem(curItem), curItem.CanSelectItem);
        }
    }

    private void RestorePanel()
    {
        // Puts the camera straight at the end pose of the enter movement, with unit scale, instead
        // of playing the animation again. Any running move effect is stopped first so it cannot
        // pull the camera away.
        var camGroupMgr = MainMenuCameraGroupManager.GetInstance();
        Argment speArgs = camGroupMgr.enterGrowthMenuArgs;

        CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
        camGroupMgr.SetCameraTransform("MainMenuCharacter", speArgs.targetPosition, speArgs.targetRotation, Vector3.one);
    }

    private void EnterPanel()
    {
        // Shows the role model group and hides the pet model before the camera is switched to the
        // single MainMenuCharacter camera.
        CharacterCustomManager.GetInstance().ActiveModel(CustomizationGroup.RolePanel);

        CharacterCustomManager.GetInstance().InactivePetModel();

        var camGroupMgr = MainMenuCameraGroupManager.GetInstance();
        camGroupMgr.ActiveSingleCamera("MainMenuCharacter");


        // Stops any move effect already in progress, so the camera always starts a fresh move
        // toward enterGrowthMenuArgs.
        CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
        CameraEffectManager.GetInstance().StartEffect("MoveToTargetEffect", camGroupMgr.enterGrowthMenuArgs);

        GameMainMenuModelManager gmmgr  = GameMainMenuModelManager.GetInstance();
        gmmgr.ActiveModelGroup("MainMenuScene", true);
        gmmgr.ActiveModelGroup("CharacterModel", true);

        // Starts with the bag's current character as both the selection and the equipped item, so
        // that re-entering the panel shows what is already equipped.
        if (bgm.CurrentCharacterItem != null)
        {
            selectedItem = bgm.CurrentCharacterItem;
            equipItem = bgm.CurrentCharacterItem;
            selectedItem.IsSelect = true;
        }

        // The buy and upgrade replies are handled only while the panel is open; ExitPanel removes
        // these same handlers.
        var clientService = ClientService.Instance;
        if(clientService!=null)
        {
            clientService.ReplyBuyItemEvent += OnReplyBuyItemEvent;
            clientService.ReplyUpgradeItemLevelEvent += clientService_ReplyUpgradeItemLevelEvent;
        }

        // Falls back to the first list item when the bag has no current character, so selectedItem
        // is set before the command state and the bound properties read it.
        SelectCurrentRole();
        // Only the level cap is checked here, so an item on entry is offered Upgrade or MaxLevel.
        CommandState = selectedItem.IsLevelMax ? SelectCommandState.MaxLevel : SelectCommandState.Upgrade;
        NotifyAllPropertiesChanged();

        PlayPersonalityAudio();

        EnableTalkView = false;
        // The collection view is refreshed one frame later through DelayFrameExecute.
        StartCoroutine(DelayFrameExecute(RefreshView));
    }

    /// <summary>
    /// Expects selectedItem to be set, as EnterPanel leaves it. The selection is cleared after the
    /// item's IsSelect flag is reset, and the role model's rotation is reset both through the
    /// manager and through ResetRoleRotation.
    /// </summary>
    private void ExitPanel()
    {
        var clientService = ClientService.Instance;
        if (clientService != null)
        {
            clientService.ReplyBuyItemEvent -= OnReplyBuyItemEvent;
            clientService.ReplyUpgradeItemLevelEvent -= clientService_ReplyUpgradeItemLevelEvent;
        }

        CharacterCustomManager.GetInstance().ResetCurrentRoleRotation();
        BagManager.Instance.ResetPickUpCurrentExtraValue();

        selectedItem.IsSelect = false;
        selectedItem = null;
        equipItem = null;
        ResetRoleRotation();
    }

    /// <summary>
    /// 注册Command
    /// </summary>
    private void RegisterCommand()
    {
        // The equip, buy and upgrade lambdas read selectedItem when they run, not when they are
        // created, so each one acts on the current selection. Left and right selection also have
        // CanExecute checks.
        BackCommand = new RelayCommand(BackPanel);
        EquipCommand = new RelayCommand(()=> ClickEquipButtonAction(selectedItem));
        BuyCommand = new RelayCommand(() => BuyCharacterAction(selectedItem));
        UpgradeCommand = new RelayCommand(() => UpgradeCharacterAction(selectedItem));
        FinalUpgradeCommand = new RelayCommand(FinalUpgradeCharacter);
        EvolutionCommand = new RelayCommand(OpenEvolution);
        SkillPreviewCommand = new RelayCommand(PreviewSkill);
        AttackPreviewCommand = new RelayCommand(PreviewAttack);
        LeftRotateModelCommand = new RelayCommand(RotateRoleModelLeft);
        RightRotateModelCommand = new RelayCommand(RotateRoleModeRight);
        LeftSelectedCommand = new RelayCommand(LeftSelectedHandler, CanLeftSelected);
        RightSelectedCommand = new RelayCommand(RightSelectedHandler, CanRightSelected);
    }

    /// <summary>
    /// 选中当前角色的模型
    /// </summary>
    private void SelectCurrentRole()
    {
        // Uses the bag's current character when there is one. Otherwise it uses index 0 of the
        // list, which must then hold at least one item.
        var gbm = BagManager.Instance;
        if (gbm.CurrentCharacterItem != null)
        {
            selectedItem = gbm.CurrentCharacterItem;
        }
        else
        {
            selectedItem = gbm.CharacterItemList[0];
        }
    }

    private void BackPanel()
    {
        PlayExitAudio();

        // Pulses ExitButton from zero to one and back, so the view gets a change notification on
        // each press, before the screen state is popped.
        ExitButton++;
        ExitButton = 0;

        ScreenManagerEx.Instance.PopState();
    }

    /// <summary>
    /// 装备品格动作处理
    /// </summary>
    /// <param name="item"></param>
    private void ClickEquipButtonAction(CharacterItemModel item)
    {
        // A null item is ignored.
        if (item == null)
        {
            return;
        }

        // A locked item is only previewed: a default config is built for it and the character
        // model is rebuilt locally, with no server call and no change to equipItem.
        if (item.IsLock)
        {
            CharacterConfig config = BagManager.Instance.CreateDefaultConfig(item);
            CharacterCustomManager bgm = CharacterCustomManager.GetInstance();
            bgm.Rebuild(config, item);
        }
        else
        {
            // An unlocked item becomes equipItem straight away. The server is asked to select it,
            // and its reply arrives in clientService_ReplySelectCharacterEvent.
            equipItem = item;
            ClientService.Instance.ServerService.SelectCharacter(item.ItemID, false);
        }
    }

    /// <summary>
    /// 购买角色响应方法
    /// </summary>
    /// <param name="item"></param>
    private void BuyCharacterAction(CharacterItemModel item)
    {
        PlayConfirmAudio();
        // The result comes back through OnReplyBuyItemEvent, which is only attached while the
        // panel is open.
        ClientService.Instance.ServerService.BuyItem(item.ItemType, item.ItemID, 0);
    }

    /// <summary>
    /// 一键升级
    /// </summary>
    private void FinalUpgradeCharacter()
    {
        // Does nothing without a selection or for an item the player does not own. Otherwise it
        // sends an upgrade request with the final-upgrade flag set to true.
        if(selectedItem == null)
        {
            return;
        }

        if(!selectedItem.IsOwnItem)
        {
            return;
        }

        ClientService.Instance.ServerService.UpgradeItemLevel(selectedItem.ItemType, selectedItem.ItemID, true);
    }

    /// <summary>
    /// 升级角色动作处理
    /// </summary>
    /// <param name="item"></param>
    private void UpgradeCharacterAction(CharacterItemModel item)
    {
        
        // Only owned items send an upgrade request, with the flag false for a single level. The
        // UpgradeButton pulse follows, and the result arrives in
        // clientService_ReplyUpgradeItemLevelEvent.
        if(item.IsOwnItem)
        {
            ClientService.Instance.ServerService.UpgradeItemLevel(item.ItemType, item.ItemID, false);
            UpgradeButton++;
            UpgradeButton = 0;
        }        
    }

    #region ClientService
    /// <summary>
    /// 注册网络请求
    /// </summary>
    private void RegisterClientService()
    {
        var clientService = ClientService.Instance;
        if (clientService != null)
        {

            // Unlike buy and upgrade, the select reply is handled for as long as this component
            // exists.
            clientService.ReplySelectCharacterEvent += clientService_ReplySelectCharacterEvent;
        }
    }

    /// <summary>
    /// 取消网络请求
    /// </summary>
    private void UnregisterClientService()
    {
        var clientService = ClientService.Instance;
        if (clientService != null)
        {
            
            clientService.ReplySelectCharacterEvent -= clientService_ReplySelectCharacterEvent;
        }
    }
    #endregion

    /// <summary>
    /// 向左选择事件
    /// </summary>
    private void LeftSelectedHandler()
    {
        // With no selection the start index is 0, so the target is -1 and no item matches.
        // Otherwise it looks for the item whose Index is one lower; at Index 3 it runs the select
        // command of Index 2. If no Index matches, nothing happens.
        var index = selectedItem != null ? selectedItem.Index : 0;
        foreach (var item in characterItemList)
        {
            if (index - 1 == item.Index)
            {
                item.SelectCommand.Execute();
                break;
            }
        }
    }

    /// <summary>
    /// 能否向左选择
    /// </summary>
    /// <returns></returns>
    private bool CanLeftSelected()
    {
        // Enabled only when an item is selected, the list is not empty and the selected Index is
        // above 0.
        if (selectedItem == null)
        {
            return false;
        }
        if (characterItemList.Count > 0)
        {
            return selectedItem.Index > 0;
        }
        return false;
    }

    /// <summary>
    /// 向右选择事件
    /// </summary>
    private void RightSelectedHandler()
    {
        // With no selection the start index is -1, so the item with Index 0 is picked. Otherwise
        // the item one step higher is picked through its own select command.
        var index = selectedItem != null ? selectedItem.Index : -1;
        foreach (var item in characterItemList)
        {
            if (index + 1 == item.Index)
            {
                item.SelectCommand.Execute();
                break;
            }
        }
    }
  
    /// <summary>
    /// 能否向右选择
    /// </summary>
    /// <returns></returns>
    private bool CanRightSelected()
    {
        // Returns true with no selection, so stepping right can pick the first item. With 5 items,
        // Index 3 allows it (3 < 4) and Index 4 does not.
        if (selectedItem == null)
        {
            return true;
        }
        if (characterItemList.Count > 0)
        {
            return selectedItem.Index < characterItemList.Count - 1;
        }
        return false;
    }

    /// <summary>
    /// 点击品格项
    /// </summary>
    private void ClickGrothItem(CharacterItemModel item)
    {
        // Clicking the item that is already selected is ignored, so the audio, server calls and
        // model trigger below are not repeated.
        if (item == selectedItem)
        {
            return;
        }

        if (selectedItem != null)
        {
            selectedItem.IsSelect = false;
        }

        StopPersonalityAudio();
        
        selectedItem = item;

        selectedItem.IsSelect = true;
        // Runs after selectedItem and its IsSelect flag change, so every bound getter reads the
        // new item.
        UpdateProperty();
        PlayPersonalityAudio();

        // Asks the server to clear the new flag the first time a new item is viewed.
        if (SelectedItem.IsNew)
        {
            ClientService.Instance.ServerService.RemoveItemNewFlag(SelectedItem.ModelItemType, SelectedItem.NestCharacterItemData.ItemID);
        }
        // Selecting an item also equips it, or previews it when it is locked, through the same
        // path as the equip button.
        ClickEquipButtonAction(selectedItem);

        if (selectedItem.IsLock)
        {
            CommandState = SelectCommandState.Buy;
        }
        else
        {
            if (selectedItem.IsLevelMax)
            {
                CommandState = SelectCommandState.MaxLevel;
            }
            else
            {
                CommandState = SelectCommandState.Upgrade;
            }
        }

        // Plays the model's ChangeModel animation and hides the talk view for the newly selected
        // role.
        GameMainMenuModelManager.GetInstance().SetModelAnimatorTrigger("CharacterModel", "ChangeModel");
        EnableTalkView = false;


        DCEventRoleView();
    }

    /// <summary>
    /// 刷新品格属性
    /// </summary>
    private void UpdateProperty()
    {
        NotifyAllPropertiesChanged();
    }



    #region 请求响应事件
    /// <summary>
    /// Replies for the second slot are ignored. Success and AlreadySelected are handled the same
    /// way: the model is rebuilt, fighting data refreshed, equipItem synced, the view refreshed and
    /// pickup values updated. Any other result shows its hint text as a toast when an
    /// InstanceManager is present.
    /// </summary>
    private void clientService_ReplySelectCharacterEvent(SelectionResult result, SelectPetPosition slot)
    {
        if(slot == SelectPetPosition.SecondPosition)
        {
            return;
        }

        switch (result)
        {
            case SelectionResult.Success:
            case SelectionResult.AlreadySelected:
                SelectCharacter();
                UpdateProperty();
                bgm.UpdatePickUpCurrentExtraValue();
                break;
            default:
                var instance = InstanceManager.Instance;
                if(instance)
                {
                    instance.toast.ShowGeneralText(GameDataSet.Instance.GetSelectionResultHintText(result));
                }
                break;
        }
    }

    /// <summary>
    /// On success the state moves to MaxLevel only if this upgrade reached the cap, otherwise it
    /// stays Upgrade. Fighting and pickup values are refreshed, the effect, animation, toast, sound
    /// and camera shake are played, and then the view is refreshed. The failure results change
    /// nothing here.
    /// </summary>
    private void clientService_ReplyUpgradeItemLevelEvent(InventoryResult result)
    {
        switch (result)
        {
            case InventoryResult.Success:
                if(selectedItem.IsLevelMax)
                {
                    CommandState = SelectCommandState.MaxLevel;
                }
                UpgradeFxEvent.SetTrigger();
                BagManager gbm = BagManager.Instance;
                gbm.UpdateFighting();
                gbm.RefreshPickUpExtraValue(selectedItem);
                GameMainMenuModelManager.GetInstance().SetModelAnimatorTrigger("CharacterModel", "Upgrade");
                InstanceManager.Instance.toast.ShowLevelUpgrade();
                PlayUpgradeAudio();
                CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
                UpdateProperty();
                break;
            case InventoryResult.NotEnoughGold:
                break;
            case InventoryResult.NotEnoughRuble:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// On success the bought item is equipped again through ClickEquipButtonAction, the command
    /// state is worked out with the same lock and level-cap rules as ClickGrothItem, the reward for
    /// the new character is claimed, and the list is re-sorted at once. Failures change nothing
    /// here.
    /// </summary>
    private void OnReplyBuyItemEvent(InventoryResult result)
    {
        switch(result)
        {
            case InventoryResult.Success:
                ClickEquipButtonAction(selectedItem);
                if(selectedItem.IsLock)
                {
                    CommandState = SelectCommandState.Buy;
                }
                else
                {
                    if (selectedItem.IsLevelMax)
                    {
                        CommandState = SelectCommandState.MaxLevel;
                    }
                    else
                    {
                        CommandState = SelectCommandState.Upgrade;
                    }
                }
                InstanceManager.Instance.generalReward.ClaimNewCharacter(selectedItem);
                RefreshView();
                break;
            case InventoryResult.NotEnoughGold:
                break;
            case InventoryResult.NotEnoughRuble:
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// 选中品格
    /// </summary>
    private void SelectCharacter()
    {
        // Rebuilds the character model and refreshes fighting data before recording the selection
        // as the equipped item.
        CharacterCustomManager gcu = CharacterCustomManager.GetInstance();
        gcu.RebuildCharacterModel();
        BagManager.Instance.UpdateFighting();

        equipItem = selectedItem;
    }

    /// <summary>
    /// 播放角色个性化的语音
    /// </summary>
    private void PlayPersonalityAudio()
    {
        if (selectedItem == null)
        {
            return;
        }

        if (GameAudioManager.GetInstance() == false)
        {
            return;
        }
    }

    private void DCEventRoleView()
    {
        if (selectedItem == null)
        {
            return;
        }
    }

    private void StopPersonalityAudio()
    {
        if (selectedItem == null)
        {
            return;
        }

        if (GameAudioManager.GetInstance() == false)
        {
            return;
        }
    }

    /// <summary>
    /// 进入装备进化界面
    /// </summary>
    private void OpenEvolution()
    {
        PlayConfirmAudio();

        var gmmgr = GameMainMenuModelManager.GetInstance();
        gmmgr.ActiveModelGroup("RoleScene", false);
        ScreenManagerEx.Instance.PushState("WeaponEvolvePanel");
    }

    /// <summary>
    /// 查看大招预览
    /// </summary>
    private void PreviewSkill()
    {
        PlayConfirmAudio();

        var weapon = BagManager.Instance.CurrentWeaponItem;
        if(!selectedItem.IsLock)
        {
            SkillPreviewController.Instance.PreviewSkill(null, weapon.AssetName,
            selectedItem.ActiveSkill.ActiveSkillEffectName.ToString(), true, weapon.NestWeaponItemData.IsDoubleHand);
        }
        else
        {            
            SkillPreviewController.Instance.PreviewSkill(selectedItem, weapon.AssetName,
            selectedItem.ActiveSkill.ActiveSkillEffectName.ToString(), true, weapon.NestWeaponItemData.IsDoubleHand);
        }
    }

    /// <summary>
    /// 查看普通攻击预览
    /// </summary>
    private void PreviewAttack()
    {
        PlayConfirmAudio();
        WeaponItemModel weapon = BagManager.Instance.CurrentWeaponItem;
        if(selectedItem.IsOwnItem)
        {
            SkillPreviewController.Instance.PreviewNormalAttack(weapon.StarLevel, weapon.AssetName, true, weapon.StarLevel, weapon.NestWeaponItemData.IsDoubleHand, null);
        }
        else
        {
            SkillPreviewController.Instance.PreviewNormalAttack(weapon.MaxStarLevel, weapon.AssetName, true, weapon.MaxStarLevel, weapon.NestWeaponItemData.IsDoubleHand, null);
        }
    }

    /// <summary>
    /// 延迟一帧执行
    /// </summary>
    private IEnumerator DelayFrameExecute(Action callback)
    {
        // Returning null from a Unity coroutine waits one frame, so the callback runs on the next
        // frame; a null callback is skipped.
        yield return null;

        if(callback != null)
        {
            callback();
        }
    }

    #region 排序
    private void SetCollectionView(ICollectionView value)
    {
        // Removes the comparer from the view being replaced, so only the current view sorts with
        // SortItem.
        if(collectionView != null)
        {
            collectionView.Sort = null;
        }
        collectionView = value;
        if(collectionView != null)
        {
            collectionView.Sort = SortItem;
        }
    }

    /// <summary>
    /// Both items must be CharacterItemModel instances; the order comes from
    /// CharacterItemModel.CompareTo.
    /// </summary>
    private int SortItem(object lhs, object rhs)
    {
        CharacterItemModel a = lhs as CharacterItemModel;
		CharacterItemModel b = rhs as CharacterItemModel;
        int result = a.CompareTo(b);
        return result;
    }

    /// <summary>
    /// Re-applies the sort to the bound view; it does nothing when no view has been set.
    /// </summary>
    private void RefreshView()
    {
        if(collectionView != null)
        {
            collectionView.Refresh();
        }
    }
    #endregion

    #region 播放音效

    private void PlayConfirmAudio()
    {
        if(GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio()
    {
        if(GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    private void PlayUpgradeAudio()
    {
        if(GameAudioManager.GetInstance())
        {
            // The upgrade sound uses the interrupting play call, unlike the click sounds above.
            GameAudioManager.GetInstance().PlayeInterruptSingleAudio(AudioName.Upgrade);
        }
    }

    #endregion

    /// <summary>
    /// 向左旋转角色模型
    /// </summary>
    private void RotateRoleModelLeft()
    {
        // Turns the model by rotateStep degrees around its local up axis; right rotation uses
        // -rotateStep, so the default of 10 gives 10 or -10 per press.
        CharacterCustomManager.GetInstance().RotateCurrentRoleModel(Vector3.up, rotateStep, Space.Self);
    }

    /// <summary>
    /// 向右旋转角色模型
    /// </summary>
    private void RotateRoleModeRight()
    {
        CharacterCustomManager.GetInstance().RotateCurrentRoleModel(Vector3.up, -rotateStep, Space.Self);
    }

    /// <summary>
    ///重置角色模型朝向
    /// </summary>
    private void ResetRoleRotation()
    {
        // Checks that the manager instance exists first, since this runs from ExitPanel.
        if (CharacterCustomManager.GetInstance())
        {
            CharacterCustomManager.GetInstance().ResetCurrentRoleRotation();
        }
    }

}
