/*
 * Daily-challenge screen. It combines a login form with two PlayFab leaderboards. UpdateData hands
 * LoadLeaderboard to LoginUI as its callback and hides both tables. After login, two independent
 * GetLeaderboard requests each fill and reveal their own UITable when the response arrives. The
 * orientation callbacks from IAdaptiveUI swap the layout group on contentHolder between horizontal
 * and vertical. The two panels are therefore side by side in landscape and stacked in portrait.
 */
using PlayFab;
using PlayFab.ClientModels;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeUI : UIScreen, IAdaptiveUI
{
    [SerializeField] private Text dailyChallengeText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text loginText;
    [SerializeField] private Text signupText;
    [SerializeField] private Text nicknameText;
    [SerializeField] private Text passwordText;
    [SerializeField] private Text loginButtonText;
    [SerializeField] private Text signupButtonText;
    [SerializeField] private Text globalLeaderboardText;
    [SerializeField] private Text dailyLeaderboardText;
    [SerializeField] private Text nickname2Text;
    [SerializeField] private Text password2Text;
    [SerializeField] private Text password2VerifyText;
    [SerializeField] private Text backButtonText;
    [SerializeField] private Text startButtonText;
    [SerializeField] private LoginUI loginUI;
    [SerializeField] private UITable dailyLeaderboardUI;
    [SerializeField] private UITable globarlLeaderboardUI;
    [SerializeField] private GameObject contentHolder;

    public override ScreenType GetScreenType()
    {
        return ScreenType.DailyChallenge;
    }

    public override void UpdateData()
    {
        // Both tables stay hidden until their own request succeeds. Re-entering the screen hides
        // them again and re-arms the login callback.
        loginUI.Init(LoadLeaderboard);
        dailyLeaderboardUI.gameObject.SetActive(false);
        globarlLeaderboardUI.gameObject.SetActive(false);
    }

    public override void UpdateLanguage()
    {
        Utility.SetText(loginText, "LOGIN");
        Utility.SetText(loginButtonText, "LOGIN");
        Utility.SetText(signupText, "SIGNUP");
        Utility.SetText(signupButtonText, "SIGNUP");
        Utility.SetText(nicknameText, "NICKNAME");
        Utility.SetText(nickname2Text, "NICKNAME");
        Utility.SetText(passwordText, "PASSWORD");
        Utility.SetText(password2Text, "PASSWORD");
        Utility.SetText(password2VerifyText, "PASSWORD_VERIFY");
        Utility.SetText(globalLeaderboardText, "GLOBAL_TOP");
        Utility.SetText(dailyLeaderboardText, "DAILY_TOP");

        Utility.SetText(backButtonText, "BACK");
        Utility.SetText(startButtonText, "START");

        // These two texts are set directly from LocalizationManager rather than through
        // Utility.SetText.
        descriptionText.text = LocalizationManager.GetTranslation("DESCRIPTION_DAILY_CHALLENGE");
        dailyChallengeText.text = LocalizationManager.GetTranslation("DAILY_CHALLENGE");
    }

    public void SwitchToLandscape()
    {
        VerticalLayoutGroup verticalLayoutGroup = contentHolder.GetComponent<VerticalLayoutGroup>();
        if (verticalLayoutGroup != null)
        {
            // Horizontal and vertical layout groups cannot share one GameObject. DestroyImmediate
            // removes the old group now, before the replacement is added below in the same call,
            // whereas Destroy would only take effect later.
            DestroyImmediate(verticalLayoutGroup);
        }

        HorizontalLayoutGroup horizontalLayoutGroup = contentHolder.GetComponent<HorizontalLayoutGroup>();
        if (horizontalLayoutGroup != null)
        {
            // An existing group is reused, and only its spacing is reset. Repeated landscape
            // switches do not add duplicates.
            horizontalLayoutGroup.spacing = 80;
        } 
        else
        {
            horizontalLayoutGroup = contentHolder.AddComponent<HorizontalLayoutGroup>();
            horizontalLayoutGroup.spacing = 80;
        }
    }

    public void SwitchToPortrait()
    {
        HorizontalLayoutGroup horizontalLayoutGroup = contentHolder.GetComponent<HorizontalLayoutGroup>();
        if (horizontalLayoutGroup != null)
        {
            // Mirror of SwitchToLandscape: the horizontal group is removed immediately so the
            // vertical one can be added.
            DestroyImmediate(horizontalLayoutGroup);
        }

        VerticalLayoutGroup verticalLayoutGroup = contentHolder.GetComponent<VerticalLayoutGroup>();
        if (verticalLayoutGroup != null)
        {
            verticalLayoutGroup.spacing = 80;
        }
        else
        {
            verticalLayoutGroup = contentHolder.AddComponent<VerticalLayoutGroup>();
            verticalLayoutGroup.spacing = 80;
        }
    }

    private void LoadLeaderboard()
    {
        // Each board asks for its top 15 entries. On error the failure is only logged, so that
        // table simply stays hidden.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = "Daily challenge", MaxResultsCount = 15 }, OnDailyLeaderboardLoaded, error => {
            Debug.Log(error);

        });

        // This request is sent right after the daily one without waiting. The two callbacks may
        // arrive in either order.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = "Global leaderboard", MaxResultsCount = 15 }, OnGlobalLeaderboardLoaded, error => {
            Debug.Log(error);

        });
    }

    private void OnDailyLeaderboardLoaded(GetLeaderboardResult result)
    {
        OnLeaderboardLoaded(result, true);
    }

    private void OnGlobalLeaderboardLoaded(GetLeaderboardResult result)
    {
        OnLeaderboardLoaded(result, false);
    }

    /// <summary>
    /// One handler serves both boards. The isDaily flag chooses which table receives the entries
    /// and is made visible.
    /// </summary>
    private void OnLeaderboardLoaded(GetLeaderboardResult result, bool isDaily)
    {
        if (isDaily)
        {
            dailyLeaderboardUI.Init(result.Leaderboard);
            dailyLeaderboardUI.gameObject.SetActive(true);
        }
        else
        {
            globarlLeaderboardUI.Init(result.Leaderboard);
            globarlLeaderboardUI.gameObject.SetActive(true);
        }
    }

    public void Back()
    {
        UIManager.Instance.SetScreen(ScreenType.MainMenu);
    }
}
