// The level the combat tests run in: the host's own level scene ("ForestScene", host/LevelScenes.cs), entered
// as the game enters it. The game is started to its main menu and story level 1 is chosen as the menu does,
// then its scene loads through the game's own SceneLoaderManager; what a test needs in the placeholder
// chunk it adds there through the level's LevelScenes.Add* methods.
using System;
using System.IO;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public abstract class CombatTest : EngineTest, IDisposable
{
    private readonly StringWriter errors = new StringWriter();
    private readonly TextWriter console = Console.Error;
    private readonly float trackLength = LevelScenes.TrackLength;

    protected PlayerController Player { get { return PlayerController.Instance; } }

    protected CombatTest()
    {
        Console.SetError(errors);
    }

    /// <summary>
    /// Starts the game, enters a story level, 1 unless said (addToLevel puts what the test needs into the level's chunk
    /// and lanes before the chunk measures its points), runs until the run has begun.
    /// </summary>
    protected void EnterLevel(Action<GameObject, CurvySpline[]> addToLevel = null, int levelID = 1)
    {
        if (!UnityEngine.Object.FindObjectOfType<GameDataManager>())
        {
            StartGame();
        }
        // What the main menu logs is not the level's.
        errors.GetStringBuilder().Clear();
        LevelScenes.ExtraPoints = addToLevel;
        GameDataManager.GetInstance().statisticData.levelModel = GameLevelModeType.StoryMode;
        GameStateManager.Instance.SelectedLevelNode = GameStateManager.Instance.LevelNodeDic[levelID];
        SceneLoaderManager.LoadScene("ForestScene");
        for (int i = 0; i < 30 && !Player; i++) RunFrames(1);
        RunFrames(3);
    }

    /// <summary>
    /// The player's own pet, as the shop and the pet screen get it: diamonds bought (paid), the pet
    /// bought with them, then selected.
    /// </summary>
    protected static void EquipPet(string petID)
    {
        var server = ClientService.Instance.ServerService;
        for (int i = 0; i < 2; i++)
        {
            Plugins.PaymentPlugin.AnswerNextPaymentAsPaid();
            server.BuyShopItem(5);
            RunFrames(1);
        }
        server.BuyItem(ItemType.Pet, petID, 0);
        RunFrames(1);
        server.SelectPet(petID, false);
        RunFrames(1);
        Assert.Equal(petID, BagManager.Instance.CurrentPetItem.NestPetItemData.ItemID);
    }

    /// <summary>A swipe on the screen: a finger down at from, then up at to.</summary>
    protected static void Swipe(Vector2 from, Vector2 to)
    {
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = from });
        RunFrames(1);
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended, position = to });
        RunFrames(1);
        EngineHost.SetTouches();
    }

    /// <summary>No exception or error was logged: a job that logs one is broken.</summary>
    protected void AssertNoErrors()
    {
        var text = errors.ToString();
        Assert.True(text.Length == 0, text);
    }

    public new void Dispose()
    {
        LevelScenes.ExtraPoints = null;
        LevelScenes.TrackLength = trackLength;
        Console.SetError(console);
        base.Dispose();
    }
}
