/*
 * Drives the skill-tree popup: it wires each UISkill found beneath it to SelectSkill and to the
 * connections holder once, then fills a detail panel for the chosen skill. UpdateData re-inits
 * every skill, shows the active player's point total and re-applies the current selection, so the
 * panel and learn button follow each change in points or levels. SelectSkill builds one row per
 * skill level, listing the price plus, for active skills, chance and cooldown where they change,
 * or, for passive skills, stat modifier changes against the previous level. LearnSkill asks the
 * player to learn the selected skill and then refreshes everything through UpdateData.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsPopup : UIPopup {
	[HideInInspector, SerializeField]
	UISkill[] uiSkills = null;
	[SerializeField]
	Transform connectionsHolder = null;
	[SerializeField]
	Text pointsText = null;
	[SerializeField]
	Text skillNameText = null;
	[SerializeField]
	Text skillDescriptionText = null;
	[SerializeField]
	Button learnButton = null;
	[SerializeField]
	Text learnButtonText = null;
	[SerializeField]
	Text learnButtonCaptionText = null;
	[SerializeField]
	GameObject skillPropertiesHolder = null;
	[SerializeField]
	Text[] skillPropertiesText = null;
	[SerializeField]
	UIRow[] levelRows = null;

	/// <summary>
	/// Skill whose details the panel shows; null means nothing is selected, and UpdateData
	/// re-applies it after every refresh.
	/// </summary>
	UISkill selectedSkill = null;
	
	[SerializeField]
	Text skillsLabelText = null;
	[SerializeField]
	Text pointsLabelText = null;

	/// <summary>
	/// Keeps the wiring in Awake to a single run, since UpdateData calls Awake again on every
	/// refresh and would otherwise add callbacks and connections twice.
	/// </summary>
	bool isInitialized = false;

	/// <summary>
	/// Collects every UISkill below this object, inactive ones included; it adds no callbacks,
	/// which only the first Awake run does.
	/// </summary>
	public void Refresh () {
		uiSkills = GetComponentsInChildren<UISkill>(true);
	}

	/// <summary>
	/// Level rows are not re-translated here; they keep their old text until SelectSkill runs
	/// again.
	/// </summary>
	public override void UpdateLanguage () {
		skillsLabelText.text = I2.Loc.LocalizationManager.GetTranslation("LABEL_SKILLS_POPUP");
		learnButtonText.text = I2.Loc.LocalizationManager.GetTranslation("LEARN");
		pointsLabelText.text = I2.Loc.LocalizationManager.GetTranslation("LABEL_POINTS") + ":";
		if (selectedSkill != null) {
			skillNameText.text = I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.NameLanguageKey);
			skillDescriptionText.text = I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.DescriptionLanguageKey);
		}
	}

	public override void UpdateData () {
		// UIPopup.Show calls UpdateData before activating the object, so calling Awake here makes
		// sure the wiring exists before the skills are used.
		Awake();
		pointsText.text = GameManager.Instance.ActivePlayer.SkillPoints.ToString();
		foreach(UISkill skill in uiSkills){
			skill.Init();
		}
		// Re-selecting the current skill rebuilds its rows and button state with the new point
		// total without deselecting it.
		SelectSkill(selectedSkill);
	}

	public override void Show (bool isFading = false){
		base.Show(isFading);
		TutorialManager.Instance.OnTutorialEvent(TutorialEvent.SkillsTreeOpened);
	}

	void Awake () {
		if (!isInitialized) {
			isInitialized = true;
			foreach (UISkill skill in uiSkills) {
				skill.onSelectCallback += SelectSkill;
				skill.AddConnection(connectionsHolder);
			}
		}
	}

	protected override void Update () {
		base.Update();
		// The skills-tree button closes the popup as well, on top of the Cancel handling in
		// base.Update; both need allowHide.
		if (allowHide && Input.GetButtonDown("Skills tree")) {
			Hide();
		}
	}

	public void DeselectSkill (){
		SelectSkill(null);
	}

	/// <summary>
	/// Only resets the skill views; the panel and point text are not refreshed here.
	/// </summary>
	public void ResetSkills () {
		foreach (UISkill skill in uiSkills) {
			skill.ResetSkill();
		}
	}

	/// <summary>
	/// The parameter shadows the field, so this.selectedSkill is the previous selection until it is
	/// overwritten below.
	/// </summary>
	void SelectSkill (UISkill selectedSkill) {
		// The old skill is deselected only when a different skill or null is chosen, so picking
		// the current one again keeps its selection.
		if (this.selectedSkill != null && this.selectedSkill != selectedSkill) {
			this.selectedSkill.Deselect();
		}
		this.selectedSkill = selectedSkill;
		int i;
		// With no selection the panel falls back to the general prompt and hides the properties
		// and the learn button.
		if (selectedSkill == null) {
			skillPropertiesHolder.SetActive(false);
			learnButton.interactable = false;
			learnButton.gameObject.SetActive(false);
			skillNameText.text = I2.Loc.LocalizationManager.GetTranslation("SKILL_SELECT_SKILL");
			skillDescriptionText.text = I2.Loc.LocalizationManager.GetTranslation("SKILL_GENERAL_DESCRIPTION");
			for (i = 0; i < skillPropertiesText.Length; i++) {
				skillPropertiesText[i].enabled = false;
			}
			for (i = 0; i < levelRows.Length; i++) {
				levelRows[i].Enabled = false;
			}
			return;
		} else {
			skillPropertiesHolder.SetActive(true);
			skillNameText.text = I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.NameLanguageKey);
			skillDescriptionText.text = I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.DescriptionLanguageKey);
		}
		// Every property line and level row is cleared first and the branches below enable only
		// those that apply, so rows left over from a skill with more levels stay hidden.
		for (i = 0; i < skillPropertiesText.Length; i++) {
			skillPropertiesText[i].enabled = false;
		}
		for (i = 0; i < levelRows.Length; i++) {
			levelRows[i].Enabled = false;
		}
		if (selectedSkill.IsActive) {
			// This cast throws if IsActive is true for skill info of another type.
			ActiveSkillInfo info = (ActiveSkillInfo)selectedSkill.skillInfo;
			skillPropertiesText[0].text = I2.Loc.LocalizationManager.GetTranslation("SKILL_ACTIVE");
			if (info.isAffectedByEvasion) {
				skillPropertiesText[1].text = "* " + I2.Loc.LocalizationManager.GetTranslation("SKILL_AFFECTED_BY_EVASION");
				skillPropertiesText[1].enabled = true;
			}
			if (info.isAffectedByWeaponAccuracy) {
				skillPropertiesText[2].text = "* " + I2.Loc.LocalizationManager.GetTranslation("SKILL_AFFECTED_BY_WEAPON");
				skillPropertiesText[2].enabled = true;
			}
			// Needs levelRows and skillLevels to hold at least MaxLevel entries, otherwise the
			// indexing throws.
			for (i = 0; i < info.MaxLevel; i++) {
				levelRows[i].Enabled = true;
				string description = string.Format("{0} {1}", info.skillLevels[i].pointsPrice, I2.Loc.LocalizationManager.GetTranslation("SKILL_POINT_SHORT"));
				// Chance and cooldown appear on level 1 and afterwards only where they change;
				// chances 50, 50, 70 show on levels 1 and 3 only.
				if (i == 0 || info.skillLevels[i].successChance != info.skillLevels[i - 1].successChance) {
					description += string.Format(", {0}: {1}%", I2.Loc.LocalizationManager.GetTranslation("CHANCE"), info.skillLevels[i].successChance);
				}
				if (i == 0 || info.skillLevels[i].coolDown != info.skillLevels[i - 1].coolDown) {
					description += string.Format(", {0}: {1}", I2.Loc.LocalizationManager.GetTranslation("COOLDOWN"), info.skillLevels[i].coolDown);
				}
				LearnedSkill learnedSkill = GameManager.Instance.ActivePlayer.GetSkill(info.type);
				// The level description is appended only when a translation exists.
				if (I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1)) != null) {
					description += ", " + I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1));
				}
				description += " ";
				// The row for the level the player currently holds is coloured Positive; true adds
				// a colon after the title.
				levelRows[i].Init(I2.Loc.LocalizationManager.GetTranslation("LEVEL") + " " + (i + 1), description, (learnedSkill != null && learnedSkill.level == i + 1) ? ConsoleMessageType.Positive : ConsoleMessageType.Regular, true);
			}
		} else {
			skillPropertiesText[0].text = I2.Loc.LocalizationManager.GetTranslation("SKILL_PASSIVE");
			for (i = 0; i < selectedSkill.skillInfo.MaxLevel; i++) {
				string description = string.Format("{0} {1}", selectedSkill.skillInfo.skillLevels[i].pointsPrice, I2.Loc.LocalizationManager.GetTranslation("SKILL_POINT_SHORT"));
				LearnedSkill learnedSkill = GameManager.Instance.ActivePlayer.GetSkill(selectedSkill.skillInfo.type);
				foreach (StatModifier mod in selectedSkill.skillInfo.skillLevels[i].statModifiers) {
					// The full value is shown on level 1 or when GetStatModifier(mod.statType, i)
					// finds no modifier for this stat; otherwise only the change is shown.
					if (i == 0 || selectedSkill.skillInfo.GetStatModifier(mod.statType, i) == null) {
						// Multipliers get "*", positive additive values "+", and negative ones
						// carry their own minus; accuracy, crit chance, luck and evasion get "%".
						// A value of 5 on Accuracy gives ", +5% " plus the lowercase stat name.
						description += string.Format(", {0}{1}{2} {3}", mod.isMultiplier ? "*" : mod.value > 0 ? "+" : "", mod.value, (mod.statType == StatType.Accuracy || mod.statType == StatType.CritChance || mod.statType == StatType.Luck || mod.statType == StatType.Evasion) ? "%" : "", I2.Loc.LocalizationManager.GetTranslation(mod.statType.ToString().ToUpper()).ToLower());
					} else {
						float previousModValue = selectedSkill.skillInfo.GetStatModifier(mod.statType, i).value;
						if (previousModValue != mod.value) {
							// Only the difference is shown: a previous value of 5 and a new value
							// of 8 give "+3"; unchanged values add nothing.
							description += string.Format(", {0}{1}{2} {3}", mod.isMultiplier ? "*" : ((mod.value - previousModValue) > 0 ? "+" : ""), (mod.value - previousModValue), (mod.statType == StatType.Accuracy || mod.statType == StatType.CritChance || mod.statType == StatType.Luck || mod.statType == StatType.Evasion) ? "%" : "", I2.Loc.LocalizationManager.GetTranslation(mod.statType.ToString().ToUpper()).ToLower());
						}
					}
				}
				if (I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1)) != null) {
					description += ", " + I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1));
				}
				description += " ";
				levelRows[i].Enabled = true;
				levelRows[i].Init(I2.Loc.LocalizationManager.GetTranslation("LEVEL") + " " + (i + 1), description, (learnedSkill != null && learnedSkill.level == i + 1) ? ConsoleMessageType.Positive : ConsoleMessageType.Regular, true);
			}
		}
		skillPropertiesText[0].enabled = true;
		LearnedSkill playerSkill = GameManager.Instance.ActivePlayer.GetSkill(selectedSkill.SkillType);
		// Next level to learn: 1 if the player lacks the skill, otherwise current level plus one,
		// so a skill at level 2 needs level 3.
		int skillNeededLevel = (playerSkill == null) ? 1 : playerSkill.level + 1;
		// The button stays visible while the skill is unlearned or a further level exists; at
		// MaxLevel, needed level MaxLevel + 1 hides it.
		learnButton.gameObject.SetActive(!selectedSkill.IsLearned || skillNeededLevel <= selectedSkill.skillInfo.MaxLevel);
		// Clickable only with enough points for the needed level and with either no parent skill
		// or a learned one.
		learnButton.interactable = GameManager.Instance.ActivePlayer.SkillPoints >= selectedSkill.skillInfo.SkillPointsNeeded(skillNeededLevel) && (selectedSkill.parentSkill == null || selectedSkill.parentSkill.IsLearned);
		// The caption names the first reason that blocks learning, the parent before the points,
		// and is empty when the skill can be learned.
		if (selectedSkill.parentSkill != null && !selectedSkill.parentSkill.IsLearned) {
			learnButtonCaptionText.text = I2.Loc.LocalizationManager.GetTranslation("SKILL_UNLOCK_PARENT");
		} else if (GameManager.Instance.ActivePlayer.SkillPoints < selectedSkill.skillInfo.SkillPointsNeeded(skillNeededLevel)) {
			learnButtonCaptionText.text = I2.Loc.LocalizationManager.GetTranslation("SKILL_NOT_ENOUGH_POINTS");
		} else {
			learnButtonCaptionText.text = string.Empty;
		}
	}

	/// <summary>
	/// Sound, console message and Learn follow only a successful learn; UpdateData runs either way,
	/// so the points and panel are redrawn.
	/// </summary>
	public void LearnSkill () {
		if (selectedSkill != null) {
			if (GameManager.Instance.ActivePlayer.LearnSkill(selectedSkill)) {
				SoundManager.Play(GameManager.Instance.learnSkillSound);
				// GetSkill is read after learning, so the message shows the new level.
				UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_LEARNED_SKILL", new string[] { I2.Loc.LocalizationManager.GetTranslation(selectedSkill.skillInfo.NameLanguageKey).ToLower(), GameManager.Instance.ActivePlayer.GetSkill(selectedSkill.SkillType).level.ToString() }, ConsoleMessageType.Positive), 0f);
				selectedSkill.Learn();
			}
		}
		UpdateData();
	}

}
