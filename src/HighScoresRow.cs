/*
 * Fills one high-score row from a record: a 1-based rank, the score, the translated hero name and
 * a translated yes or no for the daily challenge. It also wires the view button to the caller's
 * action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

public class HighScoresRow : MonoBehaviour
{
	[SerializeField] private Text numText;
	[SerializeField] private Text scoreText;
	[SerializeField] private Text characterText;
	[SerializeField] private Text dailyChallengeText;
	[SerializeField] private Button viewButton;

	public void Init(EventsDataContainer data, int index, UnityAction onClickAction)
	{
		numText.text = (index + 1) + ".";
		scoreText.text = data.score.ToString();
		characterText.text = LocalizationManager.GetTranslation(PrefabManager.Instance.GetHero(data.character).NameLanguageKey);
		dailyChallengeText.text = data.isDailyChallenge ? LocalizationManager.GetTranslation("YES") : LocalizationManager.GetTranslation("NO");
		// Listeners are cleared first so that a reused row does not keep actions from earlier Init
		// calls.
		viewButton.onClick.RemoveAllListeners();
		viewButton.onClick.AddListener(onClickAction);
	}
}
