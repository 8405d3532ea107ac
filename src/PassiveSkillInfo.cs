/*
 * Passive skill asset whose battle relevance is a plain inspector flag.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Passive skill data")]
public class PassiveSkillInfo : SkillInfo
{
    public bool isAffectingBattle;

    public override bool IsAffectingBattle
    {
        get { return isAffectingBattle; }
    }
}
