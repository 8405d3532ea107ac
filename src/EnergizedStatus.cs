/*
 * Clears the NeedRest, Tired and Hangover statuses from its character when spawned, and adds Tired
 * once it decays.
 */
using UnityEngine;
public class EnergizedStatus : CharacterStatus
{
    public EnergizedStatus(StatusInfo info, Character character) : base(info, character)
    {
    }

    public EnergizedStatus(StatusInfo info, int duration, Character character) : base(info, duration, character)
    {
    }

    protected override void OnSpawn(Character character)
    {
		character.RemoveStatus(StatusType.NeedRest);
		character.RemoveStatus(StatusType.Tired);
		character.RemoveStatus(StatusType.Hangover);
    }

    protected override void OnDecay(Character character)
    {
        base.OnDecay(character);
		// Runs after the base decay handling, so the character turns Tired as the energy wears
		// off.
		character.AddStatus(StatusType.Tired);
    }
}
