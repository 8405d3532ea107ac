using System.Linq;
using Xunit;

// The start: the main menu over its background level, and a new run from the new-game screen.
public class StartTests
{
    [Fact]
    public void TheMainMenuShowsOverItsBackgroundLevel()
    {
        var game = Game.Start();
        Assert.Equal(ScreenType.MainMenu, Game.Screen);
        Assert.NotNull(Game.Manager.CurrentLevel);
        Assert.Null(Game.Hero);
        Assert.Contains("[PlayButton", game.Host.Screen());
    }

    [Fact]
    public void ANewGameStartsOnFloorOneInTheStartRoomAndMovesOneRoom()
    {
        var game = Game.Start().NewRun();
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.Equal(1, Game.Manager.CurrentLevel.Number);
        Assert.Equal(RoomType.Start, Game.Hero.LocationRoom.Type);
        Assert.Contains("You wake up with a headache", game.Host.Screen());

        var next = Game.Neighbour(r => r.Type == RoomType.Unknown);
        game.Tap(next);
        Assert.Equal(ScreenType.Roulette, Game.Screen);
        game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.NotEqual(RoomType.Unknown, Game.Manager.CurrentLevel.GetRoom(next.location).Type);
        game.Tap(Game.Manager.CurrentLevel.GetRoom(next.location));
        Assert.Equal(next.location, Game.Hero.LocationRoom.location);
    }
}
