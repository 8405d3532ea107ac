/*
 * Shows the game-over screen. It feeds the popup the tracked events and the active player, and its
 * close callback returns to the main menu. Show and Hide also turn the level camera's grayscale
 * effect on and off, so the level stays gray only while this screen is up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameOverUI : UIScreen 
{
	[SerializeField] GameOverPopup gameOverPopup;

	public override ScreenType GetScreenType()
	{
		return ScreenType.GameOver;
	}

	public override void UpdateData()
	{
		gameOverPopup.Init(GameManager.Instance.eventsTracker.Data, GameManager.Instance.ActivePlayer, () =>
		{
			UIManager.Instance.SetScreen(ScreenType.MainMenu);
		}, true);
		gameOverPopup.UpdateData();
	}

	public override void UpdateLanguage()
	{
		gameOverPopup.UpdateLanguage();
	}

	public override void Show(bool isFading = false)
	{
		base.Show(isFading);
		UIManager.Instance.levelCamera.ToggleGrayscale(true);
		gameOverPopup.Show();
	}

	public override void Hide(bool isFading = false)
	{
		base.Hide(isFading);
		UIManager.Instance.levelCamera.ToggleGrayscale(false);
		gameOverPopup.Hide();
	}
}
