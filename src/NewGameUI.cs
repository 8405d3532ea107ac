/*
 * Runs the new game screen: choosing a hero from spawned prefab copies, choosing a difficulty,
 * then starting a normal game or a daily challenge. Hero index and difficulty are read from and
 * written to PlayerPrefs, so the last choice returns next time. Heroes that are locked without the
 * full version block the start button and offer a purchase. StartedDailyChallenge sets a flag and
 * seed that change how UpdateData, StartNewGame and Back behave, and Hide clears the flag. The
 * Switch methods move the hero camera viewport and swap the content layout group for the
 * orientation.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

public class NewGameUI : UIScreen, IAdaptiveUI
{
	[SerializeField] GameObject contentHolder;
	[SerializeField] RectTransform characterDescriptionTransform;
	[SerializeField] RectTransform difficultyDescriptionTransform;
	[SerializeField] Toggle casualToggle;
	[SerializeField] Toggle regularToggle;
	[SerializeField] Toggle extremeToggle;
	[SerializeField] GameObject casualGO;
	[SerializeField] GameObject extremeGO;
	[SerializeField] Camera heroCam;
	[SerializeField] Transform charactersHolder;
	[SerializeField] Text heroTitleText;
	[SerializeField] Text heroDescriptionText;
	[SerializeField] Button startButton;
	[SerializeField] GameObject blockingPanel;
	[SerializeField] Text purchaseButtonText;
	[SerializeField] Button purchaseButton;
	[SerializeField] GameObject lockObject;
	[SerializeField] Text difficultyTitleText;
	[SerializeField] Text casualTitleText;
	[SerializeField] Text regularTitleText;
	[SerializeField] Text casualDescriptionText;
	[SerializeField] Text regularDescriptionText;
	[SerializeField] Text startText;
	[SerializeField] Text backText;

	List<Player> heroes = new List<Player>();
	bool isDailyChallenge;
	int seed;
	int heroIndex;

	public override ScreenType GetScreenType()
	{
		return ScreenType.NewGame;
	}

	public void SwitchToLandscape()
	{
		characterDescriptionTransform.pivot = new Vector2(0.5f, 1f);
		characterDescriptionTransform.anchoredPosition = new Vector2(0f, 430f);
		// In landscape the hero camera uses the left half of the screen, and the description is
		// pinned at its top edge.
		heroCam.rect = new Rect(0f, 0f, 0.5f, 1f);
		heroCam.orthographicSize = UIManager.ScaleCameraSizeToFullHD(60f);

		// The opposite layout group is removed immediately before the new one is added, so only
		// one is present.
		VerticalLayoutGroup vlg = contentHolder.GetComponent<VerticalLayoutGroup>();
		if (vlg != null)
			DestroyImmediate(vlg);
		if (contentHolder.GetComponent<HorizontalLayoutGroup>() == null)
			contentHolder.AddComponent<HorizontalLayoutGroup>();	
	}
	
	public void SwitchToPortrait()
	{
		characterDescriptionTransform.pivot = new Vector2(0.5f, 0f);
		characterDescriptionTransform.anchoredPosition = new Vector2(0f, 50f);
		// In portrait the viewport starts halfway up the screen, putting the hero in the upper
		// part.
		heroCam.rect = new Rect(0f, 0.5f, 1f, 1f);
		heroCam.orthographicSize = UIManager.ScaleCameraSizeToFullHD(60f);

		HorizontalLayoutGroup hlg = contentHolder.GetComponent<HorizontalLayoutGroup>();
		if (hlg != null)
			DestroyImmediate(hlg);
		if (contentHolder.GetComponent<VerticalLayoutGroup>() == null)
			contentHolder.AddComponent<VerticalLayoutGroup>();
	}

	public override void Hide(bool isFading = false)
	{
		base.Hide(isFading);
		// Clearing the flag here makes the next opening a normal new game unless
		// StartedDailyChallenge sets it again.
		isDailyChallenge = false;
	}

	public override void UpdateData()
	{
		charactersHolder.gameObject.SetActive(true);
		// The saved index can be out of range; ShowHero wraps it.
		heroIndex = Utility.GetIntPlayerPrefs("HERO_INDEX", 0);
		SpawnCharacters();
		ShowHero();

		// Daily challenges force Regular and hide the casual and extreme choices.
		if (isDailyChallenge)
		{
			casualToggle.isOn = false;
			regularToggle.isOn = true;
			extremeToggle.isOn = false;

			casualGO.SetActive(false);
			extremeGO.SetActive(false);
		}
		else
		{
			Difficulty savedDifficulty = (Difficulty)Utility.GetIntPlayerPrefs("DIFFICULTY", (int)Difficulty.Casual);
			casualGO.SetActive(true);
			// The extreme choice appears only after the victory2 achievement.
			extremeGO.SetActive(GameManager.Instance.IsAchievementUnlocked("victory2"));
			
			
			// Any saved value other than Casual or Regular selects Extreme.
			if (savedDifficulty == Difficulty.Casual)
			{
				casualToggle.isOn = true;
				regularToggle.isOn = false;
				extremeToggle.isOn = false;
			}
			else if (savedDifficulty == Difficulty.Regular)
			{
				casualToggle.isOn = false;
				regularToggle.isOn = true;
				extremeToggle.isOn = false;
			}
			else
			{
				casualToggle.isOn = false;
				regularToggle.isOn = false;
				extremeToggle.isOn = true;
			}
		}
	}
	
	public override void UpdateLanguage()
	{
		Utility.SetText(difficultyTitleText, "DIFFICULTY");
		Utility.SetText(casualTitleText, "CASUAL_DIFFICULTY");
		Utility.SetText(regularTitleText, "REGULAR_DIFFICULTY");
		// 100 × (1.25 − 1) gives 25, so the casual description gets 25% and 20%.
		const float casualModifier = 100f * (1.25f - 1f);
		const float regularModifier = 20f;
		Utility.SetText(casualDescriptionText, "CASUAL_DIFFICULTY_DESCRIPTION", casualModifier + "%", regularModifier + "%");
		Utility.SetText(regularDescriptionText, "REGULAR_DIFFICULTY_DESCRIPTION");
		Utility.SetText(startText, "START");
		Utility.SetText(backText, "BACK");

	}
	
	void SpawnCharacters()
	{
		// Heroes are spawned once and then reused, since the list persists across openings.
		if (heroes.Count > 0)
			return;

		foreach (Player player in PrefabManager.Instance.playerPrefabs)
		{
			// Each copy sits at the holder's origin with default armor sprites and current
			// equipment. The copy and its children are moved to the Level UI layer.
			Player hero = Instantiate(player, charactersHolder, false).GetComponent<Player>();
			hero.characterVisuals.ToggleMask(false);
			hero.transform.localPosition = Vector3.zero;
			heroes.Add(hero);
			hero.characterVisuals.ForceInitDefaultArmorSprites();
			hero.characterVisuals.ToggleVisuals(false);
			hero.UpdateEquipment();
			Utility.ChangeLayersRecursively(hero.transform, "Level UI");
		}
	}

	public void NextHero()
	{
		heroIndex++;
		ShowHero();
	}

	public void PreviousHero()
	{
		heroIndex--;
		ShowHero();
	}

	public void ShowHero()
	{
		// Adding Count before the modulo wraps a step back from 0. With 4 heroes, index -1 becomes
		// 3 and index 4 becomes 0. Only the selected hero stays active.
		heroIndex = (heroes.Count + heroIndex) % heroes.Count;
		for (int i = 0; i < heroes.Count; i++)
		{
			heroes[i].gameObject.SetActive(i == heroIndex);
		}
		
		Utility.SetText(heroTitleText, heroes[heroIndex].NameLanguageKey);
		Utility.SetText(heroDescriptionText, heroes[heroIndex].DescriptionLanguageKey);
		
		// Blocking applies only outside the full version and for locked heroes; the lowercased
		// name key serves as the purchase id.
		ToggleHeroBlocker(!GameManager.Instance.IsFullVersion && !heroes[heroIndex].IsHeroUnlocked, heroes[heroIndex].NameLanguageKey.ToLower());
	}
	
	void ToggleHeroBlocker(bool block, string id)
	{
		startButton.interactable = !block;
		blockingPanel.SetActive(block);
		lockObject.SetActive(block);
		purchaseButtonText.text = GameManager.Instance.IAPManager.GetIAPPrice(id);
		// Old listeners are removed first, so the button buys only the hero now shown instead of
		// stacking handlers from earlier heroes.
		purchaseButton.onClick.RemoveAllListeners();
		purchaseButton.onClick.AddListener(() => GameManager.Instance.IAPManager.OnPurchaseClicked(id));
	}

	public void StartedDailyChallenge(int seed)
	{
		isDailyChallenge = true;
		// The seed is kept until StartNewGame passes it to the daily challenge.
		this.seed = seed;
		UIManager.Instance.SetScreen(ScreenType.NewGame);
	}
	
	public void StartNewGame()
	{
		if (isDailyChallenge)
		{
			// The daily challenge starts only when the cloud script call succeeds. Errors are just
			// logged and the screen stays as it was. The difficulty toggles are not read in this
			// path.
			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "startDailyChallenge"
			}, (result) =>
			{
				charactersHolder.gameObject.SetActive(false);
				GameManager.Instance.StartDailyChallenge(seed, heroes[heroIndex].ID);
			}, error => { Debug.Log(error); }, null);
		}
		else
		{
			charactersHolder.gameObject.SetActive(false);
			// The first toggle found on, from casual to regular, decides; if neither is on the
			// difficulty is Extreme.
			GameManager.Instance.Difficulty = casualToggle.isOn ? Difficulty.Casual : (regularToggle.isOn ? Difficulty.Regular : Difficulty.Extreme);
			GameManager.Instance.StartNewGame(heroes[heroIndex].ID);
			Utility.SetIntPlayerPrefs("DIFFICULTY", (int)GameManager.Instance.Difficulty);
		}
		// The hero index is saved in both paths, even before the cloud call answers.
		Utility.SetIntPlayerPrefs("HERO_INDEX", heroIndex);
	}
	
	public void Back()
	{
		// Back goes to the daily challenge screen during a daily challenge, otherwise to this
		// screen's fallback.
		UIManager.Instance.SetScreen(isDailyChallenge ? ScreenType.DailyChallenge : fallbackScreen.GetScreenType());
	}
}
