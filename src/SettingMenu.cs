/*
 * Bindable settings model registered with BindingManager under the name SettingMenu. It exposes
 * music and effects volumes, a sound switch, a user name and commands, and every property setter
 * goes through SetProperty. Start builds the commands. The four volume commands step a volume by
 * volumeStep and can run only while EnableSound is true, and BackCommand pops the current screen
 * state.
 */
using Gravity;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置菜单
/// </summary>
public class SettingMenu : BindableMonoBehaviour
{
    public float musicVolume;
    public float effectsVolume;
    public bool enableSound;
    public string userName;

    /// <summary>
    /// Amount each volume command adds or subtracts; results are clamped to 0..1, so from 0.95 an
    /// increase gives 1 and from 0.05 a decrease gives 0.
    /// </summary>
    public float volumeStep = 0.1f;

    #region Commands

    ICommand musicVolumeIncrease;
    ICommand musicVolumeDecrease;
    ICommand effectsVolumeIncrease;
    ICommand effectsVolumeDecrease;

    ICommand backCommand;

    #endregion Commands

    #region Properties

    public float MusicVolume
    {
        get { return musicVolume; }
        set { SetProperty(ref musicVolume, value); }
    }

    public float EffectsVolume
    {
        get { return effectsVolume; }
        set { SetProperty(ref effectsVolume, value); }
    }

    public bool EnableSound
    {
        get { return enableSound; }
        set { SetProperty(ref enableSound, value); }
    }

    public string UserName
    {
        get { return userName; }
        set { SetProperty(ref userName, value); }
    }

    public ICommand MusicVolumeIncrease
    {
        get { return musicVolumeIncrease; }
        set { SetProperty(ref musicVolumeIncrease, value); }
    }

    public ICommand MusicVolumeDecrease
    {
        get { return musicVolumeDecrease; }
        set { SetProperty(ref musicVolumeDecrease, value); }
    }

    public ICommand EffectsVolumeIncrease
    {
        get { return effectsVolumeIncrease; }
        set { SetProperty(ref effectsVolumeIncrease, value); }
    }

    public ICommand EffectsVolumeDecrease
    {
        get { return effectsVolumeDecrease; }
        set { SetProperty(ref effectsVolumeDecrease, value); }
    }

    public ICommand BackCommand
    {
        get { return backCommand; }
        set { SetProperty(ref backCommand, value); }
    }

    #endregion Properties

    void Start()
    {
        // The can-execute lambdas read EnableSound whenever they are evaluated, so toggling sound
        // changes whether the volume commands can run without rebuilding them.
        MusicVolumeIncrease = new RelayCommand(IncreaseMusicVolume, () => EnableSound);
        MusicVolumeDecrease = new RelayCommand(DecreaseMusicVolume, () => EnableSound);
        EffectsVolumeIncrease = new RelayCommand(IncreaseEffectsVolume, () => EnableSound);
        EffectsVolumeDecrease = new RelayCommand(DecreaseEffectsVolume, () => EnableSound);
        BackCommand = new RelayCommand(OnBackCommand);

        var mgr = BindingManager.Instance;
        mgr.AddSource(this, "SettingMenu");
    }

    void OnDestroy()
    {
        var mgr = BindingManager.Instance;
        // Removal is skipped when BindingManager.Instance returns null.
        if (mgr != null)
        {
            mgr.RemoveSource(this);
        }
    }

    public void OnBackCommand()
    {
        ScreenManagerEx.Instance.PopState();
    }

    public void IncreaseMusicVolume()
    {
        // Reads the backing field but writes through the property, so the clamped value is stored
        // by SetProperty.
        MusicVolume = Mathf.Clamp01(musicVolume + volumeStep);
    }

    public void DecreaseMusicVolume()
    {
        MusicVolume = Mathf.Clamp01(musicVolume - volumeStep);
    }

    public void IncreaseEffectsVolume()
    {
        EffectsVolume = Mathf.Clamp01(effectsVolume + volumeStep);
    }

    public void DecreaseEffectsVolume()
    {
        EffectsVolume = Mathf.Clamp01(effectsVolume - volumeStep);
    }
}
