// The offline server's data reaching the screens' copies: Player and Inventory push their
// message buffers, which PlayerMessage and InventoryMessage read back as the screens do.
using Gravity.DravoRo;
using Xunit;

public class MessageTests : EngineTest
{
    [Fact]
    public void PlayerChangeReachesTheClientCopyWithOnlyDirtyFields()
    {
        // A new Player's first buffer carries every field set so far (name, gold and heart
        // amount), so a fresh PlayerMessage reads all three.
        var player = new Player { Username = "hero", Gold = 100 };
        player.Heart.Amount = 5;
        var client = new PlayerMessage();
        client.Deserialize(player.GetMessageBuffer());
        Assert.Equal("hero", client.Username);
        Assert.Equal(100, client.Gold);
        Assert.Equal(5, client.PlayerHeart.Amount);

        // The copy's name is changed locally and only Gold changes on the Player. Because the
        // second buffer carries just the dirty Gold field, the copy's "local" survives while Gold
        // becomes 250.
        client.Username = "local";
        player.Gold = 250;
        client.Deserialize(player.GetMessageBuffer());
        Assert.Equal(250, client.Gold);
        Assert.Equal("local", client.Username);
    }

    [Fact]
    public void InventoryDeltaCarriesAddedChangedAndRemovedEntries()
    {
        var inventory = new Inventory();
        inventory.AddPowerUpItem(new PowerUpItemData { ItemID = "potion" });
        inventory.AddFragment(new FragmentItemData { ItemID = "shard" }, 3);
        var client = new InventoryMessage();
        client.Deserialize(inventory.GetMessageBuffer());
        Assert.Equal(1, client.PowerUpItems["potion"].Count);
        Assert.Equal(3, client.FragmentItems["shard"].Count);

        // A second potion raises that entry's count to 2, and shield arrives as a new entry. The
        // removed shard must travel as a removal so the copy drops its key.
        inventory.AddPowerUpItem(new PowerUpItemData { ItemID = "potion" });
        inventory.AddPowerUpItem(new PowerUpItemData { ItemID = "shield" });
        inventory.RemoveFragmentItem("shard");
        client.Deserialize(inventory.GetMessageBuffer());
        Assert.Equal(2, client.PowerUpItems["potion"].Count);
        Assert.Equal(1, client.PowerUpItems["shield"].Count);
        Assert.False(client.FragmentItems.ContainsKey("shard"));
    }
}
