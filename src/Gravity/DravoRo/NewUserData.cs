using System;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Bundles the player, inventory, state and version.
    /// </summary>
    public class NewUserData
    {
        public Player player;
        public Inventory inventory;
        public State state;
        public Version version;
    }
}
