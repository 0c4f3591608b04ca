using System.Collections;
using Gravity.DravoRo;
using Gravity.Platform;
using UnityEngine;

/// <summary>
/// 本地服务器的宿主: the object of the first scene that owns the offline server. It keeps itself across
/// scenes, makes sure the ServiceProviderManager sits on it before the server starts (InitIAP subscribes
/// to it once), starts LocalServer (which loads the tables that the screens' data holders are built
/// from), creates GameDataManager so those holders hear the server's first pushes, begins the offline game (offline nothing else calls BeginGame) and goes on to the
/// main menu, through the opening cartoon for a new player. It drives the server every frame and shuts it down on quit, which saves the game.
/// </summary>
public class LocalServerController : MonoBehaviour
{
    private IServer server;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (!ServiceProviderManager.Instance)
        {
            gameObject.AddComponent<ServiceProviderManager>();
        }
        server = new LocalServer();
        server.Init();
        GameDataManager.GetInstance();
    }

    IEnumerator Start()
    {
        LocalServerService.Instance.BeginGame();
        // The guide asks for the player's stages as it starts, which the server answers this frame: then a new player,
        // whose PlayCartoon stage is not saved, sees the opening cartoon first.
        yield return null;
        SceneLoaderManager.LoadScene(TutorialGuideManagerZMCYB.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.PlayCartoon) ? "MainMenu" : "StartCartoon");
    }

    void Update()
    {
        server.Update();
    }

    void OnApplicationQuit()
    {
        server.Shutdown();
    }
}
