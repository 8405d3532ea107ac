/*
 * A status that, when its duration runs out, runs the base decay handling and then gives the
 * character the Tired status.
 */
using UnityEngine;

#pragma warning disable 0649

public class NeedRestStatus : CharacterStatus
{
    public NeedRestStatus(StatusInfo info, Character character) : base(info, character)
    {

    }

    public NeedRestStatus(StatusInfo info, int duration, Character character) : base(info, duration, character)
    {

    }

    protected override void OnDecay(Character character)
    {
        base.OnDecay(character);

        character.AddStatus(StatusType.Tired);
    }
}
