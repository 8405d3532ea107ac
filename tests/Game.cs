using System;
using System.Linq;
using Xunit;

/// <summary>
/// The game as the start (host/) runs it: the same loader, assets and scene, frames on virtual time,
/// and the same typed commands.
/// </summary>
public class Game
{
    public readonly GameHost Host = new GameHost();

    public static Game Start(int seed = 1)
    {
        Isolation.FreshDataPath();
        UnityEngine.Random.InitState(seed);
        var game = new Game();
        game.Host.Start();
        return game;
    }

    /// <summary>Runs the commands; each must act (no "error:" answer).</summary>
    public string Do(params string[] commands)
    {
        string all = "";
        foreach (var c in commands)
        {
            string output = Host.Execute(c);
            Assert.False(output.StartsWith("error:"), c + " -> " + output);
            all += output;
        }
        return all;
    }

    /// <summary>From the main menu to floor 1, once the intro has played.</summary>
    public Game NewRun()
    {
        Do("press PlayButton", "press StartButton", "press ProceedButton", "wait 6");
        return this;
    }

    public static GameManager Manager => GameManager.Instance;
    public static Player Hero => GameManager.Instance.ActivePlayer;
    public static ScreenType Screen => UIManager.Instance.CurrentScreen;

    /// <summary>A visible room next to the hero's that a passage leads to, of the type asked for.</summary>
    public static Room Neighbour(Func<Room, bool> which) =>
        Manager.CurrentLevel.GetRooms(RoomType.Unknown, true)
            .Concat(Enum.GetValues<RoomType>().Distinct().Where(t => t != RoomType.Unknown).SelectMany(t => Manager.CurrentLevel.GetRooms(t, true)))
            .FirstOrDefault(r => r != Hero.LocationRoom && Hero.LocationRoom.IsConnected(r) && which(r));

    public string Tap(Room room) => Do("tap " + room.location.x + " " + room.location.y);
}
