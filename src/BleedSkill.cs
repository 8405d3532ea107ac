/*
 * Applies the Bleeding status on a successful roll, wears a player attacker's weapon and logs the
 * result. TryExecute adds one rule to the base checks: targets with the Undead skill are refused.
 */
using I2.Loc;
using UnityEngine;

public class BleedSkill : ActiveSkill
{
    public BleedSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
    }

    public override bool Execute(Character executor, Character target)
    {
        // Always a body attack, whatever a player has aimed at.
        executor.characterVisuals.ShowAttack(TargetType.Body);

        if (base.Execute(executor, target))
        {
            GameManager.Instance.DelayFunction(() =>
            {
                UIManager.Instance.levelCamera.SoftShake();
            }, info.PerformTime);
            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(executor.audioSource, info.successSound);
            }, info.PerformTime);

            // The floating text is the translated name of the Bleeding status, fetched from the
            // Spawner's status definition.
            target.characterVisuals.ShowMessage(LocalizationManager.GetTranslation(Spawner.Instance.GetStatus(StatusType.Bleeding).NameLanguageKey), executor.IsPlayer, info.PerformTime, 0);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillSuccessLanguageKey, new string[] {
                LocalizationManager.GetTranslation(executor.NameLanguageKey),
                LocalizationManager.GetTranslation(target.NameLanguageKey)
            }, executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative));

            // The status is added at once, while the camera shake and sound wait for PerformTime.
            target.AddStatus(StatusType.Bleeding);

            // Weapon wear is immediate here, unlike the delayed wear in AttackSkill.
            if (executor.IsPlayer)
            {
                (executor as Player).DamageEquipment(EquipmentType.Weapon);
            }
            return true;
        }
        else
        {
            target.characterVisuals.ShowMiss(info.PerformTime);
            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(executor.audioSource, info.failSound);
            }, info.PerformTime);

            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillFailLanguageKey, new string[] { LocalizationManager.GetTranslation(executor.NameLanguageKey) }, !executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative), info.PerformTime);
            return false;
        }
    }

    public override bool TryExecute(Character executor, Character target, out string errorMessage)
    {
        if (base.TryExecute(executor, target, out errorMessage))
        {
            // Checked only after the base checks pass, so their error message takes precedence
            // when both would fail.
            if (target.HasSkill(global::SkillType.Undead))
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_ENEMY_IS_UNDEAD");
                return false;
            }
            return true;
        }
        return false;
    }
}
