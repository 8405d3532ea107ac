/*
 * Runs the in-game menu, whose last button saves and quits in a normal run and only quits in a
 * daily challenge. UpdateLanguage sets every label, while UpdateData refreshes only that
 * mode-dependent one. SaveAndQuit picks its path from the daily challenge flag, and both paths
 * finish in EndGame, which destroys the level and returns to the main menu.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GameMenuPopup : UIPopup
{
    [SerializeField] private Text gameMenuLabelText = null;
    [SerializeField] private Text continueButtonText = null;
    [SerializeField] private Text settingsButtonText = null;
    [SerializeField] private Text saveAndQuitButtonText = null;

    #region Global scope

    public override void UpdateLanguage()
    {
        gameMenuLabelText.text = LocalizationManager.GetTranslation("LABEL_GAME_MENU");
        continueButtonText.text = LocalizationManager.GetTranslation("CONTINUE");
        settingsButtonText.text = LocalizationManager.GetTranslation("OPTIONS");
        
        if (GameManager.Instance.IsDailyChallenge)
        {
            saveAndQuitButtonText.text = LocalizationManager.GetTranslation("QUIT");
        }
        else
        {
            saveAndQuitButtonText.text = LocalizationManager.GetTranslation("SAVE_AND_QUIT");
        }
    }

    public override void UpdateData()
    {
        if (GameManager.Instance.IsDailyChallenge)
        {
            saveAndQuitButtonText.text = LocalizationManager.GetTranslation("QUIT");
        }
        else
        {
            saveAndQuitButtonText.text = LocalizationManager.GetTranslation("SAVE_AND_QUIT");
        }
    }

    public void SaveAndQuit()
    {
        // A daily challenge is not saved: its current score goes to FinalizeDailyChallenge and
        // SaveLoad.Delete is called instead of SaveGame.
        if (GameManager.Instance.IsDailyChallenge)
        {
            GameManager.Instance.FinalizeDailyChallenge(GameManager.Instance.GetScore());
            SaveLoad.Delete(true);
            EndGame();
        }
        else
        {
            GameManager.Instance.SaveGame();
            EndGame();
        }
    }

    private void EndGame()
    {
        // The level holder object is destroyed before the game is stopped and the main menu screen
        // is set.
        Destroy(GameManager.Instance.levelGenerator.levelHolder);
        GameManager.Instance.StopGame();
        UIManager.Instance.SetScreen(ScreenType.MainMenu, false);
    }
    
    #endregion
    
    #region Local scope

    #endregion
}
