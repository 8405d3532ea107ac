using System.Linq;
using Xunit;

// Jobs 5-7 of a run: the inventory popup, the room items, the shop.
public class InventoryTests
{
    static PlayerInventory Cards => Game.Hero.inventory;

    // Presses the mini card of that card id in the view named parent (Cards, Equipment, PlayerInventory...).
    static void PressCard(Game game, string parent, string id)
    {
        var card = UnityEngine.Object.FindObjectsOfType<UIMiniCard>().First(c => c.Card?.cardInfo.id == id && c.transform.parent.name == parent);
        string name = card.name;
        card.name = "PickedCard";
        game.Do("press PickedCard");
        card.name = name;
    }

    static void TapItem(Game game, string name)
    {
        var item = Game.Hero.LocationRoom.GetComponentsInChildren<Item>().First(i => i.name == name);
        item.name = "PickedItem";
        game.Do("tap PickedItem");
        item.name = name;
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
        Assert.True(Cards.IsEquipped(EquipmentType.Weapon));
        Assert.Equal(damage + 3, Game.Hero.Damage);
        PressCard(game, "Equipment", "sword");
        Assert.Contains("[UseButton \"Unequip\"]", game.Host.Screen());
        game.Do("press UseButton");
        Assert.False(Cards.IsEquipped(EquipmentType.Weapon));
        Assert.Contains(Cards.GetCards(), c => c.cardInfo.id == "sword");

        Assert.Contains("/ 0 capacity", game.Host.Screen());
        PressCard(game, "Cards", "backpack");
        game.Do("press UseButton");
        Assert.Equal(8, Cards.BackpackCapacity);
        Assert.Contains("/ 8 capacity", game.Host.Screen());
        PressCard(game, "Cards", "pickaxe");
        Assert.Contains("[UseButton \"Equip\" (disabled)]", game.Host.Screen());

        game.Do("toggle ConsumableFilter on");
        var shown = UnityEngine.Object.FindObjectsOfType<UIMiniCard>().Where(c => c.transform.parent.parent.name == "InventoryPopup").ToList();
        Assert.NotEmpty(shown);
        Assert.All(shown, c => Assert.Equal(CardType.Consumable, c.Card.cardInfo.Type));
        game.Do("toggle All on");

        PressCard(game, "Cards", "map");
        game.Do("press RecycleButton");
        Assert.Equal(5, Cards.Money);
        Assert.Null(Cards.GetCard("map"));
        PressCard(game, "Cards", "bandage");
        game.Do("press UseButton");
        Assert.False(Game.Hero.HasStatus(StatusType.Bleeding));
        Assert.Null(Cards.GetCard("bandage"));
    }

    [Fact]
    public void TheRoomBarLightsADarkCaveWithATorchThenPlantsSeedsThatGrowIntoBerries()
    {
        var game = Game.Start(12).NewRun();
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8");
        var cave = Game.Manager.CurrentLevel.GetRoom(next.location);
        Assert.Equal(RoomType.Cave, cave.Type);
        Assert.False(cave.IsLighten);
        Cards.AddCard("torch");
        Cards.AddCard("seeds");
        game.Tap(cave);
        game.Do("press Card1");
        Assert.True(cave.IsLighten);
        game.Do("press Card1");
        Assert.Single(cave.GetComponentsInChildren<PlantItem>());
        Assert.Empty(Cards.GetCards());
        TapItem(game, "plant");
        Assert.Contains("The plant has not grown yet", game.Host.Screen());
        game.Do(Enumerable.Repeat("press WaitButton", 15).ToArray());
        TapItem(game, "plant");
        Assert.NotNull(Cards.GetCard("berries"));
    }

    [Fact]
    public void EquipmentWearsWithUseAndBreaksButTheVisionRingNotInALitRoom()
    {
        var game = Game.Start(2).NewRun();
        var sword = Cards.AddCard("sword");
        var ring = Cards.AddCard("visionring");
        Cards.Equip(sword);
        Cards.Equip(ring);
        Game.Hero.DamageEquipment(EquipmentType.Weapon);
        Game.Hero.DamageEquipment(EquipmentType.Ring);
        Assert.Equal(0.95f, sword.durability, 3);
        Assert.Equal(1f, ring.durability);
        for (int i = 0; i < 19; i++) Game.Hero.DamageEquipment(EquipmentType.Weapon);
        Assert.False(Cards.IsEquipped(EquipmentType.Weapon));
        Assert.DoesNotContain(sword, Cards.GetCards());
        Assert.Contains("Broken: Sword.", game.Host.Screen());
    }

    [Fact]
    public void TheStartRoomsChestGivesLootAndTheBedOffersRestByTheHerosState()
    {
        var game = Game.Start(5).NewRun();
        TapItem(game, "LootItem");
        Assert.Contains("You found", game.Host.Screen());
        Assert.True(Cards.Money > 0 || Cards.GetCards().Count > 0);
        game.Do("press DialogButton1");

        TapItem(game, "BedItem");
        Assert.Contains("[DialogButton1 \"Rest\"]", game.Host.Screen());
        int turn = Game.Manager.TurnNumber;
        game.Do("press DialogButton1");
        Assert.True(Game.Manager.TurnNumber > turn);
        Assert.False(Game.Hero.HasStatus(StatusType.Hangover));
        TapItem(game, "BedItem");
        Assert.Contains("You do not feel like sleeping", game.Host.Screen());
        game.Do("press DialogButton1");
        Game.Hero.Health -= 30;
        TapItem(game, "BedItem");
        game.Do("press DialogButton1");
        Assert.Equal(Game.Hero.MaxHealth, Game.Hero.Health);
        Game.Hero.Hunger = 20;
        TapItem(game, "BedItem");
        Assert.Contains("[DialogButton1 \"Continue\"]", game.Host.Screen());
    }

    [Fact]
    public void ALeverOpensTheLockedPassageOfItsRoom()
    {
        var game = Game.Start(1).NewRun();
        var testing = UnityEngine.Object.FindObjectOfType<Testing>();
        testing.levelNumber = 3;
        testing.levelSeed = 75;
        game.Do("call Testing LoadLevel", "wait 1");
        var leverRoom = Game.Neighbour(r => r.GetComponentsInChildren<LeverItem>().Any());
        var passage = leverRoom.roomConnections.Single(c => c.IsLocked);
        var prison = passage.ToRoom;
        game.Tap(leverRoom);
        Assert.False(prison.IsVisible);
        game.Tap(prison);
        Assert.Equal(leverRoom, Game.Hero.LocationRoom);
        TapItem(game, "LeverItem");
        Assert.False(passage.IsLocked);
        Assert.True(prison.IsVisible);
        Assert.True(leverRoom.IsConnected(prison));
    }

    [Fact]
    public void TheShopkeeperSellsAndBuysAtTheShopsPricesAndTheCardsMove()
    {
        var game = Game.Start(2).NewRun();
        game.Do("call Testing GiveItems");
        Cards.AddCard("room_shop");
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        int bar = Game.Manager.CurrentLevel.Description.baseRoomProbabilities.FindIndex(p => p.roomType == RoomType.Shop) + 1;
        game.Do("press RoomBar(Clone)#" + bar, "press UseCardButton", "press DialogButton1", "wait 8");
        game.Tap(Game.Manager.CurrentLevel.GetRoom(next.location));
        game.Do("tap Shopkeeper");
        Assert.Equal(ScreenType.Shop, Game.Screen);

        var shop = ShopUI.shopInventory;
        int shopGold = shop.Money, sell = shop.GetShopBuyPrice(Cards.GetCard("map"));
        PressCard(game, "PlayerInventory", "map");
        Assert.Contains("[TradeButton \"Sell " + sell + "₴\"]", game.Host.Screen());
        game.Do("press TradeButton");
        Assert.Equal(sell, Cards.Money);
        Assert.Equal(shopGold - sell, shop.Money);
        Assert.Null(Cards.GetCard("map"));

        Cards.GiveMoney(100);
        int price = shop.GetShopSellPrice(shop.GetCard("map"));
        Assert.True(price > sell);
        PressCard(game, "ShopInventory", "map");
        game.Do("press TradeButton");
        Assert.Equal(100 + sell - price, Cards.Money);
        Assert.Equal(shopGold - sell + price, shop.Money);
        Assert.NotNull(Cards.GetCard("map"));
        game.Do("press BackButton");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
    }

    [Fact]
    public void ShopPricesFollowTheFloorsInflationAndTheTraderSkill()
    {
        var game = Game.Start(2);
        game.Do("press PlayButton", "press NextHeroButton", "press NextHeroButton", "press NextHeroButton", "press StartButton", "press ProceedButton", "wait 6");
        Assert.True(Game.Hero.HasSkill(SkillType.Trader));
        var table = new ShopTable();
        table.items.Add(new ShopTable.ShopItem { id = "sword", shopBuyModifier = 1, shopSellModifier = 1 });
        ShopInventory Shop(int level) { var s = new ShopInventory(); s.SetState(new ShopInventoryData { levelNum = level, shopTable = table }); return s; }
        var sword = new Card(Spawner.Instance.GetCardInfo("sword"));
        Assert.Equal((29, 23), (Shop(1).GetShopSellPrice(sword), Shop(1).GetShopBuyPrice(sword)));   // 35 and 20, Trader -15% and +15%
        Assert.Equal((37, 28), (Shop(4).GetShopSellPrice(sword), Shop(4).GetShopBuyPrice(sword)));   // inflation 1.25: 44 and 25
    }
}
