/*
 * Stuns the target on a successful roll. The hard shake, success sound, floating text and log all
 * wait info.PerformTime to match the punch animation.
 */
using I2.Loc;
using UnityEngine;

public class PunchSkill : ActiveSkill
{
    public PunchSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
    }

    public override bool Execute(Character executor, Character target)
    {
        // Played before the roll, so the punch shows on misses too.
        executor.characterVisuals.ShowPunch();

        if (base.Execute(executor, target))
        {
            GameManager.Instance.DelayFunction(() =>
            {
                UIManager.Instance.levelCamera.HardShake();
            }, info.PerformTime);
            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(executor.audioSource, info.successSound);
            }, info.PerformTime);

            // Shows the translated name of the Stunned status as the floating text.
            target.characterVisuals.ShowMessage(LocalizationManager.GetTranslation(Spawner.Instance.GetStatus(StatusType.Stunned).NameLanguageKey), executor.IsPlayer, info.PerformTime, 0);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillSuccessLanguageKey, new string[] {
                LocalizationManager.GetTranslation(executor.NameLanguageKey),
                LocalizationManager.GetTranslation(target.NameLanguageKey)
            }, executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative), info.PerformTime);

            // The status itself is applied at once, not after the delay.
            target.AddStatus(StatusType.Stunned);

            return true;
        }
        else
        {
            target.characterVisuals.ShowMiss(info.PerformTime);
            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(executor.audioSource, info.failSound);
            }, info.PerformTime);

            // Unlike BleedSkill's failure log, both the executor's and the target's names are
            // passed.
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillFailLanguageKey, new string[] { LocalizationManager.GetTranslation(executor.NameLanguageKey), LocalizationManager.GetTranslation(target.NameLanguageKey) }, !executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative), info.PerformTime);
            return false;
        }
    }
}
