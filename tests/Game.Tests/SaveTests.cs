// The save file's format: SaveHelper writes it encrypted and signed, and refuses it once changed;
// the game starts on a refused part as on a missing one.
using System;
using System.Collections.Generic;
using System.IO;
using Gravity.DravoRo;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests : EngineTest
{
    [Fact]
    public void SaveLoadsBackEqualAndAChangedByteIsRefused()
    {
        Directory.CreateDirectory(DataDir);
        string path = Path.Combine(DataDir, "player.dat");
        var encryption = new EncryptionService();
        var data = new Dictionary<string, long> { { "Gold", 1234567890123 }, { "Level", 7 } };

        SaveHelper.Save(data, path, encryption, new StringEnumConverter());
        Assert.DoesNotContain("Gold", File.ReadAllText(path));
        Assert.Equal(data, SaveHelper.Load<Dictionary<string, long>>(path, encryption));

        byte[] bytes = File.ReadAllBytes(path);
        bytes[bytes.Length / 2] ^= 1;
        File.WriteAllBytes(path, bytes);
        Assert.Null(SaveHelper.Load<Dictionary<string, long>>(path, encryption));
    }

    [Fact]
    public void AStartOnADamagedSaveBeginsItAnewAndWritesItBackValid()
    {
        StartGame();
        LocalServerService.Instance.AddGold(5200);
        ClientService.Instance.ServerService.BuyItem(ItemType.Character, "MC_ZWJ", 0);
        ClientService.Instance.ServerService.SelectCharacter("MC_ZWJ", false);
        RunFrames(1);
        EngineHost.Quit();
        ResetEngine();
        // The kept player.dat selects a character that only the refused inventory held.
        string inventory = Path.Combine(DataDir, "inventory.dat");
        byte[] bytes = File.ReadAllBytes(inventory);
        bytes[bytes.Length / 2] ^= 1;
        File.WriteAllBytes(inventory, bytes);

        var console = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        Program.Start();
        RunFrames(10);
        // A new player's start: the opening cartoon comes first, then the main menu.
        Assert.Equal("StartCartoon", SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerCharacter.Instance.Gold);
        UnityEngine.Object.FindObjectOfType<StartCartoonViewModel>().SkipCommand.Execute();
        RunFrames(10);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("Exception", errors.ToString());
        EngineHost.Quit();
        ResetEngine();

        errors = new StringWriter();
        Console.SetError(errors);
        Program.Start();
        RunFrames(10);
        EngineHost.Quit();
        Console.SetError(console);
        Assert.Equal("", errors.ToString());
    }
}
