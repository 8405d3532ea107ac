using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The daily challenge on the title-server stand-in, and the newsletter form on the mailing-list server.
public class OnlineTests
{
    // A new start of the program on the same persistent data.
    static Game Restart()
    {
        // Unlike Game.Start this keeps the data folder, so PlayerPrefs written before the restart
        // are read again.
        UnityEngine.Engine.Reset();
        var game = new Game();
        game.Host.Start();
        return game;
    }

    /// <summary>
    /// Counts the leaderboard tables in the scene.
    /// </summary>
    static int ActiveTables => UnityEngine.Object.FindObjectsOfType<UITable>().Length;

    static string SignUp(Game game, string name, string password, string verify) => game.Do("toggle SignupTab on", "type SignupNicknameInput " + name,
        "type SignupPasswordInput " + password, "type SignupPasswordVerifyInput " + verify, "press SignupButton", "wait 1") + game.Host.Screen();

    [Fact]
    public void TodaysChallengeIsPlayedOnceAndItsScoreReachesBothLeaderboards()
    {
        var game = Game.Start();
        game.Do("press DailyChallengeButton", "wait 1");
        // Two tables: the daily top and the global top.
        Assert.Equal(2, ActiveTables);
        Assert.Contains("The nickname is too short.", SignUp(game, "ab", "secret1", "secret1"));
        Assert.Contains("The passwords do not match.", SignUp(game, "alice", "secret1", "secret2"));
        Assert.Contains("The password is too short.", SignUp(game, "alice", "abc", "abc"));
        Assert.Contains("Welcome, alice!", SignUp(game, "alice", "secret1", "secret1"));
        // The password is not kept under this PlayerPrefs key.
        Assert.False(UnityEngine.PlayerPrefs.HasKey("PASSWORD"));

        game = Restart();
        game.Do("press DailyChallengeButton", "wait 1");
        Assert.Contains("Welcome, alice!", game.Host.Screen());
        game.Do("press StartButton", "press NextHeroButton", "press StartButton", "wait 1", "press ProceedButton", "wait 6");
        Assert.True(Game.Manager.IsDailyChallenge);
        // The seed is today's UTC date written as yyyyMMdd and read as an integer.
        Assert.Equal(int.Parse(DateTime.UtcNow.ToString("yyyyMMdd")), Game.Manager.Seed);
        Assert.Equal(Difficulty.Regular, Game.Manager.Difficulty);
        Assert.Equal(HeroType.Catgirl, Game.Hero.Type);

        // Dying directly; five seconds bring up the game-over screen.
        Game.Hero.Die();
        game.Do("wait 5");
        Assert.Equal(ScreenType.GameOver, Game.Screen);
        string score = Game.Manager.Records(Difficulty.Regular).data[0].score.ToString();
        game.Do("press CloseButton", "wait 1", "press DailyChallengeButton", "wait 1");
        string screen = game.Host.Screen();
        Assert.Contains("Your result: " + score + ". Place 1 of 1.", screen);
        Assert.Contains("Daily top | 1. alice | " + score + " | Global top | 1. alice | " + score, screen);
        // Today's challenge cannot be started a second time.
        Assert.Contains("[StartButton \"Start\" (disabled)]", screen);
    }

    [Fact]
    public void StoredCredentialsThatFailBringBackTheForm()
    {
        var game = Game.Start();
        game.Do("press DailyChallengeButton", "wait 1");
        SignUp(game, "alice", "secret1", "secret1");
        // An id the server does not know, so the automatic log-in after the restart fails.
        UnityEngine.PlayerPrefs.SetString("LOGIN_ID", "unlinked");

        game = Restart();
        game.Do("press DailyChallengeButton", "wait 1");
        Assert.Contains("User not found", game.Host.Screen());
        Assert.Equal(2, ActiveTables);
        // The test expects a name that differs only in case from the taken one to be refused.
        Assert.Contains("Username not available", SignUp(game, "Alice", "secret2", "secret2"));
        game.Do("toggle LoginTab on", "type LoginNicknameInput alice", "type LoginPasswordInput secret9", "press LoginButton", "wait 1");
        Assert.Contains("Invalid username or password", game.Host.Screen());
        game.Do("type LoginPasswordInput secret1", "press LoginButton", "wait 1");
        Assert.Contains("Welcome, alice!", game.Host.Screen());

        game = Restart();
        game.Do("press DailyChallengeButton", "wait 1");
        // After a good log-in the stored credentials work again on the next start.
        Assert.Contains("Welcome, alice!", game.Host.Screen());
    }

    [Fact]
    public void TheNewsletterFormSendsAValidAddressToTheMailingList()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        // Port 0 lets the system choose a free port; the listener is stopped so the server can
        // bind it.
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string list = Path.Combine(Path.GetTempPath(), "mailing-" + port + ".txt");
        // Starts the mailing-list server with the port and the file it writes addresses to.
        var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "MailingList.dll")}\" {port} \"{list}\"") { RedirectStandardOutput = true });
        try
        {
            // Waits for the server's first line of output before any request is sent.
            server.StandardOutput.ReadLine();
            // Set before Game.Start so the game's web requests go to the local server.
            Environment.SetEnvironmentVariable("WEB_REQUEST_BASE_URL", "http://127.0.0.1:" + port);
            var game = Game.Start();
            game.Do("type EmailInput not-an-address");
            Assert.Contains("texts: Invalid email", game.Host.Screen());
            game.Do("press SubmitButton", "type EmailInput bob@example.org");
            Assert.Contains("texts: Done. Thank you!", game.Host.Screen());
            // The list holds exactly the address submitted.
            Assert.Equal("bob@example.org", File.ReadAllText(list).Trim());
            game.Do("press SubmitButton");
            Assert.Contains("texts: Subscribe to the newsletter", game.Host.Screen());
        }
        finally
        {
            // Cleared so later tests do not send requests to a server that has been stopped.
            Environment.SetEnvironmentVariable("WEB_REQUEST_BASE_URL", null);
            server.Kill();
            File.Delete(list);
        }
    }
}
