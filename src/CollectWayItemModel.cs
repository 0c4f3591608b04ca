/*
 * Presents one way of obtaining an item, built from the CollectWayItemData looked up by item ID,
 * and turns a tap on its go-to button into navigation. GotoAction first selects a shop page if the
 * data names one. For a named panel it then checks tutorial unlocks, positions the main-menu
 * camera for some panels, hides the menu's model and camera groups and pushes the panel onto
 * ScreenManagerEx. EnableGotoButton compares the data's level with the player's unlocked levels,
 * and CompareTo uses it to sort reachable ways ahead of unreachable ones.
 */
using Gravity;
using Gravity.DataBinding;
using Gravity.DravoRo;
using System;
using UnityEngine;

public class CollectWayItemModel : BindableObject, IComparable
{
    public CollectWayItemModel(string itemID)
    {
        // A null or empty ID is only logged; the lookup below still runs with it.
        if (string.IsNullOrEmpty(itemID))
        {
            Debug.LogError("data is null");
        }

        nestObtainWayItemData = GameDataSet.Instance.GetCollectWayItemData( itemID );

        GotoCommand = new RelayCommand(GotoAction);
        ClickTipCommand = new RelayCommand(ClickTipAction);
    }

    #region
    public int ClickGoToButton
    {
        get { return clickGoToButton; }
        set { SetProperty(ref clickGoToButton, value, "ClickGoToButton"); }
    }

    public string Title
    {
        get
        {
            return nestObtainWayItemData.Title;
        }
    }

    public string Desc
    {
        get
        {
            return nestObtainWayItemData.Description;
        }
    }

    /// <summary>
    /// Re-evaluated on every read, with no change notification raised for it here. For example,
    /// LevelID 5 with 4 unlocked levels gives false, and 4 with 4 gives true.
    /// </summary>
    public bool EnableGotoButton
    {
        get
        {
            if( GameStateManager.Instance == null )
            {
                return false;
            }

            return nestObtainWayItemData.LevelID <= GameStateManager.Instance.StateMsg.UnlockedLevels;
        }
    }

    #endregion

    public ICommand GotoCommand { get; private set; }

    public ICommand ClickTipCommand { get; private set; }

    private void GotoAction()
    {
        // Bumping the counter and then resetting it leaves it at 0 between taps while sending two
        // changes through SetProperty, so each tap gives bindings a fresh 0 to 1 to 0 pulse.
        this.ClickGoToButton++;
        this.ClickGoToButton = 0;

        // The shop page is chosen before the panel checks, so it is set even when the panel name
        // is empty or the panel is locked.
        if (nestObtainWayItemData.PageName != OpenPageType.None)
        {
            InstanceManager manager = InstanceManager.Instance;
            switch (nestObtainWayItemData.PageName)
            {
                case OpenPageType.ShopGold:
                    manager.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopGold;
                    break;
                case OpenPageType.ShopDiamond:
                    manager.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopDiamond;
                    break;
                case OpenPageType.ShopHeart:
                    manager.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopHeart;
                    break;
                case OpenPageType.ShopPackage:
                    manager.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopPackage;
                    break;
                default:
                    break;
            }
        }

        if ( string.IsNullOrEmpty(nestObtainWayItemData.PanelName) )
        {
            return;
        }

        var tutorial = TutorialGuideManagerZMCYB.Instance;
        // A locked panel shows a hint toast and returns before any camera or screen change.
        // LuckDrawPanel and PetPanel share the same unlock stage and hint.
        if (nestObtainWayItemData.PanelName == "EndlessPanel"
            && !tutorial.CheckIsUnlocked(ConditionTutorialStage.UnlockEndlessMode))
        {
            InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("EndlessLocked"));
            return;
        }

        if (nestObtainWayItemData.PanelName == "LuckDrawPanel"
            && !tutorial.CheckIsUnlocked(ConditionTutorialStage.UnlockPetAnimation))
        {
            InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("PetLocked"));
            return;
        }

        if (nestObtainWayItemData.PanelName == "PetPanel"
            && !tutorial.CheckIsUnlocked(ConditionTutorialStage.UnlockPetAnimation))
        {
            InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("PetLocked"));
            return;
        }

        MainMenuCameraGroupManager mainMenuCameraGroupManager = MainMenuCameraGroupManager.GetInstance();
        MoveToTargetEffect.MoveToTargetTargetArgs arg = null;
        // Only the pet panel and the three growth panels move the camera. Each stops the named
        // camera effect and then places the MainMenuCharacter camera at the stored target position
        // and rotation.
        switch (nestObtainWayItemData.PanelName)
        {
            case "PetPanel":
                arg = mainMenuCameraGroupManager.enterPetMenuArgs;
                CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
                mainMenuCameraGroupManager.SetCameraTransform("MainMenuCharacter", arg.targetPosition, arg.targetRotation, Vector3.one);
                break;
            case "RoleMenuPanel":
            case "WeaponMenuPanel":
            case "CustomizationPanel":
                arg = mainMenuCameraGroupManager.enterGrowthMenuArgs;
                CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
                mainMenuCameraGroupManager.SetCameraTransform("MainMenuCharacter", arg.targetPosition, arg.targetRotation, Vector3.one);
                break;
            default:
                break;
        }
        // Without a ScreenManagerEx no panel is pushed, though the shop page and camera may
        // already have changed. The model and camera groups are hidden before the panel state is
        // pushed.
        if (ScreenManagerEx.Instance != null)
        {
            GameMainMenuModelManager gameMainMenuModelManager = GameMainMenuModelManager.GetInstance();
            gameMainMenuModelManager.ActiveModelGroup("WeaponModel", false);
            gameMainMenuModelManager.ActiveModelGroup("CharacterModel", false);
            gameMainMenuModelManager.ActiveModelGroup("PreviewModel", false);

            MainMenuCameraGroupManager mainMenuCamerGroupManager = MainMenuCameraGroupManager.GetInstance();
            mainMenuCamerGroupManager.SetCameraGroupActive("CharacterPanel", false);
            mainMenuCamerGroupManager.SetCameraGroupActive("WeaponEvolveCamera", false);
            ScreenManagerEx.Instance.PushState( nestObtainWayItemData.PanelName );
        }

    }

    private void ClickTipAction()
    {

    }

    /// <summary>
    /// Orders by EnableGotoButton alone: enabled sorts before disabled, and equal flags compare as
    /// 0. This model sorts after any object that is not a CollectWayItemModel, including null.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (!(obj is CollectWayItemModel))
        {
            return 1;
        }
        CollectWayItemModel otherModel = obj as CollectWayItemModel;
        if (this.EnableGotoButton == true && otherModel.EnableGotoButton == false)
            return -1;
        else if (this.EnableGotoButton == false && otherModel.EnableGotoButton == true)
            return 1;

        return 0;
    }

    #region Private Field

    private CollectWayItemData nestObtainWayItemData;
   
    private int clickGoToButton;
    #endregion

}
