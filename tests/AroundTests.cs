/*
 * Drives the game through text commands (press, key, tap, wait, call) and checks the features
 * around a run: a hidden achievement and its in-play highlight, the tutorial slides, the menu
 * links and the waiting room, and the developer commands on the Testing component. Two of the
 * tests quit midway and use Restart, so their second halves check what was kept across starts. The
 * helpers read scene objects through FindObjectOfType, so they assume those objects exist in the
 * current scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;

// Around a run: achievements, the tutorial, credits and the waiting room, social links, developer commands.
public class AroundTests
{
    /// <summary>
    /// Builds a new Game and starts its host directly instead of going through Game.Start; the
    /// tests call it after "quit" to see what carries over into a new start.
    /// </summary>
    static Game Restart()
    {
        var game = new Game();
        game.Host.Start();
        return game;
    }

    // The highlight's title and its animator's state.
    static string Highlight => Object.FindObjectOfType<AchievementManager>().GetComponentsInChildren<Text>(true).First(t => t.name == "titleText").text;
    /// <summary>
    /// The title comes from the child Text named titleText, inactive ones included, and First
    /// throws if there is none; the stub Animator reports 0 until Play is called, so 0 here means
    /// the highlight never played.
    /// </summary>
    static int Played => Object.FindObjectOfType<AchievementManager>().GetComponentsInChildren<Animator>(true)[0].GetCurrentAnimatorStateInfo(0).fullPathHash;

    // The developer command, set to give only alcohol, then the player drinks it from the inventory.
    static void DrinkAlcohol(Game game)
    {
        // Replaces Testing.items so GiveItems hands over only alcohol, and clears damagedItem, so
        // the first mini card in the inventory is the alcohol.
        var testing = Object.FindObjectOfType<Testing>();
        testing.items = new CardInfo[] { Spawner.Instance.GetCardInfo("alcohol") };
        testing.damagedItem = null;
        game.Do("call Testing GiveItems", "press InventoryButton", "press Cards/UIMiniCard", "press UseButton", "wait 2");
    }

    [Fact]
    public void AHiddenAchievementUnlocksInPlayHighlightsOnceAndIsKeptAcrossStarts()
    {
        var game = Game.Start();
        // Before the unlock, the hidden entry is shown only as placeholder characters, and its
        // title "What?" is absent.
        game.Do("press AchievementsButton");
        Assert.Contains("????? | ????? ??????? ??? ???? ?? ????????? ?????", game.Host.Screen());
        Assert.DoesNotContain("What?", game.Host.Screen());
        game.Do("key Cancel");
        game.NewRun();
        // Drinking during play unlocks "what", which fills in the highlight's title and plays the
        // "play" state on its animator.
        DrinkAlcohol(game);
        Assert.True(Game.Manager.IsAchievementUnlocked("what"));
        Assert.Equal("What?", Highlight);
        Assert.Equal(Animator.StringToHash("play"), Played);

        game.Do("quit");
        // After a restart, the achievements popup lists the title and description, which shows the
        // unlock was stored.
        game = Restart();
        game.Do("press AchievementsButton");
        Assert.Contains("popup AchievementPopup:\n  texts: What? | Drink alcohol and wake up somewhere else. |", game.Host.Screen().Replace("\r", ""));
        // A second drink in the continued run must not highlight again: an empty title and an
        // animator that never played show the highlight appears only for the first unlock.
        game.Do("key Cancel", "press ContinueButton", "wait 2");
        DrinkAlcohol(game);
        Assert.Equal("", Highlight);
        Assert.Equal(0, Played);
    }

    [Fact]
    public void TutorialSlidesShowOnTheirScreensAndEventsAndProgressIsKeptAcrossStarts()
    {
        var game = Game.Start().NewRun();
        // A new run opens on the floor-map slide, and Skip moves on to the roulette hint for
        // unknown rooms.
        Assert.Contains("This is the floor map.", game.Host.Screen());
        game.Do("press SkipButton");
        Assert.Contains("Unknown rooms are revealed with the roulette.", game.Host.Screen());
        // Tapping an unknown neighbour shows the roulette slide; spinning it then brings the slide
        // about spending skill points.
        game.Tap(Game.Neighbour(r => r.Type == RoomType.Unknown));
        Assert.Contains("The roulette decides what the room will be.", game.Host.Screen());
        game.Do("press RoomBar(Clone)", "press SpinButton", "wait 8");
        Assert.Contains("Open the skill tree to spend them.", game.Host.Screen());
        // The pick retires the slides that wait for it, not the first slides of screens not yet seen.
        Assert.False(Utility.GetBoolPlayerPrefs("TUTORIAL_COMPLETE_BATTLE_INTRO") || Utility.GetBoolPlayerPrefs("TUTORIAL_COMPLETE_SHOP_INTRO"));
        // Opening and closing the skill tree retires that slide, so no tutorial popup remains.
        game.Do("press SkillsButton", "key Cancel");
        Assert.DoesNotContain("popup TutorialPopup", game.Host.Screen());
        // Using one of the given items brings the equipment slide.
        game.Do("call Testing GiveItems", "press InventoryButton", "press Cards/UIMiniCard", "press UseButton");
        Assert.Contains("Equipped items change your stats", game.Host.Screen());

        game.Do("quit");
        // After a restart, a new game reaches the level with no popup, which shows the completed
        // slides were stored.
        game = Restart();
        game.Do("press PlayButton", "press DialogButton1", "press StartButton", "press ProceedButton", "wait 6");
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.DoesNotContain("popup TutorialPopup", game.Host.Screen());
    }

    [Fact]
    public void CreditsTheWaitingRoomAndSocialLinksLeadWhereTheySay()
    {
        var game = Game.Start();
        // OpenURL calls appear as "OpenURL: " lines on standard output; the finally block puts the
        // old writer back even if a command throws.
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try { game.Do("press FacebookButton", "press TwitterButton", "press CreditsButton", "press WebsiteButton"); }
        finally { Console.SetOut(console); }
        Assert.Equal(new[] { "https://www.facebook.com/examplestudio", "https://twitter.com/examplestudio", "https://www.examplestudio.com" },
            printed.ToString().Split('\n').Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9).Trim()));
        Assert.Equal(ScreenType.Credits, Game.Screen);
        game.Do("press BackButton");
        Assert.Equal(ScreenType.MainMenu, Game.Screen);
        // Cancel on the Credits screen returns to the main menu, just as BackButton does.
        game.Do("press CreditsButton", "key Cancel", "wait 2");
        Assert.Equal(ScreenType.MainMenu, Game.Screen);

        // Forcing the Ad screen during a run shows the waiting room, and Back from it leads to the
        // end-of-level screen.
        game.NewRun().Do("call UIManager SetScreen Ad true");
        Assert.Contains("texts: Waiting room | Take a short break before the next floor.", game.Host.Screen());
        game.Do("press BackButton");
        Assert.Equal(ScreenType.EndLevel, Game.Screen);
        Assert.Contains("Floor cleared", game.Host.Screen());
    }

    static string Layout()
    {
        var level = Game.Manager.CurrentLevel;
        // Walks every cell in row-major order, skips empty ones and writes each room as "x,yType",
        // so two layouts are equal only if their rooms and types match; on a level 3 wide, i = 4
        // gives cell (4 % 3, 4 / 3) = (1, 1).
        return string.Join(" ", Enumerable.Range(0, (int)(level.Size.x * level.Size.y)).Select(i => level.GetRoom(i % (int)level.Size.x, i / (int)level.Size.x))
            .Where(r => r != null).Select(r => r.location.x + "," + r.location.y + r.Type));
    }

    [Fact]
    public void DeveloperCommandsGiveItemsPointsExperienceAStatusAndLoadAClampedLevel()
    {
        var game = Game.Start().NewRun();
        int points = Game.Hero.SkillPoints;
        game.Do("call Testing GiveItems", "call Testing GiveSP", "call Testing GiveExp", "call Testing GiveStatus");
        var cards = Game.Hero.inventory.GetCards();
        // Sorted, so the order in which GiveItems adds the cards does not matter.
        Assert.Equal(new[] { "bandage", "healingpoison", "leather_armor", "map", "pickaxe", "sword" }, cards.Select(c => c.cardInfo.id).OrderBy(id => id));
        // The leather armour arrives at half durability.
        Assert.Equal(0.5f, cards.Single(c => c.cardInfo.id == "leather_armor").durability);
        Assert.Equal(2, Game.Hero.Level);
        // The two extra points and the one from reaching level 2 add up on top of the starting
        // count.
        Assert.Equal(points + 2 + 1, Game.Hero.SkillPoints);
        Assert.True(Game.Hero.HasStatus(StatusType.Bleeding));

        var testing = Object.FindObjectOfType<Testing>();
        // Asking for level 99 loads level 10, and the clamped value is written back to
        // Testing.levelNumber.
        testing.levelNumber = 99;
        testing.levelSeed = 7;
        game.Do("call Testing LoadLevel");
        Assert.Equal(10, Game.Manager.CurrentLevel.Number);
        Assert.Equal(10, testing.levelNumber);
        string seeded = Layout();
        // Seed 7 loaded twice gives the same layout; seed 0 gives a different one.
        game.Do("call Testing LoadLevel");
        Assert.Equal(seeded, Layout());
        testing.levelSeed = 0;
        game.Do("call Testing LoadLevel");
        Assert.NotEqual(seeded, Layout());
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        // Loading puts the hero in the start room with full hunger, so one wait leaves it exactly
        // one FoodConsumption lower.
        Assert.Equal(RoomType.Start, Game.Hero.LocationRoom.Type);
        game.Do("press WaitButton");
        Assert.Equal(Game.Hero.MaxHunger - Game.Manager.FoodConsumption, Game.Hero.Hunger); // hunger falls once a turn
    }
}
