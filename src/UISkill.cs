/*
 * Controls one node in a skill tree. It looks up its skill info, colours itself by whether the
 * active player has the skill, whether its parent is learned and whether the next level is
 * affordable, and draws a connector to its parent. Init rebuilds that state from the active
 * player, Learn and LevelUp light up level pips and the connector, and Select and Deselect toggle
 * the highlight and report the selection through onSelectCallback. AddConnection has to run before
 * the connector is recoloured, and the parent's own state must already be set for its learned flag
 * to be current.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkill : MonoBehaviour {
	[SerializeField] SkillType skillType;

	[HideInInspector] public SkillInfo skillInfo;
	[SerializeField] public UISkill parentSkill;

	[SerializeField] Image buttonRenderer;
	[SerializeField] Image imageRenderer;
	[SerializeField] Image frameRenderer;

	[SerializeField] Image[] levelRenderers;

	[SerializeField] Color buttonColor;
	[SerializeField] Color lightGrayscaleColor;
	[SerializeField] Color darkGrayscaleColor;
	[SerializeField] Color lineDeselectColor;

	[SerializeField] GameObject pointsHolder;
	[SerializeField] Image pointsImage;
	[SerializeField] Image pointsBorder;
	[SerializeField] Text pointsText;

	int level;

	UIConnection connectionToParent;

	bool isLearned;

	public System.Action<UISkill> onSelectCallback;

	public SkillType SkillType {
		get {
			return skillType;
		}
	}

	public bool IsActive {
		get {
			return skillInfo.IsSkillActive;
		}
	}

	public bool IsLearned {
		get {
			return isLearned;
		}
	}

	public void AddConnection(Transform holder) {
		if(parentSkill != null) {
			connectionToParent = Instantiate(PrefabManager.Instance.connectionPrefab, holder, true).GetComponent<UIConnection>();
			// The connector runs from the parent's world position to this node's.
			connectionToParent.Generate(parentSkill.transform.position, transform.position);
		}
	}

	public void ResetSkill() {
		isLearned = false;

		level = 0;

		if (connectionToParent != null) {
			connectionToParent.ResetConnection(lineDeselectColor);
		}
	}

	public void Init() {
		skillInfo = Spawner.Instance.GetSkillInfo(SkillType);

		imageRenderer.sprite = skillInfo.pic;

		// Deselect hides the frame and resets the connector's colour before the learned state is
		// applied.
		Deselect();

		foreach (Image levelRenderer in levelRenderers) {
			levelRenderer.enabled = false;
		}

		// Level pips appear only for multi-level skills, dimmed at first, so levelRenderers needs
		// at least MaxLevel entries.
		if (skillInfo.MaxLevel > 1) {
			for (int i = 0; i < skillInfo.MaxLevel; i++) {
				levelRenderers[i].color = new Color(0.6f, 0.6f, 0.6f, 0.5f);
				levelRenderers[i].enabled = true;
			}
		}

		// A skill the player lacks counts as level 0.
		int toLevel = GameManager.Instance.ActivePlayer.GetSkill(SkillType) == null ? 0 : GameManager.Instance.ActivePlayer.GetSkill(SkillType).level;

		if (GameManager.Instance.ActivePlayer.HasSkill(SkillType)) {
			Learn(toLevel);
		} else if (parentSkill == null || GameManager.Instance.ActivePlayer.HasSkill(parentSkill.SkillType)) {
			imageRenderer.color = lightGrayscaleColor;
			buttonRenderer.color = lightGrayscaleColor;
			pointsImage.color = lightGrayscaleColor;
		} else {
			imageRenderer.color = darkGrayscaleColor;
			buttonRenderer.color = darkGrayscaleColor;
			pointsImage.color = darkGrayscaleColor;
		}

		// A fully levelled skill hides its cost; otherwise it shows the cost of the next level,
		// for example level 1 of 3 shows the cost of level 2.
		if (skillInfo.MaxLevel == toLevel) {
			pointsHolder.SetActive(false);
		} else {
			pointsText.text = "" + skillInfo.SkillPointsNeeded(toLevel + 1);

			pointsHolder.SetActive(true);

			if (GameManager.Instance.ActivePlayer.SkillPoints >= skillInfo.SkillPointsNeeded(toLevel + 1)) {
				// The cost is bright only when the player can afford it and the skill is a root or
				// its parent is learned.
				if (parentSkill == null || parentSkill.isLearned) {
					pointsText.color = new Color(0.70f, 0.70f, 0.70f, 1f);
				} else {
					pointsText.color = new Color(0.35f, 0.35f, 0.35f, 1f);
				}
			} else {
				pointsText.color = new Color(0.35f, 0.35f, 0.35f, 1f);
			}
		}
	}

	public void Learn() {
		// Advances one level past the node's current level.
		Learn(level + 1);
	}

	void Learn(int toLevel) {
		// Colours are applied only on the first learn, and later levels only add pips; the
		// connector lights up only when the parent is already learned.
		if (!isLearned) {
			isLearned = true;
			buttonRenderer.color = buttonColor;
			pointsImage.color = buttonColor;

			imageRenderer.color = skillInfo.picColor;

			if (parentSkill != null) {
				if (parentSkill.IsLearned) {
					connectionToParent.Learn(buttonColor);
				}
			}
		}

		LevelUp(toLevel);
	}

	void LevelUp(int toLevel) {
		// Lights the first toLevel pips, so toLevel 2 brightens pips 0 and 1.
		for (int i = 0; i < toLevel; i++) {
			levelRenderers[i].color = new Color(0.8f, 0.8f, 0.8f, 1f);
		}

		level = toLevel;
	}

	public void Deselect() {
		frameRenderer.enabled = false;
		pointsBorder.enabled = false;

		if (parentSkill != null) {
			if (parentSkill.IsLearned) {
				connectionToParent.Deselect(buttonColor, lineDeselectColor);
			}
		}
	}

	public void Select() {
		frameRenderer.enabled = true;
		pointsBorder.enabled = true;

		// Called without a null check, so a callback has to be assigned before any selection.
		onSelectCallback(this);

		if (parentSkill != null) {
			if (parentSkill.IsLearned) {
				// The connector is highlighted only when the parent is learned and this skill is
				// not; a learned connector keeps its learned colour.
				if (!IsLearned) {
					connectionToParent.Select();
				}
			}
		}
	}
}
