/*
 * Shared base for popups that list a character's numbers in pooled UIRow rows. Subclasses own the
 * row lists and containers and pass them in by reference; each method resizes the pool with
 * Utility.NormalizeItemsPool to the needed count and then fills rows in order. UpdateStats shows
 * seven fixed stats, UpdateLevelStatuses shows level statuses, and UpdateTraits shows battle
 * statuses followed by passive skills.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StatsPopup : UIPopup {

	[SerializeField]
	protected int fontSize = 0;

	protected void UpdateStats(Character owner, ref List<UIRow> statRows, Transform statsTransform, bool includeTargeting = true) {
		// The pool size of 7 matches the seven stats added below, whose order sets the row order.
		Utility.NormalizeItemsPool(ref statRows, PrefabManager.Instance.uiRowPrefab, statsTransform, 7);
		if (fontSize != 0) {
			foreach (UIRow row in statRows) {
				row.ChangeFontSize(fontSize);
			}
		}
		List<StatType> informativeStats = new List<StatType>();
		informativeStats.Add(StatType.MaxHealth);
		informativeStats.Add(StatType.Damage);
		informativeStats.Add(StatType.Accuracy);
		informativeStats.Add(StatType.CritMultiplier);
		informativeStats.Add(StatType.CritChance);
		informativeStats.Add(StatType.Defence);
		informativeStats.Add(StatType.Evasion);
		int i = 0;
		// Each row's colour follows the stat bonus sign, and a non-zero targeting bonus, passed
		// only when includeTargeting is set, marks the title with "* ".
		foreach(StatType type in informativeStats) {
			if (type == StatType.MaxHealth) {
				// Health is current health rounded up and held at 0 or more, over max health, so
				// 12.3 of 40 shows "13 / 40".
				statRows[i].Init(I2.Loc.LocalizationManager.GetTranslation(type.ToString().ToUpper()), Mathf.Max(0, Mathf.CeilToInt(owner.Health)) + " / " + owner.GetStat(type, true, true, true, includeTargeting), owner.GetStatBonus(type, false, false, true, false), 0f);
			} else if (type == StatType.Damage) {
				// Damage is shown against the opposing side's defence: the active enemy's for the
				// player, or 0 with no enemy, and the player's for anyone else.
				statRows[i].Init(I2.Loc.LocalizationManager.GetTranslation(type.ToString().ToUpper()),
					owner.MinDamage((int)(owner.IsPlayer ? GameManager.Instance.ActiveEnemy == null ? 0f : GameManager.Instance.ActiveEnemy.Defence : GameManager.Instance.ActivePlayer.Defence), includeTargeting)
					+ " - " + owner.MaxDamage((int)(owner.IsPlayer ? GameManager.Instance.ActiveEnemy == null ? 0f : GameManager.Instance.ActiveEnemy.Defence : GameManager.Instance.ActivePlayer.Defence), includeTargeting),
					owner.GetStatBonus(type, false, false, true, false), includeTargeting ? owner.GetStatBonus(type, false, false, false, true) : 0f);
			} else if (type == StatType.Defence) {
				statRows[i].Init(I2.Loc.LocalizationManager.GetTranslation(type.ToString().ToUpper()), owner.GetStat(type, true, true, true, includeTargeting).ToString(),
					owner.GetStatBonus(type, false, false, true, false), includeTargeting ? owner.GetStatBonus(type, false, false, false, true) : 0f);
			} else if (type == StatType.CritMultiplier) {
				statRows[i].Init(I2.Loc.LocalizationManager.GetTranslation(type.ToString().ToUpper()), owner.GetStat(type, true, true, true, includeTargeting).ToString("0.00"),
					owner.GetStatBonus(type, false, false, true, false), includeTargeting ? owner.GetStatBonus(type, false, false, false, true) : 0f);
			} else if (type == StatType.CritChance) {
				// Crit chance is clamped to 0 to 100 and truncated, so 104.7 shows "100%".
				statRows[i].Init(I2.Loc.LocalizationManager.GetTranslation(type.ToString().ToUpper()), (int)Mathf.Clamp(owner.GetStat(type, true, true, true, includeTargeting), 0f, 100f) + "%",
					owner.GetStatBonus(type, false, false, true, false), includeTargeting ? owner.GetStatBonus(type, false, false, false, true) : 0f);
			} else {
				// The remaining stats, accuracy and evasion, show up to two decimals and a percent
				// sign.
				statRows[i].Init(I2.Loc.LocalizationManager.GetTranslation(type.ToString().ToUpper()), owner.GetStat(type, true, true, true, includeTargeting).ToString("0.##") + "%",
					owner.GetStatBonus(type, false, false, true, false), includeTargeting ? owner.GetStatBonus(type, false, false, false, true) : 0f);
			}
			i++;
		}
	}

	protected void UpdateLevelStatuses(Character owner, ref List<UIRow> statusRows, Transform statusesTransform) {
		List<CharacterStatus> statuses = owner.LevelStatuses;
		// The container is hidden when there are no statuses, and the pool is still resized to
		// that count.
		statusesTransform.gameObject.SetActive(statuses.Count > 0);
		Utility.NormalizeItemsPool(ref statusRows, PrefabManager.Instance.uiRowPrefab, statusesTransform, statuses.Count);
		int i = 0;
		foreach (CharacterStatus status in statuses) {
			statusRows[i].Init(status);
			if (fontSize != 0) {
				statusRows[i].ChangeFontSize(fontSize);
			}
			i++;
		}
	}

	protected void UpdateTraits(Character owner, ref List<UIRow> traitRows, Transform traitsTransform) {
		List<PassiveSkillInfo> skills = owner.GetPassiveSkillsInfo(true);
		traitsTransform.gameObject.SetActive((skills.Count + owner.BattleStatuses.Count) > 0);
		Utility.NormalizeItemsPool(ref traitRows, PrefabManager.Instance.uiRowPrefab, traitsTransform, skills.Count + owner.BattleStatuses.Count);
		int i = 0;
		// Battle statuses fill the first rows and passive skills continue from the same index; a
		// decayed status hides its own row inside UIRow.Init.
		foreach (CharacterStatus status in owner.BattleStatuses) {
			traitRows[i].Init(status);
			i++;
		}
		foreach (PassiveSkillInfo skill in skills) {
			traitRows[i].Init(skill);
			i++;
		}
	}

}
