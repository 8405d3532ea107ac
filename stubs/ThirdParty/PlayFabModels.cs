// Stands in for PlayFab.ClientModels: the request and result types of the client calls the game makes.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only the fields the game sets or reads are declared here; the PlayFab SDK's request and
    /// result classes carry many more.
    /// </summary>
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }

    public class LoginWithPlayFabRequest { public string Username, Password, TitleId; }

    public class LoginResult { public string PlayFabId; }

    public class LinkCustomIDRequest { public string CustomId; public bool? ForceLink; }

    public class LinkCustomIDResult { }

    public class RegisterPlayFabUserRequest { public string Username, DisplayName, Password, TitleId; public bool? RequireBothUsernameAndEmail; }

    public class RegisterPlayFabUserResult { }

    public class UpdateUserTitleDisplayNameResult { }

    public class ExecuteCloudScriptRequest { public string FunctionName; }

    public class ExecuteCloudScriptResult { public object FunctionResult; }

    public class GetTitleDataRequest { public List<string> Keys; }

    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; }

    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }

    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class PlayerLeaderboardEntry { public string DisplayName, PlayFabId; public int Position, StatValue; }

    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }

    public class StatisticUpdate { public string StatisticName; public int Value; }

    public class UpdatePlayerStatisticsResult { }
}
