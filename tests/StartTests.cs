using Xunit;

// The start: the main menu over its background level.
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
}
