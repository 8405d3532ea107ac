/*
 * Moves the executor out of battle into the room one step in its RoomOrientation direction.
 * TryExecute must pass first: that room has to be connected, a level 1 skill refuses an unknown
 * room, and a non-player may not enter an occupied one. Execute plays its effects at once and
 * moves the executor after info.PerformTime.
 */
using System;
using I2.Loc;
using UnityEngine;

public class RetreatSkill : ActiveSkill
{
    public RetreatSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
    }

    public override bool Execute(Character executor, Character target)
    {
        if (base.Execute(executor, target))
        {
            // At level 2 an unknown destination is replaced through ReplaceRoom before the move,
            // which is why TryExecute accepts unknown rooms at that level.
            if (skillLevel == 2)
            {
                var roomBehind = GameManager.Instance.CurrentLevel.GetRoom(executor.LocationRoom.location + Utility.DirectionToCell(executor.RoomOrientation));
                if (roomBehind.Type == RoomType.Unknown)
                {
                    roomBehind = GameManager.Instance.CurrentLevel.ReplaceRoom(roomBehind, null, true, false, true, true, false, false);
                }
            }
            SoundManager.PlayOneShot(executor.audioSource, info.successSound);
            executor.characterVisuals.ShowRetreat();
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillSuccessLanguageKey, new string[] { LocalizationManager.GetTranslation(executor.NameLanguageKey) }, executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative), info.PerformTime);
            GameManager.Instance.DelayFunction(() => {
                // The destination is looked up again when the delay ends, from the executor's
                // location and orientation at that moment.
                executor.TryMove(GameManager.Instance.CurrentLevel.GetRoom(executor.LocationRoom.location + Utility.DirectionToCell(executor.RoomOrientation)), true);

                GameManager.Instance.eventsTracker.OnRetreatFromBattle();
            }, info.PerformTime);
            return true;
        }
        SoundManager.PlayOneShot(executor.audioSource, info.failSound);
        // Failure is shown immediately, with no PerformTime delay.
        executor.characterVisuals.ShowMessage(LocalizationManager.GetTranslation("FAIL"), false, 0f, 0);
        UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(info.SkillFailLanguageKey, new string[] { LocalizationManager.GetTranslation(executor.NameLanguageKey) }, !executor.IsPlayer ? ConsoleMessageType.Positive : ConsoleMessageType.Negative));
        return false;
    }

    public override bool TryExecute(Character executor, Character target, out string errorMessage)
    {
        if (base.TryExecute(executor, target, out errorMessage))
        {
            // Connection is checked first, so an unconnected side gives this message even when
            // other rules would also fail.
            if (!executor.LocationRoom.IsConnected(executor.LocationRoom.location + Utility.DirectionToCell(executor.RoomOrientation)))
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_NO_ROOM_BEHIND_ENEMY");
                return false;
            }
            var roomBehind = GameManager.Instance.CurrentLevel.GetRoom(executor.LocationRoom.location + Utility.DirectionToCell(executor.RoomOrientation));
            if (roomBehind.Type == RoomType.Unknown && skillLevel == 1)
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_TARGET_ROOM_IS_UNKNOWN");
                return false;
            }
            // Only a non-player is blocked by an occupant; a player may retreat into an occupied
            // room.
            if (roomBehind.HasCharacter && !executor.IsPlayer)
            {
                errorMessage = LocalizationManager.GetTranslation("SKILL_CAPTION_TARGET_ROOM_HAS_ENEMY");
                return false;
            }

            // Clears whatever the base check left in errorMessage.
            errorMessage = string.Empty;
            return true;
        }
        return false;
    }
}
