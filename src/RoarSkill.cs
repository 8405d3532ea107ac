/*
 * Drives the target back one room in the target's RoomOrientation direction. The roar animation
 * and success sound play before the roll, so they appear on failure too. On success Roar runs
 * after info.PerformTime and moves the target after the Retreat skill's PerformTime, so the move
 * lands once both delays have passed. TryExecute checks the target's exit as RetreatSkill checks
 * the executor's, with its own occupancy rules.
 */
using System;
using I2.Loc;
using UnityEngine;

public class RoarSkill : ActiveSkill
{
    /// <summary>
    /// Used only for the Retreat skill's PerformTime, which times the pushed target's move.
    /// </summary>
    private ActiveSkillInfo retreatInfo;
    public RoarSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
        retreatInfo = Spawner.Instance.GetActiveSkillInfo(global::SkillType.Retreat);
    }

    public override bool Execute(Character executor, Character target)
    {
        executor.characterVisuals.ShowRoar();
        SoundManager.PlayOneShot(executor.audioSource, info.successSound);

        if (base.Execute(executor, target))
        {
            GameManager.Instance.DelayFunction(() =>
            {
                Roar(executor, target);
            }, info.PerformTime);
            // Counted at once, before the delayed push moves the target.
            GameManager.Instance.eventsTracker.OnSuccessfulRoar();

            return true;
        }
        else
        {
            GameManager.Instance.DelayFunction(() =>
            {
                target.characterVisuals.ShowMessage(LocalizationManager.GetTranslation("FAIL"), false, 0f, 0);
                UIManager.Instance.WriteConsole(
                    ConsoleType.Battle,
                    new ConsoleMessage(info.SkillFailLanguageKey,
                    new string[] {
                        LocalizationManager.GetTranslation(executor.NameLanguageKey),
                        LocalizationManager.GetTranslation(target.NameLanguageKey)
                    },
                     !executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative));
            }, info.PerformTime);
            return false;
        }
    }

    private void Roar(Character executor, Character target)
    {
        var targetRoom = GameManager.Instance.CurrentLevel.GetRoom(target.LocationRoom.location + Utility.DirectionToCell(target.RoomOrientation));

        // Level 2 reveals an unknown room so the target can be moved into it; level 1 never gets
        // here with one, since TryExecute refuses it.
        if (skillLevel == 2 && targetRoom.Type == RoomType.Unknown)
        {
            targetRoom = GameManager.Instance.CurrentLevel.ReplaceRoom(targetRoom, null, true, false, true, true, false, false);
        }

        UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillSuccessLanguageKey, new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(target.NameLanguageKey)
        }, executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative));
        target.characterVisuals.ShowRetreat();
        // targetRoom is fixed here, so the delayed move goes to the room chosen now.
        GameManager.Instance.DelayFunction(() => target.TryMove(targetRoom, true), retreatInfo.PerformTime);
    }

    public override bool TryExecute(Character executor, Character target, out string errorMessage)
    {
        if (base.TryExecute(executor, target, out errorMessage))
        {
            if (!target.LocationRoom.IsConnected(target.LocationRoom.location + Utility.DirectionToCell(target.RoomOrientation)))
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_NO_ROOM_BEHIND_ENEMY");
                return false;
            }
            var roomBehind = GameManager.Instance.CurrentLevel.GetRoom(target.LocationRoom.location + Utility.DirectionToCell(target.RoomOrientation));
            if (roomBehind.Type == RoomType.Unknown && skillLevel == 1)
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_TARGET_ROOM_IS_UNKNOWN");
                return false;
            }
            // A player may not push the target into a room that already holds a character.
            if (roomBehind.HasCharacter && executor.IsPlayer)
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_TARGET_ROOM_HAS_ENEMY");
                return false;
            }
            // A non-player may push into a room holding an enemy but not one holding another
            // character; this refusal keeps errorMessage as the base check set it.
            if (!executor.IsPlayer && roomBehind.HasCharacter && !roomBehind.HasEnemy)
            {
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }
        return false;
    }
}
