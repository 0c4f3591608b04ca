// GameSettingViewModel: the settings dialog ("SettingMessageBox"): the sound switch, kept in PlayerPrefs, and
// the helpers that keep a switch there.
using Gravity.DataBinding;
using UnityEngine;

public class GameSettingViewModel : BindableMonoBehaviour
{
    private const string bindName = "GameSettingViewModel";
    private const string SoundSwitchKey = "SoundSwitch";

    void Start()
    {
        CloseCommand = new RelayCommand(ClosePanel);
        BindUtility.AddSource(this, bindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    public ICommand CloseCommand { get; private set; }

    /// <summary>
    /// 声音开关: kept at once and applied to the game's audio.
    /// </summary>
    public bool SoundSwitch
    {
        get { return PlayerPrefsGetBool(SoundSwitchKey); }
        set
        {
            PlayerPrefsSetBool(SoundSwitchKey, value);
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().SetSoundSwitch(value);
            }
            NotifyPropertyChanged("SoundSwitch");
        }
    }

    private void ClosePanel()
    {
        MessageBoxManager.Instance.Close("SettingMessageBox", true);
    }

    /// <summary>
    /// A switch never set counts as on, as the game starts with its sound on.
    /// </summary>
    public static bool PlayerPrefsGetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 1) != 0;
    }

    public static void PlayerPrefsSetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
