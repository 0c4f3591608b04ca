/*
 * Exposes the main menu's commands to data binding. Start creates the commands and registers the
 * component with BindingManager under the name MainMenu, and OnDestroy removes it. The shop and
 * settings commands push their screens onto ScreenManagerEx.
 */
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

// Root ViewModel for main menu.
public class MainMenu : MonoBehaviour
{
    public ICommand StartRaceCommand { get; private set; }
    public ICommand OpenShopCommand { get; private set; }
    public ICommand OpenConfigCommand { get; private set; }

    void Start()
    {
        StartRaceCommand = new RelayCommand(StartRace);
        OpenShopCommand = new RelayCommand(OpenShop);
        OpenConfigCommand = new RelayCommand(OpenConfig);

        var manager = BindingManager.Instance;
        manager.AddSource(this, "MainMenu");
    }

    void OnDestroy()
    {
        var manager = BindingManager.Instance;
        // The binding manager may already be gone at teardown, hence the null check.
        if (manager != null)
            manager.RemoveSource(this);
    }

    void OpenShop()
    { 
        ScreenManagerEx.Instance.PushState("ShopPanel");   
    }
    
    void StartRace()
    {
    }
    
    void OpenConfig()
    {
        ScreenManagerEx.Instance.PushState("SettingMessageBox");
    }
    
}
