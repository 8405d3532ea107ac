/*
 * Drives the PlayFab login screen and then the daily challenge start button. Init either logs in
 * silently with a stored custom ID when IS_LOGGED_IN is set, or shows the login and sign-up tabs
 * and runs a preview login. A successful login or registration calls the callback, links a
 * per-install ID to the account and asks cloud script whether a daily challenge is available. If
 * one is, it fetches the day's seed and enables Start; otherwise it shows the player's leaderboard
 * result. A failed silent login clears the flag and reruns Init to show the forms.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class LoginUI : MonoBehaviour
{
    [SerializeField] private GameObject tabsHolder = null;
    [SerializeField] private GameObject contentHolder = null;
    [SerializeField] private Text messageText = null;
    [SerializeField] private InputField loginNicknameInput = null;
    [SerializeField] private InputField loginPasswordInput = null;
    [SerializeField] private InputField signupNicknameInput = null;
    [SerializeField] private InputField signupPasswordInput = null;
    [SerializeField] private InputField signupPasswordVerifyInput = null;
    [SerializeField] private Button googlePlayGamesLoginButton = null;
    [SerializeField] private Button loginButton = null;
    [SerializeField] private Button signupButton = null;
    [SerializeField] private Button startButton = null;
    [SerializeField] private Text resultText = null;
    
    /// <summary>
    /// Invoked on preview login, login and registration success, so Init must set it before any
    /// request returns.
    /// </summary>
    private Action onLoginCallback;

    /// <summary>
    /// Daily seed read in OnTitleData, the same step that enables the start button.
    /// </summary>
    private int seed;
    
    private string serverAuthCode;
    /// <summary>
    /// Set only by the LoginResult overload of OnLogin and matched against leaderboard entries;
    /// registration does not set it.
    /// </summary>
    private string playfabId;

    [SerializeField] private NewGameUI newGameUI;

    #region Global scope functions

    /// <summary>
    /// Can run twice, because OnFailLogin calls it again after clearing IS_LOGGED_IN, which sends
    /// the second run down the form path.
    /// </summary>
    public void Init(Action callback)
    {
        googlePlayGamesLoginButton.gameObject.SetActive(false);
        onLoginCallback = callback;
        
        startButton.gameObject.SetActive(false);
        resultText.enabled = false;
        
        if (PlayerPrefs.HasKey("IS_LOGGED_IN") && PlayerPrefs.GetInt("IS_LOGGED_IN") > 0)
        {
            tabsHolder.SetActive(false);
            contentHolder.SetActive(false);
            messageText.enabled = true;
            messageText.text = LocalizationManager.GetTranslation("MESSAGE_LOGGING_IN");
            // With CreateAccount false, a stored ID that has no account fails and reaches
            // OnFailLogin instead of creating a new account.
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
            {
                CustomId = PlayerPrefs.GetString("LOGIN_ID"),
                CreateAccount = false
            }, OnLogin, OnFailLogin);
            // Returning here skips PreviewLogin and keeps the forms hidden.
            return;
        }

        PreviewLogin();
        tabsHolder.SetActive(true);
        contentHolder.SetActive(true);
        messageText.enabled = false;
    }

    public void TryLoginWithGooglePlay()
    {
    }

    private void OnGooglePlayLogin(bool success)
    {
        if (success)
        {
            LoginWithGooglePlay();
            return;
        }
        
        resultText.enabled = false;
        messageText.enabled = true;
        messageText.text = LocalizationManager.GetTranslation("FAILED_TO_CONNECT_TO_GOOGLE_PLAY_GAMES");
    }

    private void LoginWithGooglePlay()
    {
    }
    
    private void OnFailedUpdateUserDisplayName(PlayFabError error)
    {
        Debug.Log(error);
    }

    private void OnUpdatedUserDisplayName(UpdateUserTitleDisplayNameResult result)
    {
        Debug.Log(result);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure: nickname at least 3 characters, then
    /// password at least 6. For example, nickname "ab" with password "abc" reports only the
    /// nickname.
    /// </summary>
    public void OnLoginSubmit()
    {
        if (loginNicknameInput.text.Length < 3)
        {
            messageText.enabled = true;
            messageText.text = LocalizationManager.GetTranslation("MESSAGE_NICKNAME_TOO_SHORT");
            return;
        }
        
        if (loginPasswordInput.text.Length < 6)
        {
            messageText.enabled = true;
            messageText.text = LocalizationManager.GetTranslation("MESSAGE_PASSWORD_TOO_SHORT");
            return;
        }

        // Both buttons stay disabled until OnLogin, OnRegister or OnFailLogin re-enables them, so
        // no second request starts meanwhile.
        loginButton.interactable = false;
        signupButton.interactable = false;
        
        // LOGIN is stored before the request so the welcome message can read it back on success.
        PlayerPrefs.SetString("LOGIN", loginNicknameInput.text);
        TryLogin(loginNicknameInput.text, loginPasswordInput.text);
    }
    
    public void OnSignUpSubmit()
    {
        if (signupNicknameInput.text.Length < 3)
        {
            messageText.enabled = true;
            messageText.text = LocalizationManager.GetTranslation("MESSAGE_NICKNAME_TOO_SHORT");
            return;
        }

        // The match is checked before length, so two different short passwords report the
        // mismatch.
        if (signupPasswordInput.text != signupPasswordVerifyInput.text)
        {
            messageText.enabled = true;
            messageText.text = LocalizationManager.GetTranslation("MESSAGE_PASSWORD_DOESNOT_MATCH");
            return;
        }
        
        if (signupPasswordInput.text.Length < 6)
        {
            messageText.enabled = true;
            messageText.text = LocalizationManager.GetTranslation("MESSAGE_PASSWORD_TOO_SHORT");
            return;
        }
        
        loginButton.interactable = false;
        signupButton.interactable = false;
        
        PlayerPrefs.SetString("LOGIN", signupNicknameInput.text);
        TrySignup(signupNicknameInput.text, signupPasswordInput.text);
    }
    
    #endregion
    
    #region Local scope functions
    
    private void PreviewLogin()
    {
        // Logs in with a fixed custom ID and creates the account if needed; errors are only
        // logged.
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
        {
            CustomId = "1",
            CreateAccount = true
        }, OnPreviewLogin, error => 
        {
            Debug.Log(error);
        });
    }
    
    /// <summary>
    /// Only runs the callback; the forms and the IS_LOGGED_IN flag are left as they were.
    /// </summary>
    private void OnPreviewLogin(LoginResult result)
    {
        onLoginCallback();
    }
    
    private void TryLogin(string login, string password)
    {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest
        {
            Username = login,
            Password = password,
            TitleId = PlayFabSettings.TitleId
        }, OnLogin, OnFailLogin);
    }
    
    /// <summary>
    /// Shared success path for both login kinds: callback, remembered ID, flag, restored buttons,
    /// then the welcome text and the daily challenge check.
    /// </summary>
    private void OnLogin()
    {
        onLoginCallback();
        RememberLogin();
        googlePlayGamesLoginButton.gameObject.SetActive(false);
        // This flag makes the next Init take the silent custom ID path.
        PlayerPrefs.SetInt("IS_LOGGED_IN", 1);
        loginButton.interactable = true;
        signupButton.interactable = true;
        tabsHolder.SetActive(false);
        contentHolder.SetActive(false);
        messageText.enabled = true;
        messageText.text = string.Format(LocalizationManager.GetTranslation("MESSAGE_LOGIN_WELCOME"), PlayerPrefs.GetString("LOGIN"));

        RequestStartDailyChallenge();
    }
    
    private void OnLogin(LoginResult result)
    {
        // Stored before the shared path so the later leaderboard lookup can find this player's
        // row.
        playfabId = result.PlayFabId;
        OnLogin();
    }
    
    private void OnFailLogin(PlayFabError error)
    {
        // Only a failed silent login has the flag set; clearing it and rerunning Init shows the
        // forms, and the lines below then put the error message back, since Init hides it.
        if (PlayerPrefs.GetInt("IS_LOGGED_IN") > 0)
        {
            PlayerPrefs.SetInt("IS_LOGGED_IN", 0);
            Init(onLoginCallback);
        }
        loginButton.interactable = true;
        signupButton.interactable = true;
        Debug.Log(error);
        messageText.enabled = true;
        messageText.text = error.ErrorMessage;
    }

    /// <summary>
    /// Mirrors OnLogin, but it does not set playfabId or hide the Google Play button.
    /// </summary>
    private void OnRegister(RegisterPlayFabUserResult result)
    {
        onLoginCallback();
        RememberLogin();
        PlayerPrefs.SetInt("IS_LOGGED_IN", 1);
        loginButton.interactable = true;
        signupButton.interactable = true;
        Debug.Log(result);
        tabsHolder.SetActive(false);
        contentHolder.SetActive(false);
        messageText.enabled = true;
        messageText.text = string.Format(LocalizationManager.GetTranslation("MESSAGE_LOGIN_WELCOME"), PlayerPrefs.GetString("LOGIN"));
        
        RequestStartDailyChallenge();
    }

    /// <summary>
    /// The next start logs in with this install's own ID, linked to the account, so the password
    /// itself is never kept on the device.
    /// </summary>
    private void RememberLogin()
    {
        PlayerPrefs.DeleteKey("PASSWORD");
        if (!PlayerPrefs.HasKey("LOGIN_ID"))
        {
            // Generated once per install and reused afterwards; format "N" gives 32 hex digits
            // without hyphens.
            PlayerPrefs.SetString("LOGIN_ID", Guid.NewGuid().ToString("N"));
        }
        // ForceLink moves this ID to the current account even if another account has it; both
        // callbacks are null, so the outcome is ignored.
        PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest
        {
            CustomId = PlayerPrefs.GetString("LOGIN_ID"),
            ForceLink = true
        }, null, null);
    }

    private void RequestStartDailyChallenge()
    {
        // Start is shown but stays disabled until OnTitleData; with a null error callback, a
        // failed cloud script call leaves it disabled.
        startButton.gameObject.SetActive(true);
        
        startButton.interactable = false;
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "isDailyChallengeAvailable"
        }, OnDailyChallengeRequest, null);
    }

    private void OnDailyChallengeRequest(ExecuteCloudScriptResult result)
    {
        ((PlayFab.Json.JsonObject)result.FunctionResult).TryGetValue("messageValue", out object value);

        // Only a value whose string form equals "true" fetches the seed; any other value shows the
        // player's past result instead.
        if (value.ToString() == "true")
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest
            {
                Keys = new List<string> {"dailySeed"}
            }, OnTitleData, OnError);
        }
        else
        {
            resultText.enabled = false;
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
            {
                StatisticName = "Daily challenge",
                MaxResultsCount = 100
            }, OnGetPlayerResult, OnError);
        }
    }

    private void OnGetPlayerResult(GetLeaderboardAroundPlayerResult result)
    {
        // Nothing is shown if this player is not among the returned entries.
        foreach (var entry in result.Leaderboard)
        {
            if (entry.PlayFabId == playfabId)
            {
                // Positions are zero-based, so the last entry's position plus one counts the rows.
                // With at most 100 requested, 100 or more gets "+": last position 99 and player
                // position 4 show rank 5 of "100+".
                int totalCount = result.Leaderboard[result.Leaderboard.Count - 1].Position + 1;
                resultText.text = string.Format(LocalizationManager.GetTranslation("YOUR_RESULT_IS"), entry.StatValue, (entry.Position + 1).ToString(), totalCount + (totalCount >= 100 ? "+" : ""));
                resultText.enabled = true;
                return;
            }
        }
    }

    /// <summary>
    /// Shared error handler for the seed and leaderboard requests; it hides the result and shows
    /// the error text.
    /// </summary>
    private void OnError(PlayFabError error)
    {
        Debug.Log("ERRROR!  " + error);
        resultText.enabled = false;
        messageText.enabled = true;
        messageText.text = error.ErrorMessage;
    }
    
    private void OnTitleData(GetTitleDataResult result)
    {
        // The stored value must be an integer string; if int.Parse throws, the next line never
        // runs and Start stays disabled.
        seed = int.Parse(result.Data["dailySeed"]);
        startButton.interactable = true;
    }
    
    private void TrySignup(string login, string password)
    {
        // The nickname is also used as the display name, and no email is required.
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest
        {
            Username = login,
            DisplayName = login,
            Password = password,
            TitleId = PlayFabSettings.TitleId,
            RequireBothUsernameAndEmail = false
        }, OnRegister, OnFailLogin);
    }

    public void StartDailyChallenge()
    {
        // Passes the seed that OnTitleData stored, so it is meaningful only once Start has been
        // enabled.
        newGameUI.StartedDailyChallenge(seed);
    }
    
    #endregion
}
