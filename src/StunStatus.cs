/*
 * A status that switches its character's visuals to the stun pose when it starts and back to idle
 * when it wears off.
 */
using UnityEngine;

#pragma warning disable 0649

public class StunStatus : CharacterStatus
{
    public StunStatus(StatusInfo info, Character character) : base(info, character)
    {

    }

    public StunStatus(StatusInfo info, int duration, Character character) : base(info, duration, character)
    {

    }


    /// <summary>
    /// Neither override calls base, so any base spawn or decay handling is skipped for this status.
    /// </summary>
    protected override void OnSpawn(Character character)
    {
        character.characterVisuals.ShowStun();
    }
    protected override void OnDecay(Character character)
    {
        character.characterVisuals.ShowIdle();
    }
}
