// The power-ups a player buys and takes into a level, through the game's own screens: the boost
// bought and taken on the endless screen, which the run uses as it begins; the shield bought in the bag and
// used from its button in a story run, which takes the first hit; and an effect pickup on the lane.
using System.Linq;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public class PowerUpTests : CombatTest
{
    [Fact]
    public void BoostTakenOnTheEndlessScreenBoostsThePlayerAsTheRunBeginsAndIsUsedUp()
    {
        StartGame();
        LocalServerService.Instance.AddGold(200);
        var boost = BagManager.Instance.PowerUpItemDic["PowerUp_0"];
        InstanceManager.Instance.mainMenu.EndlessCommand.Execute();
        RunFrames(3);
        var endless = (EndlessModelViewModel)BindingManager.Instance.GetSource("EndlessModelViewModel");
        // Its button buys one and takes it into the run.
        boost.UsePowerUpCommand.Execute();
        RunFrames(3);
        Assert.True(boost.IsSelected);
        Assert.Equal(1, boost.OwnCount);

        endless.StartEndlessCommand.Execute();
        RunFrames(3);
        // The end of the screen's fly animation.
        endless.FlyCommand.Execute();
        for (int i = 0; i < 300 && !Player; i++) RunFrames(1);
        RunFrames(3);
        Assert.Equal(0, boost.OwnCount);
        var effects = ItemEffectManager.Instance;
        for (int i = 0; i < 120 && !effects.HasEffect("BoostPlayerStateEffect"); i++) RunFrames(1);
        Assert.True(effects.HasEffect("BoostPlayerStateEffect"));
        // Spent: a later level does not use it again.
        Assert.Empty(BagManager.Instance.ConsumePropList);
        Assert.True(Player.boostController.attackBox.gameObject.activeSelf);
        for (int i = 0; i < 60 && Player.MoveSpeed < 20f; i++) RunFrames(1);
        Assert.Equal(20f, Player.MoveSpeed);
        AssertNoErrors();
        // The player closes the game, which stops the server's heart refill the run started.
        EngineHost.Quit();
    }

    [Fact]
    public void ShieldUsedFromItsButtonInTheRunTakesTheFirstHitThenIsGone()
    {
        StartGame();
        LocalServerService.Instance.AddGold(300);
        var shield = BagManager.Instance.PowerUpItemDic["PowerUp_1"];
        shield.BuyCommand.Execute();
        RunFrames(2);
        Assert.Equal(1, shield.OwnCount);
        EnterLevel((chunk, lanes) => LevelScenes.AddObstacle(chunk, lanes[1], 20f));

        var button = ((InGamePowerUpShop)BindingManager.Instance.GetSource("InGamePowerUpShop")).ItemList.Single();
        button.SelectCommand.Execute();
        RunFrames(2);
        Assert.Equal(0, shield.OwnCount);
        var effects = ItemEffectManager.Instance;
        Assert.True(effects.HasEffect("ShieldEffect"));
        var hp = Player.attributeConfig.HP;
        var obstacle = Object.FindObjectOfType<Obstacle>();
        for (int i = 0; i < 200 && obstacle.gameObject.activeSelf; i++) RunFrames(1);
        Assert.Equal(hp, Player.attributeConfig.HP);
        RunFrames(40);
        Assert.False(effects.HasEffect("ShieldEffect"));
        AssertNoErrors();
    }

    [Fact]
    public void EffectItemOnTheLaneIsCollectedIntoItsEffect()
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddEffectItem(chunk, lanes[1], 15f, EffectType.ShieldEffect));
        var item = Object.FindObjectOfType<CollectableEffectItem>();
        var effects = ItemEffectManager.Instance;
        for (int i = 0; i < 90 && !effects.HasEffect("ShieldEffect"); i++) RunFrames(1);
        Assert.True(effects.HasEffect("ShieldEffect"));
        Assert.False(item.gameObject.activeInHierarchy);
        AssertNoErrors();
    }
}
