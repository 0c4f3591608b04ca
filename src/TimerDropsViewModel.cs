/*
 * Exposes a single back command for the timer drops screen, which plays the exit sound and pops
 * the current screen state.
 */
using UnityEngine;
using Gravity.DataBinding;

public class TimerDropsViewModel : BindableMonoBehaviour
{
    #region VARIABLES
    public const string BindName = "TimerDropsViewModel";

    #endregion

    #region UNITY CALLBACKS
    // Use this for initialization
    void Start()
    {
        // The command exists before the object is added as a binding source.
        InitializeCommand();
        BindUtility.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    #endregion

    public ICommand BackCommand { get; private set; }

    #region FUNCTION METHODS

    void InitializeCommand()
    {
        BackCommand = new RelayCommand(CloseThisPanel);
    }

    void CloseThisPanel()
    {
        PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
    #endregion
}
