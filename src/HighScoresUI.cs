/*
 * Fills one high-score table per difficulty and shows the extreme tab only after the victory2
 * achievement. Picking a record opens the shared game-over popup, whose close callback only hides
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScoresUI : UIScreen 
{
	[SerializeField] HighScoresTable[] tables;
	[SerializeField] GameOverPopup gameOverPopup;
	[SerializeField] GameObject extremeTabHolder;

	public override ScreenType GetScreenType()
	{
		return ScreenType.HighScores;
	}

	public override void UpdateData()
	{
		extremeTabHolder.SetActive(GameManager.Instance.IsAchievementUnlocked("victory2"));
		UpdateTables();
	}

	public override void UpdateLanguage()
	{
	}

	void UpdateTables()
	{
		for (int i = 0; i < tables.Length; i++)
		{
			// The table index is cast to Difficulty, so the serialized table order must match the
			// enum order.
			tables[i].Init(GameManager.Instance.Records((Difficulty)i), (eventsData, player) =>
			{
				gameOverPopup.Init(eventsData, player, () =>
					{
						gameOverPopup.Hide();
					}, false);
				gameOverPopup.Show();
			});
		}
	}
}
