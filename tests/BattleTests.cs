/*
 * Plays battles through the same command harness, using seed 15 so the unknown room and the rat's
 * cave lie at known cells. HeroTurn polls in half-second waits until the battle UI accepts input,
 * so the tests do not depend on how long enemy turns and effects take. Random.InitState is reset
 * where a test needs a fixed order of turns, and Spawn places extra enemies directly to build
 * cases the floor does not produce by itself.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Battles (skills, target zone, enemy turns, statuses, items, winning and losing) and the hero's experience and skills.
public class BattleTests
{
    static BattleUI Ui => Object.FindObjectOfType<BattleUI>();
    /// <summary>
    /// First throws if no battle console exists, so this is read only after a battle has started.
    /// </summary>
    static GameConsole BattleConsole => Object.FindObjectsOfType<GameConsole>().First(c => c.Type == ConsoleType.Battle);

    // Seed 15: the start room's neighbour (4,5) is unknown and leads on to a rat in the cave at (4,4).
    static Game NextToTheRat()
    {
        var game = Game.Start(15).NewRun();
        // Spins the roulette for (4,5), then taps it again to move in, which leaves the hero
        // beside (4,4).
        game.Do("tap 4 5", "press RoomBar(Clone)", "press SpinButton", "wait 8", "tap 4 5");
        return game;
    }

    // Waits for the hero's turn, then acts with the command while the battle lasts.
    static void HeroTurn(Game game, string command)
    {
        // At most 20 waits of 0.5 seconds (10 seconds); the loop stops early when the battle ends
        // or the buttons become interactable, and the command is skipped if the battle ended in
        // the meantime.
        for (int i = 0; i < 20 && Game.Manager.IsInBattle && (Ui == null || !Ui.IsButtonsInteractable); i++) game.Do("wait 0.5");
        if (Game.Manager.IsInBattle) game.Do(command);
    }

    [Fact]
    public void ABattleIsFoughtWithSkillsAndOneItemAndWinningPaysAndReturnsToTheLevel()
    {
        var game = NextToTheRat();
        // Items are given before entering, so the battle inventory has something to use.
        game.Do("call Testing GiveItems", "tap 4 4");
        Assert.Equal(ScreenType.Battle, Game.Screen);
        var rat = Game.Manager.ActiveEnemy;
        Assert.Equal("Rat", rat.name);
        // Read while the rat is still alive, because it is gone once the battle is won.
        float experience = Game.Hero.Experience + rat.ExperienceReward;

        HeroTurn(game, "press HeadButton");
        Assert.Equal(TargetType.Head, Game.Hero.Target);
        Assert.Contains("[ActiveSkillButton(Clone) \"* ", game.Host.Screen());
        game.Do("press UIMiniCard(Clone)");
        Assert.True(Game.Manager.IsItemUsedInBattle);
        string screen = game.Host.Screen();
        Assert.Contains("[UIMiniCard(Clone)", screen);
        Assert.DoesNotMatch("UIMiniCard\\(Clone\\) \"[^\"]*\"\\]", screen);   // the other items wait for the next turn
        game.Do("press BodyButton", "press ActiveSkillButton(Clone)");
        // At most 10 attacks, each of which first waits for the hero's turn.
        for (int i = 0; i < 10 && Game.Manager.IsInBattle; i++) HeroTurn(game, "tap Rat");

        game.Do("wait 2");
        // Uses the == operator of UnityEngine.Object, under which a destroyed enemy equals null.
        Assert.True(rat == null);
        Assert.Equal(ScreenType.GameLevel, Game.Screen);
        Assert.True(Game.Hero.inventory.Money > 0);
        Assert.Equal(experience, Game.Hero.Experience);
        Assert.Contains("Enemy defeated: Rat", game.Host.Screen());
    }

    [Fact]
    public void TheHerosOwnBleedingIsBadNewsInTheBattleConsole()
    {
        var game = NextToTheRat();
        // GiveStatus makes the hero bleed, as the developer-command test shows by checking for
        // Bleeding.
        game.Do("tap 4 4", "call Testing GiveStatus");
        HeroTurn(game, "tap Rat");
        // Keeps attacking for up to 10 more turns until a bleeding message appears, then checks
        // that the last one naming Monk is marked negative.
        for (int i = 0; i < 10 && !BattleConsole.Messages.Any(m => m.message == "CONSOLE_MESSAGE_BLEEDING"); i++) HeroTurn(game, "tap Rat");
        Assert.Equal(ConsoleMessageType.Negative, BattleConsole.Messages.Last(m => m.message == "CONSOLE_MESSAGE_BLEEDING" && m.args[0] == "Monk").type);
    }

    // An enemy put in a room as the level puts one (floor 1 has no orcs).
    static Enemy Spawn(string name, Room room)
    {
        // Renames the clone so commands such as "tap Orc" find it without the "(Clone)" suffix;
        // Init binds it to the room, facing left.
        var enemy = Object.Instantiate(PrefabManager.Instance.enemyPrefabs.First(e => e.name == name), room.transform);
        enemy.name = name;
        enemy.Init(room, Direction.Left, true);
        return enemy;
    }

    [Fact]
    public void TheHerosTurnWaitsUntilTheEnemysRoarHasPushedHimOut()
    {
        var game = Game.Start(15).NewRun();
        game.Do("tap 4 5", "press RoomBar(Clone)", "press SpinButton", "wait 8");
        // The orc is placed in (4,5) before the hero moves there, and its high cooldown keeps it
        // from roaring until the loop allows it.
        Room start = Game.Hero.LocationRoom, next = Game.Manager.CurrentLevel.GetRoom(4, 5);
        var roar = Spawn("Orc", next).GetActiveSkill(SkillType.Roar);
        roar.CurrentCoolDown = 9;
        game.Do("tap 4 5");
        Spawn("Rat", start);   // in front of the hero, who faces the room he came from
        bool roared = false;
        // At most 300 steps while the hero is still in (4,5): once the roar message has appeared,
        // the buttons must not become interactable while he is still there.
        for (int i = 0; i < 300 && Game.Hero.LocationRoom == next; i++)
        {
            roared |= BattleConsole.Messages.Any(m => m.message == "CONSOLE_MESSAGE_SUCCESS_ROAR");
            Assert.False(roared && Ui.IsButtonsInteractable, "the hero's turn began before the roar pushed him out");
            if (Ui.IsButtonsInteractable)
            {
                // Each hero turn clears the cooldown so the orc may roar on its next turn, then
                // attacks the orc.
                roar.CurrentCoolDown = 0;
                game.Do("tap Orc");
            }
            else game.Do("wait 0.1");
        }
        Assert.True(roared);
        Assert.Equal(start, Game.Hero.LocationRoom);
    }

    [Fact]
    public void ABattleEndedInTheEnemysPreTurnLeavesTheNextOneWholeAndAKillPaysOnce()
    {
        var game = NextToTheRat();
        // A rat that is bleeding and down to 1 health dies in its own pre-turn, so the battle ends
        // before the hero acts.
        var rat = Game.Manager.CurrentLevel.GetRoom(4, 4).RoomCharacter;
        rat.AddStatus(StatusType.Bleeding);
        rat.Health = 1;
        Random.InitState(2);   // the rat's turn first: its bleeding kills it
        game.Do("tap 4 4", "wait 3");
        Assert.False(Game.Manager.IsInBattle);

        // A second rat in (4,5) starts a new battle after the first one ended early.
        var next = Spawn("Rat", Game.Manager.CurrentLevel.GetRoom(4, 5));
        Random.InitState(2);   // the hero's turn first: his pre-turn makes him bleed
        game.Do("call Testing GiveStatus", "tap 4 5");
        HeroTurn(game, "press HeadButton");
        Assert.Contains(BattleConsole.Messages, m => m.message == "CONSOLE_MESSAGE_BLEEDING" && m.args[0] == "Monk");
        next.TakeDamage(100, 0.1f);   // two hits queued in one turn
        next.TakeDamage(100, 0.1f);
        game.Do("wait 3");
        // Even with two lethal hits, the defeat message must appear only once.
        Assert.Single(BattleConsole.Messages, m => m.message == "CONSOLE_MESSAGE_DEFEATED_ENEMY");
    }

    [Fact]
    public void ExperienceRaisesTheLevelAndTheSkillsTreeLearnsOnlyWithPointsAndTheParentSkill()
    {
        var game = Game.Start(15).NewRun();
        game.Do("call Testing GiveExp");   // 50: level 2 takes 20, level 3 another 35
        // 50 - 20 = 30 is left, which is short of the 35 needed for level 3, so the hero stays at
        // level 2 with 30 experience and one point.
        Assert.Equal(2, Game.Hero.Level);
        Assert.Equal(30f, Game.Hero.Experience);
        Assert.Equal(1, Game.Hero.SkillPoints);

        game.Do("press SkillsButton", "press PunchNode");
        // With one point, Punch is refused; after GiveSP, Bleed is refused because its parent
        // skill has not been learned.
        Assert.Contains("[LearnButton \"Learn Not enough points\" (disabled)]", game.Host.Screen());
        game.Do("call Testing GiveSP", "press BleedNode");
        Assert.Contains("[LearnButton \"Learn Learn the previous skill first\" (disabled)]", game.Host.Screen());

        float evasion = Game.Hero.Evasion;
        game.Do("press FastNode", "press LearnButton");
        // Fast adds 5 evasion and leaves the count at 1, so it cost exactly what the GiveSP before
        // it gave.
        Assert.Equal(evasion + 5, Game.Hero.Evasion);
        Assert.Equal(1, Game.Hero.SkillPoints);
        Assert.DoesNotContain("Not enough points", game.Host.Screen());

        // Two rounds of GiveSP and Learn take Punch to level 2, and the count ends at 1 again.
        game.Do("call Testing GiveSP", "press PunchNode", "press LearnButton", "call Testing GiveSP", "press PunchNode", "press LearnButton");
        Assert.Equal(2, Game.Hero.GetSkill(SkillType.Punch).level);
        Assert.Equal(1, Game.Hero.SkillPoints);
        Assert.Contains("You learned punch, level 2.", game.Host.Screen());
    }
}
