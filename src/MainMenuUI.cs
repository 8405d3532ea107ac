/*
 * Runs the main menu. It sets button visibility and captions, and on first show builds a
 * background level from a random seed, stores its state, and has the locked camera pan from start
 * to exit cell. On later shows the stored state is reloaded only if the current level's
 * description differs, so the same background comes back after a game. The other methods route to
 * new game, continue, high scores, credits, daily challenge or quit, unlocking the camera first
 * where a game starts.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;
using I2.Loc;
using PlayFab;

public class MainMenuUI : UIScreen {
	
	// public fields
	[SerializeField] Button continueButton; //Continue button
	[SerializeField] Button googlePlayIndieContestButton; //Google Play Indie Contest button
	[SerializeField] Button gpgsButton; //Google play games button
	[SerializeField] Button reviewButton; //Review app button
	[SerializeField] Button exitButton;

	[SerializeField] Text continueButtonText;
	[SerializeField] Text playButtonText;
	[SerializeField] Text optionsButtonText;
	[SerializeField] Text exitButtonText;
	[SerializeField] Text dailyChallengeButtonText;

	[SerializeField] LevelInfo backgroundLevelInfo;
	[SerializeField] Sprite announcmentImage;

	// private fields
	LevelData backgroundLevelData;
	int backgroundLevelSeed;

	// public methods
	public override ScreenType GetScreenType()
	{
		return ScreenType.MainMenu;
	}

	public override void UpdateLanguage()
	{
		continueButtonText.text = LocalizationManager.GetTranslation("CONTINUE");
		playButtonText.text = LocalizationManager.GetTranslation("PLAY");
		optionsButtonText.text = LocalizationManager.GetTranslation("OPTIONS");
		dailyChallengeButtonText.text = LocalizationManager.GetTranslation("DAILY_CHALLENGE");
		exitButtonText.text = LocalizationManager.GetTranslation("EXIT");
	}

	public override void UpdateData()
	{
		continueButton.gameObject.SetActive(SaveLoad.SaveExists);
		// The Google Play Games and review buttons are always hidden here, while exit is always
		// shown.
		gpgsButton.gameObject.SetActive(false);
		exitButton.gameObject.SetActive(true);
		reviewButton.gameObject.SetActive(false);
	}
	
	public override void Show(bool isFading = false)
	{
		base.Show(isFading);

		if (backgroundLevelData == null)
		{
			// Any int seed except int.MaxValue can be drawn, because Unity's int Range excludes
			// its maximum.
			backgroundLevelSeed = Random.Range(int.MinValue, int.MaxValue);
			Level level = GameManager.Instance.LoadTestLevel(backgroundLevelInfo.number, backgroundLevelSeed, backgroundLevelInfo.Description(backgroundLevelSeed), false);
			// A snapshot is taken before the state is read, and the state is kept as LevelData so
			// later shows can rebuild this exact level.
			level.CreateSnapshot();
			backgroundLevelData = (LevelData)level.GetState();

			// Zoom is set between Unlock and Lock, so the camera ends up locked while it
			// auto-moves along the level.
			UIManager.Instance.levelCamera.Unlock();
			UIManager.Instance.levelCamera.SetFarZoom(false, 0.7f);
			UIManager.Instance.levelCamera.Lock();
			UIManager.Instance.levelCamera.AutoMove(backgroundLevelData.startCell, backgroundLevelData.exitCell);
		}
		else if ((GameManager.Instance.CurrentLevel.Description != backgroundLevelInfo.Description(backgroundLevelSeed)))
		{
			// Runs only after another level has replaced the background, detected by comparing the
			// current level's description with the seeded one. It reloads and reveals the stored
			// level and restarts the same camera pan.
			Level level = GameManager.Instance.LoadLevel(backgroundLevelData, backgroundLevelInfo.Description(backgroundLevelSeed));
			level.RevealLevel(true);
			UIManager.Instance.levelCamera.Unlock();
			UIManager.Instance.levelCamera.SetFarZoom(false, 0.7f);
			UIManager.Instance.levelCamera.Lock();
			UIManager.Instance.levelCamera.AutoMove(backgroundLevelData.startCell, backgroundLevelData.exitCell);
		}

		// Ambient sound is stopped on every show, whichever branch ran.
		GameManager.Instance.ambientSource.Stop();
	}

	public override void Hide(bool isFading = false)
	{
		base.Hide(isFading);
	}

	public void StartGame()
	{
		// Show left the camera locked, so it is unlocked before a game can start.
		UIManager.Instance.levelCamera.Unlock();
		if (SaveLoad.SaveExists)
		{
			// With a save present the player must confirm; Yes opens the new game screen and No
			// only closes the dialog.
			UIManager.Instance.ShowDialog(new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_SAVE_EXISTS"), new EventButtonDetails(LocalizationManager.GetTranslation("YES"), () =>
			{
				UIManager.Instance.SetScreen(ScreenType.NewGame);
			}), new EventButtonDetails(LocalizationManager.GetTranslation("NO"))));
		}
		else
		{
			UIManager.Instance.SetScreen(ScreenType.NewGame);
		}
	}

	public void ContinueGame()
	{
		UIManager.Instance.levelCamera.Unlock();
		GameManager.Instance.ContinueGame();
	}

	public void HighScores()
	{
		UIManager.Instance.SetScreen(ScreenType.HighScores);
	}

	public void Credits()
	{
		UIManager.Instance.SetScreen(ScreenType.Credits);
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	public void ShowCrowdfunding()
	{
		Debug.Log ("!!!!");
	}

	public void DailyChallenge()
	{
		UIManager.Instance.SetScreen(ScreenType.DailyChallenge);
	}
}
