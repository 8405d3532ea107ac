// Stands in for the PlayFab client SDK: calls answer on a later frame from an in-process title server kept in persistentDataPath/playfab-title.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object> { }
}

namespace PlayFab
{
    public static class PlayFabSettings
    {
        /// <summary>
        /// Calls in this stub never check TitleId, while the PlayFab SDK fails a call made with it
        /// unset.
        /// </summary>
        public static string TitleId;
    }

    public class PlayFabError
    {
        /// <summary>
        /// Error is a string here; in PlayFab it is the PlayFabErrorCode enum.
        /// </summary>
        public string Error, ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public PlayFabError(string error, string message, Dictionary<string, List<string>> details = null)
        {
            Error = error; ErrorMessage = message; ErrorDetails = details;
        }

        public string GenerateErrorReport()
        {
            // The report opens with the error code here; PlayFab's opens with the API endpoint.
            var report = Error + ": " + ErrorMessage;
            if (ErrorDetails != null)
                foreach (var d in ErrorDetails) report += "\n" + d.Key + ": " + string.Join(", ", d.Value);
            return report;
        }

        public override string ToString() { return GenerateErrorReport(); }
    }

    public static class PlayFabClientAPI
    {
        // Title configuration: statistics whose leaderboard holds only today's (UTC) values.
        static readonly string[] DailyStatistics = { "Daily challenge" };

        static string player;

        class Stat { public int Value; public string Date; }

        class Account
        {
            public string PlayFabId, Username, DisplayName, PasswordHash, DailyChallengeDate;
            public List<string> CustomIds = new List<string>();
            public Dictionary<string, Stat> Statistics = new Dictionary<string, Stat>();
        }

        static string Today { get { return DateTime.UtcNow.ToString("yyyyMMdd"); } }

        static string StorePath { get { return Path.Combine(Application.persistentDataPath, "playfab-title.json"); } }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, false, (accounts, me) =>
            {
                var account = accounts.Find(a => a.CustomIds.Contains(request.CustomId));
                if (account == null)
                {
                    if (request.CreateAccount != true) return new PlayFabError("AccountNotFound", "User not found");
                    account = NewAccount(accounts);
                    account.CustomIds.Add(request.CustomId);
                }
                player = account.PlayFabId;
                // Only PlayFabId is filled here; PlayFab also returns a session ticket and sets
                // NewlyCreated when the login made the account.
                return new LoginResult { PlayFabId = account.PlayFabId };
            });
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, false, (accounts, me) =>
            {
                var account = FindUser(accounts, request.Username);
                if (account == null) return new PlayFabError("AccountNotFound", "User not found");
                if (account.PasswordHash != Hash(request.Password)) return new PlayFabError("InvalidUsernameOrPassword", "Invalid username or password");
                player = account.PlayFabId;
                return new LoginResult { PlayFabId = account.PlayFabId };
            });
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, false, (accounts, me) =>
            {
                var details = new Dictionary<string, List<string>>();
                if ((request.Username ?? "").Length < 3 || request.Username.Length > 20)
                    details["Username"] = new List<string> { "Username must be between 3 and 20 characters." };
                if ((request.Password ?? "").Length < 6 || request.Password.Length > 100)
                    details["Password"] = new List<string> { "Password must be between 6 and 100 characters." };
                if (request.DisplayName != null && (request.DisplayName.Length < 3 || request.DisplayName.Length > 25))
                    details["DisplayName"] = new List<string> { "DisplayName must be between 3 and 25 characters." };
                if (details.Count > 0) return new PlayFabError("InvalidParams", "Invalid input parameters", details);
                if (FindUser(accounts, request.Username) != null) return new PlayFabError("UsernameNotAvailable", "Username not available");
                var account = NewAccount(accounts);
                account.Username = request.Username;
                account.DisplayName = request.DisplayName;
                account.PasswordHash = Hash(request.Password);
                player = account.PlayFabId;
                // The result is empty here; PlayFab's carries the new PlayFabId, the username and
                // a session ticket.
                return new RegisterPlayFabUserResult();
            });
        }

        // A custom ID belongs to one account; ForceLink takes it from the account that holds it.
        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, true, (accounts, me) =>
            {
                var owner = accounts.Find(a => a.CustomIds.Contains(request.CustomId));
                if (owner != null && owner != me && request.ForceLink != true)
                    return new PlayFabError("LinkedIdentifierAlreadyClaimed", "Custom ID is already linked to another account");
                if (owner != null) owner.CustomIds.Remove(request.CustomId);
                // An account here can gather several custom IDs, while PlayFab's account info
                // holds a single one.
                me.CustomIds.Add(request.CustomId);
                return new LinkCustomIDResult();
            });
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, true, (accounts, me) =>
            {
                switch (request.FunctionName)
                {
                    case "isDailyChallengeAvailable":
                        return new ExecuteCloudScriptResult { FunctionResult = new Json.JsonObject { ["messageValue"] = me.DailyChallengeDate == Today ? "false" : "true" } };
                    case "startDailyChallenge":
                        me.DailyChallengeDate = Today;
                        return new ExecuteCloudScriptResult();
                    default:
                        // An unknown function goes to the error callback here; PlayFab answers
                        // with a successful result whose Error field names it.
                        return new PlayFabError("CloudScriptNotFound", "No function named " + request.FunctionName + " was found to execute");
                }
            });
        }

        // The title data "dailySeed" is today's UTC date as the number yyyyMMdd.
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, true, (accounts, me) =>
            {
                var all = new Dictionary<string, string> { ["dailySeed"] = Today };
                var keys = request.Keys ?? all.Keys.ToList();
                return new GetTitleDataResult { Data = keys.Where(all.ContainsKey).ToDictionary(k => k, k => all[k]) };
            });
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // StartPosition is ignored, so the list always begins at the top, and MaxResultsCount
            // has no cap; PlayFab starts at StartPosition and allows at most 100.
            Call(resultCallback, errorCallback, true, (accounts, me) =>
                new GetLeaderboardResult { Leaderboard = Ranking(accounts, request.StatisticName).Take(request.MaxResultsCount ?? 10).ToList() });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, true, (accounts, me) =>
            {
                var ranking = Ranking(accounts, request.StatisticName);
                // request.PlayFabId is ignored; PlayFab centres on that player when it is given.
                int max = request.MaxResultsCount ?? 10, index = ranking.FindIndex(e => e.PlayFabId == me.PlayFabId);
                int start = Math.Max(0, Math.Min((index < 0 ? ranking.Count : index) - max / 2, ranking.Count - max));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(max).ToList() };
            });
        }

        // Each statistic keeps the player's best value; a daily statistic starts afresh each UTC day.
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, true, (accounts, me) =>
            {
                foreach (var update in request.Statistics)
                {
                    // The best-value rule is fixed here; PlayFab aggregates each statistic as its
                    // title settings say (last, min, max or sum).
                    if (!me.Statistics.TryGetValue(update.StatisticName, out var stat) || !Current(update.StatisticName, stat) || update.Value > stat.Value)
                        me.Statistics[update.StatisticName] = new Stat { Value = update.Value, Date = Today };
                }
                return new UpdatePlayerStatisticsResult();
            });
        }

        static bool Current(string statistic, Stat stat)
        {
            return !DailyStatistics.Contains(statistic) || stat.Date == Today;
        }

        static List<PlayerLeaderboardEntry> Ranking(List<Account> accounts, string statistic)
        {
            var ranking = accounts
                .Where(a => a.Statistics.TryGetValue(statistic, out var s) && Current(statistic, s))
                .OrderByDescending(a => a.Statistics[statistic].Value)
                .Select(a => new PlayerLeaderboardEntry { DisplayName = a.DisplayName, PlayFabId = a.PlayFabId, StatValue = a.Statistics[statistic].Value })
                .ToList();
            for (int i = 0; i < ranking.Count; i++) ranking[i].Position = i;
            return ranking;
        }

        static Account FindUser(List<Account> accounts, string username)
        {
            return accounts.Find(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        static Account NewAccount(List<Account> accounts)
        {
            var account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
            accounts.Add(account);
            return account;
        }

        static string Hash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));
        }

        // The server work and the answer both happen on a later frame; work returns the result or a PlayFabError.
        static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin, Func<List<Account>, Account, object> work)
        {
            Engine.Later(() =>
            {
                var accounts = File.Exists(StorePath) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(StorePath)) : new List<Account>();
                var me = accounts.Find(a => a.PlayFabId == player);
                object answer = needsLogin && me == null ? new PlayFabError("NotAuthenticated", "Must be logged in to call this method") : work(accounts, me);
                if (answer is PlayFabError error)
                {
                    if (errorCallback != null) errorCallback(error);
                    else Debug.Log(error);
                    return;
                }
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(StorePath, JsonConvert.SerializeObject(accounts, Formatting.Indented));
                resultCallback?.Invoke((T)answer);
            });
        }
    }
}
