/*
 * A status effect that hurts its character on every battle turn and every level turn, after the
 * base status update has done its own per-turn work. Each bleed plays a sound and rolls damage
 * from a fraction of maximum health. It writes a localized console line when the bleed should be
 * visible, then applies the damage.
 */
using System;
using UnityEngine;
using I2.Loc;

#pragma warning disable 0649

public class BleedingStatus : CharacterStatus
{
    public BleedingStatus(StatusInfo info, Character character) : base(info, character)
    {

    }

    public BleedingStatus(StatusInfo info, int duration, Character character) : base(info, duration, character)
    {

    }

    public override void OnBattleTurn(Character character, out bool isDecayed)
    {
        // The base update runs first and sets isDecayed, but the bleed below still applies on the
        // same turn, including a turn on which decay is reported.
        base.OnBattleTurn(character, out isDecayed);
        Bleed(character);
    }
    public override void OnLevelTurn(Character character, out bool isDecayed)
    {
        base.OnLevelTurn(character, out isDecayed);
        Bleed(character);
    }

    private void Bleed(Character character)
    {
        SoundManager.PlayOneShot(character.audioSource, character.bleedSound);
        // Damage is drawn from a float range between a ninth and a seventh of maximum health and
        // then truncated. With MaxHealth 63 the range is 7 to 9, which usually truncates to 7 or
        // 8.
        int value = (int)UnityEngine.Random.Range(character.MaxHealth / 9f, character.MaxHealth / 7f);

        // In battle, bleeding on either side is logged, coloured negative for the player and
        // positive for an enemy. Outside battle, only the player's bleeding is logged.
        if (UIManager.Instance.CurrentScreen == ScreenType.Battle)
        {
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_BLEEDING", new string[] { LocalizationManager.GetTranslation(character.NameLanguageKey), value.ToString() }, (character.IsPlayer) ? ConsoleMessageType.Negative : ConsoleMessageType.Positive));
        }
        else
        if (character.IsPlayer)
        {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_BLEEDING", new string[] { LocalizationManager.GetTranslation(character.NameLanguageKey), value.ToString() }, ConsoleMessageType.Negative));
        }

        // The same rolled value is logged and dealt, so the console figure matches the damage.
        character.TakeDamage(value, 0);
    }
}
