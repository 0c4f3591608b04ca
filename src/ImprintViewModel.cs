/*
 * Drives a two-tab panel whose IsInitiative and IsPassivity flags are set as a pair, one true and
 * one false, by OpenInitiative and OpenPassivity. Start creates the item list, builds the commands
 * in LoadData, and registers this object under "ImprintViewModel" and BagManager under
 * "GameBagManager". OpenPanel selects the first tab and only then allows tab-click audio.
 * OnDestroy removes the fragment event for each shop pick-up item before it removes the binding
 * sources.
 */
using System;

using UnityEngine;


using Gravity;
using Gravity.DataBinding;

using Gravity.DravoRo;

using Gravity.Diagnostics;
using UnityEngine.SceneManagement;

[System.Obsolete("ImprintViewModel was deprecated")]
public class ImprintViewModel : BindableMonoBehaviour
{
    #region 静态成员
    public const string bindName = "ImprintViewModel";
    #endregion

    #region 私有字段
    /// <summary>
    /// Gates the confirm sound in the tab switches. It is false until OpenPanel has selected its
    /// first tab, and false again after ExitPanel.
    /// </summary>
    private bool canPlayTabAudio = false;
    private bool addedBagManagerSource;
    #endregion

    #region 绑定字段
    private bool isInitiative;

    private bool isPassivity;

    private ObservableList<GamePackageItemModel> passivityItemList;
    #endregion

    #region 绑定命令

    public ICommand BackCommand { get; private set; } 

    public ICommand InitiativeCommand { get; private set; }

    public ICommand PassivityCommand { get; private set; }

    public ICommand GetInitiativeCommand { get; private set; }

    #endregion

    #region 绑定属性
    public bool IsInitiative
    {
        get
        {
            return this.isInitiative;
        }
        set
        {
            this.SetProperty(ref this.isInitiative, value, "IsInitiative");
        }
    }
    public bool IsPassivity
    {
        get
        {
            return this.isPassivity;
        }
        set
        {
            this.SetProperty(ref this.isPassivity, value, "IsPassivity");
        }
    }

    public ObservableList<GamePackageItemModel> PassivityItemList
    {
        get
        {
            return this.passivityItemList;
        }
        set
        {
            this.SetProperty(ref this.passivityItemList, value, "PassivityItemList");
        }
    }
    #endregion

    #region Unity生命周期
    void Start()
    {
        // The list is created before the source is registered, so bindings do not find
        // PassivityItemList null once this object is registered.
        this.passivityItemList = new ObservableList<GamePackageItemModel>();
        this.LoadData();

        BindUtility.AddSource(this, ImprintViewModel.bindName);
        // The flag is computed before the AddSource call below; read afterwards, the
        // "GameBagManager" source would already be present and the flag would be false. AddSource
        // runs either way, and the flag only decides whether OnDestroy removes the source.
        addedBagManagerSource = BindingManager.Instance != null && BindingManager.Instance.GetSource("GameBagManager") == null;
        BindUtility.AddSource(BagManager.Instance, "GameBagManager");
    }

    void OnDestroy()
    {
        BagManager bagMgr = BagManager.Instance;
        foreach (GamePickUpItemModel pickItem in bagMgr.ShopPickUpItemList)
        {
            bagMgr.RemoveFragmentEventInvoke(pickItem.FragmentID);
        }
        // Uses BagManager.Instance without a null check, unlike the loop above that already
        // depends on it. The shared source is removed only if this view model added it.
        if (addedBagManagerSource)
            BindUtility.RemoveSource(BagManager.Instance);
        BindUtility.RemoveSource(this);
    }
    #endregion

    /// <summary>
    /// OpenInitiative runs while canPlayTabAudio is still false, so opening the panel selects the
    /// first tab without a click sound; later tab presses play it.
    /// </summary>
    public void OpenPanel()
    {
        this.OpenInitiative();
        this.canPlayTabAudio = true;
    }

    private void ExitPanel()
    {
        this.canPlayTabAudio = false;
    }


    /// <summary>
    /// Only builds the commands; no game data is read here.
    /// </summary>
    private void LoadData()
    {
        this.BackCommand = new RelayCommand(this.BackPanel);
        this.InitiativeCommand = new RelayCommand(this.OpenInitiative);
        this.PassivityCommand = new RelayCommand(this.OpenPassivity);
        this.GetInitiativeCommand = new RelayCommand(this.EnterTimeDrop);
    }


    /// <summary>
    /// Plays the exit click, then leaves this panel by popping the screen state.
    /// </summary>
    private void BackPanel()
    {
        this.PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    private void OpenInitiative()
    {
        if (this.canPlayTabAudio)
        {
            this.PlayConfirmAudio();
        }
        this.IsInitiative = true;

        this.IsPassivity = false;
    }

    private void OpenPassivity()
    {
        if (this.canPlayTabAudio)
        {
            this.PlayConfirmAudio();
        }
        this.IsInitiative = false;
        this.IsPassivity = true;
    }
    
    /// <summary>
    /// Unlike the tab switches, the confirm sound here is not gated by canPlayTabAudio.
    /// </summary>
    private void EnterTimeDrop()
    {
        this.PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("TimerDropsPanel");
    }

    /// <summary>
    /// The audio manager is looked up and tested before each use, so no sound plays when none is
    /// available.
    /// </summary>
    private void PlayConfirmAudio()
    {
        if(GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    private void FragmentCountChange(string fragmentID, GamePickUpItemModel item)
    {
        item.ForceUpdateInfo();

    }
}
