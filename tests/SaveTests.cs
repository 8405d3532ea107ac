/*
 * Runs whole-game scenarios through a text host: Do sends commands such as press, toggle, call and
 * wait, and Host.Screen renders the current UI as text for assertions. Restart starts the program
 * again on the same saved data, so anything checked after it must have been persisted. Hero and
 * Lines take snapshots before and after a restart, and those snapshots are compared for equality.
 */
using System.Linq;
using Xunit;

// Around a run: the new-game screen's choices, save and continue, high scores.
public class SaveTests
{
    // The same persistent data path, a new start of the program.
    static Game Restart()
    {
        var game = new Game();
        game.Host.Start();
        return game;
    }

    /// <summary>
    /// Joins the hero's name key, health, level, skill points, card ids, skills as type:level, and
    /// two status flags into one string, so a single Assert.Equal compares the whole hero after
    /// continuing.
    /// </summary>
    static string Hero() =>
        Game.Hero.NameLanguageKey + " " + Game.Hero.Health + " " + Game.Hero.Level + " " + Game.Hero.SkillPoints + " "
        + string.Join(",", Game.Hero.inventory.GetCards().Select(c => c.cardInfo.id)) + " "
        + string.Join(",", Game.Hero.GetSkills().Select(s => s.type + ":" + s.level)) + " "
        + Game.Hero.HasStatus(StatusType.Bleeding) + Game.Hero.HasStatus(StatusType.Hangover);

    /// <summary>
    /// Keeps only the console, player: and rooms: lines of the rendered screen, the parts that a
    /// continued run must restore.
    /// </summary>
    static string[] Lines(Game game) =>
        game.Host.Screen().Split('\n').Where(l => l.StartsWith("console") || l.StartsWith("player:") || l.StartsWith("rooms:")).ToArray();

    [Fact]
    public void TheNewGameScreenOffersHeroesAndDifficultiesAndRemembersTheChoice()
    {
        var game = Game.Start();
        game.Do("press PlayButton");
        Assert.Contains("Monk", game.Host.Screen());
        Assert.Contains("enemies are 20% weaker", game.Host.Screen());
        game.Do("toggle CasualToggle off");   // the group keeps one difficulty on
        Assert.Contains("[CasualToggle on] [RegularToggle off]", game.Host.Screen());
        game.Do("press PrevHeroButton");   // before the first: the last hero
        Assert.Contains("Fatty | Big and tough", game.Host.Screen());
        // Extreme is not offered yet; the next steps unlock the victory2 achievement and reopen
        // the screen, and then the toggle can be used.
        Assert.DoesNotContain("ExtremeToggle", game.Host.Screen());

        game.Do("press BackButton", "call GameManager UnlockAchievement victory2", "press PlayButton", "press NextHeroButton");
        Assert.Contains("Catgirl | Quick and lucky", game.Host.Screen());
        game.Do("toggle ExtremeToggle on", "press StartButton");
        Assert.Equal(Difficulty.Extreme, Game.Manager.Difficulty);

        // After a restart the new-game screen shows the last chosen hero and difficulty again.
        game = Restart();
        game.Do("press PlayButton");
        Assert.Contains("Catgirl", game.Host.Screen());
        Assert.Contains("[CasualToggle off] [RegularToggle off] [ExtremeToggle on]", game.Host.Screen());
    }

    [Fact]
    public void APausedRunContinuesWithItsFloorHeroBattleConsolesAndDifficulty()
    {
        var game = Game.Start();
        // Sets up a regular run with items, a status, skill points and a learned Mine skill, so
        // the hero snapshot has content that a restore could lose.
        game.Do("press PlayButton", "toggle RegularToggle on", "press StartButton", "press ProceedButton", "wait 6",
            "call Testing GiveItems", "call Testing GiveStatus", "call Testing GiveSP",
            "press SkillsButton", "press MineNode", "press LearnButton", "press CloseSkillsButton");
        // Walks at most 8 rooms, preferring unknown or enemy rooms and otherwise any neighbour,
        // until a battle starts.
        for (int i = 0; i < 8 && !Game.Manager.IsInBattle; i++)
        {
            var next = Game.Neighbour(r => r.Type == RoomType.Unknown || r.HasEnemy) ?? Game.Neighbour(r => true);
            game.Tap(next);
            // A roulette screen must be spun and allowed to settle, and then the same room is
            // tapped again to enter it.
            if (Game.Screen == ScreenType.Roulette)
                game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8", "tap " + next.location.x + " " + next.location.y);
            game.Do("wait 2");
        }
        Assert.True(Game.Manager.IsInBattle);
        string hero = Hero(), enemy = Game.Manager.ActiveEnemy.Health + " " + Game.Manager.ActiveEnemy.name;
        var lines = Lines(game);

        // The engine is paused before the restart, and continue is then expected to bring back the
        // battle exactly as the snapshots recorded it.
        UnityEngine.Engine.Pause(true);
        game = Restart();
        game.Do("press ContinueButton");
        Assert.Equal(ScreenType.Battle, Game.Screen);
        Assert.Equal(Difficulty.Regular, Game.Manager.Difficulty);
        Assert.Equal(hero, Hero());
        Assert.Equal(enemy, Game.Manager.ActiveEnemy.Health + " " + Game.Manager.ActiveEnemy.name);
        Assert.Equal(lines, Lines(game));
    }

    [Fact]
    public void TheGameMenuSavesAndGoesToTheMenuAndANewGameAsksFirst()
    {
        var game = Game.Start().NewRun();
        game.Do("press MenuButton", "press SaveAndQuitButton");
        Assert.Equal(ScreenType.MainMenu, Game.Screen);
        game.Do("call Level get_childCount");   // the menu's own background level, not the run's floor 1
        game.Do("press PlayButton", "press DialogButton2");   // no: the save stays
        Assert.Equal(ScreenType.MainMenu, Game.Screen);
        game.Do("press ContinueButton");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.Equal(RoomType.Start, Game.Hero.LocationRoom.Type);
        game.Do("key Cancel");   // back in, Cancel still opens the game menu
        Assert.Contains("popup GameMenuPopup", game.Host.Screen());
    }

    [Fact]
    public void FinishedRunsAreListedPerDifficultyBestFirstAtMostFiveAndViewed()
    {
        var game = Game.Start();
        // Plays one run on the given difficulty, optionally moves to floor II, kills the hero by
        // setting health to 0, and closes the end screen so the run is recorded.
        void Run(string difficulty, bool secondFloor)
        {
            game.Do("press PlayButton", "toggle " + difficulty + "Toggle on", "press StartButton", "press ProceedButton", "wait 6");
            if (secondFloor)
                game.Do("call GameManager NextLevel");
            Game.Hero.Health = 0;
            game.Do("wait 5", "press CloseButton");
        }
        // One regular run and six casual runs: one casual run reaches floor II and five stay on
        // floor I, one more than the five-run limit.
        Run("Regular", false);
        Run("Casual", true);
        for (int i = 0; i < 5; i++)
            Run("Casual", false);

        game.Do("press HighScoresButton");
        var scores = Game.Manager.Records(Difficulty.Casual).data.Select(d => d.score).ToArray();
        // Each floor-I run scores 9, and the floor-II run scores more and comes first. Of the five
        // 9s, one falls out of the casual list.
        Assert.Equal(new[] { scores[0], 9, 9, 9, 9 }, scores);
        Assert.True(scores[0] > 9);
        // Each row shows its rank, score, hero and a No column, followed by the next row.
        Assert.Contains("1. | " + scores[0] + " | Monk | No | 2. | 9", game.Host.Screen());
        Assert.Single(Game.Manager.Records(Difficulty.Regular).data);

        // Opens the top casual row: the higher score and floor II.
        game.Do("press viewButton#1");
        Assert.Contains("Score: | " + scores[0] + " | Difficulty: | Casual | Floor: | II", game.Host.Screen());
        // The Regular tab lists its single run on its own.
        game.Do("press CloseButton", "toggle RegularTab on", "press viewButton");
        Assert.Contains("Score: | 9 | Difficulty: | Regular", game.Host.Screen());
    }
}
