/*
 * Data asset for active skills: IsSkillActive is always true, one use takes performTime plus
 * waitTime, and console message keys are built from the skill id in upper case, so id "slash"
 * gives CONSOLE_MESSAGE_SUCCESS_SLASH and CONSOLE_MESSAGE_FAIL_SLASH.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Active skill data")]
public class ActiveSkillInfo : SkillInfo {

	public bool isAffectedByEvasion;
	public bool isAffectedByWeaponAccuracy;
	[SerializeField] protected float performTime;
	[SerializeField] protected float waitTime;
	public SoundEntity successSound;
	public SoundEntity failSound;

	public float PerformTime {
		get {
			return performTime;
		}
	}

	public virtual float TotalTime {
		get {
			return performTime + waitTime;
		}
	}

	public override bool IsSkillActive {
		get {
			return true;
		}
	}

	public string SkillSuccessLanguageKey {
		get {
			return "CONSOLE_MESSAGE_SUCCESS_" + id.ToUpper();
		}
	}

	public string SkillFailLanguageKey {
		get {
			return "CONSOLE_MESSAGE_FAIL_" + id.ToUpper();
		}
	}

}
