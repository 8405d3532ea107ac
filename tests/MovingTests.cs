/*
 * Plays movement and room reveals on the loaded scene through host commands, then checks the hero,
 * the turn count and the map. RevealNextRoom walks the usual path: tap an unknown neighbour, pick
 * a bar, spin and wait for the wheel, and return the revealed room. Each test asks for turns,
 * hunger and status durations before and after one action, so every accepted move passes exactly
 * one turn and every refusal passes none. Room cards are tested both as a direct reveal and as a
 * luck bonus.
 */
using System.Linq;
using Xunit;

// Moving on the level and revealing rooms with the roulette, played through the loaded scene.
public class MovingTests
{
    /// <summary>
    /// The current floor, read on each access.
    /// </summary>
    static Level Level => Game.Manager.CurrentLevel;

    // Seed 1: the start (7,4) has one passage, left to an unknown room that the roulette makes enemy-free.
    static Room RevealNextRoom(Game game)
    {
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        // Tapping an unknown neighbour opens the roulette instead of moving.
        Assert.Equal(ScreenType.Roulette, Game.Screen);
        game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.NotEqual(RoomType.Unknown, Level.GetRoom(next.location).Type);
        // Looked up again by location; after a reveal the tests never reuse the object found
        // before it.
        return Level.GetRoom(next.location);
    }

    [Fact]
    public void TappingAConnectedRoomMovesTheHeroAndPassesATurn()
    {
        var game = Game.Start(1);
        // Only one second: the intro is still playing.
        game.Do("press PlayButton", "press StartButton", "press ProceedButton", "wait 1");
        // The intro hides the interface: its buttons answer again once it has ended.
        Assert.Contains("not interactable", game.Host.Execute("press WaitButton"));
        Assert.Contains("not interactable", game.Host.Execute("press InventoryButton"));
        game.Do("wait 5");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.Equal(1, Game.Manager.CurrentLevel.Number);
        Assert.Contains("You wake up with a headache", game.Host.Screen());
        var start = Game.Hero.LocationRoom;
        Assert.Equal(RoomType.Start, start.Type);
        var next = RevealNextRoom(game);
        int turn = Game.Manager.TurnNumber;
        float hunger = Game.Hero.Hunger;
        // The run starts with exactly one level status, the hangover, which the move must shorten.
        int hangover = Game.Hero.LevelStatuses.Single().CurrentDuration;

        game.Tap(next);

        Assert.Equal(next, Game.Hero.LocationRoom);
        Assert.Equal(turn + 1, Game.Manager.TurnNumber);
        Assert.True(Game.Hero.Hunger < hunger);
        Assert.Equal(hangover - 1, Game.Hero.LevelStatuses.Single().CurrentDuration);
        // The room behind is the one it came from (to the right).
        Assert.Equal(start.location - next.location, Utility.DirectionToCell(Game.Hero.RoomOrientation));
        // Arriving makes every room connected to the new one visible.
        Assert.All(next.GetConnectedRooms(false, false, false), r => Assert.True(r.IsVisible));
        // The map text shows the start room at (7,4).
        Assert.Contains("(7,4)Start>", game.Host.Screen());

        game.Do("press WaitButton");
        Assert.Equal(turn + 2, Game.Manager.TurnNumber);
        Assert.Contains("You wait.", game.Host.Screen());
    }

    [Fact]
    public void AVerticalMoveKeepsTheWayTheHeroFaces()
    {
        var game = Game.Start(7).NewRun();
        var facing = Game.Hero.RoomOrientation;
        var below = RevealNextRoom(game);
        game.Tap(below);
        Assert.Equal(below, Game.Hero.LocationRoom);
        // A vertical move leaves the hero's facing unchanged.
        Assert.Equal(facing, Game.Hero.RoomOrientation);
    }

    [Fact]
    public void UnconnectedLockedAndBlockedRoomsRefuse()
    {
        var game = Game.Start(1).NewRun();
        var start = Game.Hero.LocationRoom;
        var next = RevealNextRoom(game);
        int turn = Game.Manager.TurnNumber;

        // Not connected to the start, so the tap is refused.
        game.Tap(Level.GetRoom(4, 3));
        var passage = start.GetConnection(next.location);
        passage.IsLocked = true;
        game.Tap(next);
        // The lock is cleared before the block is set, so each refusal has a single cause.
        passage.IsLocked = false;
        passage.IsBlock = true;
        game.Tap(next);

        Assert.Equal(start, Game.Hero.LocationRoom);
        // None of the three taps moved the hero or passed a turn.
        Assert.Equal(turn, Game.Manager.TurnNumber);
    }

    [Fact]
    public void PickingABarShowsItsOddsAndTheSpinRevealsTheRoom()
    {
        var game = Game.Start(1).NewRun();
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        int turn = Game.Manager.TurnNumber;
        game.Tap(next);
        Assert.Equal(ScreenType.Roulette, Game.Screen);
        Assert.Contains("[RoomBar(Clone) \"25% Cave -\"]", game.Host.Screen());

        // The hero's 5 luck moves onto the picked room; the wheel waits for the spin.
        game.Do("press RoomBar(Clone)#2", "wait 4");
        // 25% plus the hero's 5 luck gives 30%.
        Assert.Contains("[RoomBar(Clone) \"30% Cave -\"]", game.Host.Screen());
        Assert.Equal(RoomType.Unknown, Level.GetRoom(next.location).Type);

        game.Do("press SpinButton", "wait 8");
        var room = Level.GetRoom(next.location);
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.NotEqual(RoomType.Unknown, room.Type);
        // A reveal grants 5 XP, which is all the experience a fresh hero has.
        Assert.Contains("Room revealed: " + room.Type + ". +5 XP.", game.Host.Screen());
        Assert.Equal(5f, Game.Hero.Experience);
        Assert.Equal(turn + 1, Game.Manager.TurnNumber);
    }

    [Fact]
    public void ARoomCardForThePickedBarRevealsItsRoomWithoutASpin()
    {
        var game = Game.Start(1).NewRun();
        Game.Hero.inventory.AddCard("room_treasury");
        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        // Bar 6 is the treasury; the card reveals it directly, so three seconds replace the spin's
        // eight.
        game.Do("press RoomBar(Clone)#6", "press UseCardButton", "press DialogButton1", "wait 3");

        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.Equal(RoomType.Treasury, Level.GetRoom(next.location).Type);
        Assert.Null(Game.Hero.inventory.GetCard(RoomType.Treasury));
    }

    [Fact]
    public void ARoomCardSpentOnLuckRaisesThePickedRoomsOddsForTheNextSpinOnly()
    {
        var game = Game.Start(1).NewRun();
        Game.Hero.inventory.AddCard("room_treasury");
        game.Tap(Game.Neighbour(r => r.Type == RoomType.Unknown));
        game.Do("press RoomBar(Clone)#6");
        Assert.Contains("10% Treasury", game.Host.Screen());
        // DialogButton2 spends the card on luck instead of a reveal.
        game.Do("press UseCardButton", "press DialogButton2");

        Assert.Equal(30f, Game.Manager.roulette.CardsBonusLuck);
        // The 10% odds plus 30 bonus luck make 40%.
        Assert.Contains("40% Treasury", game.Host.Screen());
        Assert.Null(Game.Hero.inventory.GetCard(RoomType.Treasury));
        game.Do("press SpinButton", "wait 8");
        // The bonus is gone after one spin.
        Assert.Equal(0f, Game.Manager.roulette.CardsBonusLuck);
    }
}
