/*
 * Drives whole runs through the game host's typed commands, then checks the game's own singletons
 * (GameManager, the hero, the current Level) after each step. Every test starts a fresh run with a
 * fixed seed, so room layouts and spin results are the same on each run. The static Level and Exit
 * properties are read again at each use, so they follow the hero from floor to floor. Put moves
 * the hero straight into a room with no fight, which lets the floor tests reach each exit
 * directly. Cancel is checked unwinding popups one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Mining and room cards, floors and victory, death, the stats popups, camera keys and Cancel.
public class FloorsTests
{
    /// <summary>
    /// Read on every access, so after a floor change it returns the new floor, not the one the test
    /// began on.
    /// </summary>
    static Level Level => Game.Manager.CurrentLevel;
    /// <summary>
    /// Exit room of whichever floor is current, which lets the victory loop reuse it on each of the
    /// ten floors.
    /// </summary>
    static Room Exit => Level.GetRoom(Level.exitCell);

    // Set-up: the hero stands in the room (its enemy gone, as GameManager.Resurrect clears one).
    static void Put(Room room)
    {
        // Removed immediately rather than at the end of the frame, so the move that follows finds
        // no enemy and starts no battle.
        if (room.HasEnemy) Object.DestroyImmediate(room.RoomCharacter.gameObject);
        Game.Hero.Move(room, true);
    }

    [Fact]
    public void MiningDigsACaveAndARoomCardRevealsAnUnknownRoomAsItsType()
    {
        var game = Game.Start(1).NewRun();
        // Mining needs the skill bought with the points from GiveSP and an item from GiveItems
        // used from the inventory; that card is picked by its position (#3), so a change in what
        // GiveItems hands out changes which card is used.
        game.Do("call Testing GiveItems", "call Testing GiveSP", "press SkillsButton", "press MineNode", "press LearnButton",
            "press CloseSkillsButton", "press InventoryButton", "press Cards/UIMiniCard(Clone)#3", "press UseButton", "press CloseInventoryButton");
        // The cell must start empty, which shows that mining creates a room there rather than
        // changing one.
        var cell = Game.Manager.ValidMiningLocations()[0];
        Assert.Null(Level.GetRoom(cell));
        // The test expects marker #1 to stand on the first of ValidMiningLocations; if the order
        // differs, the assertions below read the wrong cell.
        game.Do("press MineButton", "tap MiningMarker#1");
        var cave = Level.GetRoom(cell);
        Assert.Equal(RoomType.Cave, cave.Type);
        // Checked from both sides, since a passage must lead each way for the hero to walk back.
        Assert.True(Game.Hero.LocationRoom.IsConnected(cave) && cave.IsConnected(Game.Hero.LocationRoom));

        var unknown = Game.Neighbour(r => r.Type == RoomType.Unknown);
        Game.Hero.inventory.AddCard("room_library");
        // The room filter leaves the library card as the only one shown, so the unnumbered card
        // name selects it.
        game.Do("press InventoryButton", "toggle RoomFilter on", "press Cards/UIMiniCard(Clone)", "press UseButton", "tap TransformMarker");
        Assert.Equal(RoomType.Library, Level.GetRoom(unknown.location).Type);
        // Used up: a room card does not return to the inventory after it transforms a room.
        Assert.Null(Game.Hero.inventory.GetCard(RoomType.Library));
    }

    [Fact]
    public void ARoomCardInTheRoomActionBarTurnsTheHerosEmptyRoomWithTheHeroInIt()
    {
        var game = Game.Start(1).NewRun();
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        // With seed 1 this spin makes the room Empty; the eight seconds of virtual time let the
        // wheel stop and the hero arrive.
        game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8");
        Assert.Equal(RoomType.Empty, Level.GetRoom(next.location).Type);
        Game.Hero.inventory.AddCard("room_shop");
        // Tapping the hero's own room opens its action bar, where Card1 is the first card slot.
        game.Tap(Level.GetRoom(next.location));
        game.Do("press Card1", "tap TransformMarker");
        var shop = Level.GetRoom(next.location);
        Assert.Equal(RoomType.Shop, shop.Type);
        Assert.Equal(shop, Game.Hero.LocationRoom);
        // Empty because the run starts with no cards and the only one added was spent.
        Assert.Empty(Game.Hero.inventory.GetCards());
    }

    [Fact]
    public void TheExitSellsWhatIsOutsideTheBackpackCarriesTheRestAndTheEnterDoorLeadsBack()
    {
        var game = Game.Start(1).NewRun();
        Game.Hero.inventory.AddCard("backpack");
        // The backpack is equipped before GiveItems runs; the items are then sorted at the exit
        // with the Move button.
        game.Do("press InventoryButton", "press Cards/UIMiniCard(Clone)", "press UseButton", "press CloseInventoryButton", "call Testing GiveItems");
        var floor1Exit = Exit.location;
        Put(Exit);
        // The exit door opens the end-of-floor screen, which lists the next floor's room odds.
        game.Do("tap DoorExit");
        Assert.Equal(ScreenType.EndLevel, Game.Screen);
        Assert.Contains("Floor II | 35% | Empty | 25% | Cave", game.Host.Screen());
        game.Do("press PlayerInventory/UIMiniCard(Clone)#1", "press MoveButton", "press PlayerInventory/UIMiniCard(Clone)#1", "press MoveButton", "press ProceedButton");
        // The warning only appears while some cards are still outside the backpack; DialogButton1
        // accepts the sale.
        Assert.Contains("Cards outside the backpack will be sold", game.Host.Screen());
        game.Do("press DialogButton1", "wait 1");
        Assert.Equal(2, Level.Number);
        Assert.True(Game.Manager.IsAchievementUnlocked("helloworld"));
        // After the sale the test expects two cards kept and a backpack count of zero, and the
        // sale itself brings in money.
        Assert.Equal((2, 0), (Game.Hero.inventory.GetCards().Count, Game.Hero.inventory.BackpackItemsCount()));
        Assert.True(Game.Hero.inventory.Money > 0);
        // Crossing to the next floor wears the backpack below full durability.
        Assert.True(Game.Hero.inventory.GetEquipment(EquipmentType.Backpack)[0].durability < 1f);

        // The enter door of floor 2 leads back to floor 1, and the hero arrives in the exit room
        // it left.
        game.Do("tap DoorEnter");
        Assert.Equal(1, Level.Number);
        Assert.Equal(floor1Exit, Game.Hero.LocationRoom.location);
    }

    [Fact]
    public void TheExitOfTheLastFloorIsAVictoryWithTheFloorAchievementsOnTheWay()
    {
        var game = Game.Start(1).NewRun();
        // Floors 1 to 9 end with Proceed; exit number ten is the victory. The explorer check
        // expects the achievement from floor 6 on: after floor 5's exit the level is 6, so true;
        // after floor 4's it is 5, so false.
        for (int floor = 1; floor < 10; floor++)
        {
            Put(Exit);
            game.Do("tap DoorExit", "press ProceedButton");
            Assert.Equal(floor + 1, Level.Number);
            Assert.Equal(floor + 1 >= 6, Game.Manager.IsAchievementUnlocked("explorer"));
        }
        Assert.True(Game.Manager.IsAchievementUnlocked("lategame"));
        Put(Exit);
        game.Do("tap DoorExit");
        Assert.Equal(ScreenType.GameOver, Game.Screen);
        // Screen text joins the shown texts with " | "; X is the tenth floor.
        Assert.Contains("Victory | Monk, level 1 | Score: | 100 | Difficulty: | Casual | Floor: | X", game.Host.Screen());
        Assert.True(Game.Manager.IsAchievementUnlocked("victory1"));
        // One record only, with the victory score, and the save is deleted as on death.
        Assert.Equal(100, SaveLoad.LoadRecords(Difficulty.Casual).data.Single().score);
        Assert.False(SaveLoad.SaveExists);
    }

    [Fact]
    public void DeathShowsTheScoreKeepsTheRecordAndDeletesTheSave()
    {
        var game = Game.Start(1).NewRun();
        // Saved first so that its deletion after death can be seen.
        game.Do("call GameManager SaveGame");
        Assert.True(SaveLoad.SaveExists);
        int score = Game.Manager.GetScore();
        Game.Hero.Health = 5;
        // With 5 health, the statuses from GiveStatus and one waited turn are expected to kill the
        // hero within three seconds.
        game.Do("call Testing GiveStatus", "press WaitButton", "wait 3");
        Assert.True(Game.Hero.IsDead);
        Assert.Equal(ScreenType.GameOver, Game.Screen);
        // The score was read before death and must match the one shown; Turns is 2 after the
        // single wait.
        Assert.Contains("Game over | Monk, level 1 | Score: | " + score + " | Difficulty: | Casual | Floor: | I | Turns: | 2", game.Host.Screen());
        // Nothing gathered: the charts' bars are empty, not NaN.
        Assert.All(Object.FindObjectsOfType<DiagramElement>().SelectMany(d => d.GetComponentsInChildren<UnityEngine.UI.Image>()), i => Assert.False(float.IsNaN(i.color.g)));
        Assert.Equal(score, SaveLoad.LoadRecords(Difficulty.Casual).data.Single().score);
        Assert.False(SaveLoad.SaveExists);
        game.Do("press CloseButton");
        Assert.Equal(ScreenType.MainMenu, Game.Screen);
        // No Continue button, since the save is gone.
        Assert.DoesNotContain("ContinueButton", game.Host.Screen());
        // The menu's own background level, not the dead run's floor 1.
        Assert.True(Game.Hero == null);
        // Must still succeed with no hero, so a Level object exists for the menu's background.
        game.Do("call Level get_childCount");
    }

    [Fact]
    public void StatsPopupsCameraKeysAndCancel()
    {
        var game = Game.Start(1).NewRun();
        var camera = Camera.main;
        float size = camera.orthographicSize;
        Vector3 position = camera.transform.position;
        game.Do("key Zoom in");
        Assert.True(camera.orthographicSize < size);
        game.Do("key Zoom out", "key Zoom out");
        // One zoom in and two out leave the camera one step wider than at the start.
        Assert.True(camera.orthographicSize > size);
        game.Do("key Horizontal 1", "key Vertical 1");
        Assert.True(camera.transform.position.x > position.x && camera.transform.position.y > position.y);
        // The most zoomed-in of 1080 pixels' four sizes, then a window of 720 has three.
        game.Do("key Zoom in", "key Zoom in", "key Zoom in");
        // At 1080 pixels three zooms in reach the smallest of four sizes; a 720 window has three,
        // so one more zoom in is expected to land on 120. The finally block restores 1080 even
        // when the assertion fails.
        Screen.SetResolution(1280, 720, false);
        try
        {
            game.Do("key Zoom in");
            Assert.Equal(120, camera.orthographicSize);
        }
        finally
        {
            Screen.SetResolution(1920, 1080, false);
        }

        game.Do("press CharacterButton");
        // Carriage returns are stripped so the match works with either line-ending convention.
        Assert.Contains("popup PlayerStatsPopup:\n  texts: Monk, level 1 | Health: | 100 / 100", game.Host.Screen().Replace("\r", ""));
        // Cancel first closes the open popup; with none open it opens the game menu, and a third
        // Cancel closes that.
        game.Do("key Cancel");
        Assert.DoesNotContain("PlayerStatsPopup", game.Host.Screen());
        game.Do("key Cancel");
        Assert.Contains("popup GameMenuPopup", game.Host.Screen());
        game.Do("key Cancel");
        Assert.DoesNotContain("GameMenuPopup", game.Host.Screen());

        // Any visible empty room that still has an enemy; the battle starts after the move, once
        // two seconds pass.
        var enemyRoom = Level.GetRooms(RoomType.Empty, true).First(r => r.HasEnemy);
        Game.Hero.Move(enemyRoom, true);
        game.Do("wait 2");
        Assert.Equal(ScreenType.Battle, Game.Screen);
        var screen = game.Host.Screen();
        // The enemy's name without the "(Clone)" suffix that instantiating a prefab adds.
        Assert.Contains("| " + enemyRoom.RoomCharacter.name.Replace("(Clone)", ""), screen);
        // The hero's side shows evasion and the starting hangover with its remaining turns.
        Assert.Contains("Evasion: | 10% | Hangover (7) | Monk", screen);
    }
}
