/*
 * Registers itself as the RunesViewModel binding source with a close command that closes the
 * WeaponRunesMessageBox, and removes the source when destroyed.
 */
using Gravity.DataBinding;

public class RunesViewModel : BindableMonoBehaviour
{
    private const string bindName = "RunesViewModel";

    void Start()
    {
        RegisterCommand();
        BindUtility.AddSource(this, bindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    private void RegisterCommand()
    {
        CloseCommand = new RelayCommand(ClosePanel);
    }

    private void ClosePanel()
    {
        MessageBoxManager.Instance.Close("WeaponRunesMessageBox", true);
    }

    public ICommand CloseCommand { get; private set; }
}
