/*
 * Resolves a basic attack. It plays the attack animation, lets the base skill roll hit or miss,
 * rolls damage between the executor's minimum and maximum against the target's defence, may turn
 * that into a critical hit, and applies it. Most effects, including equipment wear, are queued
 * through GameManager.DelayFunction with info.PerformTime so they land with the animation.
 * SuccessChance weighs the target's evasion against the executor's accuracy.
 */
using System;
using I2.Loc;
using UnityEngine;

public class AttackSkill : ActiveSkill
{
    public AttackSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
    }

    public override bool Execute(Character executor, Character target)
    {
        // A player strikes its chosen Target; any other executor always shows a body attack.
        executor.characterVisuals.ShowAttack(executor.IsPlayer ? ((Player)executor).Target : TargetType.Body);
        // Scheduled before the hit roll, so Blessed is removed after the swing on a hit or a miss
        // alike.
        GameManager.Instance.DelayFunction(() =>
        {
            executor.RemoveStatus(StatusType.Blessed);
        }, info.PerformTime);

        if (base.Execute(executor, target))
        {
            AttackSkillInfo attackInfo = (AttackSkillInfo)info;
            // Integer Random.Range excludes its upper bound, so the +1 lets MaxDamage itself be
            // rolled; with min 3 and max 7 the result is 3 to 7.
            int attackValue = Mathf.Max(UnityEngine.Random.Range(executor.MinDamage((int)target.Defence, true), executor.MaxDamage((int)target.Defence, true) + 1));

            // The int roll is 0 to 99, so a crit chance of 25 crits on rolls 0 to 24; 0 never
            // crits and 100 or more always does.
            if (executor.GetStat(StatType.CritChance, true, true, true, true) > UnityEngine.Random.Range(0, 100))
            {
                GameManager.Instance.DelayFunction(() =>
                {
                    UIManager.Instance.levelCamera.HardShake();
                }, info.PerformTime);
                GameManager.Instance.DelayFunction(() =>
                {
                    SoundManager.PlayOneShot(target.audioSource, attackInfo.critSound);
                }, info.PerformTime);

                // Truncated after multiplying: 7 damage with a 1.5 multiplier gives 10.
                attackValue = (int)(attackValue * executor.CritMultiplier);
                // Needs one player crit larger than the whole maximum health of a target still at
                // full health.
                if (executor.IsPlayer && attackValue > target.MaxHealth && target.Health == target.MaxHealth)
                {
                    GameManager.Instance.DelayFunction(() => {
                        GameManager.Instance.UnlockAchievement("megacrit");
                    }, info.PerformTime);
                }

                target.TakeDamage(attackValue, info.PerformTime);
                target.characterVisuals.ShowMessage(LocalizationManager.GetTranslation("CRIT") + "!", executor.IsPlayer, info.PerformTime, 1);
                UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_SUCCESS_CRIT", new string[] {
                    LocalizationManager.GetTranslation(executor.NameLanguageKey),
                    attackValue.ToString(),
                    LocalizationManager.GetTranslation(target.NameLanguageKey)
                }, target.IsPlayer ? ConsoleMessageType.Negative : ConsoleMessageType.Positive), info.PerformTime);
            }
            else
            {
                GameManager.Instance.DelayFunction(() =>
                {
                    UIManager.Instance.levelCamera.SoftShake();
                }, info.PerformTime);
                GameManager.Instance.DelayFunction(() =>
                {
                    SoundManager.PlayOneShot(target.audioSource, info.successSound);
                }, info.PerformTime);

                target.TakeDamage(attackValue, info.PerformTime);
                UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillSuccessLanguageKey, new string[] {
                    LocalizationManager.GetTranslation(executor.NameLanguageKey),
                    attackValue.ToString(),
                    LocalizationManager.GetTranslation(target.NameLanguageKey)
                }, target.IsPlayer ? ConsoleMessageType.Negative : ConsoleMessageType.Positive), info.PerformTime);
            }
            // Wear happens only on a hit, after the blow lands.
            GameManager.Instance.DelayFunction(() =>
            {
                DamageEquipment(executor, target);
            }, info.PerformTime);

            if (executor.IsPlayer)
            {
                GameManager.Instance.eventsTracker.OnAttack(((Player)executor).Target, true, attackValue);
            }

            return true;
        }
        else
        {
            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(target.audioSource, info.failSound);
            }, info.PerformTime);

            // On a miss only the executor's name fills the message, and its colour follows the
            // executor rather than the target.
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillFailLanguageKey, new string[] { LocalizationManager.GetTranslation(executor.NameLanguageKey) }, executor.IsPlayer ? ConsoleMessageType.Negative : ConsoleMessageType.Positive), info.PerformTime);
            target.characterVisuals.ShowMiss(info.PerformTime);

            if (executor.IsPlayer)
            {
                GameManager.Instance.eventsTracker.OnAttack(((Player)executor).Target, false, 0);
            }

            return false;
        }
    }

    /// <summary>
    /// A player attacker wears its weapon and ring, and a player defender wears its armor.
    /// </summary>
    private void DamageEquipment(Character executor, Character target)
    {
        if (executor.IsPlayer)
        {
            (executor as Player).DamageEquipment(EquipmentType.Weapon);
            (executor as Player).DamageEquipment(EquipmentType.Ring);
        }
        if (target.IsPlayer)
        {
            (target as Player).DamageEquipment(EquipmentType.Armor);
        }
    }

	/// <summary>
	/// Evasion is divided by accuracy taken as a fraction of 100, and lowers SkillChance in
	/// proportion, then the result is clamped to 0–100. Example: SkillChance 90, Evasion 20,
	/// Accuracy 100 gives 90 × 80 / 100 = 72; Accuracy 200 halves evasion to 10, giving 81.
	/// </summary>
	public override float SuccessChance(Character executor, Character target)
	{
		return Mathf.Clamp(info.isAffectedByEvasion ? SkillChance * ((100f - target.Evasion / (executor.GetStat(StatType.Accuracy, true, true, true, true) / 100f)) / 100f) : SkillChance, 0f, 100f);
	}
}
