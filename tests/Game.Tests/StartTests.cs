using System.Collections.Generic;
using Gravity.DravoRo;
using Plugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    private static void StartGame()
    {
        Program.Start();
        RunFrames(10);
    }

    [Fact]
    public void HostRunsTheGivenFramesAndExits()
    {
        Assert.Equal(0, Program.Main(new[] { "10" }));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StartReachesTheMainMenuWithThePlayersDataAndASecondStartLoadsTheSave()
    {
        StartGame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        var player = PlayerCharacter.Instance;
        Assert.Equal(0, player.Gold);
        Assert.Equal(0, player.Diamond);
        Assert.Equal(30, player.Stamina);
        Assert.Equal("MC_ZGL", BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.ItemID);

        ClientService.Instance.ServerService.ClaimDailyReward();
        RunFrames(1);
        Assert.Equal(100, player.Gold);

        EngineHost.Quit();
        ResetEngine();
        StartGame();
        Assert.Equal(100, PlayerCharacter.Instance.Gold);
    }

    [Fact]
    public void RealMoneyItemIsRefusedUnpaidAndGrantedOnlyWhenPaid()
    {
        StartGame();
        var replies = new List<InventoryResult>();
        ClientService.Instance.ReplyBuyShopItemEvent += (result, id, error) => replies.Add(result);

        ClientService.Instance.ServerService.BuyShopItem(5);
        RunFrames(1);
        Assert.Equal(new[] { InventoryResult.PurchaseFailed }, replies);
        Assert.Equal(0, PlayerCharacter.Instance.Diamond);

        PaymentPlugin.AnswerNextPaymentAsPaid();
        ClientService.Instance.ServerService.BuyShopItem(5);
        RunFrames(1);
        Assert.True(PlayerCharacter.Instance.Diamond > 0);
    }
}
