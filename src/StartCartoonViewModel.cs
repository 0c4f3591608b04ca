using Gravity.DravoRo;
using Gravity.DataBinding;

/// <summary>
/// Opening cartoon screen. It offers a direct skip to the main menu, and a hidden command that ends
/// the tutorials after targetTapCount taps.
/// </summary>
public class StartCartoonViewModel : BindableMonoBehaviour
{
    private const string BindName = "StartCartoonViewModel";

    private int skipTutorialCount = 0;
    private int targetTapCount = 20;

    public ICommand SkipCommand { get; private set; }
    public ICommand SkipTutorialCommand { get; private set; }

    void Start()
    {
        SkipCommand = new RelayCommand(SkipCartoon);
        // The command is only executable while fewer than 20 taps have been counted. Once the
        // count reaches 20 it stays disabled.
        SkipTutorialCommand = new RelayCommand(SkipTutorialGuide, () => { return skipTutorialCount < targetTapCount; } );

        var bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.AddSource(this, BindName);
        }

        // 没有想到合适的位置来保持状态，只能在这里写上
        TutorialGuideManagerZMCYB.Instance.SaveConditonTutorialState(ConditionTutorialStage.PlayCartoon);
    }

    void OnDestroy()
    {
        var bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.RemoveSource(this);
        }
    }

    public void SkipCartoon()
    {
        SceneLoaderManager.LoadScene("MainMenu");
    }

    private void SkipTutorialGuide()
    {
        skipTutorialCount++;
        if (skipTutorialCount >= targetTapCount)
        {
            // The maximum values are sent so every tutorial stage counts as done. The forced
            // tutorial is then also disabled locally.
            ClientService.Instance.ServerService.SetTutorialState(int.MaxValue);
            ClientService.Instance.ServerService.SetTriggerTutorialState(uint.MaxValue);
            TutorialGuideManagerZMCYB.Instance.disableForceTutorial = true;
        }
    }
}
