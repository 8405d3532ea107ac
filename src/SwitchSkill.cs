/*
 * Swaps the executor and target within their room. The switch visuals on both and the success
 * sound start before the roll. On success the swap, plus a stun at level 2, waits
 * info.PerformTime; on failure the fail sound follows after the delay, so a miss plays both
 * sounds.
 */
using I2.Loc;
using UnityEngine;

public class SwitchSkill : ActiveSkill
{
    public SwitchSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
    }

    public override bool Execute(Character executor, Character target)
    {
        executor.characterVisuals.ShowSwitch(info.PerformTime);
        target.characterVisuals.ShowSwitch(info.PerformTime);
        SoundManager.PlayOneShot(executor.audioSource, info.successSound);

        if (base.Execute(executor, target))
        {
            // Counted immediately, before the delayed swap happens.
            GameManager.Instance.eventsTracker.OnSuccessfulSwitch();
            GameManager.Instance.DelayFunction(() => {
                // Swaps through the executor's room as it is when the delay ends.
                executor.LocationRoom.SwitchCharacters();
                if (skillLevel == 2)
                {
                    // At level 2, Stunned is added with an argument of 1, after the swap.
                    target.AddStatus(StatusType.Stunned, 1);
                }
            }, info.PerformTime);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillSuccessLanguageKey, new string[] {
                LocalizationManager.GetTranslation(executor.NameLanguageKey),
                LocalizationManager.GetTranslation(target.NameLanguageKey)
            }, executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative), info.PerformTime);
            return true;
        }
        else
        {
            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(executor.audioSource, info.failSound);
            }, info.PerformTime);
            // The failure text appears over the target.
            target.characterVisuals.ShowMessage(LocalizationManager.GetTranslation("FAIL"), !executor.IsPlayer, info.PerformTime, 0);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillFailLanguageKey, new string[] {
                LocalizationManager.GetTranslation(executor.NameLanguageKey),
                LocalizationManager.GetTranslation(target.NameLanguageKey)
            }, !executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative), info.PerformTime);
            return false;
        }
    }
}
