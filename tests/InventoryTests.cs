/*
 * Plays the inventory popup, room items and the shop through host commands, checking the hero's
 * inventory directly. Objects are picked by name, so Act gives the chosen card or item a unique
 * name for one command and puts the old name back; PressCard and TapItem find the object first, by
 * card id and view or by item name. OnFloor starts a seed-1 run and then loads a chosen floor and
 * level seed through the Testing component. Price checks compare the shop's own price methods with
 * what the buttons show and move.
 */
using System.Linq;
using Xunit;
using UObject = UnityEngine.Object;

// Jobs 5-7 of a run: the inventory popup, the room items, the shop.
public class InventoryTests
{
    /// <summary>
    /// The current hero's inventory, read on each access.
    /// </summary>
    static PlayerInventory Cards => Game.Hero.inventory;

    // Presses or taps one object, renamed for the command: a card of a view (Cards, Equipment, ...) or an item of the hero's room.
    static void Act(Game game, string command, UnityEngine.Component target)
    {
        string name = target.name;
        // Several objects can share a name, such as mini cards; a name no other object has makes
        // the command hit exactly this one.
        target.name = "Picked";
        game.Do(command + " Picked");
        target.name = name;
    }
    static void PressCard(Game game, string view, string id) =>
        Act(game, "press", UObject.FindObjectsOfType<UIMiniCard>().First(c => c.Card?.cardInfo.id == id && c.transform.parent.name == view));
    static void TapItem(Game game, string name) =>
        Act(game, "tap", Game.Hero.LocationRoom.GetComponentsInChildren<Item>().First(i => i.name == name));

    static Game OnFloor(int number, int seed)
    {
        // The run itself always uses seed 1; the seed argument only shapes the loaded floor.
        var game = Game.Start(1).NewRun();
        var testing = UObject.FindObjectOfType<Testing>();
        (testing.levelNumber, testing.levelSeed) = (number, seed);
        game.Do("call Testing LoadLevel", "wait 1");
        return game;
    }

    [Fact]
    public void ThePopupEquipsIntoItsSlotsUnequipsFiltersRecyclesAndUsesCards()
    {
        var game = Game.Start(2).NewRun();
        Cards.AddCard("backpack");
        game.Do("call Testing GiveItems", "call Testing GiveStatus", "press InventoryButton");
        float damage = Game.Hero.Damage;
        PressCard(game, "Cards", "sword");
        game.Do("press UseButton");
        // Equipping the sword adds exactly 3 damage.
        Assert.Equal(damage + 3, Game.Hero.Damage);
        PressCard(game, "Equipment", "sword");
        // The same card in the Equipment view offers Unequip instead of Equip.
        Assert.Contains("[UseButton \"Unequip\"]", game.Host.Screen());
        game.Do("press UseButton");
        Assert.False(Cards.IsEquipped(EquipmentType.Weapon));
        // Unequipping puts the card back among the cards.
        Assert.NotNull(Cards.GetCard("sword"));

        Assert.Contains("/ 0 capacity", game.Host.Screen());
        PressCard(game, "Cards", "backpack");
        game.Do("press UseButton");
        // Capacity goes from 0 to 8 once the backpack is used.
        Assert.Contains("/ 8 capacity", game.Host.Screen());
        PressCard(game, "Cards", "pickaxe");
        Assert.Contains("[UseButton \"Equip\" (disabled)]", game.Host.Screen());

        game.Do("toggle ConsumableFilter on");
        // Two parents up is the popup itself, which limits the check to the cards it shows.
        var shown = UObject.FindObjectsOfType<UIMiniCard>().Where(c => c.transform.parent.parent.name == "InventoryPopup").ToList();
        Assert.NotEmpty(shown);
        Assert.All(shown, c => Assert.Equal(CardType.Consumable, c.Card.cardInfo.Type));
        // Back to all cards so the map and bandage can be found below.
        game.Do("toggle All on");

        PressCard(game, "Cards", "map");
        game.Do("press RecycleButton");
        // Recycling the map leaves exactly 5 money, and the card is gone.
        Assert.Equal(5, Cards.Money);
        Assert.Null(Cards.GetCard("map"));
        PressCard(game, "Cards", "bandage");
        game.Do("press UseButton");
        // The bandage removes the Bleeding given by GiveStatus.
        Assert.False(Game.Hero.HasStatus(StatusType.Bleeding));
    }

    [Fact]
    public void EquipmentWearsWithUseAndBreaks()
    {
        var game = Game.Start(2).NewRun();
        var sword = Cards.AddCard("sword");
        Cards.Equip(sword);
        Game.Hero.DamageEquipment(EquipmentType.Weapon);
        // One use costs 0.05 durability: 1 becomes 0.95. Nineteen more make twenty uses, 20 × 0.05
        // = 1, and the sword breaks and leaves both the slot and the cards.
        Assert.Equal(0.95f, sword.durability, 3);
        for (int i = 0; i < 19; i++) Game.Hero.DamageEquipment(EquipmentType.Weapon);
        Assert.False(Cards.IsEquipped(EquipmentType.Weapon));
        Assert.Null(Cards.GetCard("sword"));
        // The message shows after a second of virtual time; Do returns every answer joined,
        // including the screen text.
        Assert.Contains("Broken: Sword.", game.Do("wait 1", "screen"));
    }

    [Fact]
    public void TheRoomBarLightsADarkCaveWithATorchThenPlantsSeedsThatGrowIntoBerries()
    {
        // Seed 12 makes the first unknown neighbour a dark cave.
        var game = Game.Start(12).NewRun();
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8");
        var cave = Game.Manager.CurrentLevel.GetRoom(next.location);
        Assert.Equal((RoomType.Cave, false), (cave.Type, cave.IsLighten));
        Cards.AddCard("torch");
        Cards.AddCard("seeds");
        game.Tap(cave);
        // The torch, added first, is Card1; once it is used the seeds move up to Card1.
        game.Do("press Card1");
        Assert.True(cave.IsLighten);
        game.Do("press Card1");
        Assert.Empty(Cards.GetCards());
        // Planting leaves an item named plant in the room, which cannot be harvested at once.
        TapItem(game, "plant");
        Assert.Contains("The plant has not grown yet", game.Host.Screen());
        // Fifteen waited turns are enough for the plant to grow into berries.
        game.Do(Enumerable.Repeat("press WaitButton", 15).ToArray());
        TapItem(game, "plant");
        Assert.NotNull(Cards.GetCard("berries"));
    }

    [Fact]
    public void ALadderFromTheRoomBarUnderAHoleAboveShowsTheWayUp()
    {
        // Floor 2 with level seed 12 puts the hero under a hole with an unseen room above.
        var game = OnFloor(2, 12);
        // One cell up: Cell(0, 1) is added to the hero's location.
        var above = Game.Manager.CurrentLevel.GetRoom(Game.Hero.LocationRoom.location + new Cell(0, 1));
        Assert.True(Game.Hero.LocationRoom.HasHoleAbove() && !above.IsVisible);
        Cards.AddCard("ladder");
        game.Do("press Card1");
        Assert.True(above.IsVisible);
        game.Tap(above);
        // Tapping the now visible unknown room above opens the roulette, so the hero can reach it.
        Assert.Equal(ScreenType.Roulette, Game.Screen);
    }

    [Fact]
    public void TheStartRoomsChestGivesLootAndTheBedOffersRestByTheHerosState()
    {
        var game = Game.Start(5).NewRun();
        TapItem(game, "LootItem");
        Assert.Contains("You found", game.Host.Screen());
        // The chest may give money, cards or both.
        Assert.True(Cards.Money > 0 || Cards.GetCards().Count > 0);
        game.Do("press DialogButton1");

        TapItem(game, "BedItem");
        Assert.Contains("[DialogButton1 \"Rest\"]", game.Host.Screen());
        int turn = Game.Manager.TurnNumber;
        game.Do("press DialogButton1");
        // Resting passes turns and clears the hangover.
        Assert.True(Game.Manager.TurnNumber > turn && !Game.Hero.HasStatus(StatusType.Hangover));
        TapItem(game, "BedItem");
        // Rested and unhurt, the bed refuses; DialogButton1 closes the message.
        Assert.Contains("You do not feel like sleeping", game.Host.Screen());
        game.Do("press DialogButton1");
        Game.Hero.Health -= 30;
        TapItem(game, "BedItem");
        game.Do("press DialogButton1");
        // After losing 30 health the bed offers rest again and heals to full.
        Assert.Equal(Game.Hero.MaxHealth, Game.Hero.Health);
    }

    [Fact]
    public void ALeverOpensTheLockedPassageOfItsRoom()
    {
        var game = OnFloor(3, 75);
        var leverRoom = Game.Neighbour(r => r.GetComponentsInChildren<LeverItem>().Any());
        // Single throws unless the lever room has exactly one locked passage.
        var passage = leverRoom.roomConnections.Single(c => c.IsLocked);
        game.Tap(leverRoom);
        // The room behind the locked passage stays hidden until the lever is used.
        Assert.False(passage.ToRoom.IsVisible);
        TapItem(game, "LeverItem");
        Assert.False(passage.IsLocked);
        Assert.True(passage.ToRoom.IsVisible && leverRoom.IsConnected(passage.ToRoom));
    }

    [Fact]
    public void TheShopkeeperSellsAndBuysAtTheShopsPricesAndTheCardsMove()
    {
        var game = Game.Start(2).NewRun();
        game.Do("call Testing GiveItems");
        Cards.AddCard("room_shop");
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        // FindIndex counts from zero while the command's bar number is taken as counting from one,
        // hence the +1: a shop at index 2 is pressed as RoomBar(Clone)#3.
        int bar = Game.Manager.CurrentLevel.Description.baseRoomProbabilities.FindIndex(p => p.roomType == RoomType.Shop) + 1;
        // The shop card is spent on the picked bar and DialogButton1 reveals the room without a
        // spin.
        game.Do("press RoomBar(Clone)#" + bar, "press UseCardButton", "press DialogButton1", "wait 8");
        game.Tap(Game.Manager.CurrentLevel.GetRoom(next.location));
        game.Do("tap Shopkeeper");
        Assert.Equal(ScreenType.Shop, Game.Screen);

        var shop = ShopUI.shopInventory;
        // The shop's buy price is what the player earns by selling to it.
        int shopGold = shop.Money, sell = shop.GetShopBuyPrice(Cards.GetCard("map"));
        PressCard(game, "PlayerInventory", "map");
        Assert.Contains("[TradeButton \"Sell " + sell + "₴\"]", game.Host.Screen());
        game.Do("press TradeButton");
        // Money moves by exactly the sell price, from the shop to the player.
        Assert.Equal((sell, shopGold - sell), (Cards.Money, shop.Money));
        Assert.Null(Cards.GetCard("map"));

        Cards.GiveMoney(100);
        int price = shop.GetShopSellPrice(shop.GetCard("map"));
        PressCard(game, "ShopInventory", "map");
        game.Do("press TradeButton");
        // Worked out: the player held sell, gained 100 and paid price; the shop gains that price
        // back.
        Assert.Equal((100 + sell - price, shopGold - sell + price), (Cards.Money, shop.Money));
        Assert.NotNull(Cards.GetCard("map"));
        game.Do("press BackButton");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
    }

    [Fact]
    public void ShopPricesFollowTheFloorsInflationAndTheTraderSkill()
    {
        var game = Game.Start(2);
        // Three NextHeroButton presses choose a hero with the Trader skill, checked just below.
        game.Do("press PlayButton", "press NextHeroButton", "press NextHeroButton", "press NextHeroButton", "press StartButton", "press ProceedButton", "wait 6");
        Assert.True(Game.Hero.HasSkill(SkillType.Trader));
        var table = new ShopTable();
        // Modifiers of 1 leave only the floor and the skill to shape the prices.
        table.items.Add(new ShopTable.ShopItem { id = "sword", shopBuyModifier = 1, shopSellModifier = 1 });
        var sword = new Card(Spawner.Instance.GetCardInfo("sword"));
        (int, int) Prices(int level)
        {
            // A fresh shop per call, so one floor's state cannot carry into the other.
            var shop = new ShopInventory();
            shop.SetState(new ShopInventoryData { levelNum = level, shopTable = table });
            return (shop.GetShopSellPrice(sword), shop.GetShopBuyPrice(sword));
        }
        // Results are rounded down: 35 × 0.85 = 29.75 gives 29, and 20 × 1.15 = 23.
        Assert.Equal((29, 23), Prices(1));   // 35 and 20: the Trader pays 15% less and gets 15% more
        // Again rounded down: 44 × 0.85 = 37.4 gives 37, and 25 × 1.15 = 28.75 gives 28.
        Assert.Equal((37, 28), Prices(4));   // inflation 1.25: 44 and 25
    }
}
