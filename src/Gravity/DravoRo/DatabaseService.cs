using System.IO;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Keeps the three parts of the player's save (Player, Inventory, State), each in its own file
    /// under Application.persistentDataPath, encrypted and signed by SaveHelper. Load reads them,
    /// or makes a new user when there is no save yet; Update marks a part as changed, and Shutdown
    /// writes the changed parts.
    /// </summary>
    public class DatabaseService
    {
        private const string PlayerFile = "player.dat";
        private const string InventoryFile = "inventory.dat";
        private const string StateFile = "state.dat";

        #region New user
        private const string NewUserCharacter = "MC_ZGL";
        /// <summary>
        /// Full hearts are enough for one endless run, which costs 30.
        /// </summary>
        private const int NewUserHearts = 30;
        #endregion

        private readonly EncryptionService encryptionService = new EncryptionService();

        private Player player;
        private Inventory inventory;
        private State state;
        private bool playerChanged;
        private bool inventoryChanged;
        private bool stateChanged;

        public static DatabaseService Instance
        {
            get { return Nested.instance; }
        }

        private class Nested
        {
            static Nested() { }
            internal static readonly DatabaseService instance = new DatabaseService();
        }

        private DatabaseService()
        {
        }

        /// <summary>
        /// True when a new user was made: there was no save, or a part of it is missing or was
        /// refused by SaveHelper (damaged). The parts refer to each other, so the whole save then
        /// starts as the new user's, and the next Shutdown writes all three parts.
        /// </summary>
        public bool Load()
        {
            bool saved = File.Exists(GetPath(PlayerFile));
            player = saved ? SaveHelper.Load<Player>(GetPath(PlayerFile), encryptionService) : null;
            inventory = saved ? SaveHelper.Load<Inventory>(GetPath(InventoryFile), encryptionService) : null;
            state = saved ? SaveHelper.Load<State>(GetPath(StateFile), encryptionService) : null;

            bool create = player == null || inventory == null || state == null;
            playerChanged = inventoryChanged = stateChanged = create;
            if (create)
            {
                NewUserData data = CreateNewUser();
                player = data.player;
                inventory = data.inventory;
                state = data.state;
            }
            return create;
        }

        public Player FindPlayer()
        {
            return player;
        }

        public Inventory FindInventory()
        {
            return inventory;
        }

        public State FindState()
        {
            return state;
        }

        public void Update(Player player)
        {
            playerChanged = true;
        }

        public void Update(Inventory inventory)
        {
            inventoryChanged = true;
        }

        public void Update(State state)
        {
            stateChanged = true;
        }

        public void Shutdown()
        {
            var enumConverter = new StringEnumConverter();
            if (playerChanged)
            {
                SaveHelper.Save(player, GetPath(PlayerFile), encryptionService, enumConverter);
            }
            if (inventoryChanged)
            {
                SaveHelper.Save(inventory, GetPath(InventoryFile), encryptionService, enumConverter);
            }
            if (stateChanged)
            {
                SaveHelper.Save(state, GetPath(StateFile), encryptionService, enumConverter);
            }
            playerChanged = inventoryChanged = stateChanged = false;
        }

        private static string GetPath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        /// <summary>
        /// The new user owns the first character with its default weapon, every pick-up item at
        /// its first level and an entry with no count for each power-up (the shop's power-up
        /// entries stand on them); has full hearts and pays full shop prices; has the first level
        /// of the first chapter open; and has one gachabox slot of each kind, the free and
        /// purchase slots holding their boxes, the normal slots waiting for collected ones. The
        /// free box is ready to open: its claim starts the next free countdown.
        /// </summary>
        private NewUserData CreateNewUser()
        {
            var gameData = GameDataSet.Instance;
            gameData.Init();
            var characterData = gameData.GetCharacterItemData(NewUserCharacter);

            var data = new NewUserData()
            {
                player = new Player(),
                inventory = new Inventory(),
                state = new State()
            };

            data.player.SelectedCharacter = characterData.ItemID;
            data.player.Heart.Capacity = NewUserHearts;
            data.player.Heart.Amount = NewUserHearts;
            data.player.LevelChallengeResetMax = gameData.levelConfigData.Count;
            // Shop prices are multiplied by these; a discount item lowers them.
            data.player.PaymentState.CoinSaleDiscount = 1;
            data.player.PaymentState.HeartSaleDiscount = 1;

            data.inventory.AddCharacter(characterData);
            data.inventory.AddWeapon(gameData.GetWeaponItemData(characterData.DefaultWeaponID));
            foreach (var pickUpData in gameData.pickUpItemDataDictionary.Values)
            {
                data.inventory.AddPickUpItem(pickUpData);
            }
            foreach (var powerUpData in gameData.powerUpItemDataDictionary.Values)
            {
                data.inventory.PowerUpItems.Add(powerUpData.ItemID, new PowerUpItem() { ItemID = powerUpData.ItemID });
            }

            data.state.UnlockedLevelChapters = 1;
            data.state.UnlockedLevels = 1;
            foreach (TimeGachaboxSlot slot in System.Enum.GetValues(typeof(TimeGachaboxSlot)))
            {
                var slotState = new GachaboxSlotState() { ItemID = (int)slot, Slot = slot };
                slotState.IsOccupy = slot == TimeGachaboxSlot.FreeSlot || slot == TimeGachaboxSlot.PurchaseASlot || slot == TimeGachaboxSlot.PurchaseBSlot;
                if (slot == TimeGachaboxSlot.PurchaseASlot)
                {
                    slotState.GachaboxType = TimeGachaboxType.PurchaseGachaboxA;
                }
                else if (slot == TimeGachaboxSlot.PurchaseBSlot)
                {
                    slotState.GachaboxType = TimeGachaboxType.PurchaseGachaboxB;
                }
                else if (slot == TimeGachaboxSlot.FreeSlot)
                {
                    slotState.State = GachaboxOpenState.Complete;
                }
                data.state.GachaboxSlotStates.Add(slotState.ItemID, slotState);
            }

            return data;
        }
    }
}
